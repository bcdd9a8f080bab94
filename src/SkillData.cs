/*
 * Holds one skill's config and current level, and announces level changes through three callbacks.
 * SetSkillData must run before UpdateDescription, because it fills the array the description is
 * formatted with. SkillItemUI subscribes to the level and reset callbacks to redraw itself.
 */
using System;
using UnityEngine;
using Sfs2X.Entities.Data;

[Serializable]
public class SkillData
{
	public System.Action<int> OnSkillLevelChanged;
	public System.Action OnSkillLevelMaxed;
	public System.Action OnSkillReset;

	public SkillTreeType skillType;
	public int skillID;
	public int skillTier;
	public int skillLevelMax;
	public float skillValue;
	public string skillName;
	public string skillDescription;

	private int skillLevel;
	public int SkillLevel
	{
		get
		{
			return skillLevel;
		}
		set
		{
			// Values above skillLevelMax are ignored silently; reaching exactly the max fires
			// OnSkillLevelMaxed after OnSkillLevelChanged.
			if (value <= skillLevelMax)
			{
				skillLevel = value;
				if (OnSkillLevelChanged != null)
					OnSkillLevelChanged(skillLevel);
				if (skillLevel == skillLevelMax 
				    && OnSkillLevelMaxed != null)
					OnSkillLevelMaxed();
			}
		}
	}

	private string[] bonusValue;

	public void SetSkillData(ConfigPlayerSkillRecord skill)
	{
		skillName = skill.name;
		skillLevelMax = skill.maxPoint;
		// The value holds semicolon-separated entries; the first must parse as an integer, or
		// int.Parse throws.
		bonusValue = skill.value.Split(';');
		skillValue = int.Parse(bonusValue[0]);

		skillDescription = skill.describe;
		skillType = (SkillTreeType)skill.skillType;
	}

    public string UpdateDescription()
    {
		int current = SkillLevel + 1;
		current = current <= skillLevelMax ? current : skillLevelMax ;
		// Example: skillValue 20, max 5 and level 2 give 8 now and 12 for the next level; the
		// array entries fill {0}, {1} and so on in the description.
		bonusValue[0] = string.Empty 
			+ (skillValue * SkillLevel / skillLevelMax);
		var addingColor = "<color=#FFF700C8> ( next level: " + (skillValue * current / skillLevelMax)+ (!skillDescription.Contains("%") ? string.Empty : "%") + " )</color>";
		if (SkillLevel == skillLevelMax)
		{
			
			addingColor = "<color=#FFF700C8> (MAXED)</color>";
		}
		return string.Format(skillDescription + addingColor , bonusValue);
    }

	public void ResetSkill()
	{
		SkillLevel = 0;
		if (OnSkillReset != null)
			OnSkillReset();
	}
}
