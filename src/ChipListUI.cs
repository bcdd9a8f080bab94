/*
 * Runs the garage chip screen for one car at a time. It lists the inventory chips of the active
 * tab's type, fills the car's equip slots, and handles equip, remove and upgrade. Equip and Remove
 * change only local state (ListEquippedChip and the three id lists built from it) and enable
 * Apply. Apply sends those lists to the server and, on success, writes them into the player's car
 * chip model. Upgrades go to the server one chip at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RALNEREX.SFS2X.Network;
using UnityEngine;
using UnityEngine.UI;

public class ChipListUI : MonoBehaviour
{
	public static Action OnEquipChip;

	/// <summary>
	/// Last chip picked in the list, set by OnChipSelect and read by ChipDetailUI and by the Equip,
	/// Upgrade and ConfirmUpgrade actions.
	/// </summary>
	public static ChipUI selectedChipUI;

	[Header("Data")]
	public Color[] ChipNameRarityColors;

	public Sprite[] WeaponChipIcons;

	public Sprite[] BodyChipIcons;

	public Sprite[] SpecialChipIcons;

	[Header("Chip List")]
	public GameObject prefabObj;

	public ChipDetailUI detailUI;

	/// <summary>
	/// Pool of list items, reused by GetOrCreateNewChipItem and hidden while flagged IsConvert.
	/// </summary>
	public List<ChipUI> ListChipItem;

	[Header("Chip Menu UI")]
	public UpgradeUI upgradeUI;

	/// <summary>
	/// Indexed by chip type, so each entry holds the slots for one type; the loops over it start at
	/// index 1.
	/// </summary>
	public SlotChipUI[] EquipSlots;

	public ToggleGroup toggleChipSelect;

	public ToggleGroup toggleTabEquipment;

	public Transform contentChipsParent;

	[Header("Chip Menu Buttons")]
	public Button ButtonRemove;

	public Button ButtonUpgrade;

	public Button ButtonEquip;

	public Button ButtonApply;

	public Button ButtonUpgradePopup;

	[Header("Car Info")]
	public Image carAvatar;

	public Text carName;

	/// <summary>
	/// Index into the character config list, wrapped to 0..9 by LoadNextCarInfo.
	/// </summary>
	public int tempCarID;

	public Text lbScrapValue;

	private string TabName;

	/// <summary>
	/// Chip type of the active tab, which picks the EquipSlots entry used by the filter, Equip and
	/// Remove.
	/// </summary>
	private int TabType;

	public List<ChipUI> ListEquippedChip = new List<ChipUI>();

	private CarChipDetail carChipDetail;

	private List<int> listArmorChipID = new List<int>();

	private List<int> listWeaponChipID = new List<int>();

	private List<int> listSpecialChipID = new List<int>();

	private List<ChipUI> listBodyChips = new List<ChipUI>();

	private List<ChipUI> listWeaponChips = new List<ChipUI>();

	private List<ChipUI> listSpecialChips = new List<ChipUI>();

	private void OnEnable()
	{
		UpdateScrap();
		OnClickedToggleEquipment();
		if (selectedChipUI != null && selectedChipUI.gameObject.activeSelf)
		{
			selectedChipUI.ToggleButton.isOn = false;
		}
	}

	private void Start()
	{
		ChipUI.OnChipItemSelected -= OnChipSelect;
		ChipUI.OnChipItemSelected += OnChipSelect;
	}

	private void OnDestroy()
	{
		ChipUI.OnChipItemSelected -= OnChipSelect;
	}

	public void InitData()
	{
		LoadCarInfo();
		LoadCarChip();
		if (TotalBonusUI.OnChipChanged != null)
		{
			TotalBonusUI.OnChipChanged();
		}
		// Filtering has to follow LoadCarChip, because it hides items by whether the active tab's
		// slots hold them.
		HideChipsByType();
		DisableAllButtons();
		ButtonApply.interactable = false;
	}

	public void UpdateScrap()
	{
		lbScrapValue.text = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Scrap + string.Empty;
	}

	public void LoadChipData()
	{
		if (Singleton<SGPlayersManager>.Instance.PlayerMe == null)
		{
			return;
		}
		// Every pooled item is flagged first, and the loop below clears the flag only on the items
		// it fills, so pooled items that are not refilled stay hidden.
		for (int i = 0; i < ListChipItem.Count; i++)
		{
			ListChipItem[i].IsConvert = true;
		}
		// With an empty inventory every item stays flagged, so the list shows nothing.
		if (Singleton<SGPlayersManager>.Instance.PlayerMe.InventoryChip.listChips.Count <= 0)
		{
			return;
		}
		InventoryChipModel inventoryChip = Singleton<SGPlayersManager>.Instance.PlayerMe.InventoryChip;
		foreach (KeyValuePair<int, int> chip in inventoryChip.listChips)
		{
			// Each entry maps chip id to level; for example, (12, 2) fills an item with the record
			// for id 12 at level 2.
			ChipUI chipItem = GetOrCreateNewChipItem();
			chipItem.IsConvert = false;
			chipItem.ChipData = new ConfigChipRecord().GetChipRecordByID(chip.Key);
			chipItem.ChipLevel = chip.Value;
			chipItem.TextChipName.color = ChipNameRarityColors[chipItem.ChipRarity];
			chipItem.transform.SetParent(contentChipsParent);
			chipItem.transform.localScale = Vector3.one;
			// Newly instantiated items are not in the pool yet, while reused ones are, so this
			// check avoids duplicates.
			if (!ListChipItem.Contains(chipItem))
			{
				ListChipItem.Add(chipItem);
			}
		}
	}

	public List<ChipUI> LoadChipFromDictionary(Dictionary<int, int> listChip)
	{
		List<ChipUI> list = new List<ChipUI>();
		foreach (KeyValuePair<int, int> item in listChip)
		{
			// Collects each pooled item whose ChipID is a key; the dictionary values are not read.
			for (int i = 0; i < ListChipItem.Count; i++)
			{
				if (ListChipItem[i].ChipID == item.Key && !list.Contains(ListChipItem[i]))
				{
					list.Add(ListChipItem[i]);
				}
			}
		}
		return list;
	}

	public void LoadCarChip()
	{
		ListEquippedChip.Clear();
		LoadChipData();
		for (int i = 1; i < EquipSlots.Length; i++)
		{
			EquipSlots[i].RemoveAllSlot();
		}
		// A car with no entry returns with cleared slots and an empty ListEquippedChip.
		if (!Singleton<SGPlayersManager>.Instance.PlayerMe.CarChip.listCarChip.ContainsKey(tempCarID))
		{
			return;
		}
		CarChipDetail carChipDetail = Singleton<SGPlayersManager>.Instance.PlayerMe.CarChip.listCarChip[tempCarID];
		ListEquippedChip = LoadChipFromDictionary(carChipDetail.GetEquippedChips());
		for (int j = 0; j < ListEquippedChip.Count; j++)
		{
			// Each equipped chip is offered to every slot group from index 1, and
			// EquipChipToEmptySlot decides whether to take it; the item is then hidden from the
			// list.
			for (int k = 1; k < EquipSlots.Length; k++)
			{
				EquipSlots[k].EquipChipToEmptySlot(ListEquippedChip[j]);
			}
			ListEquippedChip[j].gameObject.SetActive(false);
		}
		SaveCarChipToList();
	}

	public List<ChipUI> tempCarChip()
	{
		return ListEquippedChip;
	}

	/// <summary>
	/// Rebuilds the id lists that Apply sends; a type other than Body, Weapon or Special goes into
	/// none of them.
	/// </summary>
	public void SaveCarChipToList()
	{
		listArmorChipID.Clear();
		listWeaponChipID.Clear();
		listSpecialChipID.Clear();
		for (int i = 0; i < ListEquippedChip.Count; i++)
		{
			int id = ListEquippedChip[i].ChipData.id;
			if (ListEquippedChip[i].ChipData.type == ChipType.Body)
			{
				listArmorChipID.Add(id);
			}
			if (ListEquippedChip[i].ChipData.type == ChipType.Weapon)
			{
				listWeaponChipID.Add(id);
			}
			if (ListEquippedChip[i].ChipData.type == ChipType.Special)
			{
				listSpecialChipID.Add(id);
			}
		}
	}

	private void LoadCarInfo()
	{
		List<ConfigCharacterRecord> allChars = SGConfigManager.configCharacter.GetAllChars();
		carAvatar.sprite = SpriteRepository.GetCharacterSprite(allChars[tempCarID].characterIcon + "_ranking");
		carName.text = allChars[tempCarID].characterName;
	}

	public void DisableAllButtons()
	{
		toggleChipSelect.SetAllTogglesOff();
		ButtonEquip.interactable = false;
		ButtonUpgrade.interactable = false;
		ButtonRemove.gameObject.SetActive(false);
		detailUI.ShowChipDetail(string.Empty, string.Empty, false);
		for (int i = 1; i < EquipSlots.Length; i++)
		{
			for (int j = 0; j < EquipSlots[i].ToggleSlots.Length; j++)
			{
				EquipSlots[i].ToggleSlots[j].isOn = false;
			}
		}
	}

	public void OnChipSelect(ChipUI chip)
	{
		selectedChipUI = chip;
		// Equip is enabled only if the player's level is high enough and the slot group for the
		// chip's own type has room. Upgrade is enabled below level 3. Remove appears only when the
		// chip is in the active tab's slots.
		bool hasRequiredLevel = chip.ChipRequireLevel <= Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Level;
		ButtonEquip.interactable = hasRequiredLevel && EquipSlots[chip.ChipType].hasEmptySlot();
		ButtonUpgrade.interactable = chip.ChipLevel < 3;
		ButtonRemove.gameObject.SetActive(false);
		if (EquipSlots[TabType].isChipEquipped(chip))
		{
			ButtonRemove.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Reuses the first inactive pooled item, or else instantiates the prefab; a new item is
	/// neither parented nor pooled here, and LoadChipData does both.
	/// </summary>
	public ChipUI GetOrCreateNewChipItem()
	{
		for (int i = 0; i < ListChipItem.Count; i++)
		{
			if (!ListChipItem[i].gameObject.activeSelf)
			{
				ListChipItem[i].gameObject.SetActive(true);
				return ListChipItem[i];
			}
		}
		GameObject chipObject = UnityEngine.Object.Instantiate(prefabObj);
		chipObject.SetActive(true);
		return chipObject.GetComponent<ChipUI>();
	}

	public Sprite[] GetIconListByType(int chip_type)
	{
		switch (chip_type)
		{
		case ChipType.Weapon:
			return WeaponChipIcons;
		case ChipType.Special:
			return SpecialChipIcons;
		default:
			return BodyChipIcons;
		}
	}

	public Sprite GetIconByTypeAndRarity(int chip_type, int rarity)
	{
		return GetIconListByType(chip_type)[rarity];
	}

	public void OnClickedToggleEquipment()
	{
		// Uses the first active tab toggle's name; any other name leaves TabType unchanged.
		TabName = Enumerable.FirstOrDefault(toggleTabEquipment.ActiveToggles()).name;
		switch (TabName)
		{
		case "Body":
			TabType = ChipType.Body;
			break;
		case "Weapon":
			TabType = ChipType.Weapon;
			break;
		case "Special":
			TabType = ChipType.Special;
			break;
		}
		HideChipsByType();
		DisableAllButtons();
	}

	public void OnClickedViewNextCarInfo(int step)
	{
		// An interactable Apply marks unsaved changes, so the player is asked before the car
		// changes; the next car loads on either answer.
		if (ButtonApply.interactable)
		{
			UIManager.ShowMessage("Do you want to save ?", "Confirm", MessageBox.Buttons.YesNo, delegate(MessageBox.DialogResult call)
			{
				if (call == MessageBox.DialogResult.Yes)
				{
					OnClickedActionButton("Apply");
				}
				LoadNextCarInfo(step);
				return true;
			});
		}
		else
		{
			LoadNextCarInfo(step);
		}
	}

	public void LoadNextCarInfo(int step)
	{
		tempCarID += step;
		// Wraps to 0..9: from 9 with step +1 it becomes 0, and from 0 with step -1 it becomes 9.
		// From 8 with step +3 it reaches 11 and also becomes 0.
		if (tempCarID > 9)
		{
			tempCarID = 0;
		}
		else if (tempCarID < 0)
		{
			tempCarID = 9;
		}
		InitData();
	}

	public void OnClickedActionButton(string buttonName)
	{
		switch (buttonName)
		{
		case "Apply":
			OnEquipChipRequest(tempCarID, listArmorChipID, listWeaponChipID, listSpecialChipID);
			break;
		case "Equip":
			// The item leaves the list for the active tab's slots, and the id lists are rebuilt so
			// Apply sends the new set.
			selectedChipUI.gameObject.SetActive(false);
			EquipSlots[TabType].EquipChipToEmptySlot(selectedChipUI);
			if (!ListEquippedChip.Contains(selectedChipUI))
			{
				ListEquippedChip.Add(selectedChipUI);
			}
			SaveCarChipToList();
			ButtonEquip.interactable = false;
			ButtonRemove.gameObject.SetActive(false);
			ButtonUpgrade.interactable = false;
			ButtonApply.interactable = true;
			break;
		case "Remove":
			OnRemoveChip();
			ButtonApply.interactable = true;
			break;
		case "Upgrade":
			OnShowInforUpgradeChip(selectedChipUI);
			ButtonUpgradePopup.interactable = true;
			// Restores the popup button, which a max-level chip left reading MAX and disabled.
			ButtonUpgradePopup.transform.GetChild(0).GetComponent<Text>().text = "UPGRADE";
			break;
		case "ConfirmUpgrade":
			OnUpgradeRequest(selectedChipUI.ChipData.id);
			break;
		}
	}

	private void OnRemoveChip()
	{
		// The removed chip is the one selected in the active tab's slots, not selectedChipUI, and
		// only the first entry with its ChipID is dropped.
		ChipUI selectedChip = EquipSlots[TabType].GetSelectedChip();
		for (int i = 0; i < ListEquippedChip.Count; i++)
		{
			if (ListEquippedChip[i].ChipID == selectedChip.ChipID)
			{
				ListEquippedChip.RemoveAt(i);
				break;
			}
		}
		EquipSlots[TabType].RemoveChip();
		SaveCarChipToList();
		HideChipsByType();
		ButtonEquip.interactable = false;
		ButtonUpgrade.interactable = false;
		ButtonRemove.gameObject.SetActive(false);
		if (ListChipItem.Count > 0)
		{
			ListChipItem[0].ToggleButton.group.SetAllTogglesOff();
		}
	}

	private void ShowAllChips()
	{
		for (int i = 0; i < contentChipsParent.childCount; i++)
		{
			contentChipsParent.GetChild(i).gameObject.SetActive(true);
		}
	}

	private void HideChipsByType()
	{
		for (int i = 0; i < ListChipItem.Count; i++)
		{
			// An item is shown only if it has the tab's type, is not in that tab's slots and is
			// not flagged IsConvert.
			ListChipItem[i].gameObject.SetActive(ListChipItem[i].ChipType == TabType && !EquipSlots[TabType].isChipEquipped(ListChipItem[i]) && !ListChipItem[i].IsConvert);
		}
	}

	private void OnEquipChipRequest(int _carID, List<int> _listBodyChips, List<int> _listWeaponChips, List<int> _listSpecificChips)
	{
		OverloadSFS.Instance.Request(new EquipChipRequest(_carID, _listBodyChips, _listWeaponChips, _listSpecificChips), delegate(EquipChipResponse res, SGSFRequestUnit.State state, SGSFRequestUnit unit)
		{
			if (state == SGSFRequestUnit.State.Completed)
			{
				if (res.ErrorCode == SGSFErrorCode.NONE)
				{
					DisableAllButtons();
					ButtonApply.interactable = false;
					// Only after the server accepts are the lists written into the car chip model
					// and the bonus listeners told.
					Singleton<SGPlayersManager>.Instance.PlayerMe.CarChip.SetCarChips(_carID, _listBodyChips, _listWeaponChips, _listSpecificChips, Singleton<SGPlayersManager>.Instance.PlayerMe.InventoryChip);
					if (TotalBonusUI.OnChipChanged != null)
					{
						TotalBonusUI.OnChipChanged();
					}
				}
				else
				{
					UIManager.ShowMessage("Network error! Error code: " + res.ErrorCode);
					OnRemoveChip();
				}
			}
		}, null, 15);
	}

	private void OnUpgradeRequest(int chipID)
	{
		OverloadSFS.Instance.Request(new UpgradeChipRequest(chipID), delegate(UpgradeChipResponse res, SGSFRequestUnit.State state, SGSFRequestUnit unit)
		{
			if (state == SGSFRequestUnit.State.Completed)
			{
				if (res.ErrorCode == SGSFErrorCode.NONE)
				{
					// The new level goes into the selected item, the inventory, the car chip
					// levels and the popups, and scrap and coin are taken from the response.
					selectedChipUI.ChipLevel = res.chipLevel;
					Singleton<SGPlayersManager>.Instance.PlayerMe.InventoryChip.listChips[chipID] = res.chipLevel;
					Singleton<SGPlayersManager>.Instance.PlayerMe.CarChip.UpdateLevels(Singleton<SGPlayersManager>.Instance.PlayerMe.InventoryChip);
					Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Scrap = res.userScrap;
					Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Coin = res.userCoin;
					lbScrapValue.text = res.userScrap + string.Empty;
					ManualSingletonMono<GarageSceneController>.Instance.playerPropComp.lbCoin.text = res.userCoin + string.Empty;
					OnShowInforUpgradeChip(selectedChipUI);
					detailUI.ShowChipDetail(selectedChipUI.ChipName, selectedChipUI.GetAttributeDetail(), true);
					if (TotalBonusUI.OnChipChanged != null)
					{
						TotalBonusUI.OnChipChanged();
					}
					// Level 3 is the cap, so the upgrade buttons are disabled and the popup shows
					// MAX.
					if (selectedChipUI.ChipLevel == 3)
					{
						ButtonUpgrade.interactable = false;
						ButtonUpgradePopup.interactable = false;
						ButtonUpgradePopup.transform.GetChild(0).GetComponent<Text>().text = "MAX";
					}
					for (int i = 0; i < ListChipItem.Count; i++)
					{
						if (ListChipItem[i].ChipID == selectedChipUI.ChipID)
						{
							ListChipItem[i].ChipLevel = selectedChipUI.ChipLevel;
							break;
						}
					}
				}
				else if (res.ErrorCode == SGSFErrorCode.NOT_ENOUGH_SCRAP)
				{
					UIManager.ShowMessage("Not Enough Scrap");
				}
				else
				{
					UIManager.ShowMessage("Network error! Error code: " + res.ErrorCode);
				}
			}
		}, null, 15);
	}

	private void OnShowInforUpgradeChip(ChipUI tempChipUI)
	{
		upgradeUI.chipIcon.sprite = tempChipUI.ImgChipIconHiligh.sprite;
		upgradeUI.chipName.text = tempChipUI.ChipName;
		upgradeUI.chipName.color = ChipNameRarityColors[tempChipUI.ChipRarity];
		upgradeUI.ChipLevel = tempChipUI.ChipLevel;
		upgradeUI.chipInfor.text = tempChipUI.GetAttributeUpgradeDetail();
		upgradeUI.GetValueChipByRarity(tempChipUI);
	}

	/// <summary>
	/// Pairs attribute ids from idAttribute with the level's values by position, splitting both on
	/// ';'. Below level 3 each line adds the next level's value, for example level 1 value 5 shows
	/// in green with the level 2 value in yellow. At level 3 nextLevel stays 0, so those values are
	/// read but not printed. A value of 0 or less uses the cons text in red, and a current value
	/// that fails to parse adds no line.
	/// </summary>
	private string GetAttributeDetail(ChipUI chipUI)
	{
		string notes = string.Empty;
		int nextLevel = 0;
		string[] attributes = chipUI.ChipData.idAttribute.Split(';');
		string[] values = chipUI.ChipData.GetChipValueByLevel(chipUI.ChipLevel).Split(';');
		if (chipUI.ChipLevel < 3)
		{
			nextLevel = chipUI.ChipLevel;
			nextLevel++;
		}
		string[] nextValues = chipUI.ChipData.GetChipValueByLevel(nextLevel).Split(';');
		for (int i = 0; i < attributes.Length; i++)
		{
			ConfigChipAttributeRecord attribute = GetChipAttributeByID(int.Parse(attributes[i]));
			float value;
			float nextValue = float.Parse(nextValues[i]);
			if (float.TryParse(values[i], out value))
			{
				if (chipUI.ChipLevel < 3)
				{
					if (value > 0f)
					{
						notes = notes + "<color=#00FF01FF>" + string.Format(attribute.pros, value) + " =></color><color=#DFE104FF> (" + nextValue + ")</color>\n";
					}
					else
					{
						notes = notes + "<color=#FF0000FF>" + string.Format(attribute.cons, value) + "=></color><color=#DFE104FF> (" + nextValue + ")</color>\n";
					}
				}
				else if (value > 0f)
				{
					notes = notes + "<color=#00FF01FF>" + string.Format(attribute.pros, value) + "</color>\n";
				}
				else
				{
					notes = notes + "<color=#FF0000FF>" + string.Format(attribute.cons, value) + "</color>\n";
				}
			}
		}
		return notes;
	}

	private ConfigChipAttributeRecord GetChipAttributeByID(int id)
	{
		return SGConfigManager.configChipAttribute.GetChipByID(id);
	}
}
