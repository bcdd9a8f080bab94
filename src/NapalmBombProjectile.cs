/*
 * Runs a napalm bomb dropped behind its owner: firing gives it a backward push, an index and a
 * name built from owner id and index, plus a lifetime timer. Bursting spawns a pooled effect whose
 * elemental parts are tagged with the owner, then pushes and damages the cars in radiusImpact. A
 * burst comes from touching an offline car, from the timer running out with no struck car, or
 * through a command sent when a networked player touches it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using MovementEffects;

public class NapalmBombProjectile : BaseProjectile {

    public GameObject enemyParticle;
    public GameObject playerParticle;
    /// <summary>
    /// This counter is separate from the one the mines use but wraps the same way: 1 to 200, then
    /// 0.
    /// </summary>
    public static byte incrementMine = 0;
    private byte idxMine;
    private IEnumerator<float> destroyCoroutine;
    public override void DoAfterFire()
    {
        base.DoAfterFire();
        rigid.AddForce(trans.forward * -1 * speed);
        incrementMine++;
        if (incrementMine > 200)
        {
            incrementMine = 0;
        }

        idxMine = incrementMine;
        name = "NapalmBomb_" + ownerId + "_" + idxMine;

        destroyCoroutine = Timing.RunCoroutine(OnDestroyMine_Coroutine());
    }

    protected override void DoBulletUpdate()
    {
        base.DoBulletUpdate();
    }

    protected override void OnDoCollisionEnter(Collision other)
    {
        // Map and ground contacts are ignored before the base handler, so the bomb lies where it
        // lands.
        if (other.transform.CompareTag("Map") || other.transform.CompareTag("Ground"))
            return;

        

        base.OnDoCollisionEnter(other);

        if (other.transform.root.GetComponent<Rigidbody>() != null)
        {
            if (other.transform.root.GetComponent<BaseController>() != null)
            {
                // The struck object is passed along, so ExplosionAOE leaves its car out of the
                // area damage.
                BurstMine(other.gameObject);

            }
            else if (other.transform.root.GetComponent<PlayerControllerNetwork>() != null)
            {
                PlayerControllerNetwork pNet = other.transform.root.GetComponent<PlayerControllerNetwork>();
                if (pNet.CompareTag("Player"))
                {
                    if (ownerId != pNet.unetId)
                    {
                        pNet.LastHitNetId = ownerId;
                        // A networked player other than the owner is credited as hit, and the
                        // bomb's index, owner id and victim id are sent as a command.
                        pNet.GetComponent<PlayerSkillCommands>().CallCmdDestroyNapalmBomb(idxMine, ownerId, pNet.unetId);
                    }
                }
            }
        }
    }

    IEnumerator<float> OnDestroyMine_Coroutine()
    {
        yield return Timing.WaitForSeconds(timeDestroy);

        // A timed-out burst passes null, so no car is left out of the area damage.
        BurstMine(null);

        SpawnPool sp = PoolManager.Pools[DefinedPoolName.PROJECTILES];
        sp.Despawn(trans);

    }

    public void BurstMine(GameObject other)
    {
        SpawnPool spCollider = PoolManager.Pools[DefinedPoolName.COLLIDE_HIT];
        Transform t = spCollider.Spawn(collideBulletFx.name);
        t.position = transform.position;

        // Each effect instance gets the owner's id, so damage the lingering effect deals can be
        // traced to the shooter.
        if(t.GetComponent<BaseElemental>() != null)
        {
            BaseElemental elemental = t.GetComponent<BaseElemental>();
            for (int i = 0; i < elemental.listEffectInstance.Count; i++)
            {
                elemental.listEffectInstance[i].ownerID = ownerId;
            }
        }

        ExplosionAOE(other);

        StopAllCoroutines();
        Timing.KillCoroutine(destroyCoroutine);

        SpawnPool sp = PoolManager.Pools[DefinedPoolName.PROJECTILES];
        sp.Despawn(trans);
    }

    private void ExplosionAOE(GameObject other)
    {
        Collider[] hitColliders = Physics.OverlapSphere(trans.position, radiusImpact, 1 << GameLayer.CarCollision);

        foreach (Collider objectAroud in hitColliders)
        {
            if (!objectAroud.transform.root.GetComponent<CarProperties>().immuneShock)
            {
                Rigidbody rigidBody = objectAroud.transform.root.GetComponent<Rigidbody>();
                if (rigidBody != null)
                {
                    rigidBody.AddExplosionForce(powerImpact / 40, trans.position, radiusImpact * 3, upwardsModifier, ForceMode.Impulse);
                }
            }

            // The struck car is skipped only for damage; the push above still applies to it.
            if (other != null && objectAroud.transform.root == other.transform.root)
            {
                continue;
            }
            if (objectAroud.transform.root.GetComponent<BaseController>() != null)
            {
                BaseController bs = objectAroud.transform.root.GetComponent<BaseController>();
                if (bs.id != ownerId)
                {
                    // Offline cars other than the owner's take shield damage while guard is above
                    // zero and car damage otherwise, through whichever of PlayerController or
                    // AIController they carry.
                    if (bs.guard > 0)
                    {
                        if (bs.GetComponent<PlayerController>() != null)
                            bs.GetComponent<PlayerController>().OnShieldDamageByBullet(this);
                        else if (bs.GetComponent<AIController>() != null)
                            bs.GetComponent<AIController>().OnShieldDamageByBullet(this);
                    }
                    else
                    {
                        if(bs.GetComponent<PlayerController>() != null)
                            bs.GetComponent<PlayerController>().OnCarDamageByBullet(this, false);
                        else if (bs.GetComponent<AIController>() != null)
                            bs.GetComponent<AIController>().OnCarDamageByBullet(this, false);
                    }
                }
            }
            else if (objectAroud.transform.root.GetComponent<PlayerControllerNetwork>() != null)
            {
                PlayerControllerNetwork pNet = objectAroud.transform.root.GetComponent<PlayerControllerNetwork>();

                // Only the local networked player is damaged here, and only when the shooter is
                // known in unetPlayers and tagged Enemy.
                if (pNet.isLocalPlayer)
                {
                    if(SGPlayersManager.Instance.unetPlayers.ContainsKey(ownerId))
                    {
                        if (SGPlayersManager.Instance.unetPlayers[ownerId].pNet.CompareTag("Enemy"))
                        {
                                // The damage is explosiveDamage scaled by one plus
                                // rateItemBuffDamage and cut to a short. For example, 50 with a
                                // 0.2 buff adds 60 to TotalDamage.
                                pNet.TotalDamage = (short)(pNet.TotalDamage + (short)(explosiveDamage + explosiveDamage * rateItemBuffDamage));
                                pNet.LastHitNetId = ownerId;
                        }
                    }
                }
            }

        }
    }
}
