// The garage's menus: the top menu (TopMenuUI, CustomButtonToggleUI: car info, chips, skills), the
// back buttons (one per BackButton index), the menu button and the menu (MenuUIController, its tabs
// and the settings panel SettingUI), the lobby chat panel, and the support skill chooser
// (SkillListComp, with its hidden SkillItemComp template; the pre-match screen opens it). Panels
// start hidden, as in the scene. The menu button opens the menu as its inspector listeners do. The
// end links these and the car list to the panels the other parts make (pre-match screen, chip menu,
// skill tree), so this part is wired after the others.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        static partial void WireGarageMenus(GarageSceneController garage)
        {
            Transform root = garage.transform;

            // The top menu: one button per panel.
            GameObject menus = garage.menus = Obj("Menus", root);
            TopMenuUI top = menus.AddComponent<TopMenuUI>();
            CustomButtonToggleUI toggle = menus.AddComponent<CustomButtonToggleUI>();
            string[] tops = { "ButtonInfo", "ButtonChips", "ButtonSkills" };
            toggle.ListButton = new Button[tops.Length];
            garage.listTopToggle = new GameObject[tops.Length];
            for (int i = 0; i < tops.Length; i++)
            {
                toggle.ListButton[i] = Obj(tops[i], menus.transform).AddComponent<Button>();
                garage.listTopToggle[i] = toggle.ListButton[i].gameObject;
            }

            // Back buttons: only the one of the current context shows.
            garage.BackButtons = new GameObject[10];
            for (int i = 0; i < garage.BackButtons.Length; i++)
            {
                garage.BackButtons[i] = Obj("BackButton" + i, root);
                garage.BackButtons[i].SetActive(i == BackButton.Menu);
            }

            // The menu: tabs (one toggle group) over News, Mail, Help, Settings, Support, Credit.
            MenuUIController menu = Obj("MenuUI", root).AddComponent<MenuUIController>();
            garage.menuUI = menu.gameObject;
            ToggleGroup tabs = menu.gameObject.AddComponent<ToggleGroup>();
            menu.tabNews = MenuTab(menu, tabs, "TabNews");
            menu.tabMail = MenuTab(menu, tabs, "TabMail");
            menu.tabHelp = MenuTab(menu, tabs, "TabHelp");
            menu.tabSetting = MenuTab(menu, tabs, "TabSetting");
            menu.tabSupport = MenuTab(menu, tabs, "TabSupport");
            menu.tabCredit = MenuTab(menu, tabs, "TabCredit");
            menu.newsUI = Obj("NewsUI", menu.transform);
            menu.mailUI = Obj("MailUI", menu.transform);
            menu.helpUI = Obj("HelpUI", menu.transform);
            menu.settingsUI = Obj("SettingsUI", menu.transform);
            menu.settingsUI.AddComponent<SettingUI>();
            menu.supportUI = Obj("SupportUI", menu.transform);
            menu.creditUI = Obj("CreditUI", menu.transform);
            menu.tabNews.isOn = true;
            menu.gameObject.SetActive(false);
            // The menu button opens the menu over the hidden garage model.
            Button btnMenu = Obj("BtnMenu", root).AddComponent<Button>();
            garage.btnMenu = btnMenu.gameObject;
            btnMenu.onClick.AddListener(garage.OnClickedMenuButtons);
            btnMenu.onClick.AddListener(() => menu.gameObject.SetActive(true));
            btnMenu.onClick.AddListener(() => btnMenu.gameObject.SetActive(false));
            garage.btnExitOffline = Obj("BtnExitOffline", root);
            // The profile bar (hidden offline) and the offline label (shown only offline).
            garage.playerProperties = Obj("PlayerProperties", root);
            garage.playerPropComp = garage.playerProperties.AddComponent<PlayerPropComp>();
            garage.lbOffline = Obj("lbOffline", root).AddComponent<Text>();
            garage.lbOffline.text = "OFFLINE";
            garage.lbOffline.gameObject.SetActive(false);

            // The lobby chat: hidden until the chat button; a badge tells of unread lines.
            garage.btnChat = Obj("BtnChat", root);
            garage.notiChatLobby = Obj("NotiChatLobby", garage.btnChat.transform);
            garage.notiChatLobby.SetActive(false);
            garage.chatLobbyUI = Obj("ChatLobbyUI", root);
            garage.lbChatLobbyContent = Obj("lbChatLobbyContent", garage.chatLobbyUI.transform).AddComponent<Text>();
            garage.inputChatLobby = Obj("InputChatLobby", garage.chatLobbyUI.transform).AddComponent<InputField>();
            garage.bar = Obj("Scrollbar", garage.chatLobbyUI.transform).AddComponent<Scrollbar>();
            garage.chatLobbyUI.SetActive(false);

            // The support skill chooser.
            SkillListComp chooser = Obj("ChooseSkillUI", root).AddComponent<SkillListComp>();
            chooser.skillContent = Obj("Content", chooser.transform);
            SkillItemComp skill = ListItemTemplate<SkillItemComp>("SkillItem", chooser.transform);
            chooser.skillPrefab = skill.gameObject;
            chooser.gameObject.SetActive(false);

            // Links to the panels the other parts made (this part runs last in BuildGarage): the car list
            // and skins to the pre-match screen, the chooser into it (its items fill the screen's chosen skill
            // icon and name), the info panel and top menu to the chip menu and skill tree.
            PrepareBattleUI prepare = garage.prepareBattleUI;
            CarItemComp carItem = garage.carListComp.carItemPrefab.GetComponent<CarItemComp>();
            SkinItemComp skinItem = carItem.skinList.SkinItemPrefab.GetComponent<SkinItemComp>();
            garage.carListComp.prepareBattleUI = carItem.prepareBattleUI = carItem.skinList.prepareBattleUI = skinItem.prepareBattleUI = prepare;
            prepare.chooseSkillUI = chooser.gameObject;
            skill.refImgSelectedSkill = prepare.imgIconSelectedSkill = Obj("SelectedSkill", prepare.transform).AddComponent<Image>();
            skill.refSkillName = prepare.lbSkillSelected = Obj("lbSkillSelected", prepare.transform).AddComponent<Text>();
            InfoUIController info = skinItem.refInfoUI;
            info.chipListUI = top.chipMenuUI = garage.chipMenuUI;
            top.skillUI = garage.skillUI;
            toggle.ListUI = new[] { info.gameObject, garage.chipMenuUI.gameObject, garage.skillUI.gameObject };
        }

        /// <summary>A tab of the menu: turning it on shows its panel (MenuUIController.ActiveTab).</summary>
        static Toggle MenuTab(MenuUIController menu, ToggleGroup group, string name)
        {
            Toggle tab = Obj(name, menu.transform).AddComponent<Toggle>();
            tab.group = group;
            tab.onValueChanged.AddListener(on => menu.ActiveTab());
            return tab;
        }
    }
}
