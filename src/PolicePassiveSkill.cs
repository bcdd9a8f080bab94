/*
 * Strikes back at whoever hit the car by putting a disable status effect on them. Apply loads the
 * effect prefab once. DoActivePassiveSkill accepts only projectile or force hits and ignores
 * machine projectiles and mines. Once the base trigger succeeds, it finds the attacker by owner
 * id, in the spawn manager offline or in the networked player table online.
 */
using UnityEngine;

public class PolicePassiveSkill : BaseSkill
{
	private DisableEffect disableEffect;

	public PolicePassiveSkill()
        : base()
    {
    }

    public override void Apply()
    {
        base.Apply();

        // The null check keeps repeated Apply calls from loading a second copy.
        if(disableEffect == null)
    	{
        	disableEffect = Instantiate(Resources.Load("Ability/StatusEffect/Disable")) as DisableEffect;
    	}
    }

    public override bool DoActivePassiveSkill(SkillCondition _skillCondition, System.Object param)
    {
    	if(caster == null)
    	{
    		return false;
    	}

    	// Only these two kinds carry the owner id read below, so other parameters do not trigger
    	// the skill.
    	if(!(param is BaseProjectile) && !(param is ForceData))
    	{
    		return false;
    	}
    	
    	if (param is MachineProjectile || param is Mine)
    	{
    		return false;
    	}

        if(base.DoActivePassiveSkill(_skillCondition, param))
        {
        	uint targetId = 0;

        	if(param is BaseProjectile)
        	{
        		targetId = ((BaseProjectile)param).OwnerId;
        	}
        	else if(param is ForceData)
        	{
        		targetId = ((ForceData)param).ownerId;
        	}

        	// An offline caster searches the enemies first and then the player. If neither
        	// matches, no effect is applied but the method still returns true.
        	if(caster.GetComponent<BaseController>() != null)
        	{
        		if(ManualSingletonMono<SpawnManager>.Instance != null)
        		{
			        BaseController target = ManualSingletonMono<SpawnManager>.Instance.listEnemyInScene.Find(r => r.id == targetId);

			        if(target == null)
			        {
			        	target = ManualSingletonMono<SpawnManager>.Instance.player.id == targetId ? ManualSingletonMono<SpawnManager>.Instance.player : null;
			        }

			        if(target != null)
			        {
			        	// The same disableEffect instance is passed on every trigger, whereas the
			        	// Ambulance skill clones its template.
			        	target.GetComponent<CarProperties>().statusEffectManager.AddEffect(disableEffect, target.gameObject);
			        }
			    }
        	}
        	else if(caster.GetComponent<PlayerControllerNetwork>() != null)
        	{
        		// An owner id missing from the networked table applies nothing but still returns
        		// true.
        		if(Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(targetId))
        		{
	        		PlayerControllerNetwork target = Singleton<SGPlayersManager>.Instance.unetPlayers[targetId].pNet;

	        		// An allied caster does not disable the player and reports the skill as not
	        		// triggered.
	        		if(caster.CompareTag("Ally") && target.CompareTag("Player"))
	        		{
	        			return false;
	        		}

	        		target.GetComponent<CarProperties>().statusEffectManager.AddEffect(disableEffect, target.gameObject);
	        	}
        	}
            
            return true;
        }

        return false;
    }
}
