/*
 * Uses the special skill when a visible target is within range and in the front half of the car,
 * judged in the car's local space.
 */
using UnityEngine;

public class BigFootAI : CarAI
{
    protected override void InitAI()
    {
        base.InitAI();
        if (gun != null)
        {
            rangeActiveSpecSkill = ((BigFootSpecialSkill)gun.specialSkill).RadiusImpact - 1f;
        }
        rangeActiveSpecSkill = 15f;
    }

    protected override void UpdateAISpecialSkill()
    {
        base.UpdateAISpecialSkill();
        if (gun.specialSkill.isCanUse() && target != null
            && !target.GetComponent<CarProperties>().isInvisible
            && Vector3.Distance(transform.position, target.position) <= rangeActiveSpecSkill)
        {
            Vector3 localTarget = transform.InverseTransformDirection(target.position - transform.position);
            // Angle from forward, signed by which side the target is on: local (1,0,0) gives +90
            // and passes the next check, and local (0,0,-1) gives 180 and fails it.
            float angle = Vector3.Angle(Vector3.forward, localTarget) * Mathf.Sign(localTarget.x);
            if (Mathf.Abs(angle) <= 90)
            {
                gun.UseSpecialSkill(aiController.carProps.listIgnoreCol, false);
            }
        }
    }
}
