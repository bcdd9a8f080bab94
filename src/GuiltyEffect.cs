/*
 * Marks a car as guilty and damages it repeatedly while the mark lasts. ApplyEffect subscribes to
 * the caster's death event so the mark ends early if the caster dies, adds a red tag to the car's
 * nickname, and starts the damage coroutine on the target's own component. It also shows an icon
 * when the target is the player and loads the laser visual once. Every interval the coroutine
 * damages the car's shield or HP, scaled by the car's current speed. EndEffect clears the flag the
 * coroutine checks before and after each wait, drops the death subscription and restores the
 * nickname.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuiltyEffect : StatusEffect
{

    /// <summary>
    /// Fraction of extra damage added on top of each tick: 0 adds nothing, 0.5 adds half again.
    /// ReapplyEffect copies it from the newer effect.
    /// </summary>
    [HideInInspector] public float extraBuffItem = 0;

    /// <summary>
    /// Base damage of every tick, before the speed term is added.
    /// </summary>
    [SerializeField] private short fixedDamage = 20;
    /// <summary>
    /// Seconds between two damage ticks.
    /// </summary>
    [SerializeField] private float intervalTime = 0.5f;
    /// <summary>
    /// Damage added per unit of the car's current speed.
    /// </summary>
    [SerializeField] private float xDamage = 2;

    /// <summary>
    /// Loop condition of Guilty_Coroutine, checked again after each wait. EndEffect sets it false,
    /// so no tick lands after the end.
    /// </summary>
    private bool isGuilty = false;
    /// <summary>
    /// Created once per effect instance, then reused and moved above the car on every tick.
    /// </summary>
    private GameObject laserFx;
    /// <summary>
    /// The caster's events that ApplyEffect subscribed to; EndEffect unsubscribes from them.
    /// </summary>
    private CarEventHandler ownerEvents;

    public override void ApplyEffect()
    {
        base.ApplyEffect();
        if (pOffline != null)
        {
            // Offline, the caster is searched among the enemies first and then matched against the
            // player.
            var owner = SpawnManager.Instance.listEnemyInScene.Find(r => r.id == ownerID);
            if (owner != null)
            {
                ownerEvents = owner.GetComponent<CarEventHandler>();
                ownerEvents.OnDieEvent += HandleOnOwnerDieEvent;
            }
            else
            {
                if (SpawnManager.Instance.player.id == ownerID)
                {
                    ownerEvents = SpawnManager.Instance.player.GetComponent<CarEventHandler>();
                    ownerEvents.OnDieEvent += HandleOnOwnerDieEvent;
                }
            }
        }               
        else if (pOnline != null)
        {
            // Online, casters are looked up by network id in the players dictionary.
            if (SGPlayersManager.Instance.unetPlayers.ContainsKey(ownerID))
            {
                ownerEvents = SGPlayersManager.Instance.unetPlayers[ownerID].pNet.GetComponent<CarEventHandler>();
                ownerEvents.OnDieEvent += HandleOnOwnerDieEvent;
            }
            
        }

        CarProperties carProps = target.GetComponent<CarProperties>();
        if (carProps.nicknameTrans != null)
        {
            carProps.nicknameTrans.GetComponent<UnityEngine.UI.Text>().text = carProps.nickname + "<color=#ff0000>-GUILTY</color>";
        }

                     
        // A ScriptableObject cannot run coroutines, so the loop is hosted by the target's
        // MonoBehaviour. Unity therefore stops it if that object is disabled or destroyed.
        if (pOnline != null)
            pOnline.GetComponent<MonoBehaviour>().StartCoroutine(Guilty_Coroutine());
        else if (pOffline != null)
             pOffline.GetComponent<MonoBehaviour>().StartCoroutine(Guilty_Coroutine());

        if (target.CompareTag("Player"))
        {
            EffectIcon.Instance.AddEffectIcon(effectId);
            
        }

        if (laserFx == null)
        {
            laserFx = Instantiate(Resources.Load("Prefabs/Effects/Police_laser")) as GameObject;
        }
    }

    public override void EndEffect()
    {
        base.EndEffect();
        isGuilty = false;
        if (ownerEvents != null)
        {
            ownerEvents.OnDieEvent -= HandleOnOwnerDieEvent;
            ownerEvents = null;
        }
        if (target != null && target.GetComponent<CarProperties>() != null)
        {
            CarProperties carProps = target.GetComponent<CarProperties>();
            if (carProps.nicknameTrans != null)
            {
                carProps.nicknameTrans.GetComponent<UnityEngine.UI.Text>().text = carProps.nickname;
            }
        }
    }

    public override void ReapplyEffect(StatusEffect effect)
    {
        base.ReapplyEffect(effect);
        // Resets the timer to the plain duration, without the statusDuration bonus that the base
        // ApplyEffect adds.
        timeRemaining = duration;
        ownerID = effect.ownerID;
        if (effect is GuiltyEffect)
        {
            extraBuffItem = (effect as GuiltyEffect).extraBuffItem;
        }          
    }

    private IEnumerator Guilty_Coroutine()
    {
        isGuilty = true;
        short _dmgSec = fixedDamage;
        RCCCarControllerV2 carController = target.GetComponent<RCCCarControllerV2>();
        var carProps = target.GetComponent<CarProperties>();
        WaitForSeconds delay = new WaitForSeconds(intervalTime);
        // Waits first, so the first tick lands one interval after apply. The loop stops on
        // EndEffect or when the car dies.
        while (isGuilty && !carProps.IsDie)
        {
            yield return delay;
            if (!isGuilty || carProps.IsDie)
                break;
            laserFx.gameObject.SetActive(true);
            laserFx.transform.position = target.transform.position + new Vector3(0, 3, 0);
            laserFx.GetComponent<ParticleSystem>().Play();

            // Example: fixedDamage 20, speed 40 and xDamage 2 give 100. With extraBuffItem 0.5 the
            // tick is 100 + 50 = 150, then clamped to 0..9999.
            short _dmg = (short)(fixedDamage + (carController.speed * xDamage));
            _dmgSec = (short)((_dmg * 1) + (_dmg * extraBuffItem));
            _dmgSec = (short)Mathf.Clamp(_dmgSec, 0, 9999);

            if (pOnline != null)
            {
                // Only the client that owns this car changes its damage and last-hit values, so
                // the hit is counted once. Every client still shows the number.
                if (pOnline.isLocalPlayer)
                {
                    pOnline.LastHitNetId = ownerID;
                    // While the shield has points, the tick goes to the shield instead of HP.
                    if (pOnline.guard > 0)
                    {
                        pOnline.OnShieldDamage(_dmgSec);
                    }
                    else
                    {
                        pOnline.TotalDamage += _dmgSec;
                    }
                    

                    
                }
                // Damage on enemies shows in the default white, damage on the own car in red.
                if (pOnline.CompareTag("Enemy"))
                    ManualSingletonMono<SGHUDTextManager>.Instance.AddText(_dmgSec.ToString(), pOnline.transform);
                else
                    ManualSingletonMono<SGHUDTextManager>.Instance.AddText(_dmgSec.ToString(), pOnline.transform, Color.red);
            }
            else if (pOffline != null)
            {
                // Offline, the car is cast to PlayerController or AIController by its Player tag
                // to reach its Guard and CurrentHP setters.
                if (pOffline.CompareTag("Player"))
                {
                    if (pOffline.guard > 0)
                        (pOffline as PlayerController).Guard -= _dmgSec;
                    else
                        (pOffline as PlayerController).CurrentHP -= _dmgSec;
                    ManualSingletonMono<SGHUDTextManager>.Instance.AddText(_dmgSec.ToString(), pOffline.transform, Color.red);
                }
                else
                {
                    if (pOffline.guard > 0)
                        (pOffline as AIController).Guard -= _dmgSec;
                    else
                        (pOffline as AIController).CurrentHP -= _dmgSec;
                    ManualSingletonMono<SGHUDTextManager>.Instance.AddText(_dmgSec.ToString(), pOffline.transform);
                }
                
            }            
        }
    }

    /// <summary>
    /// Zeroing the timer keeps the base Update from calling EndEffect a second time.
    /// </summary>
    private void HandleOnOwnerDieEvent()
    {        
        timeRemaining = 0;
        EndEffect();
    }
}
