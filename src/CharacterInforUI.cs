/*
 * Shows which chips the selected car has equipped. On Start it takes the selected car index and
 * finds that car's chip detail in the local player's data. It then creates one ChipUI per body,
 * weapon and special chip and lights one icon slot per chip. Each icon comes from the sprite array
 * for the chip's type, indexed by its rarity. LoadBackCarChip repeats the load and redraw after
 * emptying the per-type lists, and the static Instance exposes the component set in Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterInforUI : MonoBehaviour
{

	[Header("Data")]
	public Sprite[] WeaponChipIcons;
	public Sprite[] BodyChipIcons;
	public Sprite[] SpecialChipIcons;
	public UnityEngine.UI.Image[] weaponSlotInfor;
	public UnityEngine.UI.Image[] bodySlotInfor;
	public UnityEngine.UI.Image[] specialSlotInfor;
	public ChipUI chipUI;

	/// <summary>
	/// Car index copied from CarListComp.selectedIdxCar at Start; later reloads keep using it.
	/// </summary>
	private int tempCarID;
	private CarChipDetail carChipDetail = new CarChipDetail();
	List<ChipUI> listChipItem = new List<ChipUI>();
	List<ChipUI> listCarChip = new List<ChipUI>();
	List<ChipUI> listCarChipWeapon = new List<ChipUI>();
	List<ChipUI> listCarChipBody = new List<ChipUI>();
	List<ChipUI> listCarChipSpecial = new List<ChipUI>();

	private static CharacterInforUI _instance;

	private void Start ()
	{
		tempCarID = CarListComp.selectedIdxCar;
		_instance = this;

		LoadCarChipInfor();
		UpdateChipInfor();
	}

	private void LoadCarChipInfor()
	{
		listCarChip.Clear();

		var carChips = Singleton<SGPlayersManager>.Instance.PlayerMe.CarChip;

		// Tìm info chip của xe hiện tại
		foreach (var item in carChips.listCarChip)
		{
			// If no entry matches, carChipDetail keeps whatever value it held before.
			if (item.Key == tempCarID)
			{
				carChipDetail = item.Value;
			}
		}
        

		// Only the dictionary keys (chip IDs) are used. Each becomes a fresh ChipUI clone whose
		// data comes from the chip config, and it is added to both the combined list and its
		// per-type list.
		foreach (var item in carChipDetail.dictBodyChip)
		{
			//Instantiate Chip
			var chip = CreateNewChipItem();
			chip.ChipData = new ConfigChipRecord().GetChipRecordByID(item.Key);
			listCarChip.Add(chip);
			listCarChipBody.Add(chip);
		}

		foreach (var item in carChipDetail.dictWeaponChip)
		{
			//Instantiate Chip
			var chip = CreateNewChipItem();
			chip.ChipData = new ConfigChipRecord().GetChipRecordByID(item.Key);
			listCarChip.Add(chip);
			listCarChipWeapon.Add(chip);
		}

		foreach (var item in carChipDetail.dictSpecificChip)
		{
			//Instantiate Chip
			var chip = CreateNewChipItem();
			chip.ChipData = new ConfigChipRecord().GetChipRecordByID(item.Key);
			listCarChip.Add(chip);
			listCarChipSpecial.Add(chip);
		}
	}

	private List<ChipUI> LoadChipFromDictionary(Dictionary<int, int> listChip)
	{
		List<ChipUI> chips = new List<ChipUI>();

		foreach (var item in listChip)
		{
		}

		return chips;
	}

	ChipUI CreateNewChipItem()
	{
		GameObject chipObject = Instantiate(chipUI.gameObject);
		return chipObject.GetComponent<ChipUI>();
	}

	private void UpdateChipInfor()
	{
		// All slots are hidden first, so slots beyond the current chip count stay off. Each
		// per-type list must be no longer than its slot array.
		foreach (var slot in weaponSlotInfor) slot.gameObject.SetActive(false);
		foreach (var slot in bodySlotInfor) slot.gameObject.SetActive(false);
		foreach (var slot in specialSlotInfor) slot.gameObject.SetActive(false);

		for (int i = 0; i < listCarChipWeapon.Count; i++)
		{
			weaponSlotInfor[i].sprite = GetIconByTypeAndRarity(listCarChipWeapon[i].ChipType, listCarChipWeapon[i].ChipRarity);
			weaponSlotInfor[i].gameObject.SetActive(true);
		}

		for (int j = 0; j < listCarChipBody.Count; j++)
		{
			bodySlotInfor[j].sprite = GetIconByTypeAndRarity(listCarChipBody[j].ChipType, listCarChipBody[j].ChipRarity);
			bodySlotInfor[j].gameObject.SetActive(true);
		}

		for (int k = 0; k < listCarChipSpecial.Count; k++)
		{
			specialSlotInfor[k].sprite = GetIconByTypeAndRarity(listCarChipSpecial[k].ChipType, listCarChipSpecial[k].ChipRarity);
			specialSlotInfor[k].gameObject.SetActive(true);
		}
		listCarChip.Clear();
	}

	Sprite[] GetIconListByType(int chip_type)
	{
		switch (chip_type)
		{
			case ChipType.WeaponChip:
				return WeaponChipIcons;
			case ChipType.SpecialChip:
				return SpecialChipIcons;
			// Any type other than weapon or special, body included, uses the body icons.
			default:
				return BodyChipIcons;
		}
	}

	Sprite GetIconByTypeAndRarity(int chip_type, int rarity)
	{
		Sprite[] icon_list = GetIconListByType(chip_type);

		// Rarity is used directly as an array index, so it must be below the array length. For
		// example, a special chip of rarity 2 shows SpecialChipIcons[2].
		return icon_list[rarity];
	}

	public void LoadBackCarChip()
	{
		// The per-type lists are emptied here because LoadCarChipInfor clears only the combined
		// list; otherwise the old chips would be appended a second time.
		listCarChipBody.Clear();
		listCarChipWeapon.Clear();
		listCarChipSpecial.Clear();

		LoadCarChipInfor();
		UpdateChipInfor();
	}

	public static CharacterInforUI Instance
	{
		get { return _instance; }
		set { _instance = value; }
	}
}
