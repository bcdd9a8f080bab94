/*
 * Drives the skill-tree screen. It loads a saved page into the three trees, lets the player spend
 * and refund points, and saves or resets the page on the server. learnedSkills holds the edited
 * id-to-level map, and oldLearnedSkills holds the last loaded or applied snapshot;
 * CheckSkillChanged compares the two to enable Apply. Pages are stored per player as "id:level"
 * pairs joined by '-', which ReadSkillLevelFromString parses and LearnedSkillRequest writes back.
 * The trees only track tiers and levels, while this class owns the point budget and the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using RALNEREX.SFS2X.Network;

public class SkillTreeUI : MonoBehaviour
{
    #region Variable

    [Header("Skill")]
    public SkillPageList PageList;
    public SkillTree OffenseTree, DefendTree, AbilityTree;

    [Header("Skill UI")]
    public Button ButtonReset, ButtonApply;
    public Button ButtonAdd;
    public Text TextSkillPoint, TextSkillName, TextSkillLevel, TextSkillDescription;
    public InputField TextSkillPageName;

    [Header("Other UI")] public GameObject ButtonOrigin;
    
    [Header("Data")]
    public Color[] SkillTypeColors;

    /// <summary>
    /// Pending skill levels by skill id for the open page; entries that reach level 0 are removed.
    /// </summary>
    Dictionary<int, int> learnedSkills = new Dictionary<int, int>();
    /// <summary>
    /// Snapshot from the last load or apply; Apply is enabled while learnedSkills differs from it.
    /// </summary>
    Dictionary<int, int> oldLearnedSkills = new Dictionary<int, int>();
    int skillPoint;
    public int SkillPoint
    {
        get { return skillPoint; }
        set
        {
            // Negative values are stored as 0, and every change re-evaluates the Add button for
            // the selected skill.
            skillPoint = value < 0 ? 0 : value;
            TextSkillPoint.text = skillPoint.ToString();

            if (selectedTree != null)
                ButtonAdd.interactable = selectedTree.CheckSkillAvailable(selectedItem) && skillPoint > 0;
        }
    }
    
    SkillTree selectedTree;
    SkillItemUI selectedItem;

    #endregion

    void Start()
    {
        Init();
    }

    public void Init()
    {
        ListenToSkillSelect(OffenseTree);
        ListenToSkillSelect(DefendTree);
        ListenToSkillSelect(AbilityTree);
        
        //Check point
        GetLearnedSkillData(1);        
        PageList.SetPageState(PageList.tableID, true);
        
        ButtonAdd.interactable = false;
        
        for (int i = 0; i < PageList.skillPageList.Count; i++)
        {
            var page = PageList.skillPageList[i];
            // Removing before adding keeps a single subscription if Init runs more than once.
            page.OnPageSelect -= OnPageSelect;
            page.OnPageSelect += OnPageSelect;
        }
    }

    public void OnPageSelect(int pageID)
    {
        if (PageList.tableID == pageID)
            return;
        
        SGPlayersManager.Instance.PlayerMe.selectedTableSkill = pageID;
        
        // An enabled Apply button means the open page has unsaved edits.
        if (ButtonApply.interactable)
        {
            //Changed => Are you sure
            UIManager.ShowMessage("Do you want to save your changes?", "Skill", MessageBox.Buttons.YesNo,
                (callback) =>
                {
                    if (callback == MessageBox.DialogResult.Yes)
                    {
                        // Must run before ResetSkill, which clears learnedSkills, and while
                        // PageList.tableID still names the old page, so the edits are saved to
                        // that page.
                        OnButtonApplyClicked();
                    }

                    ResetSkill();
                    GetLearnedSkillData(pageID);
                    // Unhighlights the old page before tableID is overwritten with the new one.
                    PageList.SetPageState(PageList.tableID, false);
                    PageList.SetPageState(pageID, true);
                    PageList.tableID = pageID;
                    return true;
                });
        }
        else
        {
            ResetSkill();
            GetLearnedSkillData(pageID);
            PageList.SetPageState(PageList.tableID, false);
            PageList.SetPageState(pageID, true);
            PageList.tableID = pageID;
        }
    }

    public void OnSkillSelect(SkillItemUI item)
    {
        selectedItem = item;
        selectedTree = GetSkillTreeByType(item.skillData.skillType);
        
        ButtonAdd.interactable = selectedTree.CheckSkillAvailable(selectedItem);

        // Learning also needs at least one unspent point.
        ButtonAdd.interactable = ButtonAdd.interactable && SkillPoint > 0;

        // ButtonOrigin moves onto the selected icon and is shown only when CheckSkillCanRemove
        // allows lowering that skill.
        ButtonOrigin.transform.position = item.transform.position;
        ButtonOrigin.SetActive(selectedTree.CheckSkillCanRemove(item.skillData.skillID));


        TextSkillName.text = item.skillData.skillName;
        TextSkillLevel.text = GetLevelString(item.skillData);
        TextSkillDescription.text = item.skillData.UpdateDescription();

    }
    
    public void OnButtonLearnClicked()
    {
        if (selectedItem == null || selectedTree == null)
            return;

        if (selectedTree.CheckSkillAvailable(selectedItem))
        {
            LearnSkill();

            CustomMusicController.instance.PlaySFX("Audio/UI_sfx/sfx_oveload_skill_learn", 0, CustomMusicController.VOLUME_SFX);
        }
    }

    public void OnButtonApplyClicked()
    {
        LearnedSkillRequest(PageList.tableID, learnedSkills);
        // A copy, so later edits to learnedSkills leave the snapshot alone; it is taken when the
        // request is sent, not when the server answers.
        oldLearnedSkills = new Dictionary<int, int>(learnedSkills);
        
        CustomMusicController.instance.PlaySFX("Audio/UI_sfx/sfx_overload_apply", 0, CustomMusicController.VOLUME_SFX);
        
        ButtonApply.interactable = false;
        ButtonReset.interactable = true;
    }

    public void OnButtonRemoveClicked()
    {
        List<LearnedSkillDetail> list = new List<LearnedSkillDetail>();
        foreach (var pair in learnedSkills)
        {
            // Refunds every level on the page; for example, {3:2, 7:1} returns 3 points.
            SkillPoint += pair.Value;

            LearnedSkillDetail skillDetail = new LearnedSkillDetail();
            skillDetail.id = pair.Key;
            skillDetail.level = pair.Value;
            list.Add(skillDetail);
        }

        // Entries are removed in reverse of enumeration order. Each RemoveSkill resets the tree to
        // that skill's tier, so the last one processed sets the final tier.
        list.Reverse();

        for (int i = 0; i < list.Count; i++)
        {
            GetSkillTreeByType(GetSkillTypeById(list[i].id)).RemoveSkill(list[i].id);
        }
        learnedSkills = new Dictionary<int, int>();

        OnSkillSelect(selectedItem);
        ButtonApply.interactable = false;
    }

    public void OnButtonSubtractClicked()
    {
        // Refunds one point before the tree lowers the level and may drop its tier.
        SkillPoint += 1;
        selectedTree.SubtractSkill(selectedItem.skillData.skillID);

        if (learnedSkills.ContainsKey(selectedItem.skillData.skillID))
        {
            // Keeps learnedSkills free of zero-level entries so it matches a parsed page.
            if (selectedItem.skillData.SkillLevel > 0)
            {
                learnedSkills[selectedItem.skillData.skillID] = selectedItem.skillData.SkillLevel;
            }
            else
            {
                learnedSkills.Remove(selectedItem.skillData.skillID);
            }
        }
        else if (selectedItem.skillData.SkillLevel > 0)
        {
            learnedSkills.Add(selectedItem.skillData.skillID, selectedItem.skillData.SkillLevel);
        }

        selectedTree.SetIconColor(selectedItem.skillData.skillID, SkillTypeColors[(int) selectedItem.skillData.skillType]);
        OnSkillSelect(selectedItem);
        var check = CheckSkillChanged();
        // Reset is offered only for an edited page that still has learned skills.
        ButtonReset.interactable = check && learnedSkills.Count > 0;
        ButtonApply.interactable = check;
    }

    public void OnButtonResetClicked()
    {
        UIManager.ShowMessage("Are you sure ?", "Confirm", MessageBox.Buttons.YesNo,(call) =>
        {
            if (call == MessageBox.DialogResult.Yes)
            {
                // A confirmed reset clears the open page both locally and on the server.
                ResetSkillRequest(PageList.tableID);
            }

            return true;
        });
    }
    
    public void ResetSkill()
    {
        //point
        SkillPoint = SGConfigManager.configLevel.GetLevelInfo(SGPlayersManager.Instance.PlayerMe.Property.Level).totalSkillPoint;

        //tree
        learnedSkills = new Dictionary<int, int>();
        oldLearnedSkills = new Dictionary<int, int>();
        OffenseTree.ResetTree();
        DefendTree.ResetTree();
        AbilityTree.ResetTree();

        //ui
        if (selectedItem)
        {
            OnSkillSelect(selectedItem);
        }

        ButtonReset.interactable = false;
        ButtonApply.interactable = false;
        
        // Hides the loading indicator that ResetSkillRequest shows.
        UIManager.HideLoading();
    }

    #region logic

    public int GetLearnedSkillData(int pageID)
    {
        int learnedCount = 0;
        if (selectedItem != null)
        {
            // Clears the selection in the selected item's toggle group before another page is
            // loaded.
            selectedItem.toggle.group.SetAllTogglesOff();
        }

        if (SGPlayersManager.Instance.PlayerMe != null)
        {
            var level = SGConfigManager.configLevel.GetLevelInfo(SGPlayersManager.Instance.PlayerMe.Property.Level);
            // Starts from the full budget and subtracts each loaded level below. Because the
            // setter clamps at 0, a page holding more levels than the budget leaves 0 points.
            SkillPoint = level.totalSkillPoint;

            foreach (var page in SGPlayersManager.Instance.PlayerMe.ListPlayerSkills)
            {
                if (pageID == page.Key)
                {
                    // Parsed twice so the snapshot and the editable map are separate dictionaries.
                    oldLearnedSkills = ReadSkillLevelFromString(page.Value);
                    learnedSkills = ReadSkillLevelFromString(page.Value);
                    foreach (var skill in oldLearnedSkills)
                    {
                        var skillType = GetSkillTypeById(skill.Key);
                        var skillTree = GetSkillTreeByType(skillType);
                        // AddSkill also advances the tree's tier as tiers fill, so loading
                        // restores the unlocked tiers.
                        skillTree.AddSkill(skill.Key, skill.Value);
                        skillTree.SetIconColor(skill.Key, SkillTypeColors[(int)skillType]);
                        SkillPoint -= skill.Value;
                        learnedCount += skill.Value;
                    }
                    break;
                }
            }
        }

        // pageID is 1-based, so page 2 reads skillPageList[1].
        TextSkillPageName.text = PageList.skillPageList[pageID - 1].PageName;

        ButtonReset.interactable = learnedCount > 0;
        // Returns the total of the loaded levels: "1:3-2:2" gives 5, and a page with no entry
        // gives 0.
        return learnedCount;
    }

    public void SetPageName(string name)
    {
        // Copies the input field's text onto the open page's name; an empty field keeps the
        // previous name.
        if (TextSkillPageName.text != string.Empty)
        {
            PageList.skillPageList[PageList.tableID - 1].PageName = TextSkillPageName.text;
        }
    }

    public SkillTreeType GetSkillTypeById(int id)
    {
        // Ids come in blocks of five per tree: 1–5 give type 0, 6–10 type 1, 11–15 type 2. For
        // example, id 7 gives (7-1)/5 = 1.
        return (SkillTreeType)((id - 1) / 5);
    }

    public Dictionary<int, int> ReadSkillLevelFromString(string data)
    {
        Dictionary<int, int> dict = new Dictionary<int, int>();
        // Expects "id:level" pairs joined by '-', so "3:2-7:1" gives {3:2, 7:1}; empty segments,
        // including an empty string, are skipped.
        string[] split = data.Split('-');

        for (int i = 0; i < split.Length; i++)
        {
            if (split[i] == string.Empty)
                continue;
            
            string[] keyAndLevel = split[i].Split(':');

            // int.Parse throws on a malformed pair, and dict.Add throws if an id appears twice.
            int key = int.Parse(keyAndLevel[0]);
            int level = int.Parse(keyAndLevel[1]);
            dict.Add(key, level);
        }

        return dict;
    }

    public SkillTree GetSkillTreeByType(SkillTreeType type)
    {
        switch (type)
        {
            case SkillTreeType.Defense:
                return DefendTree;
            case SkillTreeType.Ability:
                return AbilityTree;
            // Any type other than Defense and Ability maps to the offense tree.
            default:
                return OffenseTree;
        }
    }

    public void ListenToSkillSelect(SkillTree skillTree)
    {
        for (int i = 0; i < skillTree.Skills.Count; i++)
        {
            var skill = skillTree.Skills[i];
            skill.OnSkillSelect -= OnSkillSelect;
            skill.OnSkillSelect += OnSkillSelect;
        }
    }

    public void LearnSkill()
    {
        if (selectedItem == null || selectedTree == null)
            return;

        // Repeats the checks, so the call is refused without a spare point or when the tree
        // rejects the skill.
        if (SkillPoint > 0 && selectedTree.CheckSkillAvailable(selectedItem))
        {
            SkillPoint -= 1;
            selectedItem.skillData.SkillLevel += 1;

            if (learnedSkills.ContainsKey(selectedItem.skillData.skillID))
            {
                learnedSkills[selectedItem.skillData.skillID] = selectedItem.skillData.SkillLevel;
            }
            else
            {
                learnedSkills.Add(selectedItem.skillData.skillID, selectedItem.skillData.SkillLevel);
            }

            TextSkillLevel.text = GetLevelString(selectedItem.skillData);
            TextSkillDescription.text = selectedItem.skillData.UpdateDescription();
            selectedTree.SetIconColor(selectedItem.skillData.skillID, SkillTypeColors[(int) selectedItem.skillData.skillType]);
            ButtonApply.interactable = CheckSkillChanged();
            OnSkillSelect(selectedItem);
            if (selectedTree.CheckTierMaxed())
            {
                // After the point that fills this tier, the next tier unlocks; the setter clamps
                // at 3 and refreshes the buttons.
                selectedTree.CurrentTier += 1;
                selectedTree.CurrentTier = Mathf.Clamp(selectedTree.CurrentTier, 1, 3);
                selectedTree.CheckTier();
            }
        }
    }

    public void ResetSkillRequest(int pageID)
    {
        // Local state is cleared right away, before the server answers.
        UIManager.ShowLoading();
        ResetSkill();
        OverloadSFS.Instance.Request(new ResetSkillRequest(pageID), (res, state, unit) =>
        {
            if (state == SGSFRequestUnit.State.Completed)
            {
                if (res.ErrorCode == SGSFErrorCode.SUCCESS)
                    SGPlayersManager.Instance.PlayerMe.ListPlayerSkills[pageID] = string.Empty;
                UIManager.HideLoading();
            }
        });
        
    }

    public void LearnedSkillRequest(int tableID, Dictionary<int, int> skill)
    {
        // When no skills are left, the page is saved as a reset instead.
        if (learnedSkills.Count < 1)
        {
            ResetSkillRequest(tableID);
            return;
        }

        ISFSArray skillSend = new SFSArray();
        foreach (var pair in skill)
        {
            // Each skill is sent as an "id:level" string.
            skillSend.AddUtfString(pair.Key + ":" + pair.Value);
        }

        OverloadSFS.Instance.Request(new LearnSkillRequest(tableID, skillSend), (res, state, unit) =>
        {
            if (state == SGSFRequestUnit.State.Completed)
            {
                if (res.ErrorCode == SGSFErrorCode.SUCCESS)
                {
                    // Stores the page in the format ReadSkillLevelFromString parses: {3:2, 7:1}
                    // becomes "3:2-7:1".
                    SGPlayersManager.Instance.PlayerMe.ListPlayerSkills[tableID] = string.Join("-", skill.Select(pair => pair.Key + ":" + pair.Value));
                    ButtonReset.interactable = true;
                }
            }
        });
    }

    public bool CheckSkillChanged()
    {
        // With equal counts, finding every current key in the snapshot at the same level proves
        // the maps are equal.
        if (oldLearnedSkills.Count != learnedSkills.Count)
            return true;

        foreach (var pair in learnedSkills)
        {
            if (!oldLearnedSkills.ContainsKey(pair.Key))
            {
                return true;
            }
            else
            {
                if (oldLearnedSkills[pair.Key] != pair.Value)
                    return true;
            }
        }

        return false;
    }

    public string GetLevelString(SkillData skillData)
    {
        var line = string.Empty;
        
        // A tier-2 or tier-3 skill that the tree rejects, even one already at max level, shows the
        // requirement; tier 3 gives "Requires 10 points in ...". This reads selectedTree, so a
        // skill must have been selected first.
        if (skillData.skillTier > 1 && !selectedTree.CheckSkillAvailable(skillData))
        {
            line += $"Requires {(skillData.skillTier - 1) * 5} points in {GetTreeTypeName(skillData.skillType)}";
        }
        else
        {
            line +=
                $"level {skillData.SkillLevel}/{skillData.skillLevelMax}";
        }

        return line;
    }

    public string GetTreeTypeName(SkillTreeType tree_type)
    {
        switch (tree_type)
        {
            case SkillTreeType.Defense:
                return "Defense";
            case SkillTreeType.Ability:
                return "Ability";
            default:
                return "Offense";
        }
    }

    #endregion
}

/// <summary>
/// Plain id/level pair used to copy learnedSkills entries before the map is replaced.
/// </summary>
public class LearnedSkillDetail
{
    public int id;
    public int level;
}
