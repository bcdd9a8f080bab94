/*
 * Tesla grenade special skill. The bullet field acts as a template: InitSpecialSkill copies
 * damage, lifetime and stun duration into it from the props and scales damage for AI owners. Each
 * OnUse that passes the base check spawns a pooled TeslaProjectile by projectileName. The clone
 * gets the owner, the template's damage, the given pose, a scaled stun duration, collision ignores
 * and an optional target, and then DoAfterFire launches it.
 */
using UnityEngine;
using PathologicalGames;

public class TeslaSpecialGun : BaseSpecialSkill
{
	public BaseProjectile 	bullet;
	public float extraStunDuration{ get; set; }

	public override void InitSpecialSkill(SpecialSkillProperties? props)
	{
		base.InitSpecialSkill (props);

		if (props != null) {
			bullet.kineticDamage 		= props.Value.kineticDamage;
			bullet.explosiveDamage 		= props.Value.explosiveDamage;
			bullet.timeDestroy 			= props.Value.timeDestroy;
			if (bullet is TeslaProjectile) {
				(bullet as TeslaProjectile).stunDuration = props.Value.durationEffect;
			}
		}
		if (transform.root.GetComponent<AIController> () != null) {
			// Both damage types are scaled by the AI's damagePercent and truncated to short.
			bullet.kineticDamage = (short)(bullet.kineticDamage * transform.root.GetComponent<AIController> ().damagePercent);
			bullet.explosiveDamage = (short)(bullet.explosiveDamage * transform.root.GetComponent<AIController> ().damagePercent);
		}
	}
	public override void BuffDamageSpecialSkill(float _buffPercent)
	{
		base.BuffDamageSpecialSkill (_buffPercent);
		// The buff is stored on the template as a rate rather than folded into the damage values.
		bullet.rateItemBuffDamage = _buffPercent;
	}

	public override bool OnUse (Vector3 position, Quaternion dir, Transform target, System.Collections.Generic.List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
	{
		if(base.OnUse(position, dir, target, listIgnoreCols, isCriticalDamage))
		{
			FireTeslaGrenade(position, dir, target, listIgnoreCols);
			return true;
		}
		return false;
	}

	void FireTeslaGrenade(Vector3 position, Quaternion dir, Transform target, System.Collections.Generic.List<Collider> listIgnoreCols = null)
	{
		SpawnPool pool = PoolManager.Pools[DefinedPoolName.PROJECTILES];
		TeslaProjectile _clone = pool.Spawn (projectileName).GetComponent<TeslaProjectile> ();
		_clone.projectileName = projectileName;
		_clone.OwnerId = ownerId;
		_clone.kineticDamage = bullet.kineticDamage;
		_clone.explosiveDamage = bullet.explosiveDamage;
		_clone.transform.position = position;
		_clone.transform.rotation = dir;
		// Stun scaling: a template stun of 2 with extraStunDuration 0.5 gives 3 seconds.
		_clone.stunDuration = (bullet as TeslaProjectile).stunDuration * (1 + extraStunDuration);
		if(listIgnoreCols != null)
		{
			// Pooled clones are reused, so the collider is re-enabled and the ignore list applied
			// on each spawn. Disabled or inactive colliders are skipped.
			_clone.GetComponent<Collider>().enabled = true;
			for(int i = 0; i < listIgnoreCols.Count; i++)
			{
				if(!listIgnoreCols[i].enabled || !listIgnoreCols[i].gameObject.activeSelf) continue;
				Physics.IgnoreCollision(_clone.GetComponent<Collider>(), listIgnoreCols[i]);
			}
		}

		// The target is set explicitly to null as well, so a reused clone does not keep a previous
		// target.
		if(target != null)
		{
			_clone.Target = target;
		}
		else
		{
			_clone.Target = null;
		}
		// Called after every field is set, so the launch sees the final values.
		_clone.DoAfterFire();
	}
}
