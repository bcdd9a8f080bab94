/*
 * Shows the name, attribute text and level requirement of the chip picked in the chip list. Start
 * subscribes to ChipUI's static select and deselect events and OnDestroy unsubscribes. A selection
 * fills the texts and copies the chip's name color, and a deselection restores the prompt text.
 * The level line reads the static ChipListUI.selectedChipUI, so it is filled only once that field
 * is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChipDetailUI : MonoBehaviour
{
	public Text TextChipName;

	public Text TextChipInfo;

	public Text TextLevelRequired;

	public void Start()
	{
		// Removing before adding keeps the handlers from being registered twice.
		RemoveListeners();
		AddListeners();
		ShowChipDetail(string.Empty, string.Empty, false);
	}

	private void OnDestroy()
	{
		RemoveListeners();
	}

	public void OnChipSelect(ChipUI chipUI)
	{
		string chip_detail = chipUI.GetAttributeDetail();
		ShowChipDetail(chipUI.ChipName, chip_detail, true);
		TextChipName.color = chipUI.TextChipName.color;
	}

	public void OnChipDeSelect()
	{
		ShowChipDetail(string.Empty, string.Empty, false);
	}

	private void AddListeners()
	{
		ChipUI.OnChipItemSelected += OnChipSelect;
		ChipUI.OnChipDeselected += OnChipDeSelect;
	}

	private void RemoveListeners()
	{
		ChipUI.OnChipItemSelected -= OnChipSelect;
		ChipUI.OnChipDeselected -= OnChipDeSelect;
	}

	public ConfigChipAttributeRecord GetChipAttributeByID(int id)
	{
		return SGConfigManager.configChipAttribute.GetChipByID(id);
	}

	public void ShowChipDetail(string chip_name, string chip_detail, bool isOn)
	{
		TextChipName.text = chip_name;
		if (isOn)
		{
			TextChipInfo.text = chip_detail;
			if (ChipListUI.selectedChipUI != null)
			{
				TextLevelRequired.text = "Required level: " + ChipListUI.selectedChipUI.ChipRequireLevel + "\n";
				// A player level below the requirement rewrites the line in red.
				if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Level < ChipListUI.selectedChipUI.ChipRequireLevel)
				{
					TextLevelRequired.text = "<color=#FF0000FF>Required level: " + ChipListUI.selectedChipUI.ChipRequireLevel + "</color>\n";
				}
			}
		}
		else
		{
			TextChipInfo.text = "Tap a chip to view its properties";
			TextLevelRequired.text = string.Empty;
		}
	}
}
