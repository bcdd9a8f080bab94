using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ChipTests
    {
        // A new guest holds 100001 (body), 100003 (weapon), 100005 (special), all common, and 200001
        // (rare body, required level 3), each at level 1, 500 scrap and 5000 coins.

        /// <summary>Logs in and opens the chip menu from the top menu, after the car info panel (which loads the chosen car's chips).</summary>
        static ChipListUI OpenChipMenu(string uid)
        {
            // StartInGarage returns the garage controller; the overload below does the menu
            // switching.
            return OpenChipMenu(TestHost.StartInGarage(uid));
        }

        static ChipListUI OpenChipMenu(GarageSceneController garage)
        {
            TopMenuUI top = garage.menus.GetComponent<TopMenuUI>();
            // Index 0 opens the car info panel first, and Run lets it finish before the chip menu
            // is chosen.
            top.OnMenuChanged(0);
            Run();
            // The chip menu's index is looked up as the position of its game object in the
            // toggle's ListUI, so it follows the menu's order rather than a fixed number.
            top.OnMenuChanged(System.Array.IndexOf(garage.menus.GetComponent<CustomButtonToggleUI>().ListUI, garage.chipMenuUI.gameObject));
            Run();
            return garage.chipMenuUI;
        }

        /// <summary>Changes the guest's profile on the server, then logs out and in again and opens the chip menu.</summary>
        static ChipListUI Relogin(string uid, System.Action<StandInServer.Profile> change)
        {
            TestHost.StartInGarage(uid);
            // The change is made after the first login, so the client still holds the old data
            // until ForceBackToLogin sends it through login again.
            change(TestHost.Profile(uid));
            GarageSceneController old = GarageSceneController.Instance;
            OverloadSFS.Instance.ForceBackToLogin();
            // The wait needs a garage instance other than the old one, so the garage that is
            // closing cannot satisfy it, and a filled coin label as a sign that the profile has
            // arrived. It runs for up to 20 seconds of host time, and on failure the message
            // carries the host logs.
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.Garage
                && GarageSceneController.Instance != null && GarageSceneController.Instance != old
                && GarageSceneController.Instance.playerPropComp.lbCoin.text != string.Empty, 20f),
                "the garage did not open again: " + string.Join("\n", Host.Logs));
            return OpenChipMenu(GarageSceneController.Instance);
        }

        static void Run()
        {
            // Half a second of host time after every action lets frames and server replies play
            // out before anything is asserted.
            Host.Run(0.5f);
        }

        static void Click(Selectable control)
        {
            ((UnityEngine.EventSystems.IPointerClickHandler)control).OnPointerClick(null);
            Run();
        }

        static List<string> ShownChips(ChipListUI menu)
        {
            // ListChipItem can hold hidden items, so only active ones count, in list order.
            return menu.ListChipItem.Where(c => c.gameObject.activeInHierarchy).Select(c => c.TextChipName.text).ToList();
        }

        static ChipUI Chip(ChipListUI menu, int id)
        {
            // First throws when no active item has the id, so a test stops here if the chip is in
            // another tab.
            return menu.ListChipItem.First(c => c.gameObject.activeInHierarchy && c.ChipID == id);
        }

        static void Tab(ChipListUI menu, string name)
        {
            // Tabs are found by the name of a Toggle game object under toggleTabEquipment.
            Click(menu.toggleTabEquipment.GetComponentsInChildren<Toggle>().First(t => t.name == name));
        }

        static string Message()
        {
            // This reads the first UIMessageBox found in the scene.
            return Object.FindObjectOfType<UIMessageBox>().contentMessage.text;
        }

        [Fact]
        public void TheMenuListsTheInventoryByTabAndShowsAChipsDetail()
        {
            ChipListUI menu = OpenChipMenu("chips-list");

            // The default tab shows the body chips, 100001 and 200001, and the scrap label shows
            // the profile's 500.
            Assert.Equal(new[] { "Steel Plate", "Composite Armor" }, ShownChips(menu));
            Assert.Equal("500", menu.lbScrapValue.text);
            Assert.Equal("Buster", menu.carName.text);
            Tab(menu, "Weapon");
            Assert.Equal(new[] { "Heavy Rounds" }, ShownChips(menu));
            Tab(menu, "Special");
            // 100005 is the special chip, so it only becomes findable after the Special tab is
            // chosen.
            Click(Chip(menu, 100005).ToggleButton);
            Assert.Equal("Spare Charge", menu.detailUI.TextChipName.text);
            Assert.Equal("<color=#00FF01FF>-3% special skill cooldown</color>\n", menu.detailUI.TextChipInfo.text);
        }

        [Theory]
        [InlineData(1, false)]
        [InlineData(3, true)]
        public void AChipAboveThePlayersLevelCannotBeEquipped(int level, bool canEquip)
        {
            // Level 1 is below the required 3, so equipping is blocked and the text turns red. At
            // level 3 equipping is allowed. Relogin is needed because the client reads the level
            // at login.
            ChipListUI menu = Relogin("chips-level-" + level, p => p.Level = level);

            Click(Chip(menu, 200001).ToggleButton);
            Assert.Equal(canEquip, menu.ButtonEquip.interactable);
            Assert.Equal(canEquip ? "Required level: 3\n" : "<color=#FF0000FF>Required level: 3</color>\n", menu.detailUI.TextLevelRequired.text);
        }

        [Fact]
        public void EquipThenApplyStoresTheCarsChipsOnTheServerAndInThePlayer()
        {
            ChipListUI menu = OpenChipMenu("chips-equip");
            Click(Chip(menu, 100001).ToggleButton);
            // Equipping moves the chip out of the list and into the body slot; nothing is sent
            // until Apply.
            Click(menu.ButtonEquip);

            Assert.Equal(new[] { "Composite Armor" }, ShownChips(menu));
            Assert.True(menu.EquipSlots[ChipType.Body].SlotIcons[0].gameObject.activeSelf);
            // Apply becomes clickable only while there are unsaved changes, and it turns off again
            // once they are stored.
            Assert.True(menu.ButtonApply.interactable);
            Click(menu.ButtonApply);

            Assert.False(menu.ButtonApply.interactable);
            // CarChips[0][0] is the id list at index 0 of car 0's three lists, which holds the
            // body chips here.
            Assert.Equal(new[] { 100001 }, TestHost.Profile("chips-equip").CarChips[0][0]);
            // dictBodyChip maps a chip id to its level, which is 1 for the new guest.
            Assert.Equal(new Dictionary<int, int> { { 100001, 1 } }, SGPlayersManager.Instance.PlayerMe.CarChip.listCarChip[0].dictBodyChip);
            Assert.Equal("<color=#00FF01FF>+50 max HP</color>\n", menu.GetComponentInChildren<TotalBonusUI>().lbTotalBonus.text);
        }

        [Fact]
        public void TheCarInfoReloadedAfterAChipComesOffHidesItsSlot()
        {
            ChipListUI menu = OpenChipMenu("chips-info");
            Click(Chip(menu, 100001).ToggleButton);
            Click(menu.ButtonEquip);
            Click(menu.ButtonApply);
            CharacterInforUI info = CharacterInforUI.Instance;
            // The info panel is reloaded by hand after each Apply, so the check shows what it
            // reads at that moment.
            info.LoadBackCarChip();
            Assert.True(info.bodySlotInfor[0].gameObject.activeSelf);

            Click(menu.EquipSlots[ChipType.Body].ToggleSlots[0]);
            Click(menu.ButtonRemove);
            Click(menu.ButtonApply);
            info.LoadBackCarChip();
            Assert.False(info.bodySlotInfor[0].gameObject.activeSelf);
        }

        [Fact]
        public void ARefusedApplyTakesTheChipOffAgainWithTheErrorCode()
        {
            ChipListUI menu = OpenChipMenu("chips-refused");
            Click(Chip(menu, 100001).ToggleButton);
            Click(menu.ButtonEquip);
            // Removing the chip from the server inventory after it was equipped locally makes the
            // server refuse the Apply.
            TestHost.Profile("chips-refused").Chips.Remove(100001); // gone on the server meanwhile
            Click(menu.ButtonApply);

            Assert.Equal("Network error! Error code: FAILED", Message());
            // On refusal the client undoes the equip: the list is empty, the slot icon is hidden,
            // and the server keeps no entry for car 0.
            Assert.Empty(menu.ListEquippedChip);
            Assert.False(menu.EquipSlots[ChipType.Body].SlotIcons[0].gameObject.activeSelf);
            Assert.False(TestHost.Profile("chips-refused").CarChips.ContainsKey(0));
        }

        [Fact]
        public void UpgradeSpendsScrapAndCoinAndRaisesTheChipsLevel()
        {
            ChipListUI menu = OpenChipMenu("chips-upgrade");
            Click(Chip(menu, 100001).ToggleButton);
            Click(menu.ButtonUpgrade);
            // A common chip at level 1 costs 20 scrap and 200 coins to raise.
            Assert.Equal("20", menu.upgradeUI.lbScrapValue.text);
            Assert.Equal("200", menu.upgradeUI.lbCoinValue.text);
            Click(menu.ButtonUpgradePopup);

            StandInServer.Profile profile = TestHost.Profile("chips-upgrade");
            Assert.Equal(2, profile.Chips[100001]);
            // 500 − 20 = 480 scrap and 5000 − 200 = 4800 coins, as the server and the player model
            // both show after the reply.
            Assert.Equal("480", menu.lbScrapValue.text);
            Assert.Equal("4800", GarageSceneController.Instance.playerPropComp.lbCoin.text);
            // At level 2, 100001 gives +75 max HP, compared with +50 at level 1.
            Assert.Equal("<color=#00FF01FF>+75 max HP</color>\n", menu.detailUI.TextChipInfo.text);
            PlayerMeModel me = SGPlayersManager.Instance.PlayerMe;
            Assert.Equal((2, 480, 4800), (me.InventoryChip.listChips[100001], me.Property.Scrap, me.Property.Coin));
            Assert.Equal(profile.Scrap, me.Property.Scrap);
        }

        [Theory]
        [InlineData(200001, 1, 50, 500)]
        [InlineData(300001, 2, 200, 2000)]
        public void AnUpgradeCostsByTheChipsLevelAndRarityAndStopsAtLevelThree(int chipId, int level, int scrap, int coin)
        {
            // The new guest has no 300001, so setting the level also adds the chip. Traced: rare
            // 200001 at level 1 costs 50/500, and epic 300001 at level 2 costs 200/2000.
            ChipListUI menu = Relogin("chips-cost-" + chipId, p => p.Chips[chipId] = level);
            Click(Chip(menu, chipId).ToggleButton);
            Click(menu.ButtonUpgrade);
            Assert.Equal((scrap.ToString(), coin.ToString()), (menu.upgradeUI.lbScrapValue.text, menu.upgradeUI.lbCoinValue.text));
            Click(menu.ButtonUpgradePopup);

            StandInServer.Profile profile = TestHost.Profile("chips-cost-" + chipId);
            // For 300001 this gives level 3, 300 scrap and 3000 coins.
            Assert.Equal((level + 1, 500 - scrap, 5000 - coin), (profile.Chips[chipId], profile.Scrap, profile.Coin));
            // Reaching level 3 disables the upgrade button and the popup button reads MAX.
            Assert.Equal(level + 1 == 3, !menu.ButtonUpgrade.interactable);
            Assert.Equal(level + 1 == 3 ? "MAX" : "UPGRADE", menu.ButtonUpgradePopup.GetComponentInChildren<Text>().text);
        }

        [Fact]
        public void AnUpgradeWithoutEnoughScrapIsRefused()
        {
            // 19 scrap is one less than the 20 that 100001 needs at level 1.
            ChipListUI menu = Relogin("chips-poor", p => p.Scrap = 19);
            Click(Chip(menu, 100001).ToggleButton);
            Click(menu.ButtonUpgrade);
            Click(menu.ButtonUpgradePopup);

            Assert.Equal("Not Enough Scrap", Message());
            // After the refusal nothing changes, neither on the server nor in the player model
            // below.
            Assert.Equal((1, 19, 5000), (TestHost.Profile("chips-poor").Chips[100001], TestHost.Profile("chips-poor").Scrap, TestHost.Profile("chips-poor").Coin));
            Assert.Equal(1, SGPlayersManager.Instance.PlayerMe.InventoryChip.listChips[100001]);
        }

        // The id range tells the rarity: above 100000 common, 200000 rare, 300000 epic.
        [Theory]
        [InlineData(100001, 5)]
        [InlineData(200001, 15)]
        [InlineData(300001, 40)]
        public void BreakingAChipGivesTheScrapOfItsRarity(int chipId, int gain)
        {
            // The chip is given at level 1 and is also put in car 0's first list, so breaking it
            // must remove it from both the inventory and the car.
            ChipListUI menu = Relogin("chips-break-" + chipId, p => { p.Chips[chipId] = 1; p.CarChips[0] = new[] { new List<int> { chipId }, new List<int>(), new List<int>() }; });
            BreakChipUI breakUI = menu.GetComponentInChildren<BreakChipUI>();
            // This is called directly to fill the break panel's scrap label for the chosen item.
            breakUI.GetScrapChipValueByRarity(menu.ListChipItem.First(c => c.ChipID == chipId));
            Assert.Equal(gain.ToString(), breakUI.lbScrapValue.text);

            // The break request goes straight through TestNetwork and skips the menu's confirm
            // step.
            Object.FindObjectOfType<TestNetwork>().BreakChip(chipId);
            Run();
            StandInServer.Profile profile = TestHost.Profile("chips-break-" + chipId);
            PlayerMeModel me = SGPlayersManager.Instance.PlayerMe;
            // The scrap gain is traced here, for example epic: 500 + 40 = 540.
            Assert.Equal((500 + gain, false, 0), (profile.Scrap, profile.Chips.ContainsKey(chipId), profile.CarChips[0][0].Count));
            Assert.Equal((500 + gain, false, 0), (me.Property.Scrap, me.InventoryChip.listChips.ContainsKey(chipId), me.CarChip.listCarChip[0].dictBodyChip.Count));
            // Because the break bypassed the menu, the list and scrap label are refreshed by hand
            // before checking them.
            menu.OnClickedViewNextCarInfo(0);
            menu.UpdateScrap();
            Assert.Equal((500 + gain).ToString(), menu.lbScrapValue.text);
            Assert.DoesNotContain(menu.ListChipItem, c => c.gameObject.activeInHierarchy && c.ChipID == chipId);
        }
    }
}
