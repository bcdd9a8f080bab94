// The garage's skill panel: SkillTreeUI with its page list (SkillPageList, SkillPage) and three
// SkillTree (Offense, Defense, Ability) of five SkillItemUI each, and the skill-page chooser for a
// match (SkillPageListComp, SkillPageItemComp). What a scene file holds as inspector values is set
// here: each skill's id (tree = (id - 1) / 5) and tier (two skills of tier 1, two of tier 2, one of
// tier 3), the page ids, the state and tree colours, and the shared toggle groups.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        public const int SkillPages = 5;

        /// <summary>The skill-page chooser for a match (PrepareBattleUI's chooseSkillPageUI / selectedSkillPage).</summary>
        public static SkillPageListComp SkillPageChooser;

        static partial void WireSkills(GarageSceneController garage)
        {
            GameObject panel = Obj("SkillTreeUI", garage.transform);
            ToggleGroup skillGroup = panel.AddComponent<ToggleGroup>();

            // The trees are made before SkillTreeUI, so their skills are read from the config first.
            SkillTree[] trees = new SkillTree[3];
            for (int t = 0; t < 3; t++)
            {
                trees[t] = Obj(((SkillTreeType)t).ToString(), panel.transform).AddComponent<SkillTree>();
                trees[t].type = (SkillTreeType)t;
                trees[t].Skills = new System.Collections.Generic.List<SkillItemUI>();
                for (int i = 0; i < 5; i++)
                {
                    SkillItemUI item = Obj("Skill" + (t * 5 + i + 1), trees[t].transform).AddComponent<SkillItemUI>();
                    item.skillData = new SkillData { skillID = t * 5 + i + 1, skillTier = i / 2 + 1, skillType = (SkillTreeType)t };
                    item.toggle = item.gameObject.AddComponent<Toggle>();
                    item.toggle.group = skillGroup;
                    trees[t].Skills.Add(item);
                }
            }

            SkillPageList pageList = Obj("PageList", panel.transform).AddComponent<SkillPageList>();
            pageList.stateColors = new[] { Color.white, Color.yellow };
            pageList.skillPageList = new System.Collections.Generic.List<SkillPage>();
            ToggleGroup pageGroup = pageList.gameObject.AddComponent<ToggleGroup>();
            for (int i = 1; i <= SkillPages; i++)
            {
                SkillPage page = Obj("Page" + i, pageList.transform).AddComponent<SkillPage>();
                page.pageID = i;
                page.ButtonSelectPage = page.gameObject.AddComponent<Toggle>();
                page.ButtonSelectPage.group = pageGroup;
                page.gameObject.SetActive(false);
                pageList.skillPageList.Add(page);
            }
            // The add button sits in its own holder, which SkillPageList hides when every page is owned.
            pageList.ButtonAddPage = Obj("ButtonAddPage", Obj("AddPage", pageList.transform).transform);
            Obj("Description", panel.transform).AddComponent<SkillDescriptionUI>();

            SkillTreeUI ui = panel.AddComponent<SkillTreeUI>();
            ui.OffenseTree = trees[0];
            ui.DefendTree = trees[1];
            ui.AbilityTree = trees[2];
            ui.PageList = pageList;
            pageList.skillTreeUi = ui;
            ui.SkillTypeColors = new[] { Color.red, new Color(0f, 0f, 1f, 1f), Color.green };
            ui.TextSkillPageName = Obj("TextSkillPageName", panel.transform).AddComponent<InputField>();
            ui.TextSkillPageName.onEndEdit.AddListener(ui.SetPageName);
            // Apply starts greyed out: nothing has changed yet.
            ui.ButtonApply = Obj("ButtonApply", panel.transform).AddComponent<Button>();
            ui.ButtonApply.interactable = false;
            garage.skillUI = ui;

            // The chooser of the page used in a match (the pre-match screen opens it): the selected
            // page and one item per page; it starts hidden, and shows the owned pages when opened.
            GameObject choose = Obj("ChooseSkillPageUI", garage.transform);
            choose.SetActive(false);
            SkillPageListComp chooser = choose.AddComponent<SkillPageListComp>();
            chooser.selectedPage = PageItem(chooser.transform, "SelectedPage", 1);
            chooser.skillPageList = new System.Collections.Generic.List<SkillPageItemComp>();
            for (int i = 1; i <= SkillPages; i++)
                chooser.skillPageList.Add(PageItem(chooser.transform, "PageItem" + i, i));
            SkillPageChooser = chooser;
        }

        static SkillPageItemComp PageItem(Transform parent, string name, int pageId)
        {
            SkillPageItemComp item = Obj(name, parent).AddComponent<SkillPageItemComp>();
            item.TextSkillPageId = item.gameObject.AddComponent<Text>();
            item.PageID = pageId;
            return item;
        }
    }
}
