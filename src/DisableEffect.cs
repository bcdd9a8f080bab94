/*
 * Blocks skill use while the effect lasts. For the player it disables the skill UI and shows an
 * icon; for an AI it sets isDisableSkill. EndEffect undoes both.
 */
using UnityEngine;

public class DisableEffect : StatusEffect 
{
	public override void ApplyEffect ()
	{
		base.ApplyEffect ();
		if(target.CompareTag("Player")) 
		{
			ManualSingletonMono<MainUI>.Instance.DisableSkillUI(true);
			ManualSingletonMono<EffectIcon>.Instance.AddEffectIcon(effectId);
		} 
		else if(target.GetComponent<AIController>() != null) 
		{
			target.GetComponent<AIController>().isDisableSkill = true;
		}
	}
	public override void EndEffect ()
	{
		base.EndEffect ();
		if(target.CompareTag("Player")) 
		{
			ManualSingletonMono<MainUI>.Instance.DisableSkillUI(false);
		}
		else if(target.GetComponent<AIController>() != null) 
		{
			target.GetComponent<AIController>().isDisableSkill = false;
		}
	}

	public override void ReapplyEffect (StatusEffect effect)
	{
		base.ReapplyEffect (effect);
		// Reapplying resets the countdown to the new effect's duration.
		timeRemaining = effect.duration;
		if(target.CompareTag("Player")) 
		{
			ManualSingletonMono<MainUI>.Instance.DisableSkillUI(true);
		}
	}
}
