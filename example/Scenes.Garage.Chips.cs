// The garage's chip menu (GarageSceneController.chipMenuUI): ChipListUI with its chip list (a ChipUI
// item template that the list clones per inventory chip), the equip slots by chip type (SlotChipUI,
// EquipSlots[1..3]: body, weapon, special; two slots each), the chip details, the upgrade popup, the
// total bonus and the action buttons, wired as the scene's inspector wires them. The Body/Weapon/
// Special tabs sit outside the panel (they stay registered with their group while it is closed). The
// panel starts closed; WireGarageMenus hands it to the info panel (InfoUIController, which loads the
// chips of the chosen car into it) and to the top menu (which opens it).
// Breaking a chip has no button: the garage's test harness sends it (`call TestNetwork.BreakChip <id>`).
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        static partial void WireChips(GarageSceneController garage)
        {
            ChipListUI chips = garage.chipMenuUI != null ? garage.chipMenuUI : Obj("ChipMenu", garage.transform).AddComponent<ChipListUI>();
            garage.chipMenuUI = chips;
            Transform panel = chips.transform;

            // Chip names and icons by rarity (index 1..3, as ChipRarity).
            chips.ChipNameRarityColors = new[] { Color.white, Color.white, new Color(0.2f, 0.5f, 1f, 1f), new Color(0.7f, 0.2f, 1f, 1f) };
            chips.BodyChipIcons = ChipIcons("Body");
            chips.WeaponChipIcons = ChipIcons("Weapon");
            chips.SpecialChipIcons = ChipIcons("Special");

            chips.toggleChipSelect = Obj("ChipList", panel).AddComponent<ToggleGroup>();
            chips.contentChipsParent = Obj("Content", chips.toggleChipSelect.transform).transform;
            chips.detailUI = Obj("ChipDetailUI", panel).AddComponent<ChipDetailUI>();
            chips.prefabObj = ChipItemTemplate(chips, panel);

            // One selected slot at a time, of any type.
            ToggleGroup slots = Obj("Slots", panel).AddComponent<ToggleGroup>();
            chips.EquipSlots = new SlotChipUI[4];
            string[] types = { "", "Body", "Weapon", "Special" };
            for (int type = ChipType.Body; type <= ChipType.Special; type++)
            {
                SlotChipUI slot = Obj(types[type] + "Slots", slots.transform).AddComponent<SlotChipUI>();
                slot.SlotType = type;
                slot.ToggleSlots = new Toggle[2];
                slot.SlotIcons = new Image[2];
                for (int i = 0; i < 2; i++)
                {
                    slot.ToggleSlots[i] = Obj("Slot" + i, slot.transform).AddComponent<Toggle>();
                    slot.ToggleSlots[i].group = slots;
                    slot.SlotIcons[i] = Obj("Icon", slot.ToggleSlots[i].transform).AddComponent<Image>();
                    slot.SlotIcons[i].gameObject.SetActive(false);
                }
                chips.EquipSlots[type] = slot;
            }

            chips.ButtonEquip = ActionButton(chips, "Equip", panel);
            chips.ButtonRemove = ActionButton(chips, "Remove", panel);
            chips.ButtonApply = ActionButton(chips, "Apply", panel);
            chips.ButtonUpgrade = ActionButton(chips, "Upgrade", panel);
            chips.upgradeUI = Obj("UpgradeUI", panel).AddComponent<UpgradeUI>();
            chips.upgradeUI.Stars = Stars(chips.upgradeUI.transform);
            chips.ButtonUpgradePopup = ActionButton(chips, "ConfirmUpgrade", chips.upgradeUI.transform);
            Obj("Label", chips.ButtonUpgradePopup.transform).AddComponent<Text>();

            TotalBonusUI bonus = Obj("TotalBonusUI", panel).AddComponent<TotalBonusUI>();
            bonus.chipListUI = chips;
            // The car info's chip template takes its icons from the menu, as the chip list's items do.
            garage.GetComponentInChildren<CharacterInforUI>(true).chipUI.ListChip = chips;
            // The break popup shows what a chip would give (BreakChipUI.GetScrapChipValueByRarity); it has no button.
            BreakChipUI breakUI = Obj("BreakChipUI", panel).AddComponent<BreakChipUI>();
            breakUI.Stars = Stars(breakUI.transform);

            // The tabs: OnClickedToggleEquipment reads the name of the one that is on.
            chips.toggleTabEquipment = Obj("ChipTabs", garage.transform).AddComponent<ToggleGroup>();
            for (int type = ChipType.Body; type <= ChipType.Special; type++)
            {
                Toggle tab = Obj(types[type], chips.toggleTabEquipment.transform).AddComponent<Toggle>();
                tab.group = chips.toggleTabEquipment;
                tab.isOn = type == ChipType.Body;
                tab.onValueChanged.AddListener(isOn => chips.OnClickedToggleEquipment());
            }
            chips.gameObject.SetActive(false);
        }

        static Sprite[] ChipIcons(string type)
        {
            return new[] { null, new Sprite { name = type + "Common" }, new Sprite { name = type + "Rare" }, new Sprite { name = type + "Epic" } };
        }

        /// <summary>The chip item the list clones: a toggle of the chip list's group, its name, icons and level stars.</summary>
        static GameObject ChipItemTemplate(ChipListUI chips, Transform parent)
        {
            GameObject item = Obj("ChipItem", parent);
            ChipUI chip = item.AddComponent<ChipUI>();
            chip.ListChip = chips;
            chip.ToggleButton = item.AddComponent<Toggle>();
            chip.ToggleButton.group = chips.toggleChipSelect;
            chip.Stars = Stars(item.transform);
            item.AddComponent<ChipItemListener>();
            item.SetActive(false);
            return item;
        }

        static GameObject[] Stars(Transform parent)
        {
            GameObject[] stars = new GameObject[3];
            for (int i = 0; i < stars.Length; i++) stars[i] = Obj("Star" + (i + 1), parent);
            return stars;
        }

        static Button ActionButton(ChipListUI chips, string action, Transform parent)
        {
            Button button = Obj("Button" + action, parent).AddComponent<Button>();
            button.onClick.AddListener(() => chips.OnClickedActionButton(action));
            return button;
        }
    }

    /// <summary>The chip item's persistent listener (kept by every clone, as a prefab's is): its toggle calls ChipUI.OnChipSelected.</summary>
    public class ChipItemListener : MonoBehaviour
    {
        void Awake()
        {
            ChipUI chip = GetComponent<ChipUI>();
            chip.ToggleButton.onValueChanged.AddListener(isOn => chip.OnChipSelected());
        }
    }
}
