/*
 * Pooled homing missile. DoAfterFire resets it for a new shot, caches whichever controller the
 * target has, and starts a lifetime timer. DoBulletUpdate spins the missile and steers it toward
 * the centre of the target's collider while that target is alive. A collision stops the steering,
 * spawns a hit effect, hides the visuals and swaps the lifetime timer for a one-second one, after
 * which Destroy_Coroutine returns the missile to the projectile pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using PathologicalGames;

public class HomingMissileProjectile : BaseProjectile {

	[SerializeField]
	private TrailRenderer trailRenderer;
	[SerializeField]
	private ParticleSystem tail;
	private Transform body;

	[SerializeField]
	private float m_rotProjectile = 20f;

	private PlayerControllerNetwork refPlayerOnline;
	private BaseController refPlayer;
	private Collider targetCollider;
	/// <summary>
	/// Set on impact so steering stops while the hidden missile waits to despawn.
	/// </summary>
	private bool isDestroyed;
	/// <summary>
	/// Handle kept so an impact can cancel the lifetime timer started at fire time.
	/// </summary>
	private IEnumerator<float> destroyCoroutine;

	protected override void Awake(){
		base.Awake();

		hitSound = Resources.Load<AudioClip>(hitSoundName);
		fireSound = Resources.Load<AudioClip>(fireSoundName);
	}

	public override void DoAfterFire(){

		// Velocity is cleared first so speed left over from the missile's last pooled use does not
		// add to the new launch force.
		rigid.velocity = Vector3.zero;
		base.DoAfterFire();

		if(target == null){
			rigid.AddForce(trans.forward * speed);
		}
		else {
			refPlayer = null;
			refPlayerOnline = null;
			if(target.root.GetComponent<BaseController>() != null){
				refPlayer = target.root.GetComponent<BaseController>();
			}else if(target.root.GetComponent<PlayerControllerNetwork>() != null){
				refPlayerOnline = target.root.GetComponent<PlayerControllerNetwork>();
			}

			// The target's collider is stored once and aimed at for the whole flight.
			targetCollider = target.root.GetComponent<CarProperties>().refColliders;
		}
		isDestroyed = false;
		if(body == null)body = trans.FindChild("body");
		// Body, trail and tail are switched back on here because an impact hides them and the
		// pooled object is reused.
		body.GetComponent<MeshRenderer>().enabled = true;
		if(trailRenderer != null)
			trailRenderer.gameObject.SetActive(true);
		if(tail != null)
			tail.gameObject.SetActive(true);
		destroyCoroutine = Timing.RunCoroutine(Destroy_Coroutine(timeDestroy));
	}

	protected override void DoBulletUpdate()
	{
		base.DoBulletUpdate();
		// Spins 300 degrees per second around its own forward axis.
		trans.RotateAround(trans.position, trans.rotation * Vector3.forward, 300f * Time.deltaTime);
		if(isFollowTarget && target != null && !isDestroyed){
			if((refPlayer != null && !refPlayer.carProps.IsDie) ||
				(refPlayerOnline != null && !refPlayerOnline.carProps.IsDie)){
				
				// Moves speed/6 units per second; with m_rotProjectile 20 the Slerp covers about a
				// third of the remaining turn per frame at 60 fps.
				trans.Translate(Vector3.forward * Time.deltaTime * (speed/6f));
				Vector3 ennPos = targetCollider.bounds.center;
				Quaternion look = Quaternion.LookRotation(ennPos - trans.position);
				trans.rotation = Quaternion.Slerp(trans.rotation, look, Time.deltaTime * m_rotProjectile);

			}else{
				// Once the target is dead the missile stops homing and is pushed straight ahead by
				// force.
				rigid.AddForce(trans.forward * speed);
			}
		}
	}

	protected override void OnDoCollisionEnter(Collision coll){
		base.OnDoCollisionEnter(coll);
		isDestroyed = true;
		SpawnPool sp = PoolManager.Pools[DefinedPoolName.COLLIDE_HIT];
		Transform t = sp.Spawn(collideBulletFx.name);
		t.position = trans.position;

		if(body == null)body = trans.FindChild("body");
		body.GetComponent<MeshRenderer>().enabled = false;
		if(trailRenderer != null)
			trailRenderer.gameObject.SetActive(false);
		if(tail != null)
			tail.gameObject.SetActive(false);
		StopAllCoroutines();
		Timing.KillCoroutine(destroyCoroutine);
		// The one-second timer lets the hit effect play before the missile goes back to the pool.
		destroyCoroutine = Timing.RunCoroutine(Destroy_Coroutine(1f));
	}

	private IEnumerator<float> Destroy_Coroutine(float _timeDestroy){
		yield return Timing.WaitForSeconds(_timeDestroy);
		SpawnPool sp = PoolManager.Pools[DefinedPoolName.PROJECTILES];
		sp.StopAllCoroutines();
		sp.Despawn(trans);
		// Target is cleared so a reused missile does not inherit it.
		target = null;
	}

}
