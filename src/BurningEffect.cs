/*
 * Burning damage over time for a car. ApplyEffect starts Burning_Coroutine on whichever controller
 * is set, online first. The coroutine turns on the car's burning particles and flag, deals one
 * tick right away and then one per second, and clears the flag and particles when it finishes.
 * EndEffect stops the coroutine early and clears the same state itself.
 */
using UnityEngine;
using System.Collections;

public class BurningEffect : StatusEffect 
{
	/// <summary>
	/// Total damage spread across the effect's duration. It is split into equal per-second ticks.
	/// </summary>
	[SerializeField] public short totalDamageBurning = 0;
	Coroutine burningCoroutine;
	public override void ApplyEffect ()
	{
		base.ApplyEffect ();
		if(pOnline != null)
		{
			// The handle is kept so that EndEffect can stop the loop.
			burningCoroutine = pOnline.StartCoroutine(Burning_Coroutine());
		}
		else if(pOffline != null)
		{
			burningCoroutine = pOffline.StartCoroutine(Burning_Coroutine());
		}
	}

	public override void EndEffect ()
	{
		base.EndEffect ();
		if (burningCoroutine != null) {
			if (pOnline != null) {
				pOnline.StopCoroutine (burningCoroutine);
			}
			if (pOffline != null) {
				pOffline.StopCoroutine (burningCoroutine);
			}
			burningCoroutine = null;
		}
		// Stopping the coroutine skips its own cleanup at the end, so the flag and particles are
		// reset here.
		if (target != null) {
			CarProperties carData = target.transform.root.GetComponent<CarProperties> ();
			carData.isBurning = false;
			carData.particleBurning.SetActive (false);
		}
	}

	IEnumerator Burning_Coroutine()
	{	
		// The per-tick damage is truncated to a short. For example, 100 over a duration of 3 gives
		// 33 per tick, 99 in total.
		short _dmgSec = (short)(totalDamageBurning/duration);
		float _dur = duration;

		if(target != null)
		{
			CarProperties carData = target.transform.root.GetComponent<CarProperties> ();
			carData.particleBurning.SetActive (true);
			carData.isBurning = true;

			WaitForSeconds delay = new WaitForSeconds(1f);
			// A fractional duration rounds the tick count up. With 2.5, the loop runs at 2.5, 1.5
			// and 0.5, which is three ticks.
			while(_dur > 0)
			{
				if(pOnline != null)
				{
					// Online, only the local player's copy adds damage and records the owner as
					// the last hitter.
					if(pOnline.isLocalPlayer)
					{
						pOnline.TotalDamage += _dmgSec;
						pOnline.LastHitNetId = ownerID;
					}
				}
				else if(pOffline != null)
				{
					if(pOffline.CompareTag("Player"))
					{
						(pOffline as PlayerController).CurrentHP -= _dmgSec;
					}
					else
					{
						(pOffline as AIController).CurrentHP -= _dmgSec;
					}
				}
				_dur --;
				ManualSingletonMono<SGHUDTextManager>.Instance.AddText("<sprite=4><color=#FF3203FF>" + _dmgSec + "</color>", 
					carData.refColliders.transform);
				yield return delay;
			}
			carData.isBurning = false;
			carData.particleBurning.SetActive (false);
		}
	}
}
