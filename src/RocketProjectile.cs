/*
 * Runs a spinning rocket: firing aims it at the target's collider centre when there is one, pushes
 * it forward by speed, shows its mesh, trail and tail and starts a lifetime timer. Each frame it
 * rolls about its forward axis. On impact it spawns a pooled effect, hides its mesh, trail and
 * tail, and despawns one second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using MovementEffects;
using Timing = MovementEffects.Timing;

public class RocketProjectile : BaseProjectile
{
    [SerializeField]
    private TrailRenderer trailRenderer;
    [SerializeField]
    private ParticleSystem tail;

    [SerializeField]
    private float m_rotProjectile = 2.5f;
    private Transform body;

	private bool isDestroyed;

    private PlayerControllerNetwork refPlayerOnline;
    private BaseController refPlayer;

    private Collider targetCollider;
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
            // With a target the rocket first looks at the centre of the car's reference collider
            // bounds, so the push goes straight at it.
            targetCollider = target.root.GetComponent<CarProperties>().refColliders;
            trans.LookAt(targetCollider.bounds.center);
            rigid.AddForce(trans.forward * speed);
        }

    	isDestroyed = false;

        if (body == null)
        {
			body = trans.FindChild("body");
        }

		// The renderer is turned back on at each fire because the last impact on this pooled
		// rocket turned it off.
		body.GetComponent<MeshRenderer> ().enabled = true;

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
        // The roll is 300 degrees per second about the rocket's forward axis and does not change
        // its course.
        trans.RotateAround(trans.position, trans.rotation * Vector3.forward, 300 * Time.deltaTime);
    }

    protected override void OnDoCollisionEnter(Collision other)
    {
        base.OnDoCollisionEnter(other);
		isDestroyed = true;

        SpawnPool spCollider = PoolManager.Pools[DefinedPoolName.COLLIDE_HIT];
        Transform t = spCollider.Spawn(collideBulletFx.name);
		t.position = trans.position;

        if (body == null)
        {
            body = trans.FindChild("body");
        }
        // Unlike the napalm missile, the collider stays on after impact; only the visuals are
        // hidden.
        body.GetComponent<MeshRenderer>().enabled = false;

		if (trailRenderer != null)
		{
			trailRenderer.gameObject.SetActive(false);
		}

		if(tail != null)
			tail.gameObject.SetActive(false);

        Timing.KillCoroutine(destroyCoroutine);
        destroyCoroutine = Timing.RunCoroutine(Destroy_Coroutine(1));
    }

    IEnumerator<float> Destroy_Coroutine(float _timeDestroy)
    {
        yield return Timing.WaitForSeconds(_timeDestroy);
        SpawnPool sp = PoolManager.Pools[DefinedPoolName.PROJECTILES];
        sp.Despawn(trans);

        // The target is cleared after the despawn so that the next shot of this pooled rocket
        // flies straight unless a new target is set.
        target = null;
    }

}
