/*
 * Builds up a mine damage bonus on the car's special skill each time the base passive trigger
 * fires. Each trigger adds extraDamageRateEachKill, and the total is capped at maxExtraDamageRate.
 * The total is then written to the special skill, which must be a HummerSpecialSkill for the cast
 * to work.
 */
using UnityEngine;

public class HummerPassiveSkill : BaseSkill
{
	[SerializeField]
	private float extraDamageRateEachKill = 0.1f;

	[SerializeField]
	private float maxExtraDamageRate = 0.5f;

	private float curExtraDamagePercent;

	public HummerPassiveSkill()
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
    		curExtraDamagePercent = curExtraDamagePercent + extraDamageRateEachKill;
    		// With the defaults, 0.1 per trigger reaches the 0.5 cap after five triggers, and
    		// later triggers leave it at 0.5.
    		curExtraDamagePercent = Mathf.Clamp(curExtraDamagePercent, 0f, maxExtraDamageRate);

    		if(carProps != null && carProps.gunner.specialSkill)
    		{
    			((HummerSpecialSkill)carProps.gunner.specialSkill).rateMineDamage = curExtraDamagePercent;
    		}

            // Only the local player's car shows the effect icon.
            if(caster.CompareTag("Player"))
            {
                ManualSingletonMono<EffectIcon>.Instance.AddEffectIcon(effectIconId);
            }
            
            return true;
        }

        return false;
    }
}
