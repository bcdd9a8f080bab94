// The garage's shop, cubes and the match reward dialog, against the stand-in server: buying cubes,
// opening them, the level-up gift cubes, the reward dialog, and the rules they rest on.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tests the garage's cube shop, opening cubes, gift cubes and the match reward dialog against
    /// the server's profile. Each test logs in a guest of its own uid, acts through the UI, and
    /// compares the UI with the server's numbers.
    /// </summary>
    public class ShopTests
    {
        /// <summary>
        /// Each read searches the scene again, so after a scene reload it finds the current viewer.
        /// </summary>
        static OpenCubeUI Viewer { get { return Object.FindObjectOfType<OpenCubeUI>(); } }

        /// <summary>Runs until the opened cube's cards are filled, then ends its opening animation.</summary>
        static void OpenAnimationEnds(LootBoxType type)
        {
            // The first card's title stays empty until the open reply has filled the cards. The
            // failure message carries the host's log.
            Assert.True(Host.RunUntil(() => Viewer.ListCubeItem[0].TextTitle.text != string.Empty, 5f), string.Join("\n", Host.Logs));
            // The model is picked by the enum's int value, so ListCubeModel must follow
            // LootBoxType's order.
            Viewer.ListCubeModel[(int)type].GetComponent<OpenCubeEvents>().OpenCube();
            // Every card flagged isEpic gets its own click before the final short run.
            foreach (CubeItemUI card in Viewer.ListCubeItem.Where(c => c.isEpic)) card.OnCardClicked();
            Host.Run(0.1f);
        }

        /// <summary>
        /// The cases cover one common cube, five common cubes and five rare cubes. No case buys a
        /// single rare cube.
        /// </summary>
        [Theory]
        [InlineData(LootBoxType.COMMON, false)]
        [InlineData(LootBoxType.COMMON, true)]
        [InlineData(LootBoxType.RARE, true)]
        public void BuyingCubesTakesTheShownPriceInGemsAndOpensTheCube(LootBoxType type, bool max)
        {
            // An enum and a bool in the uid, such as "shop-buy-COMMONFalse", give each case a
            // profile of its own.
            string uid = "shop-buy-" + type + max;
            GarageSceneController garage = TestHost.StartInGarage(uid);
            ShopCubeUI shop = Object.FindObjectOfType<ShopCubeUI>();
            StandInServer.Profile profile = TestHost.Profile(uid);
            // Counts are read before buying, so the asserts check the change.
            int gem = profile.Gem, cubes = type == LootBoxType.COMMON ? profile.LootCommon : profile.LootRare;
            // configShop id 1: 50 a common cube, 250 for five; 100 a rare cube, 500 for five; five at once 10% off.
            Assert.Equal(new[] { "50", "225", "100", "450" }, new[] { shop.TextClasscicCubePrice1, shop.TextClasscicCubePrice5,
                shop.TextPremiumCubePrice1, shop.TextPremiumCubePrice5 }.Select(t => t.text));
            // The rare case is always the five-pack, so its price is the five-cube label.
            Text price = type == LootBoxType.COMMON ? (max ? shop.TextClasscicCubePrice5 : shop.TextClasscicCubePrice1)
                : shop.TextPremiumCubePrice5;

            // The flag chooses the five-pack.
            if (type == LootBoxType.COMMON) shop.BuyClassicCube(max);
            else shop.BuyPremiumCube(max);
            // The model of the bought type becoming active shows that the viewer opened.
            Assert.True(Host.RunUntil(() => Viewer.ListCubeModel[(int)type].gameObject.activeSelf, 5f));

            // Five common cubes, for example, take 225 gems, so the profile ends 225 lower.
            Assert.Equal(gem - int.Parse(price.text), profile.Gem);
            // Buying adds to the server's stock, 5 or 1. Opening takes from it later.
            Assert.Equal(cubes + (max ? 5 : 1), type == LootBoxType.COMMON ? profile.LootCommon : profile.LootRare);
            Assert.Equal(profile.Gem.ToString(), garage.playerPropComp.lbGem.text);
            // The garage's canvas group hides while the cube viewer is up.
            Assert.False(garage.canvasGroupObj.activeSelf);
        }

        [Fact]
        public void BuyingWithoutEnoughGemsShowsNotEnoughGemAndChangesNothing()
        {
            GarageSceneController garage = TestHost.StartInGarage("shop-poor");
            StandInServer.Profile profile = TestHost.Profile("shop-poor");
            // 40 gems is below the 100 of one rare cube.
            profile.Gem = 40;

            Object.FindObjectOfType<ShopCubeUI>().BuyPremiumCube(false);
            Host.Run(1f);

            Assert.Equal("Not enough gem!", UIManager.messageBox.contentMessage.text);
            Assert.Equal(40, profile.Gem);
            // The rare stock stays at the guest's starting 1.
            Assert.Equal(1, profile.LootRare);
            // Nothing opens: the garage stays shown and the rare model stays hidden.
            Assert.True(garage.canvasGroupObj.activeSelf);
            Assert.False(Viewer.ListCubeModel[(int)LootBoxType.RARE].gameObject.activeSelf);
        }

        [Fact]
        public void OpeningACubeShowsItsCardsAndTheCountsFollowTheServer()
        {
            GarageSceneController garage = TestHost.StartInGarage("shop-open");
            StandInServer.Profile profile = TestHost.Profile("shop-open");
            Object.FindObjectOfType<ShopCubeUI>().BuyClassicCube(false);
            OpenAnimationEnds(LootBoxType.COMMON);

            Assert.Equal("Coins", Viewer.ListCubeItem[0].TextTitle.text);
            Assert.All(Viewer.ListCubeItem, card => Assert.True(card.gameObject.activeSelf));
            // One held plus one bought, less the one opened, leaves 1.
            Assert.Equal(1, profile.LootCommon);
            // The remaining count on screen follows the server's stock.
            Assert.Equal("1 Classic Cube left", Viewer.TextRemain.text);
            Assert.Equal(profile.Coin.ToString(), garage.playerPropComp.lbCoin.text);

            // Continue opens the next cube of the same type.
            Viewer.ButtonContinue.onClick.Invoke();
            OpenAnimationEnds(LootBoxType.COMMON);
            Assert.Equal(0, profile.LootCommon);
            // With no cube left, Buy and Close appear.
            Assert.True(Viewer.ButtonBuyClassic.gameObject.activeSelf);
            Assert.True(Viewer.ButtonClose.gameObject.activeSelf);

            // Close brings the garage back and hides the model.
            Viewer.ButtonClose.onClick.Invoke();
            Assert.True(garage.canvasGroupObj.activeSelf);
            Assert.False(Viewer.ListCubeModel[(int)LootBoxType.COMMON].gameObject.activeSelf);
        }

        [Fact]
        public void AChipAlreadyOwnedComesAsScrap()
        {
            TestHost.StartInGarage("shop-scrap");
            StandInServer.Profile profile = TestHost.Profile("shop-scrap");
            // Own every common and rare chip: whatever a classic cube draws is a duplicate.
            foreach (string table in new[] { "configChipCommon", "configChipRare" })
                foreach (var row in StandInServer.ConfigTable.Get(table).Rows)
                    profile.Chips[StandInServer.ConfigTable.Int(row, "id")] = 1;
            // The chip count is kept to show that a duplicate adds no chip.
            int scrap = profile.Scrap, chips = profile.Chips.Count;

            Object.FindObjectOfType<ShopCubeUI>().BuyClassicCube(false);
            OpenAnimationEnds(LootBoxType.COMMON);

            // The first card is the coins card, so the chip cards start at index 1.
            CubeItemUI[] converted = Viewer.ListCubeItem.Skip(1).ToArray();
            Assert.All(converted, card => Assert.True(card.ConvertedObj.activeSelf));
            // Each converted card reads "+N", and the Ns add up to the scrap the server gained.
            Assert.Equal(profile.Scrap - scrap, converted.Sum(card => int.Parse(card.TextConverted.text.TrimStart('+'))));
            Assert.Equal(chips, profile.Chips.Count);
            // The client's player property shows the same scrap total.
            Assert.Equal(profile.Scrap, SGPlayersManager.Instance.PlayerMe.Property.Scrap);
        }

        [Fact]
        public void OnLoginTheLevelUpCubesAreOfferedAsGifts()
        {
            TestHost.StartInGarage("shop-gift");
            // The gift count is set on the server, and the fresh login then makes the client read
            // it.
            TestHost.Profile("shop-gift").LootLevelUp = 2;
            OverloadSFS.Instance.ForceBackToLogin();
            Assert.True(Host.RunUntil(() => UIManager.messageBox.contentMessage.text == "You got 2 Gift Cubes. Open now!", 20f));

            // Button 0 accepts the offer and opens the gift cubes.
            UIManager.messageBox.OnBtnClick(0);
            OpenAnimationEnds(LootBoxType.LEVEL_UP);

            // Each opening takes one gift cube: 2 becomes 1.
            Assert.Equal(1, TestHost.Profile("shop-gift").LootLevelUp);
            Assert.Equal("1 Gift Cube left", Viewer.TextRemain.text);
            // While gifts remain, the garage stays hidden and Close is not offered.
            Assert.False(GarageSceneController.Instance.canvasGroupObj.activeSelf);
            Assert.False(Viewer.ButtonClose.gameObject.activeSelf);
        }

        [Fact]
        public void AMatchRewardShowsInTheNextGarageAndLeadsToTheLevelUpCubes()
        {
            GarageSceneController garage = TestHost.StartInGarage("shop-reward");
            StandInServer.Profile profile = TestHost.Profile("shop-reward");
            // The match server's reward: 5 kills, 1 assist, 3 minutes, first of a deathmatch.
            TestNetwork.instance.RewardEXP("shop-reward", 5, 2, 1, 3);
            // HasReward on the client shows that the reward arrived before the garage reloads.
            Assert.True(Host.RunUntil(() => SGPlayersManager.Instance.PlayerMe.Property.HasReward, 5f));
            Assert.Equal(profile.Coin.ToString(), garage.playerPropComp.lbCoin.text);
            // The label already shows the new exp as a fraction of the level's need.
            Assert.Equal("90/200", garage.playerPropComp.lbExp.text);

            // Loading the garage again shows the reward dialog for the pending reward.
            SGSceneManager.LoadLevel(SceneName.Garage);
            ExpUI dialog = (ExpUI)UIManager.Instance.uiDialogManager.DialogState[UIDialogName.ExpUI];
            Assert.True(Host.RunUntil(() => dialog.gameObject.activeSelf, 20f));
            Assert.Equal("+ 190", dialog.rewardUI.TextValues[RewardTab.TabExp].text);
            Assert.Equal("+ 120", dialog.rewardUI.TextValues[RewardTab.TabCoin].text);
            Assert.Equal("+ 1", dialog.rewardUI.TextValues[RewardTab.TabSkill].text);
            // The server's level rose to 2 with this reward.
            Assert.Equal(2, profile.Level);

            // Continue closes the dialog and opens the level-up cube that the new level brought.
            dialog.ButtonContinue.onClick.Invoke();
            Assert.False(dialog.gameObject.activeSelf);
            OpenAnimationEnds(LootBoxType.LEVEL_UP);
            Assert.Equal(0, profile.LootLevelUp);
            // With no level-up cube left, the remaining text is empty.
            Assert.Equal(string.Empty, Viewer.TextRemain.text);

            // The next reward brings no level: the same dialog shows its exp and coin tabs only.
            TestNetwork.instance.RewardEXP("shop-reward", 0, 0, 0, 1);
            Assert.True(Host.RunUntil(() => SGPlayersManager.Instance.PlayerMe.Property.HasReward, 5f));
            SGSceneManager.LoadLevel(SceneName.Garage);
            Assert.True(Host.RunUntil(() => dialog.gameObject.activeSelf, 20f));
            // Of the four tabs only the second and third show. The skill tab, which showed +1
            // before, is off.
            Assert.Equal(new[] { false, true, true, false }, dialog.rewardUI.Tabs.Select(t => t.activeSelf));
        }
    }
}
