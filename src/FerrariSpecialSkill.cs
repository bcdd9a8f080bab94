/*
 * Drives a flame-thrower attack whose single bullet object stays attached to the car and is
 * switched on for each use rather than spawned. InitSpecialSkill copies the configured damage,
 * duration and per-instance status effects onto it. OnUse turns it on, and on the first use sets
 * up collision exclusions and the sound; on later uses it re-enables the collider and first child.
 */
using System.Collections.Generic;
using UnityEngine;

public class FerrariSpecialSkill : BaseSpecialSkill
{
	public BaseProjectile bullet;

	private AudioClip voice;

	private bool firstUse = true;

	public float extraDuration { get; set; }

	public override void InitSpecialSkill(SpecialSkillProperties? props)
	{
		base.InitSpecialSkill(props);
		if (transform.root.GetComponent<PlayerControllerNetwork>() != null)
		{
			bullet.OwnerId = transform.root.GetComponent<PlayerControllerNetwork>().unetId;
		}
		if (props.HasValue)
		{
			bullet.kineticDamage = props.Value.kineticDamage;
			bullet.explosiveDamage = props.Value.explosiveDamage;
			bullet.timeDestroy = props.Value.timeDestroy;
			if (bullet.statusEffect != null)
			{
				for (int i = 0; i < bullet.statusEffect.Count; i++)
				{
					// Each effect is cloned before being edited, so the duration, slow and burning
					// values set here apply to this bullet and not to the shared original.
					bullet.statusEffect[i] = Object.Instantiate(bullet.statusEffect[i]);
					bullet.statusEffect[i].duration = props.Value.durationEffect;
					if (bullet.statusEffect[i] is SlowEffect)
					{
						((SlowEffect)bullet.statusEffect[i]).slowValuePercent = props.Value.slowPercent;
					}
					if (bullet.statusEffect[i] is BurningEffect)
					{
						((BurningEffect)bullet.statusEffect[i]).totalDamageBurning = props.Value.burningDamage;
						((BurningEffect)bullet.statusEffect[i]).ownerID = bullet.OwnerId;
					}
				}
			}
			((FlameThrower)bullet).CacheEffects();
		}
		if (transform.root.GetComponent<AIController>() != null)
		{
			bullet.kineticDamage = (short)((float)bullet.kineticDamage * transform.root.GetComponent<AIController>().damagePercent);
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
		// AI-controlled enemy cars put a fixed owner id of 1u on the bullet here, replacing any
		// value set in InitSpecialSkill.
		if (transform.root.GetComponent<BaseController>() != null && transform.root.CompareTag("Enemy"))
		{
			bullet.OwnerId = 1u;
		}
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
	}

	public override bool OnUse(Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
	{
		if (base.OnUse(position, dir, target, listIgnoreCols, isCriticalDamage))
		{
			bullet.gameObject.SetActive(true);
			// First-use setup runs once per skill instance, and extraDuration is read only here:
			// with extraDuration 0.5, a timeDestroy of 3 becomes 4.5.
			if (firstUse)
			{
				bullet.timeDestroy *= 1f + extraDuration;
				if (listIgnoreCols != null)
				{
					for (int i = 0; i < listIgnoreCols.Count; i++)
					{
						if (listIgnoreCols[i].enabled && listIgnoreCols[i].gameObject.activeSelf)
						{
							Physics.IgnoreCollision(bullet.Collider, listIgnoreCols[i]);
						}
					}
				}
				// The flame collider also ignores every map object that has a collider.
				for (int j = 0; j < ManualSingletonMono<MapContainer>.Instance.mapObjects.Length; j++)
				{
					if (ManualSingletonMono<MapContainer>.Instance.mapObjects[j].GetComponent<Collider>() != null)
					{
						Physics.IgnoreCollision(bullet.Collider, ManualSingletonMono<MapContainer>.Instance.mapObjects[j].GetComponent<Collider>());
					}
				}
				// The clip is loaded once by name and kept on the audio source for later uses.
				if (audioSource.clip == null && activeSoundName != string.Empty)
				{
					AudioClip clip = Resources.Load<AudioClip>("Audio/CarSFX/Ferarri/" + activeSoundName);
					if (clip != null)
					{
						audioSource.clip = clip;
					}
				}
				firstUse = false;
			}
			else
			{
				// Later uses re-enable the collider and the first child; the first-use branch does
				// not touch them.
				bullet.Collider.enabled = true;
				bullet.transform.GetChild(0).gameObject.SetActive(true);
			}
			((FlameThrower)bullet).Deactive();
			if (audioSource.clip != null)
			{
				audioSource.Play();
			}
			return true;
		}
		return false;
	}
}
