/*
 * Runs a mortar shell fired in an arc. On firing it aims at the target's collider centre, turns
 * its mesh, trail and tail back on and sets a launch velocity that lands it at the target
 * distance. Every physics step applies its own gravity and points the shell along its velocity. On
 * impact it spawns an effect, hides itself, pushes and damages the cars around it, and replaces
 * the lifetime timer with a one-second despawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using MovementEffects;
using Timing = MovementEffects.Timing;

public class MortarProjectile : BaseProjectile
{
    [SerializeField]
	float firingAngle = 45.0f;
    [SerializeField]
    float gravity = 14.0f;
    [SerializeField]
    float target_Distance = 40;
    [SerializeField]
    private float xSpeed = 2;

    [SerializeField]
    private TrailRenderer trailRenderer;
    [SerializeField]
    private ParticleSystem tail;

    private Transform body;
    private MeshRenderer bodyMesh;

    private float Vx;
    private float Vy;
    private IEnumerator<float> destroyCoroutine;

    protected override void Awake()
    {
        base.Awake();

        if (body == null)
        {
            // The child named body and its renderer are looked up once, in Awake, and reused on
            // every shot of this pooled shell.
            body = trans.FindChild("body");
            bodyMesh = body.GetComponent<MeshRenderer>();
        }
    }

    public override void DoAfterFire()
	{
		base.DoAfterFire();
        
		if(target != null)
        {
            trans.LookAt(target.root.GetComponent<CarProperties>().refColliders.bounds.center);
        }

        if (body != null)
        {
            bodyMesh.enabled = true;
        }

        if (trailRenderer != null)
        {
            trailRenderer.gameObject.SetActive(true);
        }

        if (tail != null)
        {
            tail.gameObject.SetActive(true);
        }

        CalculateDistance();

        destroyCoroutine = Timing.RunCoroutine(Destroy_Coroutine(timeDestroy));
    }


    protected override void DoBulletFixedUpdate()
    {
        base.DoBulletFixedUpdate();

        // The y velocity loses gravity times xSpeed each step. Because CalculateDistance also
        // multiplies the forward speed by xSpeed, the shell still lands at the same distance, only
        // xSpeed times sooner.
        rigid.velocity = new Vector3(rigid.velocity.x, rigid.velocity.y - gravity * Time.fixedDeltaTime * xSpeed, rigid.velocity.z);
        // The nose follows the current velocity, so it tips downward as the shell falls.
        trans.rotation = Quaternion.LookRotation(rigid.velocity);

    }

    /// <summary>
    /// Uses the range formula R = v²·sin(2θ)/g, so Projectile_Velocity holds v². Example: θ=45,
    /// g=14, distance 40 gives sin 90 = 1 and v² = 560, v ≈ 23.66, Vx = Vy ≈ 16.73. The forward
    /// speed becomes 33.47 with xSpeed 2, and gravity becomes 28, so flight time ≈ 2·16.73/28 ≈
    /// 1.19 s and the shell covers ≈ 40 units along its own level axes.
    /// </summary>
    void CalculateDistance()
    {
        Vector3 target_Pos = (target != null) ? target.position : Vector3.zero;

        float target_Distance = this.target_Distance;
        // With no target the serialized target_Distance is used. A target sitting exactly at the
        // world origin also takes this path.
        if (target_Pos != Vector3.zero)
        {
            target_Distance = Vector3.Distance(trans.position, target_Pos);
        }
        //Cal distance to where ball need to land
        float Projectile_Velocity = target_Distance / (Mathf.Sin(2 * firingAngle * Mathf.Deg2Rad) / gravity);

        //Cal components of the vel

        Vx = Mathf.Sqrt(Projectile_Velocity) * Mathf.Cos(firingAngle * Mathf.Deg2Rad);
        Vy = Mathf.Sqrt(Projectile_Velocity) * Mathf.Sin(firingAngle * Mathf.Deg2Rad);

        //Shoot projectile!
        rigid.velocity = trans.rotation * new Vector3(0, Vy, Vx * xSpeed);
    }

    protected override void OnDoCollisionEnter (Collision other)
    {
        base.OnDoCollisionEnter (other);

        SpawnPool spCollider = PoolManager.Pools[DefinedPoolName.COLLIDE_HIT];
        Transform t = spCollider.Spawn(collideBulletFx.name);
        t.position = trans.position;
        // The effect's forward axis is turned to the first contact normal.
        t.rotation = Quaternion.FromToRotation(Vector3.forward, other.contacts[0].normal);

        Transform _explosion = t.FindChild("explosionSphere");
        if(_explosion != null)
        {
            // The sphere inside the effect is shown only for ground, enemy, ally and player hits;
            // any other surface gets the effect without it.
            if(other.transform.CompareTag("Ground") ||
                other.transform.CompareTag("Enemy") || 
                other.transform.CompareTag("Ally") || 
                other.transform.CompareTag("Player"))
            {
                _explosion.gameObject.SetActive(true);
            }else{
                _explosion.gameObject.SetActive(false);
            }
        }

        if (body != null)
        {
            bodyMesh.enabled = false;
        }

        if (trailRenderer != null)
        {
            trailRenderer.gameObject.SetActive(false);
        }

        if (tail != null)
        {
            tail.gameObject.SetActive(false);
        }

        // Every car-layer collider inside radiusImpact is handled, so a car with several colliders
        // in range is pushed and damaged once per collider. The push is powerImpact/40 as an
        // impulse with a falloff radius three times radiusImpact, and immuneShock cars skip it.
        Collider[] hitColliders = Physics.OverlapSphere(trans.position, radiusImpact, 1 << GameLayer.CarCollision);
        foreach (Collider objectAroud in hitColliders)
        {
            if(!objectAroud.transform.root.GetComponent<CarProperties>().immuneShock)
            {
                Rigidbody rigidBody = objectAroud.transform.root.GetComponent<Rigidbody>();
                if(rigidBody != null)
                {
                    rigidBody.AddExplosionForce(powerImpact / 40, trans.position, radiusImpact * 3, upwardsModifier, ForceMode.Impulse);
                }
            }

            // The car that was struck directly still gets the push but is skipped for area damage
            // here.
            if(objectAroud.transform.root == other.transform.root)
            {
                continue;
            }
            if (objectAroud.transform.root.GetComponent<BaseController>() != null)
            {
                BaseController bs = objectAroud.transform.root.GetComponent<BaseController>();
                if(bs.id != ownerId)
                {
                    objectAroud.transform.root.GetComponent<CarEventHandler>().OnTakeDamageAOE(this);
                }
            }
            else if(objectAroud.transform.root.GetComponent<PlayerControllerNetwork>() != null)
            {
                PlayerControllerNetwork pNet = objectAroud.transform.root.GetComponent<PlayerControllerNetwork>();

                // A networked local player takes area damage only when the shooter's object is
                // tagged Enemy. A remote player takes it when the shooter is tagged Enemy and the
                // victim's root is not.
                if (pNet.isLocalPlayer)
                {
                    if (SGPlayersManager.Instance.unetPlayers[ownerId].pNet.CompareTag("Enemy"))
                    {
                        if (SGPlayersManager.Instance.unetPlayers[ownerId].pNet.CompareTag("Enemy"))
                        {
                            pNet.LastHitNetId = ownerId;
                            objectAroud.transform.root.GetComponent<CarEventHandler>().OnTakeDamageAOE(this);
                        }
                    }
                }
                else if (SGPlayersManager.Instance.unetPlayers[ownerId].pNet.CompareTag("Enemy"))
                {
                    if (!objectAroud.transform.root.CompareTag("Enemy"))
                    {
                        objectAroud.transform.root.GetComponent<CarEventHandler>().OnTakeDamageAOE(this);
                    }
                }
            }

        }

        Timing.KillCoroutine(destroyCoroutine);
        // Once the shell has hit, it despawns one second later instead of at timeDestroy.
        destroyCoroutine = Timing.RunCoroutine(Destroy_Coroutine(1));
    }

    IEnumerator<float> Destroy_Coroutine(float _timeDestroy)
    {
        yield return Timing.WaitForSeconds(_timeDestroy);
        SpawnPool sp = PoolManager.Pools[DefinedPoolName.PROJECTILES];
        sp.Despawn(trans);

        // Clearing target after the despawn means the next shot from this pooled object does not
        // aim at the old target unless one is set again.
        target = null;
    }

}
