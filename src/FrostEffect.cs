/*
 * Builds up frost until it freezes a car. ApplyEffect subscribes OnTakeFrostDamage to the car's
 * frost-damage event. Each hit adds to totalDamageIce and restarts ResetFreezeTrigger. If no hit
 * arrives within timeResetFreezeTrigger, that coroutine clears the total, raises InvokeEndFrost
 * and ends the effect. Reaching totalDamageTrigger freezes the car instead. Offline, the freeze is
 * applied locally and EndFreeze_Coroutine undoes it after duration; online, the local player sends
 * CallCmdActiveFrost.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;

[CreateAssetMenu(menuName = "StatusEffect/Frost", order = 1)]
public class FrostEffect : StatusEffect 
{
	Coroutine	resetCoroutine;
	[SerializeField] GameObject iceCube;
	/// <summary>
	/// Window in seconds for the next frost hit before the built-up damage resets.
	/// </summary>
	[SerializeField] float timeResetFreezeTrigger = 1f;
	[SerializeField] float timeWarmAfterFreeze = .5f;
	/// <summary>
	/// Damage needed to freeze. With the default of 300, hits of 120, 120 and 120 in quick
	/// succession give 120, 240 and then 360, which triggers the freeze.
	/// </summary>
	[SerializeField] int totalDamageTrigger = 300;
	/// <summary>
	/// The pooled ice-cube instance, kept so that EndFreeze_Coroutine can despawn it.
	/// </summary>
	Transform fxObject;
	public override void ApplyEffect ()
	{
		base.ApplyEffect ();
		if(pOnline != null) 
		{
			pOnline.carEvent.OnTakeDamageFrostEvent += OnTakeFrostDamage;
		} 
		else if(pOffline != null) 
		{
			pOffline.carEvent.OnTakeDamageFrostEvent += OnTakeFrostDamage;
		}

	}

	/// <summary>
	/// Empty override: the base Update body does not run for this effect. The event handler and
	/// coroutines below drive its lifetime.
	/// </summary>
	public override void Update ()
	{
	}

	void OnTakeFrostDamage(short _damage)
	{
		CarProperties _carProp 	= pOnline != null ? pOnline.carProps : (pOffline != null ? pOffline.carProps : null);
		CarEventHandler _carEvent = pOnline != null ? pOnline.carEvent : (pOffline != null ? pOffline.carEvent : null);

		// If the car is immune, the hit adds nothing, but the threshold check below still runs
		// against any existing total.
		if (_carProp != null && !_carProp.immuneFrost) {
			_carProp.totalDamageIce += _damage;

			// Any running reset timer is stopped before a new one starts, so the window always
			// counts from the latest hit.
			if (resetCoroutine != null) {
				if (pOffline != null) {
					pOffline.StopCoroutine (resetCoroutine);
				} else if (pOnline != null) {
					pOnline.StopCoroutine (resetCoroutine);
				}
				resetCoroutine = null;
			}

			if (resetCoroutine == null) {
				if (pOffline != null) {
					resetCoroutine = pOffline.StartCoroutine (ResetFreezeTrigger (_carEvent, _carProp));
				} else if (pOnline != null) {
					resetCoroutine = pOnline.StartCoroutine (ResetFreezeTrigger (_carEvent, _carProp));
				}
			}
		}
		if(_carProp != null && _carProp.totalDamageIce >= totalDamageTrigger)
		{
			// The reset timer is stopped so it cannot clear the total or end the effect while the
			// car is frozen.
			if(resetCoroutine != null)
			{
				if(pOffline != null)
				{
					pOffline.StopCoroutine(resetCoroutine);
				}
				else if(pOnline != null)
				{
					pOnline.StopCoroutine(resetCoroutine);
				}
				resetCoroutine = null;
			}
			// Unsubscribing stops further hits from stacking during the freeze.
			_carEvent.OnTakeDamageFrostEvent -= OnTakeFrostDamage;
			_carProp.totalDamageIce = 0;
			if(target != null && target.GetComponent<RCCCarControllerV2>() != null)
			{
				var carController = target.GetComponent<RCCCarControllerV2>();
				carController.rigid.isKinematic = true;
				if(pOffline != null)
				{
					if(target.CompareTag("Player"))
					{
						ManualSingletonMono<MainUI>.Instance.enabled = false;
						if(pOffline.GetComponent<CarUserControl>() != null)
						{
							pOffline.GetComponent<CarUserControl>().enabled = false;
						}
					}
					else if(target.GetComponent<AIController>() != null)
					{
						(target.GetComponent<AIController>()).isStunned = true;
					}
					if(iceCube != null)
					{
						fxObject = PoolManager.Pools[DefinedPoolName.EFFECTS].Spawn(iceCube);
						fxObject.transform.position = target.transform.position;
						// The cube is placed at the car's position and rotated 270 degrees around
						// X.
						fxObject.transform.rotation = Quaternion.Euler(new Vector3(270, 0 ,0));
						fxObject.gameObject.SetActive(true);
					}
					ManualSingletonMono<SGHUDTextManager>.Instance.AddText("Freezed", target.GetComponent<CarProperties>().refColliders.transform, new Color32(0, 0,0xFF, 0x00));
				}
				else if(pOnline != null)
				{
					if(pOnline.isLocalPlayer)
					{
						pOnline.GetComponent<CarUserControlNetwork>().enabled = false;
						// Online, the freeze is requested through a command with this car's id and
						// the duration. Only the local player's copy sends it.
						pOnline.GetComponent<PlayerSkillCommands>().CallCmdActiveFrost(pOnline.unetId, duration);
						if(iceCube != null)
						{
							fxObject = PoolManager.Pools[DefinedPoolName.EFFECTS].Spawn(iceCube);
							fxObject.transform.position = target.transform.position;
							fxObject.transform.rotation = Quaternion.Euler(new Vector3(270, 0 ,0));
							fxObject.gameObject.SetActive(true);
						}
					}
				}
			}
			if(pOffline != null)
			{
				// Only the offline path schedules the thaw here.
				pOffline.StartCoroutine(EndFreeze_Coroutine());
			}
		}
	}

	IEnumerator EndFreeze_Coroutine()
	{
		yield return new WaitForSeconds(duration);
		if(target != null && target.GetComponent<RCCCarControllerV2>() != null)
		{
			var carController = target.GetComponent<RCCCarControllerV2>();
			var data = target.GetComponent<CarProperties>();
			// A dead car keeps its kinematic body.
			if(!data.IsDie)
			{
				carController.rigid.isKinematic = false;
			}
			if(pOnline != null) 
			{
				pOnline.GetComponent<CarUserControlNetwork>().enabled = true;
			} 
			else if(pOffline != null && pOffline.GetComponent<CarUserControl>() != null) 
			{
				pOffline.GetComponent<CarUserControl>().enabled = true;
			}
			if(target.CompareTag("Player")) {
				ManualSingletonMono<MainUI>.Instance.enabled = true;
			} else if(target.GetComponent<AIController>() != null) 
			{
				(target.GetComponent<AIController>()).isStunned = false;
			}

			if(fxObject != null)
			PoolManager.Pools[DefinedPoolName.EFFECTS].Despawn(fxObject);
		}
	}

	/// <summary>
	/// Takes the event handler and properties resolved at hit time. It runs only if no newer hit
	/// restarts it within the window.
	/// </summary>
	IEnumerator ResetFreezeTrigger(CarEventHandler carEvent, CarProperties carProps)
	{
		yield return new WaitForSeconds (timeResetFreezeTrigger);
		carEvent.OnTakeDamageFrostEvent -= OnTakeFrostDamage;
		carProps.totalDamageIce = 0;

		carEvent.InvokeEndFrost (timeWarmAfterFreeze);

		EndEffect ();
	}
}
