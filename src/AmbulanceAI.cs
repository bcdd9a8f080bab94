/*
 * Uses the car's aimed special skill on its current target once the skill can be used and that
 * target is in this car's radar target list, with the aim taken from the skill's own position.
 */
using UnityEngine;

public class AmbulanceAI : CarAI {

    protected override void InitAI()
    {
        base.InitAI();
    }

    protected override void UpdateAISpecialSkill()
    {
        base.UpdateAISpecialSkill();
        if (gun.specialSkill.isCanUse() && target != null
            && aiController.carProps.listRadarTarget.Contains(target))
        {
            Quaternion targetRotate = Quaternion.LookRotation(target.position - gun.specialSkill.transform.position);
            gun.UseSpecialSkill(target, targetRotate, aiController.carProps.listIgnoreCol, false);
        }
    }
}
