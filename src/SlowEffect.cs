/*
 * Slows a car. ApplyEffect scales the car's horizontal velocity by slowValuePercent and caps max
 * speed at the remaining share of its original speed. EndEffect restores max speed to originSpeed.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "StatusEffect/Slow", order = 1)]
public class SlowEffect : StatusEffect
{

    /// <summary>
    /// Fraction between 0 and 1. With 0.3, horizontal velocity is multiplied by 0.3 and maxspeed
    /// becomes 70% of originSpeed.
    /// </summary>
    public float slowValuePercent;

    /// <summary>
    /// True while the slow is active, so reapplying while already slowed does not show the "Slowed"
    /// text again.
    /// </summary>
    bool isSlow = false;
    Vector3 slowVelocity;

    public override void ApplyEffect()
    {
        base.ApplyEffect();
        if (target != null && target.GetComponent<RCCCarControllerV2>())
        {
            var rccCarCtrlV2 = target.GetComponent<RCCCarControllerV2>();
            Vector3 currentSpeed = rccCarCtrlV2.rigid.velocity;
            rccCarCtrlV2.rigid.velocity = new Vector3(currentSpeed.x * slowValuePercent, currentSpeed.y, currentSpeed.z * slowValuePercent);
            rccCarCtrlV2.maxspeed = rccCarCtrlV2.originSpeed * (1 - slowValuePercent);

            if (!isSlow)
            {
                ManualSingletonMono<SGHUDTextManager>.Instance.AddText("Slowed", target.GetComponent<CarProperties>().refColliders.transform,new Color(0.49411765f,0.105882354f,0.7137255f));
                
            }
           
        }
        isSlow = true;
    }
   
    public override void EndEffect()
    {
        base.EndEffect();
        if (target != null && target.GetComponent<RCCCarControllerV2>() != null)
        {
            var rccCarCtrlV2 = target.GetComponent<RCCCarControllerV2>();
            rccCarCtrlV2.maxspeed = rccCarCtrlV2.originSpeed;
        }
        isSlow = false;
    }
}
