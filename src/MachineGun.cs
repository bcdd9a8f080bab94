/*
 * Rapid-fire gun with an overheat limit and a sound on each shot. Each shot adds the bullet
 * cooldown to a running fire time. Once that time passes timeFire, firing locks until no shot has
 * been fired for timeCooldownOverHeat seconds, when OnUpdate clears it. A repeating invoke also
 * refills ammo on a long timer.
 */
using System.Collections.Generic;
using UnityEngine;

public class MachineGun : BaseGun
{
    /// <summary>
    /// Overheat state: canFire is the lock, currentTimeFire is the accumulated firing time, and
    /// timeStartOverHeat is the countdown to the reset.
    /// </summary>
    private bool canFire = true;
    private float currentTimeFire;
    private float timeStartOverHeat;
    [SerializeField]
    private float timeCooldownOverHeat = 1f;
    [SerializeField]
    private float timeFire = 4f;

    [SerializeField]
    protected string fireSoundName = null;
    protected AudioSource audioSource = null;
    protected AudioClip fireSound = null;

    public short originDmgMachine { get; set; }

    protected override void Awake()
    {
        base.Awake();

        originDmgMachine = bullet.kineticDamage;
    }

    //Add Audio Source and Sound

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        fireSound = Resources.Load<AudioClip>("Audio/SFX/Machine Gun/" + fireSoundName);
        // The first refill comes after 500 seconds and then every 500 seconds; the method is found
        // by its name string, so renaming AutoRefillAmmo stops the refill without any compile
        // error.
        InvokeRepeating("AutoRefillAmmo", 500, 500);
    }

    protected override void InitSpecificProjectile(BaseProjectile projectile)
    {
        base.InitSpecificProjectile(projectile);
        ((MachineProjectile)projectile).percentDamage = ((MachineProjectile)bullet).percentDamage;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        // Every shot sets this countdown back to timeCooldownOverHeat, so it only reaches zero
        // after a pause in firing that lasts that long; the heat and the lock then reset together.
        timeStartOverHeat -= Time.deltaTime;
        if (timeStartOverHeat <= 0)
        {
            currentTimeFire = 0;
            canFire = true;
        }
    }

    public override bool Fire(Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
    {
        if (canFire)
        {
            // The caller's position is replaced by a point half a unit in front of the muzzle
            // along the gun's forward axis.
            position = muzzle.transform.position + trans.forward * .5f;
            base.Fire(position, dir, target, listIgnoreCols, isCriticalDamage);
            // Example: with a bullet cooldown of 0.1 and timeFire of 4, the 41st shot in a row
            // brings the total to 4.1, which locks the gun.
            currentTimeFire += timeCoolDownBullet;
            timeStartOverHeat = timeCooldownOverHeat;
            if (currentTimeFire > timeFire)
            {
                canFire = false;
            }

            if (audioSource != null && fireSound != null) {

                audioSource.mute = CustomMusicController.MuteSFX;
                audioSource.PlayOneShot(fireSound, CustomMusicController.VOLUME_SFX);
            }

            return true;
        }
        return false;
    }

    public override bool isCanFire()
    {
        // A stricter test than the canFire check inside Fire: this also requires ammo left and the
        // per-bullet cooldown to have elapsed.
        return canFire && currentTimeFire < timeFire && currentAmmo > 0 && m_timeCoolDownBullet <= 0;
    }

    void AutoRefillAmmo()
    {
        RefillAmmo(50000);
    }
}
