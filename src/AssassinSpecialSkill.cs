/*
 * Makes a car invisible for a limited time when its special skill is used. OnUse spends a charge
 * through the base class and starts a coroutine that hides the car, waits, then restores it. While
 * the skill is active, OnUpdate advances curTime, and the damage handlers subscribed in Start copy
 * curTime into timeWhenTakenDamage. Each hooked gun's OnFired handler doubles the projectile's
 * damage and flags the shot. The coroutine ends stealth on the first of three conditions: a shot,
 * the scaled duration running out, or a hit taken once curTime has reached warmUp. Start must run
 * before the skill is used, because it fills the renderer array whose materials the coroutine
 * swaps.
 */
using PathologicalGames;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
public class AssassinSpecialSkill : BaseSpecialSkill
{

    /// <summary>
    /// Renderers for the child meshes under "Mesh", followed by one slot per main gun body. A slot
    /// stays null where no MeshRenderer is found.
    /// </summary>
    MeshRenderer[] meshes;

    /// <summary>
    /// Base stealth length in seconds. InitSpecialSkill overwrites it from durationEffect when
    /// properties are supplied.
    /// </summary>
    [SerializeField]
    float duration = 5f;
    /// <summary>
    /// A hit only ends stealth if it lands at or after this many seconds into the skill, because
    /// the wait loop compares the recorded hit time against this value.
    /// </summary>
    [SerializeField]
    float warmUp = 0.5f;
    /// <summary>
    /// Put on Player and Ally meshes while invisible. Other cars have their meshes disabled
    /// instead.
    /// </summary>
    [SerializeField]
    Material invisibleMat;
    [SerializeField]
    Material invisibleMat_Gun;
    /// <summary>
    /// Put back on Player and Ally meshes when stealth ends.
    /// </summary>
    [SerializeField]
    Material unlitMat;
    [SerializeField]
    Material unlitMat_Gun;

    /// <summary>
    /// Value of curTime at the latest hit taken during stealth. It is reset to 0 on activation so
    /// that a stale value cannot end the new wait loop.
    /// </summary>
    float timeWhenTakenDamage;
    /// <summary>
    /// Seconds since activation. OnUpdate advances it only while isActive is set.
    /// </summary>
    float curTime;
    bool isActive;
    bool isFiredInAssassinMode = false;

    [SerializeField]
    GameObject invisibleFx;

    AudioClip activeSkillVoice;
    AudioClip stealthAttackVoice;

    /// <summary>
    /// Fractional bonus on duration. For example, 0.2 with the default 5 seconds gives 5 * 1.2 = 6
    /// seconds.
    /// </summary>
    public float extraDuration
    {
        get; set;
    }

    public override void InitSpecialSkill(SpecialSkillProperties? props)
    {
        base.InitSpecialSkill(props);
        if (props != null)
        {
            duration = ((SpecialSkillProperties)props).durationEffect;
        }
    }

    public override void Start()
    {
        base.Start();
        // All four damage paths are subscribed, so any kind of hit records its time while stealth
        // is active.
        if (rootCarProps != null)
        {
            rootCarEvent.OnCarDamageEvent += OnCarDamageByBullet;
            rootCarEvent.OnHitByElementalEvent += OnHitByElemental;
            rootCarEvent.OnTakeDamageAOEEvent += OnTakeDamageAOE;
            rootCarEvent.OnTakeForceDamageEvent += OnTakeForceDamage;
        }

        Transform mesh = transform.root.FindChild("Mesh");
        if (mesh != null)
        {
            // Sized for every mesh child plus every main gun. For example, 4 children and 2 guns
            // give 6 slots, with the guns at indices 4 and 5.
            meshes = new MeshRenderer[mesh.childCount + rootCarProps.gunner.mainGuns.Count];
            for (int i = 0; i < mesh.childCount; i++)
            {
                if (mesh.GetChild(i).GetComponent<MeshRenderer>() != null)
                {
                    meshes[i] = mesh.GetChild(i).GetComponent<MeshRenderer>();
                }
            }
            for (int i = 0; i < rootCarProps.gunner.mainGuns.Count; i++)
            {
                Transform gunBody = rootCarProps.gunner.mainGuns[i].transform.FindChild("body");
                if ((gunBody != null) && (gunBody.GetComponent<MeshRenderer>() != null))
                {
                    meshes[meshes.Length - rootCarProps.gunner.mainGuns.Count + i] = gunBody.GetComponent<MeshRenderer>();
                }
            }
        }

        if (rootCarProps.gunner != null)
        {
            rootCarProps.gunner.OnAddedWeaponItem += OnAddedWeaponItem;
        }

        stealthAttackVoice = Resources.Load<AudioClip>(SFXPath.Paths[SFXPath.GetVoicePathList(5)[1]]);
    }

    /// <summary>
    /// Runs the base cooldown bookkeeping, then advances the stealth clock, which stays still while
    /// the skill is off.
    /// </summary>
    public override void OnUpdate()
    {
        base.OnUpdate();
        if (isActive)
        {
            curTime += Time.deltaTime;
        }
    }

    /// <summary>
    /// Stealth starts only when the base class accepts the use. The activation clip is loaded from
    /// Audio/CarSFX once and kept on the AudioSource for later uses.
    /// </summary>
    public override bool OnUse(Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
    {
        if (base.OnUse(position, dir, target, listIgnoreCols, isCriticalDamage))
        {
            StartCoroutine(ActiveSkill_Coroutine());
            if (audioSource.clip == null && activeSoundName != string.Empty)
            {
                AudioClip clip = Resources.Load<AudioClip>("Audio/CarSFX/" + activeSoundName);
                if (clip != null)
                {
                    audioSource.clip = clip;
                }
            }
            if (audioSource.clip != null)
            {
                CustomMusicController.instance.Play3DSFX(audioSource.clip, transform.position, 0f, false, CustomMusicController.VOLUME_SFX);
            }
            return true;
        }
        return false;
    }

    IEnumerator ActiveSkill_Coroutine()
    {
        // Every flag is reset before waiting, so values left from the previous run cannot end the
        // loop at once.
        isActive = true;
        isFiredInAssassinMode = false;
        timeWhenTakenDamage = 0f;
        curTime = 0f;
        #region Activate Stealth

        if (transform.root.CompareTag("Player"))
            ManualSingletonMono<EffectIcon>.Instance.AddEffectIcon((byte)EFFECT_ICON_ENUM.STEALTH_SKILL);

        // The main gun is locked and the car is marked invisible for the whole stealth period.
        rootCarProps.gunner.lockedMainGun = true;
        rootCarProps.isInvisible = true;

        if (rootCarProps.healthBarTrans != null && transform.root.CompareTag("Enemy"))
        {
            rootCarProps.healthBarTrans.gameObject.SetActive(false);
            rootCarProps.nicknameTrans.gameObject.SetActive(false);
        }

        if (rootCarProps.swiftShadowComp != null)
        {
            rootCarProps.checkRenderSwiftComp.enabled = false;
            rootCarProps.swiftShadowComp.enabled = false;
        }

        // For each radar whose collider is enabled, while the car's collider is also enabled,
        // physics contact with this car is turned off and the car is removed from that radar
        // owner's target list.
        GameObject[] radars = GameObject.FindGameObjectsWithTag("Radar");
        for (int i = 0; i < radars.Length; i++)
        {
            if (rootCarProps.refColliders.enabled && radars[i].GetComponent<Collider>().enabled)
            {
                Physics.IgnoreCollision(radars[i].GetComponent<Collider>(), rootCarProps.refColliders, true);
                radars[i].transform.root.GetComponent<CarProperties>().listRadarTarget.Remove(transform.root);
            }
        }

        // Hooks every gun equipped now. Guns added during stealth are hooked by OnAddedWeaponItem
        // instead.
        for (int i = 0; i < rootCarProps.gunner.ListGuns.Count; i++)
        {
            KeyValuePair<string, BaseGun> kvp = rootCarProps.gunner.ListGuns.ElementAt(i);
            kvp.Value.OnFired += OnFiredInAssassinMode;
        }
        if (invisibleFx != null && transform.root.CompareTag("Player"))
        {
            invisibleFx.SetActive(true);
        }
        // Player and Ally meshes get see-through materials, and body meshes keep the skin texture.
        // Meshes on any other car are hidden.
        for (int i = 0; i < meshes.Length; i++)
        {
            if (meshes[i] != null)
            {
                if (transform.root.CompareTag("Player") || transform.root.CompareTag("Ally"))
                {
                    if (meshes[i].name == "Gun")
                    {
                        meshes[i].material = invisibleMat_Gun;
                    }
                    else
                    {
                        meshes[i].material = invisibleMat;
                        if (rootCarProps.skinTexture != null)
                        {
                            meshes[i].material.SetTexture("_MainTex", rootCarProps.skinTexture);
                        }
                    }
                }
                else
                {
                    meshes[i].enabled = false;
                }
            }
        }

        Transform tsFx = PoolManager.Pools[DefinedPoolName.PROJECTILES].Spawn(projectileName);
        if (tsFx != null)
        {
            Vector3 posFx = new Vector3(transform.root.position.x, transform.root.position.y, transform.root.position.z);
            tsFx.position = posFx;
        }

        // The wait loop below checks against this scaled length, not the raw duration.
        var _duration = this.duration * (1 + extraDuration);

        // Checks the three end conditions once per frame.
        while (!isFiredInAssassinMode && curTime < _duration && timeWhenTakenDamage < warmUp)
        {
            yield return null;
        }

        #endregion
        #region Deactivate Stealth

        // Undoes each activation step.
        rootCarProps.gunner.lockedMainGun = false;
        rootCarProps.isInvisible = false;

        if (rootCarProps.healthBarTrans != null && transform.root.CompareTag("Enemy"))
        {
            rootCarProps.healthBarTrans.gameObject.SetActive(true);
            rootCarProps.nicknameTrans.gameObject.SetActive(true);
        }

        if (rootCarProps.swiftShadowComp != null)
        {
            rootCarProps.checkRenderSwiftComp.enabled = true;
            rootCarProps.swiftShadowComp.enabled = true;
        }

        // Collision is restored only for radars that still exist and have an enabled collider.
        for (int i = 0; i < radars.Length; i++)
        {
            if (radars[i] != null && radars[i].GetComponent<Collider>().enabled)
            {
                Physics.IgnoreCollision(radars[i].GetComponent<Collider>(), rootCarProps.refColliders, false);
            }
        }

        // Unhooks the guns present now, so later shots no longer double damage.
        for (int i = 0; i < rootCarProps.gunner.ListGuns.Count; i++)
        {
            KeyValuePair<string, BaseGun> kvp = rootCarProps.gunner.ListGuns.ElementAt(i);
            kvp.Value.OnFired -= OnFiredInAssassinMode;
        }
        if (invisibleFx != null && transform.root.CompareTag("Player"))
        {
            invisibleFx.SetActive(false);
        }
        for (int i = 0; i < meshes.Length; i++)
        {
            if (meshes[i] != null)
            {
                if (transform.root.CompareTag("Player") || transform.root.CompareTag("Ally"))
                {
                    if (meshes[i].name == "Gun")
                    {
                        meshes[i].material = unlitMat_Gun;
                    }
                    else
                    {
                        meshes[i].material = unlitMat;
                        if (rootCarProps.skinTexture != null)
                        {
                            meshes[i].material.SetTexture("_MainTex", rootCarProps.skinTexture);
                        }
                    }
                }
                else
                {
                    meshes[i].enabled = true;
                }
            }
        }

        // Once this is cleared, hits and added weapons no longer affect the skill.
        isActive = false;

        if (transform.root.CompareTag("Player"))
            ManualSingletonMono<EffectIcon>.Instance.RemoveEffectIcon((byte)EFFECT_ICON_ENUM.STEALTH_SKILL);

        #endregion
    }

    /// <summary>
    /// Doubles both damage types of the shot, so 40 kinetic becomes 80. It also sets the flag that
    /// ends stealth on the coroutine's next check. Missiles additionally play the stealth-attack
    /// voice.
    /// </summary>
    void OnFiredInAssassinMode(BaseProjectile bullet)
    {
        bullet.kineticDamage *= 2;
        bullet.explosiveDamage *= 2;
        this.isFiredInAssassinMode = true;
        if (bullet.isMissileType())
            CustomMusicController.instance.Play3DSFX(this.stealthAttackVoice, this.transform.position, 0f, true, CustomMusicController.VOLUME_SFX);
    }
    /// <summary>
    /// A weapon picked up during stealth is hooked only if its bullet is a missile type.
    /// </summary>
    void OnAddedWeaponItem(BaseGun gun)
    {
        if (isActive)
        {
            if (gun.bullet.isMissileType())
                gun.OnFired += OnFiredInAssassinMode;
        }
    }

    /// <summary>
    /// Records when the hit landed. If that is at or after warmUp, the coroutine ends stealth.
    /// </summary>
    void OnCarDamageByBullet(BaseProjectile b, bool isAOEDamage = false)
    {
        if (isActive)
        {
            timeWhenTakenDamage = curTime;
        }
    }

    void OnTakeForceDamage(short damage, float powerImpact, float radiusImpact, float upwardsModifier, uint ownerId)
    {
        if (isActive)
        {
            timeWhenTakenDamage = curTime;
        }
    }

    void OnHitByElemental(BaseElemental elemental)
    {
        if (isActive)
        {
            timeWhenTakenDamage = curTime;
        }
    }

    void OnTakeDamageAOE(BaseProjectile projectile)
    {
        if (isActive)
        {
            timeWhenTakenDamage = curTime;
        }
    }
}
