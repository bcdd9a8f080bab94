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
			if (bullet is IceProjectile)
			{
				((IceProjectile)bullet).stunDuration = props.Value.durationEffect;
				((IceProjectile)bullet).radiusImpact = props.Value.radiusImpact;
			}
		}
		if (transform.root.GetComponent<AIController>() != null)
		{
			bullet.kineticDamage = (short)((float)(int)bullet.kineticDamage * transform.root.GetComponent<AIController>().damagePercent);
			bullet.explosiveDamage = (short)((float)(int)bullet.explosiveDamage * transform.root.GetComponent<AIController>().damagePercent);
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
		CustomMusicController instance = CustomMusicController.instance;
		float vOLUME_SFX = CustomMusicController.VOLUME_SFX;
		instance.Play3DSFX(activeSound, bullet.transform.position, 0f, false, vOLUME_SFX);
		IceProjectile b = PoolManager.Pools[DefinedPoolName.PROJECTILES].Spawn(projectileName).GetComponent<IceProjectile>();
		b.projectileName = projectileName;
		b.OwnerId = ownerId;
		b.kineticDamage = bullet.kineticDamage;
		b.explosiveDamage = bullet.explosiveDamage;
		b.timeDestroy = bullet.timeDestroy;
		b.transform.position = position;
		b.transform.rotation = transform.root.rotation;
		b.stunDuration = ((IceProjectile)bullet).stunDuration * (1f + extraDuration);
		b.radiusImpact = ((IceProjectile)bullet).radiusImpact;
		b.rateItemBuffDamage = bullet.rateItemBuffDamage;
		if (listIgnoreCols != null)
		{
			b.GetComponent<Collider>().enabled = true;
			for (int i = 0; i < listIgnoreCols.Count; i++)
			{
				if (listIgnoreCols[i].enabled && listIgnoreCols[i].gameObject.activeSelf)
				{
					Physics.IgnoreCollision(b.GetComponent<Collider>(), listIgnoreCols[i]);
				}
			}
		}
		if (target != null)
		{
			b.Target = target;
		}
		else
		{
			b.Target = null;
		}
		b.DoAfterFire();
	}
}
