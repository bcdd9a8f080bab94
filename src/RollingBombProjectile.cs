/*
 * Fires a pooled rolling bomb that moves along its launch direction while its body spins, and sets
 * off on the first collision with anything other than map, ground or its owner's car. DoAfterFire
 * readies the body and trails, sets the velocity and schedules a timed despawn. A qualifying
 * collision plays the hit sound and effect, hides the bomb, pushes a car that is not immune to
 * shock, and swaps the timer for a one-second despawn with no effect. DestroyProjectile returns
 * the instance to the projectile pool and restores its body for reuse.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using MovementEffects;
using PathologicalGames;

public class RollingBombProjectile : BaseProjectile {

    [SerializeField]
    TrailRenderer trail1;
    [SerializeField]
    TrailRenderer trail2;

    /// <summary>
    /// Child named "body", looked up on first use and cached; its renderer is hidden on impact and
    /// shown again on despawn.
    /// </summary>
    Transform body;
    MeshRenderer bodyMesh;
    [SerializeField]
    float forceImpact = 3000.0f;
    /// <summary>
    /// Handle to the pending despawn coroutine, kept so a collision can cancel the launch timer
    /// before scheduling its own.
    /// </summary>
    IEnumerator<float> destroyCoroutine;

    public override void DoAfterFire() {
        base.DoAfterFire();

        if (body == null) {
            body = trans.FindChild("body");
        }

        if (body != null && bodyMesh == null) {
            bodyMesh = body.GetComponent<MeshRenderer>();
        }

        body.rotation = Quaternion.identity;

        if (trail1 != null) {
            trail1.gameObject.SetActive(true);
        }

        if (trail2 != null) {
            trail2.gameObject.SetActive(true);
        }

        // The velocity is normalized and scaled by speed / 10, so with speed 50 the bomb moves at
        // 5 units per second along its forward axis.
        rigid.velocity = trans.forward;
        rigid.velocity = speed / 10.0f * rigid.velocity.normalized;
        destroyCoroutine = Timing.RunCoroutine(Destroy_Coroutine(timeDestroy));
    }

    protected override void DoBulletUpdate() {
        base.DoBulletUpdate();
        // Turns the body 20 degrees about its local Y axis each frame, so the visible spin rate
        // follows the frame rate.
        body.transform.Rotate(0.0f, 20.0f, 0.0f);
    }

    /// <summary>
    /// Left empty, so trigger contacts never set the bomb off; only physical collisions do.
    /// </summary>
    protected override void OnDoTriggerEnter(Collider other) {
    }

    protected override void OnDoCollisionEnter(Collision other) {

        // Map and ground contacts are ignored so the bomb keeps rolling, and so is the owner's own
        // car, matched by controller id offline or network id online.
        if (other.transform.CompareTag("Map") || other.transform.CompareTag("Ground")) {
            return;
        } else {
            /* prevent that the mine collides with own body. */
            if (other.transform.GetComponent<BaseController>() != null) {
                if (other.transform.GetComponent<BaseController>().id == ownerId) {
                    return;
                }
            } else if (other.transform.GetComponent<BaseControllerNetwork>() != null) {
                if (other.transform.GetComponent<BaseControllerNetwork>().unetId == ownerId) {
                    return;
                }
            }
        }

        if (hitSound != null) {
            CustomMusicController.instance.Play3DSFX(hitSound, transform.position, 0f, false, CustomMusicController.VOLUME_SFX);
        }

        SpawnPool poolCol = PoolManager.Pools [DefinedPoolName.COLLIDE_HIT];

        Transform ts = poolCol.Spawn (collideBulletFx.name);
        ts.position = trans.position;
        
        if (body == null) {
            body = trans.FindChild ("body");
        }

        if (trail1 != null) {
            trail1.gameObject.SetActive(false);
        }

        if (trail2 != null) {
            trail2.gameObject.SetActive(false);
        }

        bodyMesh.enabled = false;
        body.gameObject.SetActive (false);
        
        if (other != null
            && other.transform.root.GetComponent<CarProperties>() != null) {
            /* handling shock effect. */
            CarProperties carProps = other.transform.root.GetComponent<CarProperties> ();

            if (other.transform.root.GetComponent<RCCCarControllerV2> () != null 
                && carProps.immuneShock == false) {

                // The push runs from the struck object toward the bomb and is not normalized, so
                // its strength grows with the gap: 2 units apart with forceImpact 3000 gives an
                // impulse of 6000, applied at the car's center-of-mass point.
                Vector3 direction = trans.position - other.transform.position;
                Vector3 refPos = carProps.com.position;

                other.transform.root.GetComponent<RCCCarControllerV2>().rigid.AddForceAtPosition (forceImpact * direction, refPos, ForceMode.Impulse);
            }		
        }

        // The hit effect was already spawned above, so the despawn that replaces the launch timer
        // runs after one second with no second effect; the hidden bomb stays in the scene until
        // then.
        Timing.KillCoroutine (destroyCoroutine);
        destroyCoroutine = Timing.RunCoroutine(Destroy_Coroutine(1.0f, false));
    }

    private void DestroyProjectile(bool explosiveFx = true) {
        SpawnPool pool = PoolManager.Pools [DefinedPoolName.PROJECTILES];
        // Stops every coroutine running on the projectile pool before this instance is despawned;
        // the optional effect is then spawned at the bomb's last position.
        pool.StopAllCoroutines ();

        pool.Despawn (trans);

        if (explosiveFx) {
            SpawnPool poolCol = PoolManager.Pools [DefinedPoolName.COLLIDE_HIT];
            Transform ts = poolCol.Spawn (collideBulletFx.name);
            ts.position = trans.position;
        }

        /* when pooling object is despawned */
        target = null;
        
        if (body == null) {
            body = trans.FindChild ("body");
        }

        // Visibility and rotation are restored at despawn rather than at fire, so the pooled
        // instance is whole the next time it is spawned.
        bodyMesh.enabled = true;
        body.gameObject.SetActive (true);
        rigid.rotation = Quaternion.identity;
    }

    private IEnumerator<float> Destroy_Coroutine(float _timeDestroy, bool explosiveFx = true) {
        // A zero delay skips the wait and despawns on the coroutine's first step.
        if (_timeDestroy != 0.0f) {
            yield return Timing.WaitForSeconds (_timeDestroy);
        }

        DestroyProjectile(explosiveFx);
        yield return 0.0f;
    }
}
