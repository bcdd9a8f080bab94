/*
 * Makes its car immune to shock once Apply runs.
 */
using UnityEngine;

public class TeslaPassiveSkill : BaseSkill
{
	public TeslaPassiveSkill()
        : base()
    {
    }

    public override void Apply()
    {
        base.Apply();
        skillTarget = SkillTargeting.Self;

        carProps.immuneShock = true;
    }
}
