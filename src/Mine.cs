/*
 * Runs a proximity mine dropped behind its owner: firing gives it a backward push, an index and a
 * name built from owner id and index, and shows one of two particle objects. Other players' mines
 * hide their body and particles after one second. A MEC Timing coroutine despawns the mine after
 * timeDestroy. Touching a car either bursts the mine at once or, for a networked player, sends a
 * command carrying the index and owner id.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using MovementEffects;

public class Mine : BaseProjectile
{	
	public GameObject enemyParticle;
	public GameObject playerParticle;
	[SerializeField]
	private GameObject body;
    /// <summary>
    /// The counter is shared by every mine and counts 1 to 200, then wraps: at 200 the increment
    /// gives 201, which is reset to 0, so indices run 1..200, 0, 1, and so on.
    /// </summary>
    public static byte incrementMine = 0;
    private byte idxMine;
    private IEnumerator<float> destroyCoroutine;
    public override void DoAfterFire()
	{
        base.DoAfterFire();
        rigid.AddForce(transform.forward * -1 * speed);
        incrementMine++;
        if (incrementMine > 200)
        {
            incrementMine = 0;
        }

        idxMine = incrementMine;
        // The same index and owner id are later passed to CallCmdDestroyProximine when a networked
        // player touches the mine.
        name = "Proximine_" + ownerId + "_" + idxMine;

        // The local player's own mines and ally mines show the player particle. Other players'
        // mines show the enemy particle, and mines with owner id 0 fall back to the player
        // particle.
        if (SGPlayersManager.Instance.PlayerMe != null &&
            (SGPlayersManager.Instance.PlayerMe.UnetId == ownerId || isAllyProjectile()))
        {
            enemyParticle.SetActive(false);
            playerParticle.SetActive(true);
        }else{
            if(ownerId != 0)
            {
                enemyParticle.SetActive(true);
                playerParticle.SetActive(false);

                // The delayed HideMesh turns off both the body and the enemy particle, so the mine
                // is visible to the other side for only one second.
                Invoke("HideMesh",1);
            }else{
                enemyParticle.SetActive(false);
                playerParticle.SetActive(true);
            }
        }

        body.SetActive(true);

        destroyCoroutine = Timing.RunCoroutine(OnDestroyMine_Coroutine());
	}

    protected override void DoBulletUpdate ()
    {
        base.DoBulletUpdate ();
    }

    protected override void OnDoCollisionEnter (Collision other)
    {
        // Map and ground contacts return before the base handler, so the mine stays put after
        // landing.
        if(other.transform.CompareTag("Map") || other.transform.CompareTag("Ground"))
            return;

        base.OnDoCollisionEnter(other);

        // Only contacts whose root has a Rigidbody count. A BaseController car bursts the mine
        // locally, while a networked player tagged Player who is not the owner is credited as hit
        // by the owner and the command is sent.
        if(other.transform.root.GetComponent<Rigidbody>() != null)
        {   
            if(other.transform.root.GetComponent<BaseController>() != null)
            {
                BurstMine();

            }else if(other.transform.root.GetComponent<PlayerControllerNetwork>() != null)
            {
                PlayerControllerNetwork pNet = other.transform.root.GetComponent<PlayerControllerNetwork>();
                if(pNet.CompareTag("Player"))
                {
                    if(ownerId != pNet.unetId)
                    {
                        pNet.LastHitNetId = ownerId;
                        pNet.GetComponent<PlayerSkillCommands>().CallCmdDestroyProximine(idxMine,ownerId);
                    }
                }
            }   
        }
    }

	IEnumerator<float> OnDestroyMine_Coroutine()
	{
		yield return Timing.WaitForSeconds(timeDestroy);

		Transform ts = PoolManager.Pools[DefinedPoolName.COLLIDE_HIT].Spawn(collideBulletFx.name);
        // The collider is turned off before the despawn, so nothing touches the mine during its
        // last frame.
        GetComponent<Collider>().enabled = false;
        ts.position = transform.position;
        ts.rotation = Quaternion.Euler(-90,0,0);

		SpawnPool sp = PoolManager.Pools[DefinedPoolName.PROJECTILES];
		sp.Despawn(transform);

	}

	public void BurstMine()
	{
        SpawnPool spCollider = PoolManager.Pools[DefinedPoolName.COLLIDE_HIT];
        Transform t = spCollider.Spawn(collideBulletFx.name);
        t.position = transform.position;
        t.rotation = Quaternion.Euler(-90, 0, 0);

        StopAllCoroutines();
        // The pending timed despawn is killed as well, so it cannot despawn this pooled object
        // again after it has been reused.
        Timing.KillCoroutine(destroyCoroutine);

		SpawnPool sp = PoolManager.Pools[DefinedPoolName.PROJECTILES];
		sp.Despawn(transform);
	}

    private void HideMesh()
    {
        if (body != null)
        {
            body.SetActive(false);
        }

        enemyParticle.SetActive(false);
    }
}
