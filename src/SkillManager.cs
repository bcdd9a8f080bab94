/*
 * Holds one player's skill instances. Support skills and one passive skill are copied by id from
 * assets under Resources and bound to the owning object; Apply and Update then forward to each
 * copy on every call. On a headless server no skills are added. ApplyPlayerSkill separately builds
 * a fresh PlayerSkill from an int-to-int map.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SkillManager : ScriptableObject
{
    public List<BaseSkill> supportSkills = new List<BaseSkill>();
    public BaseSkill passiveSkill;
    private BaseSkill[] srcSupportSkills;
    private BaseSkill[] srcPassiveSkills;
    public PlayerSkill playerSkill;

    public void AddSupportSkillByID(int _id, GameObject owner)
    {
        if (OverloadSFS.isServerHeadless)
        {
            return;
        }
        // return if already have
        if (supportSkills.Find(r => r.id == _id) != null)
        {
            return;
        }

        // The resource folder is loaded on first use and cached on this object, so later adds
        // search memory only.
        if (srcSupportSkills == null)
        {
            srcSupportSkills = Resources.LoadAll<BaseSkill>("Ability/SupportSkill/");
        }

        var resultSkill = srcSupportSkills.FirstOrDefault(r => r.id == _id);
        if (resultSkill != null)
        {
            // A copy is made so that setting the caster does not change the shared asset, and each
            // owner gets its own instance.
            BaseSkill instanceSkill = Instantiate(resultSkill);
            instanceSkill.Caster = owner;
            supportSkills.Add(instanceSkill);
        }
    }

    public void AddPassiveSkillByID(int _id, GameObject owner)
    {
        if (OverloadSFS.isServerHeadless)
        {
            return;
        }
        // An id of 0 adds nothing and leaves any current passive skill in place; any other id that
        // is found replaces it.
        if (_id == 0)
        {
            return;
        }

        if (srcPassiveSkills == null)
        {
            srcPassiveSkills = Resources.LoadAll<BaseSkill>("Ability/PassiveSkill/");
        }

        var resultSkill = srcPassiveSkills.FirstOrDefault(r => r.id == _id);
        if (resultSkill != null)
        {
            BaseSkill instanceSkill = Instantiate(resultSkill);
            instanceSkill.Caster = owner;
            passiveSkill = instanceSkill;
        }
    }

    public void Apply()
    {
        for (int i = 0; i < supportSkills.Count; i++)
        {
            supportSkills[i].Apply();
        }

        if (passiveSkill != null)
            passiveSkill.Apply();
    }

    public void ApplyPlayerSkill(PlayerController pOffline, Dictionary<int,int> dictSkill)
    {
        // Each call replaces the previous PlayerSkill. Entries whose value is 0 are skipped, so
        // only nonzero pairs reach Apply.
        playerSkill = new PlayerSkill(pOffline);
        foreach (var item in dictSkill)
        {
            if (item.Value == 0)
                continue;
            playerSkill.Apply(item.Key, item.Value);
        }
    }

    public void ApplyPlayerSkill(PlayerControllerNetwork pOnline, Dictionary<int, int> dictSkill)
    {
        playerSkill = new PlayerSkill(pOnline);
        foreach (var item in dictSkill)
        {
            if (item.Value == 0)
                continue;
            playerSkill.Apply(item.Key, item.Value);
        }
    }

    public void Update()
    {
        for (int i = 0; i < supportSkills.Count; i++)
        {
            supportSkills[i]._Update();
        }
        if (passiveSkill != null)
            passiveSkill._Update();
    }
    public void SetSupportSkillByID(int id,GameObject goPlayer)
    {
        // Only skills already added by AddSupportSkillByID can be made active; an unknown id does
        // nothing.
        BaseSkill skill= supportSkills.Find(r => r.id == id);
        if (skill != null)
        {
            // The networked controller is checked first, and an object with neither controller
            // gets no active skill. The UI icon is added only for the object tagged Player.
            if (goPlayer.GetComponent<PlayerControllerNetwork>() != null)
                goPlayer.GetComponent<PlayerControllerNetwork>().ActiveSkill = skill;
            else if (goPlayer.GetComponent<PlayerController>() != null)
                goPlayer.GetComponent<PlayerController>().ActiveSkill = skill;
            if (goPlayer.CompareTag("Player"))
                ManualSingletonMono<MainUI>.Instance.AddSupportSkillImage(SpriteRepository.GetSupportSkillSprite(skill.iconName));
        }
    }
    public void ActivePassiveSkill(SkillCondition _skillCondition, object param)
    {
        if (passiveSkill == null)
        {
            return;
        }
        // A null param selects the one-argument overload.
        if (param == null)
        {
            passiveSkill.DoActivePassiveSkill(_skillCondition);
        }
        else
        {
            passiveSkill.DoActivePassiveSkill(_skillCondition, param);
        }
    }
}
