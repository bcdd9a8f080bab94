/*
 * Fires a timed volley of homing projectiles, one from each child mount under parentMissileTrans,
 * and hides each mount as its projectile leaves. The template bullet holds the configured stats,
 * and each volley copies them onto pooled projectiles with damage bonuses applied. Mounts reappear
 * in OnUpdate once the cooldown has run out, and all are hidden when the car dies.
 */
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

public class BusSpecialGun : BaseSpecialSkill
{
	private Transform[] listMissileTrans;

	public Transform parentMissileTrans;

	public BaseProjectile bullet;

	private AudioClip voice;

	public float extraDamage { get; set; }

	protected override void Awake()
	{
		base.Awake();
		// Caches the mount transforms once; the volley fires one projectile per child, so the
		// child count sets the volley size.
		listMissileTrans = new Transform[parentMissileTrans.childCount];
		for (int i = 0; i < parentMissileTrans.childCount; i++)
		{
			listMissileTrans[i] = parentMissileTrans.GetChild(i);
		}
	}

	public override void InitSpecialSkill(SpecialSkillProperties? props)
	{
		base.InitSpecialSkill(props);
		if (props.HasValue)
		{
			bullet.speed = props.Value.speed;
			bullet.kineticDamage = props.Value.kineticDamage;
			bullet.explosiveDamage = props.Value.explosiveDamage;
			bullet.timeDestroy = props.Value.timeDestroy;
		}
		bullet.OwnerId = ownerId;
		if (transform.root.GetComponent<AIController>() != null)
		{
			bullet.kineticDamage = (short)(bullet.kineticDamage * transform.root.GetComponent<AIController>().damagePercent);
			bullet.explosiveDamage = (short)(bullet.explosiveDamage * transform.root.GetComponent<AIController>().damagePercent);
		}
		if (rootCarEvent != null)
		{
			// Subscribed inside InitSpecialSkill, so each call adds the handler again.
			rootCarEvent.OnDieEvent += HandleOnDieEvent;
		}
	}

	public override void BuffDamageSpecialSkill(float _buffPercent)
	{
		base.BuffDamageSpecialSkill(_buffPercent);
		bullet.rateItemBuffDamage = _buffPercent;
	}

	public override void Start()
	{
		base.Start();
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
		// Runs on every update while the cooldown is at or below zero, re-showing mounts hidden by
		// the last volley.
		if (m_timeUseCoolDown <= 0f)
		{
			for (int i = 0; i < listMissileTrans.Length; i++)
			{
				listMissileTrans[i].gameObject.SetActive(true);
			}
		}
	}

	public override bool OnUse(Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
	{
		if (base.OnUse(position, dir, target, listIgnoreCols))
		{
			StartCoroutine(FireBusSpecialGun_Coroutine(position, dir, target, listIgnoreCols, isCriticalDamage));
			return true;
		}
		return false;
	}

	private IEnumerator FireBusSpecialGun_Coroutine(Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
	{
		// One cached delay gives 0.2 seconds between shots; with four mounts the last shot leaves
		// about 0.6 seconds after the first.
		WaitForSeconds delay = new WaitForSeconds(0.2f);
		for (int i = 0; i < listMissileTrans.Length; i++)
		{
			BaseProjectile b = PoolManager.Pools[DefinedPoolName.PROJECTILES].Spawn(projectileName).GetComponent<BaseProjectile>();
			b.OwnerId = ownerId;
			b.IsFollowTarget = true;
			b.timeDestroy = bullet.timeDestroy;
			b.RateDamage = bullet.RateDamage;
			float _totalExtraRateDamage = bullet.RateDamage + bullet.rateItemBuffDamage;
			// Kinetic damage folds all bonus rates into one multiplier: 50 with extraDamage 0.1,
			// RateDamage 0.2 and item buff 0.3 gives 50*1.6 = 80; explosive damage uses only
			// extraDamage.
			b.kineticDamage = (short)((float)bullet.kineticDamage * (1f + extraDamage + _totalExtraRateDamage));
			b.explosiveDamage = (short)((float)bullet.explosiveDamage + (float)bullet.explosiveDamage * extraDamage);
			b.speed = bullet.speed;
			b.gameObject.SetActive(true);
			if (listIgnoreCols != null)
			{
				b.GetComponent<Collider>().enabled = true;
				for (int k = 0; k < listIgnoreCols.Count; k++)
				{
					if (listIgnoreCols[k].enabled && listIgnoreCols[k].gameObject.activeSelf)
					{
						Physics.IgnoreCollision(b.GetComponent<Collider>(), listIgnoreCols[k]);
					}
				}
			}
			if (target != null)
			{
				// Homing is set on the target's root object, while the initial facing looks at the
				// given transform itself.
				b.Target = target.root;
			}
			else
			{
				b.Target = null;
			}
			b.transform.position = listMissileTrans[i].position;
			if (target != null)
			{
				b.transform.LookAt(target.position);
			}
			else
			{
				b.transform.rotation = dir;
			}
			b.DoAfterFire();
			// Hiding the mount marks that missile as spent until the cooldown resets.
			listMissileTrans[i].gameObject.SetActive(false);
			yield return delay;
		}
	}

	private void HandleOnDieEvent()
	{
		parentMissileTrans.gameObject.SetActive(false);
	}
}
