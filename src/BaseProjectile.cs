/*
 * Base behaviour for pooled projectiles. Awake caches the transform, rigidbody and collider, and
 * loads the fire and hit clips by name. Unity's Update, FixedUpdate and trigger callbacks are
 * passed on to virtual hooks that subclasses override. On a collision, the code first reports
 * missile misses against map or ground. It then ignores contact with the owner's own controller,
 * plays the hit sound and calls OnDoCollisionEnter. Spawners call DoAfterFire once the projectile
 * is placed, and OnDestroyBullet to send it back to the projectiles pool.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;

public class BaseProjectile : MonoBehaviour, IDamageableByBullet, IForceImpact
{
    [SerializeField] protected GameObject collideBulletFx;

    [SerializeField] protected short _explosiveDamage = 0;
    [SerializeField] protected short _totalExtraDamage = 0;

    protected float _extraBurningDamage;
    protected float _extraSneakDamage;
    protected float _extraItemBuffDamage;
    protected float _extraPlayerSkillDamage;

    public int idEffect;

    public string fireSoundName;
    public string hitSoundName;
    [HideInInspector]
    public AudioClip fireSound;
    [HideInInspector]
    public AudioClip hitSound;

    /// <summary>
    /// Delay in seconds that OnDestroyBullet passes to the pool's Despawn, so the object stays live
    /// that long after the call.
    /// </summary>
    public float timeDestroy = 1f;
    protected float rateDamage = 0f;
    [SerializeField]
    protected bool isFollowTarget;

    /// <summary>
    /// Matched against BaseController.id and BaseControllerNetwork.unetId to skip self-hits, and
    /// used as the key into SGPlayersManager.unetPlayers. The value 0 counts as the local player in
    /// isPlayerMeProjectile.
    /// </summary>
    protected uint ownerId;
    protected Transform target;
    [SerializeField]
    protected bool isLocalTransform;
    /// <summary>
    /// Only DoAfterFire writes this, so it holds the position at the moment of firing, not at
    /// spawn.
    /// </summary>
    protected Vector3 _startPos;

    [HideInInspector]
    public bool isSneakDamage;

    protected Transform trans;
    [HideInInspector]
    public Rigidbody rigid;
    protected Collider coll;

    public List<StatusEffect> statusEffect = new List<StatusEffect>();

    public float speed = 1f;
    protected float criticalDamage = 0.5F;

    public float RateDamage
    {
        get
        {
            return this.rateDamage;
        }
        set
        {
            this.rateDamage = value;
        }
    }

    public float CriticalDamage
    {
        get
        {
            return criticalDamage;
        }

        set
        {
            criticalDamage = value;
        }
    }

    public bool IsFollowTarget
    {
        get
        {
            return this.isFollowTarget;
        }

        set
        {
            this.isFollowTarget = value;
        }
    }

    public uint OwnerId
    {
        get
        {
            return this.ownerId;
        }

        set
        {
            this.ownerId = value;
        }
    }

    public Transform Target
    {
        get
        {
            return this.target;
        }

        set
        {
            this.target = value;
        }
    }

    public bool IsLocalTransform
    {
        get
        {
            return this.isLocalTransform;
        }

        set
        {
            this.isLocalTransform = value;
        }
    }

    public Vector3 _StartPos
    {
        get
        {
            return this._startPos;
        }
    }

    public short kineticDamage
    {
        get
        {
            return this._kineticDamage;
        }

        set
        {
            this._kineticDamage = value;
        }
    }

    public short explosiveDamage
    {
        get
        {
            return this._explosiveDamage;
        }

        set
        {
            this._explosiveDamage = value;
        }
    }

    public short totalExtraDamage
    {
        get
        {
            return this._totalExtraDamage;
        }

        set
        {
            this._totalExtraDamage = value;
        }
    }

    public float rateBurningDamage
    {
        get
        {
            return this._extraBurningDamage;
        }

        set
        {
            this._extraBurningDamage = value;
        }
    }

    public float rateSneakDamage
    {
        get
        {
            return this._extraSneakDamage;
        }

        set
        {
            this._extraSneakDamage = value;
        }
    }

    public float rateItemBuffDamage
    {
        get
        {
            return this._extraItemBuffDamage;
        }

        set
        {
            this._extraItemBuffDamage = value;
        }
    }

    /// <summary>
    /// Force-impact defaults: power 2500, radius 2, upwards modifier 2. They are read and written
    /// through the properties below.
    /// </summary>
    [SerializeField] private ushort _powerImpact = 2500;

    public ushort powerImpact
    {
        get
        {
            return this._powerImpact;
        }

        set
        {
            this._powerImpact = value;
        }
    }

    [SerializeField] private float _rangeImpact = 2f;

    public float radiusImpact
    {
        get
        {
            return this._rangeImpact;
        }

        set
        {
            this._rangeImpact = value;
        }
    }

    [SerializeField] private float _upwardsModifier = 2f;

    public float upwardsModifier
    {
        get
        {
            return this._upwardsModifier;
        }

        set
        {
            this._upwardsModifier = value;
        }
    }

    /// <summary>
    /// Backs kineticDamage, which is declared above. Field order does not matter in C#, so the
    /// default of 5 applies from construction.
    /// </summary>
    [SerializeField] protected short _kineticDamage = 5;

    public Collider Collider
    {
        get
        {
            return coll;
        }
    }

    public MercilessSkillProp? mercilessSkill;

    [HideInInspector]
    public float opportunistDamage;

    /// <summary>
    /// Clips load from Resources under Audio/SFX. A missing asset gives null, and the null checks
    /// in DoAfterFire and OnCollisionEnter then skip playback. Overrides must call base, or trans,
    /// rigid and coll stay unset.
    /// </summary>
    protected virtual void Awake()
    {
        this.trans = base.transform;
        this.rigid = base.GetComponent<Rigidbody>();
        this.coll = base.GetComponent<Collider>();
        hitSound = Resources.Load<AudioClip>("Audio/SFX/" + hitSoundName);
        fireSound = Resources.Load<AudioClip>("Audio/SFX/" + fireSoundName);
    }

    /// <summary>
    /// Subclasses override the Do* hooks rather than these Unity messages.
    /// </summary>
    void Update()
    {
        DoBulletUpdate();
    }

    void FixedUpdate()
    {
        DoBulletFixedUpdate();
    }

    protected virtual void DoBulletUpdate()
    {
    }

    protected virtual void DoBulletFixedUpdate()
    {
    }

    /// <summary>
    /// Must run after the projectile is positioned, because it records _startPos from the current
    /// transform. Velocity and spin are zeroed here, so a reused pooled instance carries no old
    /// motion and the subclass sets its own afterwards.
    /// </summary>
    public virtual void DoAfterFire()
    {
        this._startPos = this.trans.position;
        rigid.angularVelocity = Vector3.zero;
        rigid.velocity = Vector3.zero;

        if (fireSound != null)
        {
            CustomMusicController.instance.Play3DSFX(fireSound, trans.position, 0f, false, CustomMusicController.VOLUME_SFX);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        OnDoTriggerEnter(other);
    }

    protected virtual void OnDoTriggerEnter(Collider other)
    {
    }

    /// <summary>
    /// Missile misses are reported before the owner check, so a missile touching Map or Ground
    /// notifies its owner even if the same contact is later ignored. Practice mode goes through the
    /// local SpawnManager player. Online mode looks the owner up in unetPlayers, and only when the
    /// key exists.
    /// </summary>
    void OnCollisionEnter(Collision other)
    {
        if (isMissileType())
        {
            if (other.transform.CompareTag("Map") || other.transform.CompareTag("Ground"))
            {
                if (MainUI.isPractice)
                {
                    if (ManualSingletonMono<SpawnManager>.Instance.player.id == ownerId)
                    {
                        ManualSingletonMono<SpawnManager>.Instance.player.carEvent.InvokeMissileMissed();
                    }
                }
                else
                {
                    if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(ownerId))
                    {
                        Singleton<SGPlayersManager>.Instance.unetPlayers[ownerId].pNet.carEvent.InvokeMissileMissed();
                    }
                }
            }
        }
        // BaseControllerNetwork is checked only when the object has no BaseController. A match
        // with ownerId returns early, so no sound plays and OnDoCollisionEnter is not called.
        if (other.transform.GetComponent<BaseController>() != null)
        {
            if (other.transform.GetComponent<BaseController>().id == ownerId)
            {
                return;
            }
        }
        else if (other.transform.GetComponent<BaseControllerNetwork>() != null)
        {
            if (other.transform.GetComponent<BaseControllerNetwork>().unetId == ownerId)
            {
                return;
            }
        }

        if (hitSound != null)
        {
            CustomMusicController.instance.Play3DSFX(hitSound, transform.position, 0f, false, CustomMusicController.VOLUME_SFX);
        }


        OnDoCollisionEnter(other);
    }

    /// <summary>
    /// By default the collider is disabled after the first accepted hit. Overrides that skip base
    /// keep colliding.
    /// </summary>
    protected virtual void OnDoCollisionEnter(Collision other)
    {
        coll.enabled = false;
    }

    /// <summary>
    /// The activeSelf guard prevents a second Despawn of an instance that is already back in the
    /// pool. Coroutines are stopped before the delayed despawn.
    /// </summary>
    public virtual void OnDestroyBullet()
    {
        if (gameObject.activeSelf)
        {
            StopAllCoroutines();
            PoolManager.Pools[DefinedPoolName.PROJECTILES].Despawn(this.transform, timeDestroy);
        }
    }

    /// <summary>
    /// True for ownerId 0, or when the owner matches the local PlayerMe's UnetId.
    /// </summary>
    public bool isPlayerMeProjectile()
    {
        if (this.ownerId == 0U)
        {
            return true;
        }

        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null && Singleton<SGPlayersManager>.Instance.PlayerMe.UnetId == this.ownerId)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// When PlayerMe exists, the result is true only if the owner is in unetPlayers with a non-null
    /// pNet tagged Ally; ownerId 0 gets no special case there. Without PlayerMe, ownerId 0 alone
    /// counts as ally.
    /// </summary>
    public bool isAllyProjectile()
    {
        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
        {
            if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(this.ownerId) && Singleton<SGPlayersManager>.Instance.unetPlayers[this.ownerId].pNet != null)
            {
                if (Singleton<SGPlayersManager>.Instance.unetPlayers[this.ownerId].pNet.CompareTag("Ally"))
                {
                    return true;
                }

                return false;
            }
        }
        else if (this.ownerId == 0U)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Decided by concrete type. Only the five listed subclasses count, so a new missile class is
    /// left out until it is added here.
    /// </summary>
    public bool isMissileType()
    {
        if (this is HomingMissileProjectile || this is RocketProjectile || this is NapalmMissileProjectile || this is RollingBombProjectile || this is MortarProjectile)
        {
            return true;
        }

        return false;
    }
}
