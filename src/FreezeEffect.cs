/*
 * Freezes a car in place. ApplyEffect makes its rigidbody kinematic, disables the input component
 * for the online or offline controller and resets the accumulated ice damage. It also turns off
 * MainUI for the player or sets isStunned on an AI, and shows a "Freezed" HUD label. EndEffect
 * reverses these steps and resets the ice damage again.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "StatusEffect/Freeze", order = 1)]
public class FreezeEffect : StatusEffect 
{
	public override void ApplyEffect ()
	{
		base.ApplyEffect ();
		if(target != null && target.GetComponent<RCCCarControllerV2>() != null)
		{
			var carController = target.GetComponent<RCCCarControllerV2>();
			// A kinematic rigidbody stops physics from moving the car while it is frozen.
			carController.rigid.isKinematic = true;
			if(pOnline != null) 
			{
				pOnline.GetComponent<CarUserControlNetwork>().enabled = false;
				pOnline.carProps.totalDamageIce = 0;
				// On remote copies, buffered network inputs and results are cleared so they are
				// not replayed after the thaw.
				if(!pOnline.isLocalPlayer)
				{
					pOnline.GetComponent<CarUserControlNetwork>()._inputsList.Clear ();
					pOnline.GetComponent<CarUserControlNetwork>()._resultsList.Clear ();
				}
			} 
			else if(pOffline != null && pOffline.GetComponent<CarUserControl>() != null) 
			{
				pOffline.GetComponent<CarUserControl>().enabled = false;
				pOffline.carProps.totalDamageIce = 0;
			}

			if(target.CompareTag("Player")) {
				ManualSingletonMono<MainUI>.Instance.enabled = false;
			} else if(target.GetComponent<AIController>() != null) 
			{
				(target.GetComponent<AIController>()).isStunned = true;
			}
			// Blue label with an alpha byte of 0.
			ManualSingletonMono<SGHUDTextManager>.Instance.AddText("Freezed", target.GetComponent<CarProperties>().refColliders.transform, new Color32(0, 0,0xFF, 0x00));
		}
	}

	public override void EndEffect ()
	{
		base.EndEffect ();
		if(target != null && target.GetComponent<RCCCarControllerV2>() != null)
		{
			var carController = target.GetComponent<RCCCarControllerV2>();
			var carData = target.GetComponent<CarProperties>();
			carData.totalDamageIce = 0;
			// A dead car keeps its kinematic body; only a living car gets physics back.
			if(!carData.IsDie)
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
		}
	}
}
