// The garage's shop and cube viewer, and the match reward dialog. ShopCubeUI shows the cube prices;
// OpenCubeUI holds one cube model per LootBoxType (CubeUI, its Animator, and OpenCubeEvents that the
// opening animation's event calls), the reward cards (CubeItemUI) and its buttons, wired as the
// scene's inspector wires them. Animation is inert here: whoever drives the host stands for the end
// of the cube's opening animation by calling its event, OpenCubeEvents.OpenCube
// (`call OpenCubeEvents.OpenCube`). The reward dialog ExpUI lives under the login scene's
// UIDialogManager (BuildExpUI).
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>Cards an opened cube can show (the stand-in server gives LootBoxItems rewards).</summary>
        const int CubeCards = 3;

        static partial void WireShop(GarageSceneController garage)
        {
            ShopCubeUI shop = Obj("ShopCubeUI", garage.transform).AddComponent<ShopCubeUI>();

            // The cube viewer sits outside the garage's canvas (canvasGroupObj), which it hides while a
            // cube is open; the level-up cubes find that canvas as the main garage panel's grandparent.
            if (garage.canvasGroupObj == null) garage.canvasGroupObj = Obj("GarageCanvas", garage.transform);
            if (garage.mainGarageUI.transform.parent == garage.transform)
                garage.mainGarageUI.transform.SetParent(Obj("Panels", garage.canvasGroupObj.transform).transform, false);
            OpenCubeUI open = Obj("OpenCubeUI", garage.transform).AddComponent<OpenCubeUI>();
            open.ChipInfos = garage.chipMenuUI; // its chip icons
            open.ItemIcons = new Sprite[] { new Sprite { name = "Coin" }, new Sprite { name = "Scrap" } };
            string[] cubes = { "GiftCube", "ClassicCube", "PremiumCube" }; // by LootBoxType
            open.ListCubeModel = new CubeUI[cubes.Length];
            for (int type = 0; type < cubes.Length; type++)
            {
                GameObject cube = Obj(cubes[type], open.transform);
                open.ListCubeModel[type] = cube.AddComponent<CubeUI>();
                open.ListCubeModel[type].animator = cube.AddComponent<Animator>();
                cube.AddComponent<OpenCubeEvents>();
                cube.SetActive(false);
            }
            open.ListCubeItem = new CubeItemUI[CubeCards];
            for (int i = 0; i < CubeCards; i++)
            {
                open.ListCubeItem[i] = Obj("Card" + i, open.transform).AddComponent<CubeItemUI>();
                open.ListCubeItem[i].gameObject.AddComponent<Button>().onClick.AddListener(open.ListCubeItem[i].OnCardClicked);
            }
            open.ButtonContinue = Obj("ButtonContinue", open.transform).AddComponent<Button>();
            open.ButtonContinue.onClick.AddListener(open.ContinueOpenCube);
            open.ButtonClose = Obj("ButtonClose", open.transform).AddComponent<Button>();
            open.ButtonClose.onClick.AddListener(open.Init);
            open.ButtonClose.onClick.AddListener(() => garage.SetActiveGarageUI(true));
            open.ButtonBuyClassic = Obj("ButtonBuyClassic", open.transform).AddComponent<Button>();
            open.ButtonBuyClassic.onClick.AddListener(() => shop.BuyClassicCube(false));
            open.ButtonBuyPremium = Obj("ButtonBuyPremium", open.transform).AddComponent<Button>();
            open.ButtonBuyPremium.onClick.AddListener(() => shop.BuyPremiumCube(false));

            // The game's test harness, idle (disabled): its RewardEXP stands for the match server's
            // reward message (`call TestNetwork.RewardEXP <uid> <kills> <streak> <assists> <minutes>`).
            Obj("TestNetwork", garage.transform).AddComponent<TestNetwork>().enabled = false;
        }

        /// <summary>
        /// The match reward dialog: the exp bar, one reward tab per RewardTab (1 exp, 2 coin, 3 skill;
        /// each shown when its reward comes) and Continue, which leads to the level-up cubes.
        /// </summary>
        static void BuildExpUI(Transform dialogs)
        {
            ExpUI exp = Obj("ExpUI", dialogs).AddComponent<ExpUI>();
            exp.rewardUI = Obj("RewardUI", exp.transform).AddComponent<RewardUI>();
            exp.rewardUI.Tabs = new GameObject[RewardTab.TabSkill + 1];
            exp.rewardUI.TextValues = new Text[RewardTab.TabSkill + 1];
            for (int i = 0; i < exp.rewardUI.Tabs.Length; i++)
            {
                exp.rewardUI.Tabs[i] = Obj("Tab" + i, exp.rewardUI.transform);
                exp.rewardUI.TextValues[i] = Obj("Value", exp.rewardUI.Tabs[i].transform).AddComponent<Text>();
                exp.rewardUI.Tabs[i].SetActive(false);
            }
            exp.ButtonContinue = Obj("ButtonContinue", exp.transform).AddComponent<Button>();
            exp.ButtonContinue.onClick.AddListener(exp.ButtonContinueClicked);
            exp.gameObject.SetActive(false);
        }
    }
}
