/*
 * Fires three spider mines from the pooled projectiles, taking damage and status effects from the
 * template bullet. When a controller is present, OnUse spawns the three mines directly through the
 * first FireTriGrenade overload. For a networked local player it instead sends a server command
 * carrying the mine names and rotation, and the second overload builds one mine from a received
 * name. The static incrementIdx is shared by every instance and gives each mine its index.
 */
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

public class HummerSpecialSkill : BaseSpecialSkill
{
	public BaseProjectile bullet;

	/// <summary>
	/// Shared across all instances; in the offline path it resets to 0 once it exceeds 200, so
	/// offline indices stay within 0 to 200.
	/// </summary>
	public static int incrementIdx;

	[HideInInspector]
	public float rateMineDamage;

	private AudioClip voice;

	private short _burningDamage;

	public float extraSpeed { get; set; }

	protected override void Awake()
	{
		base.Awake();
		activeSound = Resources.Load<AudioClip>("Audio/CarSFX/Humvee/" + activeSoundName);

        hitSound = Resources.Load<AudioClip>("Audio/CarSFX/Humvee/" + hitSoundName);
	}

	public override void InitSpecialSkill(SpecialSkillProperties? props)
	{
		base.InitSpecialSkill(props);
		if (props.HasValue)
		{
			bullet.kineticDamage = props.Value.kineticDamage;
			bullet.explosiveDamage = props.Value.explosiveDamage;
			_burningDamage = props.Value.burningDamage;
		}
		if (transform.root.GetComponent<AIController>() != null)
		{
			bullet.kineticDamage = (short)((float)bullet.kineticDamage * transform.root.GetComponent<AIController>().damagePercent);
			bullet.explosiveDamage = (short)((float)bullet.explosiveDamage * transform.root.GetComponent<AIController>().damagePercent);
		}
		// Each status effect is cloned and given this bullet's owner; the burning total uses
		// rateMineDamage as it stands now, e.g. 40 at 0.25 gives 50. The loop expects statusEffect
		// to be non-null.
		for (int i = 0; i < bullet.statusEffect.Count; i++)
		{
			bullet.statusEffect[i] = Object.Instantiate(bullet.statusEffect[i]);
			if (props.HasValue)
			{
				bullet.statusEffect[i].duration = props.Value.durationEffect;
			}
			bullet.statusEffect[i].ownerID = bullet.OwnerId;
			if (bullet.statusEffect[i] is BurningEffect)
			{
				((BurningEffect)bullet.statusEffect[i]).totalDamageBurning = (short)((float)_burningDamage * (1f + rateMineDamage));
			}
		}
	}

	public override void BuffDamageSpecialSkill(float _buffPercent)
	{
		base.BuffDamageSpecialSkill(_buffPercent);
		// Buffs accumulate here: two calls with 0.1 leave 0.2.
		bullet.rateItemBuffDamage += _buffPercent;
	}

	public override void Start()
	{
		base.Start();
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
	}

	public override bool OnUse(Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
	{
		if (base.OnUse(position, dir, target, listIgnoreCols, isCriticalDamage))
		{
			if (controller != null)
			{
				FireTriGrenade(position, dir, target, listIgnoreCols);
			}
			else if (pNet != null && pNet.isLocalPlayer)
			{
				// Reserves three consecutive indices for the volley, e.g. 5_6_7, then advances the
				// shared counter by three; this path does not reset at 200.
				string mSpiderMine = incrementIdx + "_" + (incrementIdx + 1) + "_" + (incrementIdx + 2);
				pNet.GetComponent<PlayerSkillCommands>().CallCmdFireSpiderMine(mSpiderMine, pNet.unetId, position, DataCompression.WriteCompressedRotation(dir));
				incrementIdx += 3;
			}
			return true;
		}
		return false;
	}

	public void FireTriGrenade(Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null)
	{
		for (int i = 0; i < 3; i++)
		{
			SpawnPool pool = PoolManager.Pools[DefinedPoolName.PROJECTILES];
			Transform ins = pool.Spawn(projectileName);
			SpiderMine spider = ins.GetComponent<SpiderMine>();
			if (transform.root.GetComponent<PlayerControllerNetwork>() != null)
			{
				spider.isOnline = true;
			}
			else
			{
				spider.isOnline = false;
			}
			spider.OwnerId = ownerId;
			incrementIdx++;
			// The counter advances before it is used, so the mine after index 200 gets index 0.
			if (incrementIdx > 200)
			{
				incrementIdx = 0;
			}
			spider.idxId = incrementIdx;
			spider.name = "SpiderMine_" + ownerId + "_" + incrementIdx;
			// rateMineDamage is a fraction added on top: 80 kinetic damage at 0.25 gives 100.
			spider.kineticDamage = (short)((float)bullet.kineticDamage + (float)bullet.kineticDamage * rateMineDamage);
			spider.explosiveDamage = (short)((float)bullet.explosiveDamage + (float)bullet.explosiveDamage * rateMineDamage);
			spider.speed = bullet.speed * (1f + extraSpeed);
			if (bullet.statusEffect != null)
			{
				// The mine's list is rebuilt from the template's effect objects, which are added
				// by reference, so the burning value written below also lands on the template's
				// effect.
				spider.statusEffect.Clear();
				for (int j = 0; j < bullet.statusEffect.Count; j++)
				{
					spider.statusEffect.Add(bullet.statusEffect[j]);
					if (spider.statusEffect[j] is BurningEffect)
					{
						((BurningEffect)spider.statusEffect[j]).totalDamageBurning = (short)((float)_burningDamage + (float)_burningDamage * rateMineDamage);
					}
				}
			}
			if (listIgnoreCols != null)
			{
				spider.GetComponent<Collider>().enabled = true;
				for (int k = 0; k < listIgnoreCols.Count; k++)
				{
					if (listIgnoreCols[k].enabled && listIgnoreCols[k].gameObject.activeSelf)
					{
						Physics.IgnoreCollision(spider.GetComponent<Collider>(), listIgnoreCols[k]);
					}
				}
			}
			spider.Target = null;
			spider.transform.position = trans.position;
			spider.idxGrenade = (byte)i;
			spider.transform.rotation = trans.rotation;
			spider.DoAfterFire();
			// Plays the launch sound once per volley, on the first mine only.
			if (i == 0)
			{
				CustomMusicController.instance.Play3DSFX(activeSound, trans.position, 0f, false, CustomMusicController.VOLUME_SFX);
			}
		}
	}

	public void FireTriGrenade(Vector3 position, Vector3 rot, string nameSpiderMine)
	{
		// The name is split on underscores, with part 2 becoming idxId and part 3 the grenade
		// index, so the name must have at least four parts or indexing throws.
		string[] nameParts = nameSpiderMine.Split('_');
		SpawnPool pool = PoolManager.Pools[DefinedPoolName.PROJECTILES];
		Transform ins = pool.Spawn(projectileName);
		SpiderMine spider = ins.GetComponent<SpiderMine>();
		if (transform.root.GetComponent<PlayerControllerNetwork>() != null)
		{
			spider.isOnline = true;
		}
		else
		{
			spider.isOnline = false;
		}
		spider.OwnerId = ownerId;
		spider.idxId = int.Parse(nameParts[2]);
		spider.name = nameParts[0] + "_" + nameParts[1] + "_" + nameParts[2];
		spider.kineticDamage = (short)((float)bullet.kineticDamage * (1f + rateMineDamage));
		spider.explosiveDamage = (short)((float)bullet.explosiveDamage * (1f + rateMineDamage));
		if (bullet.statusEffect != null)
		{
			spider.statusEffect.Clear();
			for (int j = 0; j < bullet.statusEffect.Count; j++)
			{
				spider.statusEffect.Add(bullet.statusEffect[j]);
				if (spider.statusEffect[j] is BurningEffect)
				{
					((BurningEffect)spider.statusEffect[j]).totalDamageBurning = (short)((float)_burningDamage + (float)_burningDamage * rateMineDamage);
				}
			}
		}
		// Collision exclusions come from the networked player's car properties, since this
		// overload receives no list.
		if (pNet != null && pNet.carProps.listIgnoreCol != null)
		{
			spider.GetComponent<Collider>().enabled = true;
			for (int i = 0; i < pNet.carProps.listIgnoreCol.Count; i++)
			{
				if (pNet.carProps.listIgnoreCol[i].enabled && pNet.carProps.listIgnoreCol[i].gameObject.activeSelf)
				{
					Physics.IgnoreCollision(spider.GetComponent<Collider>(), pNet.carProps.listIgnoreCol[i]);
				}
			}
		}
		spider.Target = null;
		spider.transform.position = trans.position;
		spider.idxGrenade = int.Parse(nameParts[3]);
		spider.transform.rotation = Quaternion.Euler(rot);
		spider.DoAfterFire();
		// As in the offline path, only the mine with grenade index 0 plays the launch sound.
		if (spider.idxGrenade == 0)
		{
			CustomMusicController.instance.Play3DSFX(activeSound, trans.position, 0f, false, CustomMusicController.VOLUME_SFX);
		}
	}
}
