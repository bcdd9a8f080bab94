/*
 * Runs a spinning napalm missile. Firing aims it at the target's collider centre when there is
 * one, pushes it forward, turns its mesh, trail and tail back on and starts a lifetime timer. Each
 * frame it rolls about its forward axis. On impact it spawns a pooled effect, hides itself, turns
 * off its collider and despawns a second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using MovementEffects;
using Timing = MovementEffects.Timing;

public class NapalmMissileProjectile : BaseProjectile
{
    [SerializeField]
    private TrailRenderer trailRenderer;
    [SerializeField]
    private ParticleSystem tail;

    [SerializeField]
    private float m_rotProjectile = 5;
    private Transform body;
    private MeshRenderer bodyMesh;

    private PlayerControllerNetwork refPlayerOnline;
    private BaseController refPlayer;

    private Collider targetCollider;
	private bool isDestroyed;
	private IEnumerator<float> destroyCoroutine;

	public override void DoAfterFire()
	{
        base.DoAfterFire();

        if (target == null)
        {
            rigid.AddForce(trans.forward * speed);
        }
        else
        {
            // The aim point is the centre of the target car's reference collider bounds, not the
            // target transform's position.
            targetCollider = target.root.GetComponent<CarProperties>().refColliders;
            trans.LookAt(targetCollider.bounds.center);
            rigid.AddForce(trans.forward * speed);
        }

    	isDestroyed = false;

        // The body and its renderer are found lazily and kept, because a pooled missile is fired
        // many times and must undo the hiding from its last impact.
        if (body == null)
        {
			body = trans.FindChild("body");
        }

		if (bodyMesh == null) {
			bodyMesh = body.GetComponent<MeshRenderer> ();
		}

		bodyMesh.enabled = true;

		if (trailRenderer != null)
		{
			trailRenderer.gameObject.SetActive(true);
		}

		if (tail != null) {
			tail.gameObject.SetActive(true);
		}

        destroyCoroutine = Timing.RunCoroutine(Destroy_Coroutine(timeDestroy));
    }

    protected override void DoBulletUpdate()
    {
        base.DoBulletUpdate();
        // The missile rolls 300 degrees per second about its own forward axis, which changes how
        // it looks but not where it flies.
        trans.RotateAround(trans.position, trans.rotation * Vector3.forward, 300 * Time.deltaTime);
    }

    protected override void OnDoCollisionEnter(Collision coll)
    {
        base.OnDoCollisionEnter(coll);
		isDestroyed = true;

        SpawnPool spCollider = PoolManager.Pools[DefinedPoolName.COLLIDE_HIT];
        Transform t = spCollider.Spawn(collideBulletFx.name);
		t.position = trans.position;

        if (body == null)
        {
            body = trans.FindChild("body");
        }

		bodyMesh.enabled = false;
        // The collider is turned off, so the hidden missile cannot register further hits before it
        // despawns.
        this.coll.enabled = false;

		if (trailRenderer != null)
		{
			trailRenderer.gameObject.SetActive(false);
		}

		if(tail != null)
			tail.gameObject.SetActive(false);

        Timing.KillCoroutine(destroyCoroutine);
        // The lifetime timer is swapped for a one-second despawn after impact.
        destroyCoroutine = Timing.RunCoroutine(Destroy_Coroutine(1));
    }

    IEnumerator<float> Destroy_Coroutine(float _timeDestroy)
    {
        yield return Timing.WaitForSeconds(_timeDestroy);
        SpawnPool sp = PoolManager.Pools[DefinedPoolName.PROJECTILES];
        sp.Despawn(trans);

        target = null;
    }

}
