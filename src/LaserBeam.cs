/*
 * Instant beam that damages everything in its trigger, with damage falling off by distance.
 * ActiveLaser starts a coroutine that waits one frame, sorts the offline controller list or the
 * network player list nearest first, and scales damage by percentTakeDamage at each rank. After
 * that first pass takeFirstDamage is set, so cars entering later take full damage at once in
 * OnTriggerEnter. After timeDestroy both lists are cleared and the beam object is deactivated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;

public class LaserBeam : BaseProjectile {
	[SerializeField]
	private float[] percentTakeDamage;

	/// <summary>
	/// False during the one-frame wait and the first pass, so cars entering then are only listed
	/// and are damaged by the pass.
	/// </summary>
	private bool takeFirstDamage;

	private List<PlayerControllerNetwork> listTriggerObjects = new List<PlayerControllerNetwork>();
	/// <summary>
	/// Offline controllers; when this list holds any entries, the network list is skipped for that
	/// shot.
	/// </summary>
	private List<BaseController> listTriggerObjects_Offline = new List<BaseController>();

	protected override void Awake(){
		base.Awake();

		fireSound = Resources.Load<AudioClip>("Audio/CarSFX/Motor/"+fireSoundName);
	}

	public void ActiveLaser(){
		takeFirstDamage = false;
		CustomMusicController.instance.Play3DSFX(fireSound, trans.position,0,false,CustomMusicController.VOLUME_SFX);
		StartCoroutine (ActiveLaser_Coroutine ());
	}
	private IEnumerator ActiveLaser_Coroutine(){
		// Cars reported by OnTriggerEnter during this frame are already in the lists when damage
		// is applied.
		yield return null;

		if(listTriggerObjects_Offline.Count > 0)
		{
/// bubble sort
			for (int i = 0; i < listTriggerObjects_Offline.Count - 1; ++i)
			{	
				for (int j = i + 1; j < listTriggerObjects_Offline.Count; ++j)
				{
					Vector3 pos1 = listTriggerObjects_Offline[i].transform.position;
					Vector3 pos2 = listTriggerObjects_Offline[j].transform.position;

					// Swapping whenever item i is farther than item j puts the nearest remaining
					// car at index i, so the list ends sorted nearest first.
					if (Vector3.Distance(pos1,trans.position) > Vector3.Distance(pos2,trans.position))
					{
						BaseController temp;
						temp = listTriggerObjects_Offline[i];
						listTriggerObjects_Offline[i] = listTriggerObjects_Offline[j];
						listTriggerObjects_Offline[j] = temp;
					}
				}
			}
//end bubble sort
			for(int i=0;i<listTriggerObjects_Offline.Count;i++){
				BaseController controller = listTriggerObjects_Offline[i];
				if(controller == null) continue;

				float damagePercent = 1f;
				// With percentTakeDamage {1, 0.5}, three cars and 100 damage, the ranks take 100,
				// 50 and 50.
				if(i >= percentTakeDamage.Length)
					damagePercent = percentTakeDamage[percentTakeDamage.Length - 1];
				else
					damagePercent = percentTakeDamage[i];

				// The cast to short truncates, so 100 × 0.33 takes 33 HP while the text shows the
				// float product.
				if(!controller.carProps.IsDie){
					// set hp
					if(controller is AIController){
						((AIController)controller).CurrentHP -= (short)(_kineticDamage * damagePercent);
					}else{
						((PlayerController)controller).CurrentHP -= (short)(_kineticDamage * damagePercent);
					}

					// spawn fx
					if(collideBulletFx != null){
						Transform t = PoolManager.Pools[DefinedPoolName.COLLIDE_HIT].Spawn(collideBulletFx.name);
						t.position = controller.transform.position;
					}
					
					//show damage
					ManualSingletonMono<SGHUDTextManager>.Instance.AddText((_kineticDamage * damagePercent).ToString(), controller.carProps.refColliders.transform, Color.red);
				}
			}
		}
		else if(listTriggerObjects.Count > 0)
		{
			/// bubble sort
			for (int i = 0; i < listTriggerObjects.Count - 1; ++i)
			{	
				for (int j = i + 1; j < listTriggerObjects.Count; ++j)
				{
					if(listTriggerObjects[i] == null || listTriggerObjects[j] == null) continue;

					Vector3 pos1 = listTriggerObjects[i].transform.position;
					Vector3 pos2 = listTriggerObjects[j].transform.position;
					
					if (Vector3.Distance(pos1,trans.position) > Vector3.Distance(pos2,trans.position))
					{
						PlayerControllerNetwork temp;
						temp = listTriggerObjects[i];
						listTriggerObjects[i] = listTriggerObjects[j];
						listTriggerObjects[j] = temp;
					}
				}
			}
			//end bubble sort

			for(int i=0; i<listTriggerObjects.Count; i++){
				PlayerControllerNetwork pNet = listTriggerObjects[i];
				// Null and dead players are skipped but still use up a rank, so the cars after
				// them keep their own rank's percentage.
				if(pNet == null || pNet.carProps.IsDie) continue;

				float damagePercent = 1f;
				if(i >= percentTakeDamage.Length)
					damagePercent = percentTakeDamage[percentTakeDamage.Length - 1];
				else
					damagePercent = percentTakeDamage[i];

				// HP changes only on the owning client; the effect and damage text appear on every
				// client.
				if(pNet.isLocalPlayer){
					pNet.TotalDamage += (short)(_kineticDamage * damagePercent);
				}

				if(collideBulletFx != null){
					Transform t = PoolManager.Pools[DefinedPoolName.COLLIDE_HIT].Spawn(collideBulletFx.name);
					t.position = pNet.transform.position;
				}
				// show dmg
				if(pNet.carProps.refColliders.enabled)
				{
					ManualSingletonMono<SGHUDTextManager>.Instance.AddText((_kineticDamage * damagePercent).ToString(), pNet.carProps.refColliders.transform, Color.red);
				}
			}
		}

		// From here on, new arrivals are hit immediately at full damage.
		takeFirstDamage = true;
		yield return new WaitForSeconds(timeDestroy);
		

		listTriggerObjects.Clear();
		listTriggerObjects_Offline.Clear();
		// Lists are cleared before deactivation, so the next ActiveLaser starts with an empty
		// target set.
		gameObject.SetActive(false);
	}
	
	void OnTriggerEnter(Collider col)
	{
		if(col.transform.root.GetComponent<PlayerControllerNetwork>() != null){
			PlayerControllerNetwork pNet = col.transform.root.GetComponent<PlayerControllerNetwork>();
			if(pNet == null || pNet.carProps.IsDie) return;

			bool isTeamGetHit = isAllyProjectile();
			// Each player is listed at most once per shot, so staying in the beam never repeats
			// the damage.
			if(col.transform.root.CompareTag("Player") && !isTeamGetHit && !isPlayerMeProjectile() && !listTriggerObjects.Contains(pNet) && !pNet.carProps.IsDie){
				listTriggerObjects.Add(pNet);
				if(takeFirstDamage && pNet.isLocalPlayer){
					pNet.TotalDamage += _kineticDamage;

					if(collideBulletFx != null){
						Transform t = PoolManager.Pools[DefinedPoolName.COLLIDE_HIT].Spawn(collideBulletFx.name);
						t.position = pNet.transform.position;
					}
				}
				if(takeFirstDamage)
					ManualSingletonMono<SGHUDTextManager>.Instance.AddText((_kineticDamage).ToString(), pNet.carProps.refColliders.transform, Color.red);
			}
		}else if(col.transform.root.GetComponent<BaseController>() != null ){
			BaseController controller = col.transform.root.GetComponent<BaseController>();
			// Offline cars are listed unless they belong to the shooter, are already listed or are
			// dead.
			if(ownerId != controller.id && !listTriggerObjects_Offline.Contains(controller) && !controller.carProps.IsDie){
				listTriggerObjects_Offline.Add(controller);
				if(takeFirstDamage){

					// set hp
					if(controller is AIController){
						((AIController)controller).CurrentHP -= _kineticDamage;
					}else{
						((PlayerController)controller).CurrentHP -= _kineticDamage;
					}
					
					// spawn fx
					if(collideBulletFx != null){
						Transform t = PoolManager.Pools[DefinedPoolName.COLLIDE_HIT].Spawn(collideBulletFx.name);
						t.position = controller.transform.position;
					}
					
					//show damage
					ManualSingletonMono<SGHUDTextManager>.Instance.AddText((_kineticDamage).ToString(), controller.carProps.refColliders.transform, Color.red);
				}
			}
		}
	}
}
