/*
 * Whenever the base class reports its passive condition as met, this passive skill refills one
 * charge of the car's special skill. Apply marks the skill as self-targeted.
 */
using UnityEngine;

public class BigfootPassiveSkill : BaseSkill
{
	public BigfootPassiveSkill()
        : base()
    {
    }

    public override void Apply()
    {
        base.Apply();
        skillTarget = SkillTargeting.Self;
    }

    public override bool DoActivePassiveSkill(SkillCondition _skillCondition)
    {
        if(base.DoActivePassiveSkill(_skillCondition))
        {
            if(carProps != null)
            {
                carProps.gunner.specialSkill.RefillAmount(1);
            }

            return true;
        }

        return false;
    }
}
