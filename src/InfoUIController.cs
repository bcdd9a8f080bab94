/*
 * Drives the car information panel for the car picked in CarListComp. On enable it fills names,
 * skill icons, role label and stat numbers from the character config, then tweens four fill bars
 * from their last values to the new stats. If the local player exists, it also reloads chip data
 * through ChipListUI and copies the highlighted icons of equipped chips into two slots per chip
 * type. iTween updates the bars by calling the Update...Value methods by name, and those methods
 * store the last value so the next tween starts from it.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoUIController : MonoBehaviour
{
	public Toggle ButtonCarInfo;
	public Toggle ButtonChipInfo;
	public GameObject btnBack;

	public Image imgCharClassIcon;
	public Image imgSpecialSkillIcon;
	public Image imgPassiveSkillIcon;
    public GameObject objUnlockMenu;
    public Image fillHandling;
	public Image fillSpeed;
	public Image fillArmor;
	public Image fillSpecialPowers;
	public Text lbHandlingValue;
	public Text lbSpeedValue;
	public Text lbArmorValue;
	public Text lbSpecialPowersValue;
	public Text lbSpecName;
	public Text lbSpecDescription;
	public Text lbPassiveName;
	public Text lbPassiveDescription;
	public Text lbCarName;
	public Text lbRole;

	public ChipListUI chipListUI;
	public Image[] slotIconChipBody;
	public Image[] slotIconChipWeapon;
	public Image[] slotIconChipSpecial;


	/// <summary>
	/// Last shown stat values on a 1 to 100 scale. Each is the start point of the next tween, and
	/// times 0.01 it gives the bar's fill amount.
	/// </summary>
	[Range(1, 100)]
	public int handlingVal = 1;

	[Range(1, 100)]
	public int speedVal = 1;

	[Range(1, 100)]
	public int armorVal = 1;

	[Range(1, 100)]
	public int specialPowersVal = 1;

	void Start()
	{
	}

	void OnEnable()
	{
		SetCharInfo(CarListComp.selectedIdxCar);
		if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
		{
			chipListUI.LoadChipData();
			LoadCarChipInfo(CarListComp.selectedIdxCar);
			// Selects the car info tab each time the panel opens.
			ButtonCarInfo.isOn = true;
			ButtonChipInfo.isOn = false;
		}
	}

	public void LoadCarChipInfo(int idxChar)
	{
		// ChipListUI receives the car index before InitData runs, and the equipped list is read
		// only after that call.
		chipListUI.tempCarID = idxChar;
		chipListUI.InitData();
		ShowIconCarChipEquipped();
	}

	public void SetCharInfo(int idxChar)
	{
		ConfigCharacterRecord charInfo = SGConfigManager.configCharacter.GetStatByID(idxChar);

		if (charInfo != null)
		{
            this.imgCharClassIcon.sprite = SpriteRepository.GetCharClassesSprite(charInfo.charClass);
            this.imgSpecialSkillIcon.sprite = SpriteRepository.GetSpecialSkillSprite(charInfo.specialSkillIcon);
            this.imgPassiveSkillIcon.sprite = SpriteRepository.GetPassiveSkillSprite(charInfo.passiveSkillIcon);

			lbCarName.text = charInfo.carName;

			// Only these three classes get a colored, upper-cased label; any other class leaves
			// lbRole's previous text in place.
			if (charInfo.charClass == "Tanker")
			{
				lbRole.text = "<color=#2991FFFF>" + charInfo.charClass.ToUpper() + "</color>";
			}
			else if (charInfo.charClass == "Fighter")
			{
				lbRole.text = "<color=#FFCE31FF>" + charInfo.charClass.ToUpper() + "</color>";
			}
			else if (charInfo.charClass == "Assassin")
			{
				lbRole.text = "<color=#FD2929FF>" + charInfo.charClass.ToUpper() + "</color>";
			}

			lbSpecName.text = charInfo.specialSkillName;
			lbSpecDescription.text = charInfo.specialSkillDesc;

			lbPassiveName.text = charInfo.passiveSkillName;
			lbPassiveDescription.text = charInfo.passiveSkillDesc;

			// Adding string.Empty turns the numeric stat into text.
			lbHandlingValue.text = charInfo.handling + string.Empty;
			lbSpeedValue.text = charInfo.speed + string.Empty;
			lbArmorValue.text = charInfo.armor + string.Empty;
			lbSpecialPowersValue.text = charInfo.specialPowers + string.Empty;

			// Each tween runs linearly over 0.25 seconds and passes its current value to the named
			// update method. For example, handling going from 40 to 80 passes through 60, which
			// gives a fill of 0.6.
			iTween.ValueTo(this.gameObject, iTween.Hash("from", handlingVal, "to", charInfo.handling, "time", 0.25f, "easetype", iTween.EaseType.linear, "onupdate", "UpdateHandlingValue"));
			iTween.ValueTo(this.gameObject, iTween.Hash("from", speedVal, "to", charInfo.speed, "time", 0.25f, "easetype", iTween.EaseType.linear, "onupdate", "UpdateSpeedValue"));
			iTween.ValueTo(this.gameObject, iTween.Hash("from", armorVal, "to", charInfo.armor, "time", 0.25f, "easetype", iTween.EaseType.linear, "onupdate", "UpdateArmorValue"));
			iTween.ValueTo(this.gameObject, iTween.Hash("from", specialPowersVal, "to", charInfo.specialPowers, "time", 0.25f, "easetype", iTween.EaseType.linear, "onupdate", "UpdateSpecialPowersValue"));
		}
	}

    public void ShowUnlockMenu(bool isActive)
    {
        this.objUnlockMenu.gameObject.SetActive(isActive);
    }

	private void OnClearListSlot()
	{
		// Clears exactly two slots per type, so each slot array needs at least two entries.
		// Nulling the sprites matters because ShowIconCarChipEquipped treats a non-null sprite as
		// an occupied slot.
		for (int i = 0; i < 2; i++)
		{
			slotIconChipBody[i].gameObject.SetActive(false);
			slotIconChipSpecial[i].gameObject.SetActive(false);
			slotIconChipWeapon[i].gameObject.SetActive(false);

			slotIconChipBody[i].sprite = null;
			slotIconChipSpecial[i].sprite = null;
			slotIconChipWeapon[i].sprite = null;
		}
	}
	private void ShowIconCarChipEquipped()
	{
		OnClearListSlot();
		int index = 0;
		for (int i = 0; i < chipListUI.ListEquippedChip.Count; i++)
		{
			if (chipListUI.ListEquippedChip[i].ChipType == ChipType.BodyChip)
			{
				index = 0;
				// Slot 0 is used if its sprite is empty, otherwise slot 1; weapon and special
				// chips below follow the same rule.
				if (slotIconChipBody[index].sprite != null)
				{
					index++;
				}
				slotIconChipBody[index].sprite = chipListUI.ListEquippedChip[i].ImgChipIconHiligh.sprite;
				slotIconChipBody[index].gameObject.SetActive(true);
			}
			else if (chipListUI.ListEquippedChip[i].ChipType == ChipType.WeaponChip)
			{
				index = 0;
				if (slotIconChipWeapon[index].sprite != null)
				{
					index++;
				}
				slotIconChipWeapon[index].sprite = chipListUI.ListEquippedChip[i].ImgChipIconHiligh.sprite;
				slotIconChipWeapon[index].gameObject.SetActive(true);
			}
			else if (chipListUI.ListEquippedChip[i].ChipType == ChipType.SpecialChip)
			{
				index = 0;
				if (slotIconChipSpecial[index].sprite != null)
				{
					index++;
				}
				slotIconChipSpecial[index].sprite = chipListUI.ListEquippedChip[i].ImgChipIconHiligh.sprite;
				slotIconChipSpecial[index].gameObject.SetActive(true);
			}
		}
	}

	void UpdateHandlingValue(int newVal)
	{
		handlingVal = newVal;
		// Maps the 1 to 100 stat to a 0.01 to 1 fill; for example, 75 gives 0.75.
		float fillVal = handlingVal * 0.01f;
		fillHandling.fillAmount = fillVal;
	}

	void UpdateSpeedValue(int newVal)
	{
		speedVal = newVal;
		float fillVal = speedVal * 0.01f;
		fillSpeed.fillAmount = fillVal;
	}

	void UpdateArmorValue(int newVal)
	{
		armorVal = newVal;
		float fillVal = armorVal * 0.01f;
		fillArmor.fillAmount = fillVal;
	}

	void UpdateSpecialPowersValue(int newVal)
	{
		specialPowersVal = newVal;
		float fillVal = specialPowersVal * 0.01f;
		fillSpecialPowers.fillAmount = fillVal;
	}

	public void SetTrigger(string trigger)
	{
		Animator animator = this.GetComponent<Animator>();
		// The trigger is set only when layer 0 is not already in a state with the same name, so
		// repeated calls do not queue a re-entry.
		if (!animator.GetCurrentAnimatorStateInfo(0).IsName(trigger))
			animator.SetTrigger(trigger);
	}
}
