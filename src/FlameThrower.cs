/*
 * Deals timed damage to every car inside the flame's trigger. OnTriggerEnter and OnTriggerExit
 * keep listTriggerObjects as the set of root objects currently inside. DoBulletFixedUpdate hits
 * that set once per timeTakeDamage interval, taking damage from guard before HP, and hands each
 * target an idle burning and slow effect from pools that CacheEffects must fill beforehand.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;

public class FlameThrower : BaseProjectile {

	[SerializeField]
	private float timeTakeDamage = 0.1f;
	private float m_timeTakeDamage;

	private List<GameObject> listTriggerObjects = new List<GameObject>();
	private List<StatusEffect> cacheBurningEffects = new List<StatusEffect>();
	private List<StatusEffect> cacheSlowEffects = new List<StatusEffect>();
	/// <summary>
	/// Copies made per effect kind; once every copy is playing, further targets get none of that
	/// kind until one finishes.
	/// </summary>
	private int numCacheEffect = 6;
	
	/// <summary>
	/// One BurningEffect and one SlowEffect in statusEffect give 6 + 6 copies; a second call grows
	/// the pools again.
	/// </summary>
	public void CacheEffects(){
		for(int i=0;i<statusEffect.Count;i++){
			if(statusEffect[i] is BurningEffect){
				for(int j=0;j<numCacheEffect;j++){
					cacheBurningEffects.Add(Instantiate(statusEffect[i]));
				}
			}
			if(statusEffect[i] is SlowEffect){
				for(int j=0;j<numCacheEffect;j++){
					cacheSlowEffects.Add(Instantiate(statusEffect[i]));
				}
			}
		}
	}
	
	protected override void DoBulletUpdate()
	{
		base.DoBulletUpdate();
	}
	
	protected override void DoBulletFixedUpdate()
	{
		base.DoBulletFixedUpdate();
		// With timeTakeDamage 0.1 and a 0.02 fixed step, damage lands on every fifth step while
		// the list is non-empty.
		m_timeTakeDamage -= Time.fixedDeltaTime;
		if(listTriggerObjects.Count > 0 && m_timeTakeDamage <= 0)
		{
			m_timeTakeDamage = timeTakeDamage;
			for(int i=0; i<listTriggerObjects.Count; i++){
				GameObject o = listTriggerObjects[i];
				if(o == null){
					listTriggerObjects.Remove(o);
					// Remove shifts later items down, so the index steps back to check the item
					// that moved into this slot.
					i--;
				}else{
					if(o.GetComponent<BaseController>() != null){
						// Enemy-tagged controllers are read as AIController and any other
						// BaseController as PlayerController; a positive guard absorbs the whole
						// hit.
						if(o.CompareTag("Enemy")){
							if(o.GetComponent<AIController>().guard > 0)
							{
								o.GetComponent<AIController>().Guard -= _kineticDamage;
							}else{
								o.GetComponent<AIController>().CurrentHP -= _kineticDamage;
							}
						}else{
							if(o.GetComponent<PlayerController>().guard > 0)
							{
								o.GetComponent<PlayerController>().Guard -= _kineticDamage;
							}else{
								o.GetComponent<PlayerController>().CurrentHP -= _kineticDamage;
							}
						}
					}else if(o.GetComponent<PlayerControllerNetwork>() != null){
						PlayerControllerNetwork pOn = o.GetComponent<PlayerControllerNetwork>();
						// Only the owning client applies network damage, adding to TotalDamage and
						// recording the shooter in LastHitNetId.
						if(pOn.isLocalPlayer){
							if(pOn.guard > 0)
							{
								pOn.Guard -= _kineticDamage;
							}else{
								pOn.TotalDamage += _kineticDamage;
								pOn.LastHitNetId = ownerId;
							}
						}
					}
					CarProperties carProps = o.GetComponent<CarProperties>();
					// Only the first copy not already playing is handed over, so each target gets
					// at most one burning copy per tick.
					for(int j=0;j<cacheBurningEffects.Count;j++){
							if(!cacheBurningEffects[j].onPlaying){
							carProps.statusEffectManager.AddEffect(cacheBurningEffects[j], o);
								break;
							}
					} 

					for(int j=0;j<cacheSlowEffects.Count;j++){
							if(!cacheSlowEffects[j].onPlaying){
							carProps.statusEffectManager.AddEffect(cacheSlowEffects[j], o);
							break;
						}
					}
				}
			}
		}
	}
	
	public void Deactive()
	{
		Timing.RunCoroutine(Deactive_Coroutine());
	}
	
	private IEnumerator<float> Deactive_Coroutine()
	{
		yield return Timing.WaitForSeconds(timeDestroy);
		if(gameObject != null)
		{
			gameObject.transform.GetChild(0).gameObject.SetActive(false);
		}
		
		coll.enabled = false;

		// Damage ticks run only while the list holds objects, so clearing it ends them.
		listTriggerObjects.Clear();
	}
	
	void OnTriggerEnter(Collider col)
	{
		if(col.transform.root.GetComponent<PlayerControllerNetwork>() != null){
			bool isTeamGetHit = isAllyProjectile();
			if(col.transform.root.CompareTag("Player") && !isTeamGetHit && !isPlayerMeProjectile()){
				// Roots are stored and checked, so several colliders of one car still make a
				// single target.
				if(!listTriggerObjects.Contains(col.transform.root.gameObject)){
					listTriggerObjects.Add(col.transform.root.gameObject);
				}
			}	
		}else if(col.transform.root.GetComponent<BaseController>() != null && ownerId != col.transform.root.GetComponent<BaseController>().id){
			if(!listTriggerObjects.Contains(col.transform.root.gameObject)){
				listTriggerObjects.Add(col.transform.root.gameObject);
			}
		}
	}

	void OnTriggerExit(Collider col)
	{
			if(listTriggerObjects.Contains(col.transform.root.gameObject)){
				listTriggerObjects.Remove(col.transform.root.gameObject);
			}
	}
}
