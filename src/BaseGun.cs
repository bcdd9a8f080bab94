/*
 * Fires projectiles taken from a shared pool, copying the template bullet's damage, impact, homing
 * and status-effect settings onto each one. A caller calls OnUpdate each frame to count down the
 * muzzle and bullet timers, then calls Fire, which spawns a projectile only when ammo remains and
 * the bullet timer has run out. Each shot spends one ammo, restarts the bullet timer and raises
 * OnFired before the projectile's DoAfterFire. OwnerId is stamped onto every later projectile and
 * its status effects.
 */
using UnityEngine;
using PathologicalGames;
using System.Collections.Generic;

public class BaseGun : MonoBehaviour
{
    [SerializeField]
    protected float timeCoolDownMuzzle;
	[SerializeField]
	protected float timeCoolDownBullet;

    public delegate void OnFiredEvent(BaseProjectile bullet);
    public delegate void OnChangedIdDelegate(uint id);

    public event OnFiredEvent OnFired;
    public event OnChangedIdDelegate OnChangedIdEvent;

    public ushort maxAmmo = 50000;
	protected ushort currentAmmo = 50000;

	public string gunPrefab;
    public string iconName;
	public string projectileName;
    public BaseProjectile bullet;
    public GameObject muzzle;

	protected bool isFirstFire = true;

    [HideInInspector]
    public GameObject rootOwnerObj;

    /// <summary>
    /// Running countdowns, where zero or below means ready; Fire resets the bullet one to
    /// timeCoolDownBullet.
    /// </summary>
    protected float m_timeCoolDownMuzzle;
    protected float m_timeCoolDownBullet;
    protected Transform trans;
    protected uint ownerId;
	
	[SerializeField]
	protected bool isGrenadeType;

    public GunnerController gunner { get; set; }

    public float rateLastShotDamage;
    public float ratePiercingDamage;
	#region Method Set value Timer
	
	public void SetTimeCoolDownMuzzle(float _value){
		timeCoolDownMuzzle = _value;
	}
	public void SetTimeCoolDownBullet(float _value){
		timeCoolDownBullet = _value;
	}
    #endregion

    #region Properties

    public ushort CurrentAmmo
    {
        get { return currentAmmo; }

        set { currentAmmo = value; }
    }

    /// <summary>
    /// Fraction of the bullet cooldown still left: 1 just after a shot, 0 when ready, and below
    /// zero afterwards because OnUpdate keeps subtracting.
    /// </summary>
    public float GetGunCoolDown
    {
        get { return (m_timeCoolDownBullet / timeCoolDownBullet); }
    }

    public uint OwnerId
    {
        get { return ownerId; }
        set 
        { 
            ownerId = value;
            // Listeners are told on every assignment, even when the id has not changed.
            if(OnChangedIdEvent != null) OnChangedIdEvent(value);
        }
    }
    #endregion

    protected virtual void Awake()
    {
        trans = transform;
    }
    public virtual void InitGun()
    {
    }

    /// <summary>
    /// The timers only go down here, so unless this is called every frame, Fire never becomes ready
    /// again.
    /// </summary>
    public virtual void OnUpdate()
    {
        m_timeCoolDownMuzzle -= Time.deltaTime;
        m_timeCoolDownBullet -= Time.deltaTime;
    }

    public virtual bool Fire(Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
    {
        if (currentAmmo <= 0)
            return false;

        // The muzzle runs on its own timer and is shown even when no bullet is spawned below.
        if (m_timeCoolDownMuzzle <= 0f && muzzle != null)
        {
            muzzle.SetActive(true);
            m_timeCoolDownMuzzle = timeCoolDownMuzzle;
        }

        if (m_timeCoolDownBullet <= 0f && bullet != null)
        {
            BaseProjectile newBullet = PoolManager.Pools[DefinedPoolName.PROJECTILES].Spawn(projectileName).GetComponent<BaseProjectile>();
            newBullet.OwnerId = ownerId;
            newBullet.speed = bullet.speed;
            newBullet.IsFollowTarget = bullet.IsFollowTarget;
            float criticalFactor = isCriticalDamage ? bullet.CriticalDamage : 0.0f;
            newBullet.kineticDamage = bullet.kineticDamage;
            newBullet.explosiveDamage = bullet.explosiveDamage;
            // The rates are added together and then scale the base damage. For example, kinetic 10
            // and explosive 5 with a critical rate of 0.5, a piercing rate of 0.1 and all other
            // rates 0 give 15 × 0.6 = 9 extra damage; the cast to short drops any fraction.
            float sumRateDmg = criticalFactor + ratePiercingDamage + rateLastShotDamage + bullet.RateDamage + bullet.rateItemBuffDamage;
            newBullet.totalExtraDamage = (short)((bullet.kineticDamage + bullet.explosiveDamage) * sumRateDmg);
            newBullet.powerImpact = bullet.powerImpact;
            newBullet.radiusImpact = bullet.radiusImpact;
            newBullet.upwardsModifier = bullet.upwardsModifier;
            newBullet.rateBurningDamage = bullet.rateBurningDamage;
            newBullet.rateSneakDamage = bullet.rateSneakDamage;
            newBullet.opportunistDamage = bullet.opportunistDamage;
            newBullet.isSneakDamage = false;
			
			if (bullet.mercilessSkill.HasValue)
			{
				newBullet.mercilessSkill = bullet.mercilessSkill;
			}
			else
			{
				newBullet.mercilessSkill = null;
			}
			
			InitSpecificProjectile(newBullet);
            newBullet.gameObject.SetActive(true);

			// A pooled collider may come back disabled, so it is re-enabled before it is set to
			// ignore the given colliders that are active; MachineProjectile is skipped.
			if (!(newBullet is MachineProjectile) && newBullet.Collider != null)
			{
				if(!newBullet.Collider.enabled)
					newBullet.Collider.enabled = true;
				
				if(listIgnoreCols != null)
				{
					for (int i = 0; i < listIgnoreCols.Count;i++)
					{
						if(listIgnoreCols[i].enabled && listIgnoreCols[i].gameObject.activeSelf)
							Physics.IgnoreCollision(newBullet.Collider, listIgnoreCols[i]);
					}
				}
			}
			if (bullet.statusEffect != null) {
				// Cleared first because a pooled projectile still holds the list from its previous
				// use.
				newBullet.statusEffect.Clear();
				for (int i = 0; i < bullet.statusEffect.Count; i++) {
					newBullet.statusEffect.Add(bullet.statusEffect [i]);
					newBullet.statusEffect [i].ownerID = this.ownerId;
				}
			}
            if (target != null)
            {
                // The root of the target's hierarchy is stored, not the transform that was passed
                // in.
                newBullet.Target = target.root;
            }
			else
			{
				newBullet.Target = null;
			}
            newBullet.transform.position = position;
			newBullet.transform.rotation = dir;

            if (newBullet.IsLocalTransform)
            {
                newBullet.transform.SetParent(trans);
            }
            
            // Ammo is at least 1 here, because the check at the top returns on 0, so this never
            // wraps.
            currentAmmo--;
            m_timeCoolDownBullet = timeCoolDownBullet;

            if (OnFired != null) OnFired(newBullet);
            newBullet.DoAfterFire();
            return true;
        }
        return false;
    }

	protected virtual void InitSpecificProjectile(BaseProjectile projectile)
	{
		
	}

	public virtual void CancelFire()
	{

	}
	#region Is
    public virtual bool isCanFire()
    {
        return m_timeCoolDownBullet <= 0f && currentAmmo > 0;
    }

	#endregion

    public void RefillAmmo(ushort amount)
    {
        // The sum is computed as an int, so the ushort never overflows: 49990 plus 20 is clamped
        // to a maxAmmo of 50000.
        currentAmmo = (ushort)Mathf.Clamp(currentAmmo + amount, 0, maxAmmo);
    }

    public void RestoreCooldown()
    {
        // Lets the next Fire spawn a projectile at once, as long as ammo remains.
        m_timeCoolDownBullet = 0f;
    }

    public bool isOutOfAmmo()
    {
        return currentAmmo <= 0;
    }
}
