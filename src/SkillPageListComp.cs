/*
 * Shows as many skill page buttons as the player has skill tables and keeps one selectedPage item
 * as the display of the current page and its name. Clicks arrive through the static
 * SkillPageItemComp event. The chosen id is stored in the player's selectedTableSkill.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SkillPageListComp : MonoBehaviour
{
    public static SkillPageListComp Instance;
    public Text TextSkillPageName;

    public SkillPageItemComp selectedPage;
    public List<SkillPageItemComp> skillPageList;

    void Awake()
    {
        Instance = GetComponent<SkillPageListComp>();
    }

    // Use this for initialization
    void Start()
    {
        // Removing before adding keeps this handler subscribed only once to the static event;
        // OnDestroy removes it again.
        RemoveListeners();
        AddListeners();

        // Unity runs OnEnable before Start, so on first activation OnEnable loads the name for the
        // serialized pageId; this line then sets the player's real page, and the next line reloads
        // the name for it.
        selectedPage.PageID = Singleton<SGPlayersManager>.Instance.PlayerMe.selectedTableSkill;
        TextSkillPageName.text = selectedPage.LoadPageName();
    }

    void OnDestroy()
    {
        RemoveListeners();
    }

    void OnEnable()
    {
        ResetList();
        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
        {
            // Pages 0 to count-1 are shown, so skillPageList must hold at least as many items as
            // the player has skill tables.
            int count = Singleton<SGPlayersManager>.Instance.PlayerMe.ListPlayerSkills.Count;
            for (int i = 0; i < count; i++)
            {
                skillPageList[i].gameObject.SetActive(true);
            }
        }
        TextSkillPageName.text = selectedPage.LoadPageName();
    }

    void ResetList()
    {
        for (int i = 0; i < skillPageList.Count; i++)
        {
            skillPageList[i].gameObject.SetActive(false);
        }
    }

    void AddListeners()
    {
        SkillPageItemComp.OnSkillPageSelect += OnSkillPageSelect;
    }

    void RemoveListeners()
    {
        SkillPageItemComp.OnSkillPageSelect -= OnSkillPageSelect;
    }

    void OnSkillPageSelect(int id)
    {
        if (selectedPage.PageID == id)
            return;
        Singleton<SGPlayersManager>.Instance.PlayerMe.selectedTableSkill = id;
        selectedPage.PageID = id;
        TextSkillPageName.text = selectedPage.LoadPageName();
    }
}
