/*
 * Holds one skill tree's items and enforces its tier rules: a tier must be filled before the next
 * unlocks. CurrentTier is clamped to 1–3, and every assignment refreshes the buttons through
 * CheckTier. AddSkill, SubtractSkill, RemoveSkill and ResetTree therefore steer unlocking by
 * moving the tier. Levels live in each item's skillData, while the point budget is kept by
 * SkillTreeUI.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillTree : MonoBehaviour
{
    public SkillTreeType type;
    public List<SkillItemUI> Skills;
    /// <summary>
    /// Indexed by tier, with index 0 unused: tier 1 is full at 5 points, tier 2 at 5, tier 3 at 1.
    /// </summary>
    public int[] MaxTierPoint = new[] { 0, 5, 5, 1 };

    private int currentTier = 1;
    public int CurrentTier
    {
        get { return currentTier; }
        set
        {
            currentTier = value;
            // Values outside 1–3 are pinned, so CurrentTier += 1 at tier 3 stays at 3.
            currentTier = Mathf.Clamp(currentTier, 1, 3);
            CheckTier();
        }
    }

    void Awake()
    {
        CurrentTier = 1;
    }

    void Start()
    {
        LoadSkillData();
    }

    public void LoadSkillData()
    {
        for (int i = 0; i < Skills.Count; i++)
        {
            var skill = SGConfigManager.configPlayerSkill.GetSkillByID(Skills[i].skillData.skillID);
            Skills[i].skillData.SetSkillData(skill);
        }
    }

    public void CheckTier()
    {
        for (int i = 0; i < Skills.Count; i++)
        {
            // A button stays enabled for a skill that already has levels, even when its tier is no
            // longer current.
            Skills[i].SetButtonActive(CheckSkillAvailable(Skills[i])||Skills[i].skillData.SkillLevel>0);
        }
    }

    public bool CheckTierMaxed()
    {
        int level = 0;

        for (int i = 0; i < Skills.Count; i++)
        {
            var skill = Skills[i].skillData;
            if (skill.skillTier == CurrentTier)
            {
                level += skill.SkillLevel;
            }
        }

        // Exact equality: tier-1 levels of 3 and 2 sum to 5, which matches MaxTierPoint[1]; a sum
        // above the cap would not count as maxed.
        return level == MaxTierPoint[CurrentTier];
    }

    /// <summary>
    /// A skill takes a point only if it is in the current tier, is below its own max level, and the
    /// tier total has not reached its cap.
    /// </summary>
    public bool CheckSkillAvailable(SkillItemUI skill)
    {
        if (currentTier != skill.skillData.skillTier)
            return false;

        if (skill.skillData.SkillLevel >= skill.skillData.skillLevelMax)
            return false;

        if (CheckTierMaxed())
            return false;

        return true;
    }

    public bool CheckSkillAvailable(SkillData skillData)
    {
        if (currentTier != skillData.skillTier)
            return false;

        if (skillData.SkillLevel >= skillData.skillLevelMax)
            return false;

        if (CheckTierMaxed())
            return false;

        return true;
    }

    public void ResetTree()
    {
        for (int i = 0; i < Skills.Count; i++)
        {
            Skills[i].skillData.ResetSkill();

            var iconGraphic = Skills[i].ImgSkillIcon;
            var iconBorder = Skills[i].ImgBorder;


            var color = Color.white;
            iconGraphic.color = color;
            iconBorder.color = color;
        }

        CurrentTier = 1;


    }

    public void RemoveSkill(int id)
    {
        for (int i = 0; i < Skills.Count; i++)
        {
            if (Skills[i].skillData.skillID == id)
            {
                Skills[i].skillData.ResetSkill();
                Skills[i].toggle.isOn = true;
                // Dropping back to the removed skill's tier relocks the tiers above it.
                CurrentTier = Skills[i].skillData.skillTier;
                break;
            }
        }
    }

    public void SetIconColor(int id, Color color)
    {
        var skill = GetSkillByID(id);
        const float colorValue = 175f / 255f;
        // Unlearned skills are drawn gray (175/255 per channel) at 0.8 alpha; learned ones take
        // the given color.
        var unlearnedColor = new Color(colorValue, colorValue, colorValue, 0.8f);

        var iconGraphic = skill.ImgSkillIcon;
        var iconBorder = skill.ImgBorder;
        iconGraphic.color = unlearnedColor;
        iconBorder.color = unlearnedColor;


        if (skill.skillData.SkillLevel > 0)
        {
            iconGraphic.color = color;
            iconBorder.color = color;
        }
    }

    public SkillItemUI GetSkillByID(int id)
    {
        for (int i = 0; i < Skills.Count; i++)
        {
            if (Skills[i].skillData.skillID == id)
                return Skills[i];
        }

        return null;
    }

    public void AddSkill(int id, int level)
    {
        for (int i = 0; i < Skills.Count; i++)
        {
            if (Skills[i].skillData.skillID == id)
            {
                Skills[i].skillData.SkillLevel = level;
                
                // A higher-tier skill moves the tier forward, and then a filled tier unlocks the
                // next. For example, five tier-1 points move the tree to tier 2.
                if (Skills[i].skillData.skillTier > CurrentTier)
                    CurrentTier = Skills[i].skillData.skillTier;

                if (CheckTierMaxed())
                    CurrentTier += 1;
                break;
            }
        }
    }

    public void SubtractSkill(int id)
    {
        for (int i = 0; i < Skills.Count; i++)
        {
            if (Skills[i].skillData.skillID == id)
            {
                Skills[i].skillData.SkillLevel -= 1;

                // If the tier is no longer full after the decrement, the tier goes back to this
                // skill's tier.
                if(!CheckTierMaxed())
                    CurrentTier = Skills[i].skillData.skillTier;

                break;
            }
        }
    }

    public bool CheckSkillCanRemove(int id)
    {
        var check3 = false;
        var check2 = false;

        // Scans from the end, so check3 and check2 only reflect skills at or after the matching
        // index. Learned higher-tier skills count only if they sit later in Skills.
        for (int i = Skills.Count - 1; i >= 0; i--)
        {
            if (Skills[i].skillData.skillTier == 3 && Skills[i].skillData.SkillLevel > 0)
                check3 = true;
            if (Skills[i].skillData.skillTier == 2 && Skills[i].skillData.SkillLevel > 0)
                check2 = true;

            if (Skills[i].skillData.skillID == id)
            {
                if (Skills[i].skillData.SkillLevel <= 0)
                    return false;

                // A tier-3 skill can always be lowered; a tier-2 one only if no tier-3 skill has
                // levels; any other tier only if no tier-2 skill has levels.
                switch (Skills[i].skillData.skillTier)
                {
                    case 3:
                        return true;

                    case 2:
                        return !check3;

                    default:
                        return !check2;
                }
            }
        }

        return false;
    }
}
