/*
 * Homing ice shot from a pool. It steers like the homing missile and, on impact, freezes a hit
 * local network player unless that player's shield is active. A sphere cast around the impact
 * point then slows nearby enemy cars, reusing a growing list of SlowEffect copies. After that the
 * projectile disables its collider, hides its trails and despawns at once.
 */
using UnityEngine;
using PathologicalGames;
using System.Collections.Generic;
using MovementEffects;

public class IceProjectile : BaseProjectile {

	[SerializeField]
	private TrailRenderer trailRenderer;
	[SerializeField]
	private ParticleSystem trail;
	[HideInInspector]
	public string projectileName;

	private bool isDestroyed;
	private PlayerControllerNetwork refPlayerOnline;
	private BaseController refPlayer;

	[SerializeField]
	private float chaseRotation = 10f;

	[HideInInspector]
	public float stunDuration = 3f;
	
	//for max 6 targets
	private RaycastHit[] hit = new RaycastHit[6];

	/// <summary>
	/// Grows on demand and is reused across impacts, one entry per slowed car.
	/// </summary>
	private List<SlowEffect> slowEffects = new List<SlowEffect>();

	public override void DoAfterFire(){
		rigid.velocity = Vector3.zero;
		base.DoAfterFire();

		if(target == null){
			rigid.AddForce(transform.forward * speed);
		}else {
			refPlayer = null;
			refPlayerOnline = null;
			if(target.root.GetComponent<BaseController>() != null){
				refPlayer = target.root.GetComponent<BaseController>();
			}else if(target.root.GetComponent<PlayerControllerNetwork>() != null){
				refPlayerOnline = target.root.GetComponent<PlayerControllerNetwork>();
			}
		}
		isDestroyed = false;

		// Only when there is no online local player, and only while statusEffect is empty, so a
		// reused projectile adds the freeze effect just once.
		if(PlayerControllerNetwork.playerMeObject == null && statusEffect.Count <= 0){
			FreezeEffect f = Instantiate(Resources.Load ("Ability/StatusEffect/Freeze")) as FreezeEffect;
			f.duration = stunDuration;
			statusEffect.Add(f);
		}
	}

	protected override void DoBulletUpdate()
	{
		base.DoBulletUpdate();
		if(isFollowTarget && target != null && !isDestroyed){
			if((refPlayer != null && !refPlayer.carProps.IsDie) ||
			   (refPlayerOnline != null && !refPlayerOnline.carProps.IsDie)){

				transform.Translate(Vector3.forward * Time.deltaTime * (speed/6f));
				// The target's collider centre is looked up every frame, so the aim follows the
				// car as it moves.
				Vector3 ennPos = target.root.GetComponent<CarProperties>().refColliders.bounds.center;
				Quaternion look = Quaternion.LookRotation(ennPos - transform.position);
				transform.rotation = Quaternion.Slerp(transform.rotation, look, Time.deltaTime * chaseRotation);
				
			}else{
				rigid.AddForce(transform.forward * speed);
			}
		}
	}

	protected override void OnDoCollisionEnter(Collision other){
		base.OnDoCollisionEnter(other);
		isDestroyed = true;

		SpawnPool sp = PoolManager.Pools[DefinedPoolName.COLLIDE_HIT];
		Transform t = sp.Spawn(collideBulletFx.name);
		// Ground and map hits show the effect at the projectile; car hits show it at the car's
		// root.
		if(other.transform.root.CompareTag("Ground") || other.transform.root.CompareTag("Map")){
			t.position = transform.position;
		}else{
			t.position = other.transform.root.position;
		}

		PlayerControllerNetwork p = other.transform.root.GetComponent<PlayerControllerNetwork>();

		// Freezing goes through a command on the hit player's PlayerSkillCommands, and only the
		// owning client sends it.
		if(p != null && p.isLocalPlayer && !isAllyProjectile()){
			if(!p.carProps.shield.activeSelf){
				p.GetComponent<PlayerSkillCommands>().CallCmdFreeze(p.unetId, stunDuration);
			}
		}

		int slowedCount = 0;

		// Sweeps a sphere of radiusImpact along the projectile's up axis for 100 units, only
		// against the CarCollision layer.
		int count = Physics.SphereCastNonAlloc(trans.position, radiusImpact, trans.up, hit, 100f, 1 << GameLayer.CarCollision);
		
		for(int i=0;i<count;i++){
			if(hit[i].transform == null) continue;
			else{
				RaycastHit h = hit[i];
				if(h.transform.CompareTag("Ally")){
					continue;
				}
				if(h.transform.GetComponent<BaseController>() != null ){
					if(h.transform.GetComponent<BaseController>().id == ownerId){
						continue;
					}

					// The directly hit object is left out, since impact handling above already
					// covers it.
					if(h.transform.CompareTag("Enemy") && h.transform.gameObject != other.transform.gameObject){
						// Grows the pool as needed: the first slowed car with an empty pool adds a
						// copy and uses index 0, then slowedCount becomes 1.
						if(slowedCount >= slowEffects.Count){
							slowEffects.Add(Instantiate(Resources.Load ("Ability/StatusEffect/SlowIceCream")) as SlowEffect);
						}
					
						h.transform.GetComponent<CarProperties>().statusEffectManager.AddEffect( slowEffects[slowedCount] ,h.transform.gameObject);
						slowedCount++;
					}
				}else{
					// Network cars are slowed only when the direct hit was on a network player,
					// and neither that player nor the shooter is slowed.
					if(h.transform.root.GetComponent<PlayerControllerNetwork>() != null && p != null){
						PlayerControllerNetwork player = h.transform.root.GetComponent<PlayerControllerNetwork>();
						if(player.unetId != p.unetId && ownerId != player.unetId){
							if(player.isLocalPlayer){
								if(slowedCount >= slowEffects.Count){
									slowEffects.Add(Instantiate(Resources.Load ("Ability/StatusEffect/SlowIceCream")) as SlowEffect);
								}

								player.carProps.statusEffectManager.AddEffect(slowEffects[slowedCount], player.transform.gameObject);
							}
							slowedCount++;
						}
					}
				}
			}
		}

		coll.enabled = false;
		if(trailRenderer != null) trailRenderer.gameObject.SetActive(false);
		if(trail != null)trail.Stop();
		
		// Despawns on the same call as the impact, with no delay.
		PoolManager.Pools[DefinedPoolName.PROJECTILES].Despawn(transform);
	}

}
