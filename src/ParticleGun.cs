/*
 * Continuous beam weapon. It keeps one bullet object and a particle effect and switches them on
 * and off instead of spawning projectiles. Each Fire call needs a target within rangeTarget of the
 * given position. It adds to the same kind of overheat total as the machine gun; going out of
 * range, losing the target or overheating switches the beam off through CancelFire. The gun's id
 * changes are copied onto the bullet, and the car's death event also cancels the beam.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleGun : BaseGun
{
    private bool canFire = true;
    private float currentTimeFire;
    private float timeStartOverHeat;

    [SerializeField]
    private float timeCooldownOverHeat = 1f;
    [SerializeField]
    private float timeFire = 4f;
    [SerializeField]
    protected string nameFireSound = null;
    [SerializeField]
    private float rangeTarget = 5f;

    protected AudioSource audioSource = null;
    protected AudioClip audioClip = null;

    [SerializeField]
    protected ParticleSystem particle = null;

    [SerializeField]
    protected GameObject meshParticle = null;

    private bool isPlayParticle = false;

    public short originDmgMachine { get; set; }

    protected override void Awake()
    {
        base.Awake();

        originDmgMachine = bullet.kineticDamage;

        // Subscribed in Awake, so the bullet's owner follows every id change made after the gun
        // exists.
        OnChangedIdEvent += HandleOnChangedIdEvent;
        // Only cars that carry a CarEventHandler get the beam switched off when they die.
        if (trans.root.GetComponent<CarEventHandler>() != null)
            trans.root.GetComponent<CarEventHandler>().OnDieEvent += HandleOnDieEvent;
    }

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        if (nameFireSound != string.Empty)
            audioClip = Resources.Load<AudioClip>("Audio/CarSFX/Machine Gun/" + nameFireSound);
    }

    void HandleOnChangedIdEvent(uint id)
    {
        // The beam reuses one bullet object, so its owner id has to be updated here rather than
        // set on each new projectile.
        bullet.OwnerId = id;
    }

    void HandleOnDieEvent()
    {
        CancelFire();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        timeStartOverHeat -= Time.deltaTime;
        if (timeStartOverHeat <= 0)
        {
            currentTimeFire = 0;
            canFire = true;
        }
    }

    public override bool Fire(Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
    {
        if (target != null)
        {
            // Range is measured from the position passed in, not from the muzzle; a target out of
            // range switches the beam off at once.
            if (Vector3.Distance(position, target.transform.position) > rangeTarget)
            {
                CancelFire();
                return false;
            }
            if (canFire)
            {
                // Unlike the machine gun, the limit test uses >=, and the call that reaches the
                // limit does not fire. Example: with a cooldown of 0.5 and timeFire of 4, the 8th
                // call in a row reaches 4.0 and switches the beam off instead.
                currentTimeFire += timeCoolDownBullet;
                timeStartOverHeat = timeCooldownOverHeat;

                if (currentTimeFire >= timeFire)
                {
                    canFire = false;
                    CancelFire();
                    return false;
                }

                // Collider enabling and collision ignoring run only while isFirstFire is true;
                // later calls reuse that setup.
                if (isFirstFire)
                {
                    if (bullet.Collider != null)
                    {
                        if (!bullet.Collider.enabled)
                        {
                            bullet.Collider.enabled = true;
                        }
                        if (listIgnoreCols != null)
                        {
                            for (int i = 0; i < listIgnoreCols.Count; ++i)
                            {
                                if (listIgnoreCols[i].enabled == true && listIgnoreCols[i].gameObject.activeSelf == true)
                                    Physics.IgnoreCollision(bullet.Collider, listIgnoreCols[i]);
                            }
                        }
                    }
                    if (particle != null)
                        particle.gameObject.SetActive(true);
                }
                bullet.gameObject.SetActive(true);
                // isPlayParticle stops Play from being called again on every tick while the beam
                // is already running.
                if (particle != null && !isPlayParticle)
                {
                    if (meshParticle != null)
                        meshParticle.SetActive(true);
                    // Looping keeps the beam emitting between calls; CancelFire turns looping off
                    // so the current cycle finishes instead of the effect cutting out.
                    particle.loop = true;
                    particle.Play();
                    isPlayParticle = true;
                }

                return true;
            }
        }

        // Reached when there is no target or the gun is locked by overheat.
        CancelFire();

        return false;
    }

    public override void CancelFire()
    {
        base.CancelFire();
        if (particle != null)
        {
            if (meshParticle != null)
                meshParticle.SetActive(false);
            particle.loop = false;
            isPlayParticle = false;
            // The bullet object is hidden only when a particle system is assigned.
            bullet.gameObject.SetActive(false);
        }
    }

    public override bool isCanFire()
    {
        // Only checks overheat; ammo and the per-bullet cooldown are not considered for this gun.
        return canFire && currentTimeFire < timeFire;
    }
}
