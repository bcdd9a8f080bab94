/*
 * Spreads totalDamageVirus over duration, dealing one hit per second. A share of each hit heals
 * the caster when the caster has the Ambulance passive skill. If the infected car dies first,
 * HandleOnDieEvent stops the ticks and spawns a pooled VirusExplosion, handing its virus entry the
 * same caster, damage and duration. Update is empty, so the coroutine, not the base timer, ends
 * the effect. EndEffect destroys the instance, so each VirusEffect is used once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "StatusEffect/Virus", order = 1)]
public class VirusEffect : StatusEffect
{

    /// <summary>
    /// Total damage over the whole effect; each tick deals totalDamageVirus divided by duration.
    /// </summary>
    [SerializeField] public short totalDamageVirus;
    [SerializeField] private GameObject virusFx;
    

    /// <summary>
    /// Handle of the running tick loop, kept so it can be stopped on end or death; null once
    /// stopped.
    /// </summary>
    private Coroutine virusCoroutine;
    /// <summary>
    /// Set only offline, and only when the caster has the Ambulance passive; used to heal that
    /// caster.
    /// </summary>
    private BaseController ownerController;

    /// <summary>
    /// Share of each tick returned to the caster as HP. It stays 0 when the caster lacks the
    /// passive, so no healing happens.
    /// </summary>
    private float hpAbsorb;

    public override void ApplyEffect()
    {
        base.ApplyEffect();
        if (pOnline != null)
        {
            if (SGPlayersManager.Instance.unetPlayers.ContainsKey(ownerID))
            {
                PlayerControllerNetwork owner = SGPlayersManager.Instance.unetPlayers[ownerID].pNet;
                if (owner != null &&
                    owner.carProps.typePassiveSkill == PassiveSkills.AmbulancePassiveSkill)
                {
                    hpAbsorb = (owner.carProps.skillManager.passiveSkill as AmbulancePassiveSkill).hpAbsorb;
                }
            }
            
            // Subscribes before the loop starts so a death during the first tick is caught.
            pOnline.carEvent.OnDieEvent += HandleOnDieEvent;
            virusCoroutine = pOnline.StartCoroutine(Virus_Coroutine());
        }
        else if (pOffline != null)
        {
            // The player is checked first, then enemies in order until the first match with the
            // Ambulance passive.
            if (SpawnManager.Instance.player.id == ownerID && 
                SpawnManager.Instance.player.carProps.typePassiveSkill == PassiveSkills.AmbulancePassiveSkill)
            {
                ownerController = SpawnManager.Instance.player;
                hpAbsorb = (ownerController.carProps.skillManager.passiveSkill as AmbulancePassiveSkill).hpAbsorb;
            }
            else
            {
                for (int i = 0; i < SpawnManager.Instance.listEnemyInScene.Count; i++)
                {
                    if (SpawnManager.Instance.listEnemyInScene[i].id == ownerID &&
                     SpawnManager.Instance.listEnemyInScene[i].carProps.typePassiveSkill == PassiveSkills.AmbulancePassiveSkill)
                    {
                        ownerController = SpawnManager.Instance.listEnemyInScene[i];
                        hpAbsorb = (ownerController.carProps.skillManager.passiveSkill as AmbulancePassiveSkill).hpAbsorb;
                        break;
                    }
                }
            }
            
            pOffline.carEvent.OnDieEvent += HandleOnDieEvent;
            virusCoroutine = pOffline.StartCoroutine(Virus_Coroutine());
        }
    }

    /// <summary>
    /// Empty on purpose: the base countdown would call EndEffect, which here destroys the instance
    /// while the coroutine still runs.
    /// </summary>
    public override void Update()
    {
    }

    public override void EndEffect()
    {

        // Stops the loop on whichever controller hosts it.
        if (virusCoroutine != null)
        {
            if (pOnline != null)
            {
                pOnline.StopCoroutine(virusCoroutine);
            }
            if (pOffline != null)
            {
                pOffline.StopCoroutine(virusCoroutine);
            }

            virusCoroutine = null;
        }

        // Unsubscribes so a later death of this car no longer reaches a finished effect.
        if (pOnline != null)
        {
            pOnline.carEvent.OnDieEvent -= HandleOnDieEvent;
        }
        else if (pOffline != null)
        {
            pOffline.carEvent.OnDieEvent -= HandleOnDieEvent;
        }

        base.EndEffect();
        // Runs after base.EndEffect so OnEndEffect listeners still get the instance. Unity
        // destroys it only at the end of the frame.
        Destroy(this);
    }

    IEnumerator Virus_Coroutine()
    {
        // Uses the plain duration; the statusDuration bonus from the base ApplyEffect does not
        // lengthen the virus.
        float _duration = duration;
        // Example: 100 damage over 5 s gives 20 per tick. 100 over 3 s truncates 33.3 to 33,
        // dealing 99 in total.
        short _dmgSec = (short)(totalDamageVirus / _duration);
        if (target != null)
        {            
            // The virus visual is created once per car and stored on CarProperties, then toggled
            // on later infections.
            CarProperties carData = target.transform.root.GetComponent<CarProperties>();
            if (carData.virusGameObj == null)
            {
                carData.virusGameObj = SGGameObjectUtils.LoadGameObject(carData.particlesContainer, virusFx);                
                carData.virusGameObj.transform.localPosition = carData.refColliders.transform.localPosition;
            }

            carData.virusGameObj.SetActive(true);            
      
            WaitForSeconds delay = new WaitForSeconds(1f);

            // Each pass deals damage, subtracts one second and shows the number, then leaves
            // before waiting after the last hit. Duration 5 gives hits at 0, 1, 2, 3 and 4 s;
            // duration 2.5 gives 3 hits.
            while (_duration > 0f)
            {
                
                if (pOnline != null)
                {
                    // Only the owning client applies damage and asks for the caster's heal.
                    // Example: 20 damage with hpAbsorb 0.5 heals 10.
                    if (pOnline.isLocalPlayer)
                    {
                        pOnline.TotalDamage += _dmgSec;
                        pOnline.LastHitNetId = ownerID;
                        pOnline.CallCmdHealHP(ownerID, (short)(_dmgSec * hpAbsorb));
                    }                    
                }
                else if (pOffline != null)
                {
                    if (pOffline.CompareTag("Player"))
                    {
                        (pOffline as PlayerController).CurrentHP -= _dmgSec;
                    }
                    else
                    {
                        (pOffline as AIController).CurrentHP -= _dmgSec;
                    }

                    // Offline, the heal is applied directly to the caster's HP.
                    if (ownerController != null)
                    {
                        if(ownerController is PlayerController)
                        {
                            (ownerController as PlayerController).CurrentHP += (short)(_dmgSec * hpAbsorb);
                        }
                        else if (ownerController is AIController)
                        {
                            (ownerController as AIController).CurrentHP += (short)(_dmgSec * hpAbsorb);
                        }
                    }
                }

                _duration -= 1;                
                ManualSingletonMono<SGHUDTextManager>.Instance.AddText("<color=#FF3203FF>" + _dmgSec + "</color>", carData.refColliders.transform);
                if (_duration <= 0f)
                    break;
                yield return delay;
            }
            carData.virusGameObj.SetActive(false);
            // Natural finish; EndEffect unsubscribes the death handler and destroys this instance.
            EndEffect();
        }

    }


    /// <summary>
    /// Runs when the infected car dies. The effect is ended only if the loop is still running; the
    /// explosion is spawned in every case.
    /// </summary>
    private void HandleOnDieEvent()
    {
        if (virusCoroutine != null)
        {
           
            if (pOnline != null)
            {
                pOnline.StopCoroutine(virusCoroutine);
            }
            if (pOffline != null)
            {
                pOffline.StopCoroutine(virusCoroutine);
            }

            virusCoroutine = null;
            EndEffect();

        }
        // Only the first VirusEffect in the explosion's list receives this effect's caster, total
        // damage and duration.
        var effectInstance = PathologicalGames.PoolManager.Pools[DefinedPoolName.EFFECTS].Spawn("VirusExplosion").GetComponent<VirusEffectElemental>();
        for (int i = 0; i < effectInstance.listEffectInstance.Count; i++)
        {
            if (effectInstance.listEffectInstance[i] is VirusEffect)
            {
                effectInstance.listEffectInstance[i].ownerID = ownerID;
                (effectInstance.listEffectInstance[i] as VirusEffect).totalDamageVirus = totalDamageVirus;
                (effectInstance.listEffectInstance[i] as VirusEffect).duration = duration;
                break;
            }                
        }
        // Places the explosion at the dead car and hides the car's virus visual.
        effectInstance.transform.position = target.transform.position;
        target.transform.root.GetComponent<CarProperties>().virusGameObj.SetActive(false);
    }

}
