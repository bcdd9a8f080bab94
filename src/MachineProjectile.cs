/*
 * Runs a machine-gun bullet: it gets a prefixed fire sound, is pushed forward by speed when fired,
 * and turns each physics step to face along the path it has travelled. On a hit it plays a sound
 * for some targets, spawns a pooled hit effect and returns itself to the projectile pool.
 */
using UnityEngine;
using PathologicalGames;

public class MachineProjectile :BaseProjectile
{
	public float percentDamage = 0f;

    protected override void Awake()
    {
        // The folder prefix is added before base.Awake runs, so anything the base Awake does with
        // the sound name sees the prefixed name.
        fireSoundName = "Machine Gun/" + fireSoundName;
        base.Awake();
    }

    public override void DoAfterFire()
	{
		base.DoAfterFire();
		rigid.AddForce(trans.forward*speed);

		OnDestroyBullet();
	}

	protected override void DoBulletFixedUpdate ()
	{
		base.DoBulletFixedUpdate ();

		// The heading is taken from the whole path since _startPos, not from the rigidbody
		// velocity, so the bullet faces the line it has travelled.
		Vector3 direction = (trans.position - _startPos).normalized;

		// On the first steps the bullet may still sit at _startPos, and LookRotation is not given
		// a zero vector.
		if(direction != Vector3.zero)
		{
			trans.rotation = Quaternion.LookRotation(direction);
		}
	}

	protected override void OnDoCollisionEnter (Collision coll)
	{
        if (coll.transform.CompareTag("Enemy") ||
            coll.transform.CompareTag("Player"))
        {
            if (hitSound != null)
                CustomMusicController.instance.Play3DSFX(hitSound, trans.position, 0f, false, CustomMusicController.VOLUME_SFX * 1f);
        }
        
        Transform effect = PoolManager.Pools[DefinedPoolName.COLLIDE_HIT].Spawn(collideBulletFx.name);
        // The effect is placed one unit ahead of the bullet along its forward axis, not at the
        // contact point.
        effect.position = trans.position + trans.forward;

		StopAllCoroutines();

		SpawnPool sp = PoolManager.Pools[DefinedPoolName.PROJECTILES];
		sp.Despawn(trans);

	}

}
