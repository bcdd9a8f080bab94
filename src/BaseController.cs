/*
 * Shared base for car controllers. Awake caches the transform, CarProperties, event handler and
 * car controller and loads default sounds. It subscribes virtual handlers to the car's damage,
 * frost, item and death events and to the radar's lock event, and OnDestroy removes the same
 * subscriptions. Subclasses override the empty handlers and fire methods. It also holds HP, guard,
 * id and the current target, loads driving and special-skill stats from config, and times item
 * damage buffs and frost immunity with Invoke.
 */
using UnityEngine;
using PathologicalGames;

public class BaseController : MonoBehaviour 
{
	[HideInInspector]
	public CarProperties carProps;
	[HideInInspector]
	public CarEventHandler carEvent;

	protected Transform trans;
	protected RCCCarControllerV2 carController;

	[HideInInspector]
	public Transform carTargeted;

	protected AudioClip explosionSound;
	protected AudioClip getItemSound;
    protected AudioClip voice;

	[HideInInspector]
	public float damageReduction = 0;
	/// <summary>
	/// Shield points; while above zero, area damage goes to the shield handler instead of the body.
	/// </summary>
	[HideInInspector]
	public short guard = 0;
	/// <summary>
	/// Given as owner id to the main guns and special skill by SetGunID.
	/// </summary>
	[HideInInspector]
	public uint id;
    [HideInInspector]
    public int idCar;

	/// <summary>
	/// 69 holds only until a subclass loads HP from config.
	/// </summary>
	protected short currentHP = 69;
	[HideInInspector]
	public short maxHP = 69;

	#region Properties

	public RCCCarControllerV2 CarController 
	{
		get{ return carController; }
	}

	public short GetCurrentHP
    {
        get { return currentHP; }
    }
	#endregion

	protected virtual void Awake () 
	{
		trans = transform;
        carProps = GetComponent<CarProperties>();
        carEvent = GetComponent<CarEventHandler>();
		
		carController = GetComponent<RCCCarControllerV2>();

		// A clip already set is kept; otherwise a random explosion clip is loaded.
		if (explosionSound == null) {
			explosionSound = Resources.Load<AudioClip> (SFXPath.GetRandomClipPath (SFX_General.Explode));
		}
		if (getItemSound == null) {
			getItemSound = Resources.Load<AudioClip> ("Audio/CarSFX/Getting Items/Get_Items_01");
		}

		carEvent.OnCarDamageEvent += OnCarDamageByBullet;
		carEvent.OnTakeDamageAOEEvent += OnTakeDamageAOE;
		carEvent.OnShieldDamageEvent += OnShieldDamageByBullet;
		carEvent.OnTakeDamageFrostEvent += OnTakeDamageFrost;
		carEvent.OnEndFrostEvent += OnEndFrost;
		carEvent.OnGetItemEvent += OnGetItem;
		carEvent.OnDieEvent += OnDie;
		// The RadarDetect component must sit on the radar collider, because lock events come
		// through it.
		carProps.radarCol.GetComponent<RadarDetect> ().OnLockedTargetEvent += OnLockedTarget;
	}

	/// <summary>
	/// Removes every handler Awake added, so the events no longer call into a destroyed car.
	/// </summary>
	void OnDestroy()
	{
		carEvent.OnCarDamageEvent -= OnCarDamageByBullet;
		carEvent.OnShieldDamageEvent -= OnShieldDamageByBullet;
		carEvent.OnTakeDamageAOEEvent -= OnTakeDamageAOE;
		carEvent.OnTakeDamageFrostEvent -= OnTakeDamageFrost;
		carEvent.OnEndFrostEvent -= OnEndFrost;
		carEvent.OnGetItemEvent -= OnGetItem;
		carEvent.OnDieEvent -= OnDie;
		carProps.radarCol.GetComponent<RadarDetect> ().OnLockedTargetEvent -= OnLockedTarget;
	}

	public virtual void FireMainGun()
	{
		
	}

	public virtual void CancelFireMainGun(){
		
	}

	public virtual void FireSpecialGun()
	{

	}

	public virtual bool FireWeaponItem (int idxWeaponItem)
	{
		return true;
	}

	public virtual int AddGunItemPrefab (string _gunName, uint _ownerId, ushort amount)
	{
		// Returns whatever the gunner reports; AIController treats -1 as a refused item.
		return carProps.gunner.AddGunByItemName (_gunName, _ownerId, amount);
	}

    /// <summary>
    /// Pushes the rigidbody as an impulse from the car's own position with the projectile's force
    /// values, unless the car is immune to shock.
    /// </summary>
    public virtual void OnTakeForceImpact (BaseProjectile force)
	{
        if (!carProps.immuneShock)
        {
			carController.rigid.AddExplosionForce (force.powerImpact, transform.position, force.radiusImpact, force.upwardsModifier, ForceMode.Impulse);
        }
	}

	/// <summary>
	/// Works like the projectile overload but with the given values, and also raises the
	/// force-damage event; both steps are skipped when the car is immune to shock.
	/// </summary>
	public virtual void 	OnTakeForceImpact (short damage, float powerImpact, float radiusImpact, float upwardsModifier, uint ownerId)
	{
		if (!carProps.immuneShock)
		{
			carController.rigid.AddExplosionForce (powerImpact, transform.position, radiusImpact, upwardsModifier, ForceMode.Impulse);
			carEvent.OnTakeForceDamage (damage, powerImpact, radiusImpact, upwardsModifier, ownerId);
		}
	}

	/// <summary>
	/// Stores the id and hands it to every main gun and to the special skill as owner.
	/// </summary>
	public void SetGunID (uint _id)
	{
		id = _id;
		for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
		{
			carProps.gunner.mainGuns[i].OwnerId = id;
		}
		carProps.gunner.specialSkill.AssignSpecSkID_Offline(id);
	}

	public virtual void OnCarDamageByBullet(BaseProjectile projectile, bool isAOEDamage = false)
	{
	}

	public virtual void OnShieldDamageByBullet(BaseProjectile projectile)
	{
	}

	/// <summary>
	/// Area hits go to the shield while guard is positive, otherwise to the body, flagged as area
	/// damage.
	/// </summary>
	protected virtual void OnTakeDamageAOE(BaseProjectile projectile)
	{		
        if (guard > 0)
        {
            OnShieldDamageByBullet(projectile);
        }
        else
        {
            OnCarDamageByBullet(projectile, true);
        }
	}

	protected virtual void OnGetItem(BaseItem item)
	{
	}

	protected virtual void OnDie()
	{
	}

	protected virtual void OnLockedTarget(bool isLock, Transform targetObj)
	{

	}

    public virtual void OnTakeDamageFrost(short _damage)
	{

    }

    /// <summary>
    /// Frost immunity lasts timeImmune seconds, after which InvokeTriggerFrost clears it.
    /// </summary>
    public virtual void OnEndFrost(float timeImmune)
    {
		carProps.immuneFrost = true;
		Invoke ("InvokeTriggerFrost", timeImmune);
    }

    void InvokeTriggerFrost()
    {
		carProps.immuneFrost = false;
    }

    /// <summary>
    /// Looks up driving stats by idCar and the special skill by its object's name; a missing record
    /// logs an error and leaves the current values.
    /// </summary>
    protected void AssignConfigs()
    {
        ConfigStatsRecord configStats = SGConfigManager.configStats.GetStatsById(idCar);
        if (configStats != null)
        {
            maxHP = (short)configStats.maxHP;
            // Car Controller //
            carController.maxspeed = configStats.maxSpeed;
            // originSpeed keeps the configured top speed.
            carController.originSpeed = carController.maxspeed;
            carController.steerAngle = (ushort)configStats.maxSteerAngle;
            carController.highspeedsteerAngle = (ushort)configStats.maxSteerAngleAtHighestSpeed;
            carController.highspeedsteerAngleAtspeed = (ushort)configStats.steerAngleAtHighestSpeed;
            carController.engineTorque = configStats.engineTorque;
            carController.antiRoll = configStats.antiRollForce;
            carProps.jumpForce = configStats.jumpForce;   
        }
        else
        {
            Debug.LogError("Error get config stats in offline scene");
        }

        ConfigSpecialSkillRecord configSkill = SGConfigManager.configSpecialSkill.GetSkillByName(carProps.gunner.specialSkill.name);
        if (configSkill != null)
        {
            // The config values are copied into a new properties object and handed to the special
            // skill.
            SpecialSkillProperties mSkill = new SpecialSkillProperties();
            mSkill.name = configSkill.name;
            mSkill.maxStack = (byte)configSkill.maxStack;
            mSkill.timeUseCoolDown = configSkill.timeUseCoolDown;
            mSkill.timeStackCoolDown = configSkill.timeStackCoolDown;
            mSkill.speed = configSkill.speed;
            mSkill.kineticDamage = (short)configSkill.kineticDamage;
            mSkill.burningDamage = (short)configSkill.burningDamage;
            mSkill.explosiveDamage = (short)configSkill.explosiveDamage;
            mSkill.powerImpact = configSkill.powerImpact;
            mSkill.radiusImpact = configSkill.radiusImpact;
            mSkill.upwardsModifier = configSkill.upwardsModifier;
            mSkill.durationEffect = configSkill.durationEffect;
            mSkill.slowPercent = configSkill.slowPercent;
            mSkill.timeDestroy = configSkill.timeDestroy;
            carProps.gunner.specialSkill.InitSpecialSkill(mSkill);
        }
        else
        {
            Debug.LogError("Error get config special skill in offline scene");
        }
    }

    /// <summary>
    /// A damage pick-up: the gunner's damage rises and the power-up effect shows until duration ends.
    /// </summary>
    protected void BuffDamageByItem(float highDamage, float duration)
    {
        carProps.gunner.OnBuffDamageByItem(highDamage);
        // The effect object is made once, under meshParticle if there is one or else under the
        // particle container, and reused.
        if (carProps.highDamage == null)
        {
            if (carProps.meshParticle != null)
            {
                carProps.highDamage = SGGameObjectUtils.LoadGameObject(carProps.meshParticle.transform, "Prefabs/Effects/Power_Up");
            }
            else
            {
                carProps.highDamage = SGGameObjectUtils.LoadGameObject(carProps.particlesContainer, "Prefabs/Effects/Power_Up");
            }
        }
        if (carProps.meshParticle != null)
        {
            carProps.meshParticle.SetActive(true);
        }
        carProps.highDamage.SetActive(true);
        // Restarting the timer means a new pickup extends the buff instead of ending with the
        // earlier timer.
        CancelInvoke("InvokeDisableBuffDamage");
        Invoke("InvokeDisableBuffDamage", duration);
    }

    /// <summary>
    /// Undoes BuffDamageByItem: resets the gunner's damage and hides both effect objects.
    /// </summary>
    protected void InvokeDisableBuffDamage()
    {
        carProps.gunner.OnResetBuffDamageItem();
        if (carProps.meshParticle != null)
        {
            carProps.meshParticle.SetActive(false);
        }
        if (carProps.highDamage != null)
        {
            carProps.highDamage.SetActive(false);
        }
    }
}
