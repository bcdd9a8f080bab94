/*
 * Fires a single pooled ice projectile that stuns in a radius, copying its stats from a template
 * bullet configured in InitSpecialSkill. Start loads the fire and hit clips by name. OnUse hands
 * those clips to the template when its audio source has no clip, and FireIceCream spawns and aims
 * the projectile.
 */
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

public class IceCreamSpecialSkill : BaseSpecialSkill
{
	public BaseProjectile bullet;

	private AudioClip voice;

	public float extraDuration { get; set; }

	public override void Start()
	{
		base.Start();
		activeSound= Resources.Load<AudioClip>("Audio/CarSFX/Icecream/" + activeSoundName);
		hitSound = Resources.Load<AudioClip>("Audio/CarSFX/Icecream/" + hitSoundName);
	}

	public override void InitSpecialSkill(SpecialSkillProperties? props)
	{
		base.InitSpecialSkill(props);
		if (props.HasValue)
		{
			bullet.kineticDamage = props.Value.kineticDamage;
			bullet.explosiveDamage = props.Value.explosiveDamage;
			bullet.timeDestroy = props.Value.timeDestroy;
			// Stun duration and radius are set only when the template is an IceProjectile;
			// FireIceCream also casts the template to that type, so it must be one.
			if (bullet is IceProjectile)
			{
				((IceProjectile)bullet).stunDuration = props.Value.durationEffect;
				((IceProjectile)bullet).radiusImpact = props.Value.radiusImpact;
			}
		}
		if (transform.root.GetComponent<AIController>() != null)
		{
			bullet.kineticDamage = (short)((float)bullet.kineticDamage * transform.root.GetComponent<AIController>().damagePercent);
			bullet.explosiveDamage = (short)((float)bullet.explosiveDamage * transform.root.GetComponent<AIController>().damagePercent);
		}
	}

	public override void BuffDamageSpecialSkill(float _buffPercent)
	{
		base.BuffDamageSpecialSkill(_buffPercent);
		bullet.rateItemBuffDamage = _buffPercent;
	}

	public override bool OnUse(Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
	{
		if (base.OnUse(position, dir, target, listIgnoreCols, isCriticalDamage))
		{
            // The sounds are handed to the template only while its audio source has no clip.
            if (bullet.GetComponent<AudioSource>().clip == null)
            {
                bullet.fireSound = activeSound;
                bullet.hitSound = hitSound;
            }
            FireIceCream(position, dir, target, listIgnoreCols);
			return true;
		}
		return false;
	}

	private void FireIceCream(Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null)
	{
		CustomMusicController.instance.Play3DSFX(activeSound, bullet.transform.position, 0f, false, CustomMusicController.VOLUME_SFX);
		IceProjectile iceProjectile = PoolManager.Pools[DefinedPoolName.PROJECTILES].Spawn(projectileName).GetComponent<IceProjectile>();
		iceProjectile.projectileName = projectileName;
		iceProjectile.OwnerId = ownerId;
		iceProjectile.kineticDamage = bullet.kineticDamage;
		iceProjectile.explosiveDamage = bullet.explosiveDamage;
		iceProjectile.timeDestroy = bullet.timeDestroy;
		iceProjectile.transform.position = position;
		// Facing follows the car root rather than dir, so the projectile leaves along the car's
		// heading.
		iceProjectile.transform.rotation = transform.root.rotation;
		// The duration bonus is a fraction: stun 2 with extraDuration 0.5 gives 3 seconds, while
		// the radius is copied unscaled.
		iceProjectile.stunDuration = ((IceProjectile)bullet).stunDuration * (1f + extraDuration);
		iceProjectile.radiusImpact = ((IceProjectile)bullet).radiusImpact;
		iceProjectile.rateItemBuffDamage = bullet.rateItemBuffDamage;
		if (listIgnoreCols != null)
		{
			iceProjectile.GetComponent<Collider>().enabled = true;
			for (int i = 0; i < listIgnoreCols.Count; i++)
			{
				if (listIgnoreCols[i].enabled && listIgnoreCols[i].gameObject.activeSelf)
				{
					Physics.IgnoreCollision(iceProjectile.GetComponent<Collider>(), listIgnoreCols[i]);
				}
			}
		}
		// Target is passed as given, not its root, and a missing target is written as null
		// explicitly, so the projectile gets no target from an earlier setting.
		if (target != null)
		{
			iceProjectile.Target = target;
		}
		else
		{
			iceProjectile.Target = null;
		}
		iceProjectile.DoAfterFire();
	}
}
