/*
 * Drives the garage's skill panel against the server. The helpers log a guest in, or change its
 * profile on the server and log in again so the client loads the change. They then open the panel
 * through the top menu, select skills by id and run half a second so replies arrive. The tests
 * cover points left per level, learning, applying, removing, subtracting and resetting, and
 * buying, renaming and choosing pages. One test sends LearnSkillRequest directly, so the server's
 * own checks decide.
 */
using System.Linq;
using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A page is kept as "id:level" entries joined by "-", such as "1:5-6:2-11:1", and both
    /// SkillPages and ListPlayerSkills key pages from 1.
    /// </summary>
    public class SkillTests
    {
        /// <summary>Logs in and opens the skill panel with the top menu's button.</summary>
        static SkillTreeUI Open(string uid)
        {
            TestHost.StartInGarage(uid);
            return OpenPanel();
        }

        /// <summary>Logs in, changes the guest's profile on the server, logs out and in again, opens the panel.</summary>
        static SkillTreeUI Relogin(string uid, System.Action<StandInServer.Profile> change)
        {
            // The old controller is kept so the wait below can tell the garage of the new login
            // from it.
            GarageSceneController old = TestHost.StartInGarage(uid);
            // The change is made on the server's profile while the client is logged in, so it only
            // reaches the client through the fresh login that follows.
            change(TestHost.Profile(uid));
            OverloadSFS.Instance.ForceBackToLogin();
            // Waiting for a different GarageSceneController with a filled coin label means the
            // profile was read again after the change.
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.Garage
                && GarageSceneController.Instance != null && GarageSceneController.Instance != old
                && GarageSceneController.Instance.playerPropComp.lbCoin.text != string.Empty, 20f),
                "the garage did not open again: " + string.Join("\n", Host.Logs));
            return OpenPanel();
        }

        static SkillTreeUI Relogin(string uid, int level, params string[] pages)
        {
            return Relogin(uid, p =>
            {
                p.Level = level;
                // pages[i] goes to SkillPages[i + 1], so the first argument is Skill Page 1. With
                // no pages given, only the level changes.
                for (int i = 0; i < pages.Length; i++) p.SkillPages[i + 1] = pages[i];
            });
        }

        static SkillTreeUI OpenPanel()
        {
            SkillTreeUI ui = GarageSceneController.Instance.skillUI;
            CustomButtonToggleUI menu = Object.FindObjectOfType<CustomButtonToggleUI>();
            // ListButton and ListUI run in parallel: the button at the skill panel's index in
            // ListUI is the one that opens it, clicked here with no pointer data.
            menu.ListButton[System.Array.IndexOf(menu.ListUI, ui.gameObject)].OnPointerClick(null);
            Run();
            Assert.True(ui.gameObject.activeInHierarchy);
            return ui;
        }

        static SkillItemUI Skill(SkillTreeUI ui, int id)
        {
            // An id first resolves to its skill type, and the tree of that type then finds the
            // item.
            return ui.GetSkillTreeByType(ui.GetSkillTypeById(id)).GetSkillByID(id);
        }

        static void Click(SkillItemUI item)
        {
            // Turning the toggle on selects the skill. Learn, Add and Subtract then act on the
            // selected one.
            item.toggle.isOn = true;
        }

        static void Run()
        {
            // Half a second covers one request and its reply in these tests.
            Host.Run(0.5f);
        }

        /// <summary>
        /// Points equal the level: level 3 with "1:2" spends 2 and leaves 1, and level 10 with 5 +
        /// 2 + 1 = 8 spent leaves 2.
        /// </summary>
        [Theory]
        [InlineData(1, "", 1)]
        [InlineData(3, "1:2", 1)]
        [InlineData(10, "1:5-6:2-11:1", 2)]
        public void APageShowsItsSkillsAndThePointsLeftAtThePlayersLevel(int level, string page, int pointsLeft)
        {
            SkillTreeUI ui = Relogin("skill-show-" + level, level, page);

            Assert.Equal(pointsLeft.ToString(), ui.TextSkillPoint.text);
            Assert.Equal("Skill Page 1", ui.TextSkillPageName.text);
            // Empty entries are skipped, so the empty page checks only the points.
            foreach (string skill in page.Split('-').Where(s => s != string.Empty))
            {
                string[] idLevel = skill.Split(':');
                Assert.Equal(idLevel[1], Skill(ui, int.Parse(idLevel[0])).skillLevel.text);
            }
        }

        [Fact]
        public void ApplySendsWhatIsLearnedRemovedOrSubtracted()
        {
            SkillTreeUI ui = Open("skill-apply");
            Click(Skill(ui, 1));
            ui.OnButtonLearnClicked();
            // At level 1 the first learn takes the only point, so this one changes nothing.
            ui.OnButtonLearnClicked(); // no point left at level 1
            Assert.Equal("1", Skill(ui, 1).skillLevel.text);
            Assert.Equal("0", ui.TextSkillPoint.text);

            ui.OnButtonApplyClicked();
            Run();
            Assert.Equal("1:1", TestHost.Profile("skill-apply").SkillPages[1]);
            Assert.Equal("1:1", SGPlayersManager.Instance.PlayerMe.ListPlayerSkills[1]);

            // Remove frees the point. After 6 is learned and applied, the page holds only "6:1",
            // so the removed skill 1 is not sent.
            ui.OnButtonRemoveClicked();
            Assert.Equal("1", ui.TextSkillPoint.text);
            Click(Skill(ui, 6));
            ui.OnButtonLearnClicked();
            ui.OnButtonApplyClicked();
            Run();
            Assert.Equal("6:1", TestHost.Profile("skill-apply").SkillPages[1]);

            // Subtract takes skill 6's point back, which enables Apply. Applying then saves an
            // empty page on both sides.
            ui.OnButtonSubtractClicked();
            Assert.True(ui.ButtonApply.interactable);
            ui.OnButtonApplyClicked();
            Run();
            Assert.Equal("1", ui.TextSkillPoint.text);
            Assert.Equal("", TestHost.Profile("skill-apply").SkillPages[1]);
            Assert.Equal("", SGPlayersManager.Instance.PlayerMe.ListPlayerSkills[1]);
        }

        [Fact]
        public void NotSavingOnLeavingShowsOnlyTheAppliedSkills()
        {
            SkillTreeUI ui = Open("skill-discard");
            Click(Skill(ui, 6));
            ui.OnButtonLearnClicked();
            // Switching the top menu away with an unapplied learn asks to save. Answering No drops
            // the learn, so skill 6 is back at 0 and the point is free.
            Object.FindObjectOfType<TopMenuUI>().OnMenuChanged(0);
            Object.FindObjectOfType<UIMessageBox>().OnBtnClick(1); // No
            Assert.Equal("0", Skill(ui, 6).skillLevel.text);
            Assert.Equal("1", ui.TextSkillPoint.text);
        }

        [Fact]
        public void ResetClearsThePageAndWhatIsLearnedNextIsAllThatIsSent()
        {
            SkillTreeUI ui = Relogin("skill-reset", 3, "1:2");
            // Reset first asks for confirmation. Yes clears the page on the server and client and
            // returns all 3 points of level 3.
            ui.OnButtonResetClicked();
            Run();
            Object.FindObjectOfType<UIMessageBox>().OnBtnClick(0); // Yes
            Run();
            Assert.Equal("", TestHost.Profile("skill-reset").SkillPages[1]);
            Assert.Equal("", SGPlayersManager.Instance.PlayerMe.ListPlayerSkills[1]);
            Assert.Equal("3", ui.TextSkillPoint.text);

            // After the reset only the new learn is sent. "1:2" does not come back.
            Click(Skill(ui, 6));
            ui.OnButtonLearnClicked();
            ui.OnButtonApplyClicked();
            Run();
            Assert.Equal("6:1", TestHost.Profile("skill-reset").SkillPages[1]);
        }

        [Fact]
        public void BuyingAPageSpendsGemsAndOpensTheNewPage()
        {
            SkillTreeUI ui = Open("skill-buy");
            // AddNewPage buys page 2. Gem drops by SkillPageGemCost, the page starts empty, and
            // its entry skillPageList[1] shows, since the list counts from 0.
            ui.PageList.AddNewPage();
            Run();

            StandInServer.Profile profile = TestHost.Profile("skill-buy");
            Assert.Equal(StandInServer.SfsServer.StartGem - StandInServer.SfsServer.SkillPageGemCost, profile.Gem);
            Assert.Equal(profile.Gem.ToString(), GarageSceneController.Instance.playerPropComp.lbGem.text);
            Assert.Equal("", profile.SkillPages[2]);
            Assert.Equal("", SGPlayersManager.Instance.PlayerMe.ListPlayerSkills[2]);
            Assert.True(ui.PageList.skillPageList[1].gameObject.activeSelf);

            // Selecting list entry 1 makes page 2 the selected table.
            ui.PageList.skillPageList[1].ButtonSelectPage.isOn = true;
            Run();
            Assert.Equal(2, SGPlayersManager.Instance.PlayerMe.selectedTableSkill);
            Assert.Equal("Skill Page 2", ui.TextSkillPageName.text);
            Assert.Equal(ui.SkillPoint.ToString(), ui.TextSkillPoint.text);
        }

        [Fact]
        public void ANewPageHoldsOnlyWhatIsLearnedOnIt()
        {
            // Page 1 holds "1:2", yet the new page stores only "6:1": nothing is copied from the
            // page shown before.
            SkillTreeUI ui = Relogin("skill-new-page", 3, "1:2");
            ui.PageList.AddNewPage();
            Run();
            ui.PageList.skillPageList[1].ButtonSelectPage.isOn = true;
            Run();
            Click(Skill(ui, 6));
            ui.OnButtonLearnClicked();
            ui.OnButtonApplyClicked();
            Run();

            Assert.Equal("6:1", TestHost.Profile("skill-new-page").SkillPages[2]);
        }

        [Fact]
        public void BuyingAPageWithoutGemsShowsNotEnoughGem()
        {
            // The profile holds one gem less than the page costs.
            SkillTreeUI ui = Relogin("skill-nogem", p => p.Gem = StandInServer.SfsServer.SkillPageGemCost - 1);
            ui.PageList.AddNewPage();
            Run();

            StandInServer.Profile profile = TestHost.Profile("skill-nogem");
            Assert.Equal("Not enough gem!", Object.FindObjectOfType<UIMessageBox>().contentMessage.text);
            Assert.Equal(StandInServer.SfsServer.SkillPageGemCost - 1, profile.Gem);
            Assert.Equal(profile.Gem.ToString(), GarageSceneController.Instance.playerPropComp.lbGem.text);
            // A refused purchase creates no page 2 on the server and leaves its entry hidden.
            Assert.False(profile.SkillPages.ContainsKey(2));
            Assert.False(ui.PageList.skillPageList[1].gameObject.activeSelf);
        }

        [Fact]
        public void APageIsRenamedAndChosenForTheMatch()
        {
            SkillTreeUI ui = Relogin("skill-choose", 3, "1:2", "6:1");
            // The name is stored on the device under "PageName" plus the page number, not on the
            // server.
            ui.TextSkillPageName.text = "Rush";
            ui.TextSkillPageName.onEndEdit.Invoke("Rush");
            Assert.Equal("Rush", PlayerPrefs.GetString("PageName1"));

            // The pre-match screen opens the chooser; it lists the owned pages.
            GarageSceneController.Instance.prepareBattleUI.OnClickedChooseSkillPage();
            SkillPageListComp chooser = Example.Scenes.SkillPageChooser;
            Run();
            Assert.Equal("Rush", chooser.TextSkillPageName.text);
            // Pages 1 and 2 are owned, so entries 0 and 1 show and entry 2 stays hidden.
            Assert.True(chooser.skillPageList[1].gameObject.activeSelf);
            Assert.False(chooser.skillPageList[2].gameObject.activeSelf);

            // Entry 1 picks page 2, which was never renamed and so shows its default name.
            chooser.skillPageList[1].OnSkillPageClicked();
            PlayerMeModel me = SGPlayersManager.Instance.PlayerMe;
            Assert.Equal("Skill Page 2", chooser.TextSkillPageName.text);
            Assert.Equal(2, me.selectedTableSkill);
            // What the match gets as playerSkill (OverloadUnet).
            Assert.Equal("6:1", me.ListPlayerSkills[me.selectedTableSkill]);
        }

        [Fact]
        public void ASkillStopsAtItsMaxPoint()
        {
            // Ten points in Offense open its third tier, whose skill takes one point.
            SkillTreeUI ui = Relogin("skill-max", 12, "1:5-3:5");
            Click(Skill(ui, 5));
            ui.OnButtonLearnClicked();
            ui.OnButtonLearnClicked();
            Assert.Equal("1", Skill(ui, 5).skillLevel.text);
            Assert.Equal("1", ui.TextSkillPoint.text);
            Assert.False(ui.ButtonAdd.interactable);
        }

        [Theory]
        [InlineData(10, "1:6", SGSFErrorCode.FAILED, "")]    // past the skill's maxPoint
        [InlineData(1, "1:2", SGSFErrorCode.FAILED, "")]     // past the points of the level
        [InlineData(1, "1;1", SGSFErrorCode.SUCCESS, "1:1")] // TestNetwork's form, kept as the tree's
        public void TheServerChecksEachSkillAndThePointsOfTheLevel(int level, string skill, SGSFErrorCode expected, string page)
        {
            TestHost.StartInGarage("skill-rule");
            StandInServer.Profile profile = TestHost.Profile("skill-rule");
            profile.Level = level;
            // The request carries one string for page 1, sent without the panel, so only the
            // server's rules decide.
            SFSArray skills = new SFSArray();
            skills.AddUtfString(skill);
            SGSFErrorCode? error = null;
            OverloadSFS.Instance.Request<LearnSkillResponse>(new LearnSkillRequest(1, skills), (res, state, unit) => error = res.ErrorCode);
            Run();

            Assert.Equal(expected, error);
            // On failure page 1 stays the empty page a new guest starts with.
            Assert.Equal(page, profile.SkillPages[1]);
        }
    }
}
