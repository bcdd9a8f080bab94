/*
 * On Apply, adds a fixed critical rate (0.25 by default) to the car; each call to Apply adds it
 * again.
 */
using UnityEngine;

public class MotorPassiveSkill : BaseSkill
{
	public float criticalRate = 0.25f;

    public MotorPassiveSkill()
        : base()
    {
    }

    public override void Apply()
    {
        base.Apply();
        skillTarget = SkillTargeting.Self;

        carProps.criticalRate += criticalRate;
    }
}
