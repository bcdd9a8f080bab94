/*
 * Stuns a car. The rigidbody becomes kinematic, input components are disabled, and either the main
 * UI (for the player) or the AI is switched off. A "Stunned" label is shown. EndEffect reverses
 * each step, but a dead car keeps its kinematic body.
 */
using UnityEngine;

public class StunEffect : StatusEffect
{
    public override void ApplyEffect()
    {
        base.ApplyEffect();
        if (target != null && target.GetComponent<RCCCarControllerV2>() != null)
        {
            var rccCarCtrlV2 = target.GetComponent<RCCCarControllerV2>();
            // A kinematic rigidbody is no longer moved by physics, which holds the car in place.
            rccCarCtrlV2.rigid.isKinematic = true;          

            if (pOnline != null)
            {
                CarUserControlNetwork carUserCtrlNet = pOnline.GetComponent<CarUserControlNetwork>();
                carUserCtrlNet.enabled = false;
                // On remote copies, inputs and results queued for the car are dropped.
                if (!pOnline.isLocalPlayer)
                {
                    carUserCtrlNet._inputsList.Clear();
                    carUserCtrlNet._resultsList.Clear();
                }
                    
            }
            else if (pOffline != null)
            {
                if (pOffline.GetComponent<CarUserControl>() != null)
                    pOffline.GetComponent<CarUserControl>().enabled = false;
            }

            if (target.CompareTag("Player"))
            {
                // Disabling the MainUI component turns off the player's UI while stunned.
                MainUI.Instance.enabled = false;
                
            }
            else
            {
                if (target.GetComponent<AIController>() != null)
                {
                    target.GetComponent<AIController>().isStunned = true;
                }
            }

            ManualSingletonMono<SGHUDTextManager>.Instance.AddText("Stunned", target.GetComponent<CarProperties>().refColliders.transform,Color.yellow);
        }
    }

    public override void EndEffect()
    {
        base.EndEffect();
        if (target != null && target.GetComponent<RCCCarControllerV2>() != null)
        {
            var rccCarCtrlV2 = target.GetComponent<RCCCarControllerV2>();
            var carProp = target.GetComponent<CarProperties>();

            // Dead cars stay kinematic.
            if (!carProp.IsDie)
            {
                rccCarCtrlV2.rigid.isKinematic = false;                
            }

            if (pOnline != null)
            {
                // Online input is re-enabled without checking whether the car is local.
                pOnline.GetComponent<CarUserControlNetwork>().enabled = true;                
            }
            else if (pOffline != null)
            {
                if (pOffline.GetComponent<CarUserControl>() != null)
                    pOffline.GetComponent<CarUserControl>().enabled = true;
            }

            if (target.CompareTag("Player"))
            {
                MainUI.Instance.enabled = true;
            }
            else
            {
                if (target.GetComponent<AIController>() != null)
                {
                    target.GetComponent<AIController>().isStunned = false;
                }
            }    

        }
    }
}
