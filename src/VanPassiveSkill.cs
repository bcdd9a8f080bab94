/*
 * Gives the car full bonus damage while its HP is at or below a threshold. Apply caches whichever
 * controller the caster has. Each _Update checks whether HP is low, shows or hides the player's
 * effect icon, and rewrites the damage rate on main guns, held guns and the special weapon.
 */
using UnityEngine;

public class VanPassiveSkill : BaseSkill
{
	private BaseController controller;
	private PlayerControllerNetwork pNet;

	[SerializeField]
	private float valueMinHPActive = 0.2f;

	[SerializeField]
	private float damageRate = 1f;

	public VanPassiveSkill()
        : base()
    {
    }

    public override void Apply()
    {
        base.Apply();
        skillTarget = SkillTargeting.Self;

        if(caster.GetComponent<BaseController>() != null)
        {
			controller = caster.GetComponent<BaseController>();
        }
        else if(caster.GetComponent<PlayerControllerNetwork>() != null)
        {
			pNet = caster.GetComponent<PlayerControllerNetwork>();
        }
    }

	public override void _Update()
    {
        base._Update();

        if(caster == null)
        {
        	return;
        }

        bool isActive = false;

        if(controller)
        {
        	// With the defaults, maxHP 500 and threshold 0.2 activate the skill at 100 HP or less.
        	isActive = controller.GetCurrentHP <= controller.maxHP * valueMinHPActive;
        }
        else if(pNet)
        {
        	isActive = pNet.currentHP <= pNet.maxHP * valueMinHPActive;
        }

        if(caster.CompareTag("Player"))
        {
	        if(isActive)
	        {
	            ManualSingletonMono<EffectIcon>.Instance.AddEffectIcon(effectIconId);
	        }
	        else
	        {
	            ManualSingletonMono<EffectIcon>.Instance.RemoveEffectIcon(effectIconId);
	        }
	    }

        // The rate is rewritten every update, so it drops back to 0 as soon as HP rises above the
        // threshold.
        float val = !isActive ? 0f : damageRate;

		for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
        {
            carProps.gunner.mainGuns[i].bullet.RateDamage = val;
        }

        foreach (var item in carProps.gunner.ListGuns)
        {
            item.Value.bullet.RateDamage = val;
        }

        // The cast requires the special skill to be a BusSpecialGun.
        if (carProps.gunner.specialSkill)
        {
            ((BusSpecialGun)carProps.gunner.specialSkill).bullet.RateDamage = val;
        }
    }
}
