/*
 * Frost spray that damages every car inside its trigger once per timeTakeDamage interval, using
 * the same enter and exit bookkeeping of root objects as the other stream weapons. Damage that
 * gets past guard also fires the target's frost damage event and adds one shared Frost effect when
 * the target has none. Every entry of statusEffect is added to every valid target on each tick,
 * whether guard absorbed the hit or not. Disabling the object turns off the collider and empties
 * the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class FrostStream : BaseProjectile {


	/// <summary>
	/// Single instance shared by all targets; the dictEffects check below keeps it from being added
	/// to a target that already carries Frost.
	/// </summary>
	private StatusEffect frostEffect;

	[SerializeField]
	private float timeTakeDamage = 0.1f;
	private float m_timeTakeDamage;
	private List<GameObject> listTriggerObjects = new List<GameObject>();


	protected override void Awake(){
		base.Awake();
		// Copies made here belong to this projectile, so the assets loaded by Resources are not
		// modified.
		frostEffect = Instantiate(Resources.Load("Ability/StatusEffect/Frost")) as FrostEffect;
		fireSound = Resources.Load<AudioClip>("Audio/CarSFX/Icecream/"+fireSoundName);

		if(statusEffect != null){
			for(int i=0; i<statusEffect.Count; i++){
				// Each entry is swapped for its own copy, so the effects handed to targets are
				// this projectile's instances.
				statusEffect[i] = Instantiate(statusEffect[i]);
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
		m_timeTakeDamage -= Time.fixedDeltaTime;
		if(listTriggerObjects.Count > 0 && m_timeTakeDamage <= 0)
		{
			m_timeTakeDamage = timeTakeDamage;
			// The fire sound plays once per damage tick, not once per target.
			CustomMusicController.instance.PlaySFX(fireSound, 0, CustomMusicController.VOLUME_SFX);
			for(int i=0; i<listTriggerObjects.Count; i++){
				GameObject o = listTriggerObjects[i];
				if(o == null){
					listTriggerObjects.Remove(o);
				}else{
					if(o.GetComponent<BaseController>() != null){
						if(o.CompareTag("Enemy")){
							AIController ai = o.GetComponent<AIController>();
							if(ai.guard > 0)
							{
								ai.Guard -= _kineticDamage;
							}else{
								ai.CurrentHP -= _kineticDamage;
								ai.carEvent.InvokeDamageFrost(_kineticDamage);
								// Frost is looked up by the integer value of
								// StatusEffectType.Frost, so it is added only when no Frost entry
								// is active on that target.
								if(ai!=null && !ai.carProps.statusEffectManager.dictEffects.ContainsKey((int)StatusEffectType.Frost))
								ai.carProps.statusEffectManager.AddEffect(frostEffect, ai.gameObject);
								
							}
						}else{
							PlayerController p = o.GetComponent<PlayerController>();
							if(p.guard > 0)
							{
								p.Guard -= _kineticDamage;
							}else{
								p.CurrentHP -= _kineticDamage;
								p.carEvent.InvokeDamageFrost(_kineticDamage);
								if(p!=null && !p.carProps.statusEffectManager.dictEffects.ContainsKey((int)StatusEffectType.Frost))
								p.carProps.statusEffectManager.AddEffect(frostEffect, p.gameObject);
							}
						}
					}else if(o.GetComponent<PlayerControllerNetwork>() != null){
						PlayerControllerNetwork pOn = o.GetComponent<PlayerControllerNetwork>();
						// Network damage is applied only on the client that owns the hit player.
						if(pOn.isLocalPlayer){
							if(pOn.guard > 0)
							{
								pOn.Guard -= _kineticDamage;
							}else{
								pOn.TotalDamage += _kineticDamage;
								pOn.LastHitNetId = ownerId;
								pOn.carEvent.InvokeDamageFrost(_kineticDamage);
								if(pOn!=null && !pOn.carProps.statusEffectManager.dictEffects.ContainsKey((int)StatusEffectType.Frost))
								pOn.carProps.statusEffectManager.AddEffect(frostEffect, pOn.gameObject);
							}
						}
					}
					for(int j=0;j<statusEffect.Count;j++){
						o.GetComponent<CarProperties>().statusEffectManager.AddEffect(statusEffect[j], o);
					}
				}
			}
		}
	}

	void OnDisable(){
		// Leaves the stream with no collider and no tracked targets until something turns them
		// back on.
		coll.enabled = false;
		listTriggerObjects.Clear();
	}
	void OnTriggerEnter(Collider col)
	{
		if(col.transform.root.GetComponent<PlayerControllerNetwork>() != null){
			bool isTeamGetHit = isAllyProjectile();
			if(col.transform.root.CompareTag("Player") && !isTeamGetHit && !isPlayerMeProjectile()){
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
