/*
 * Shows a chip's stars and the scrap it yields. OnEnable turns every star off, then turns on the
 * first ChipLevel ones, so stars left on from a higher level are cleared.
 * GetScrapChipValueByRarity reads the break config row for the chip's level and shows the scrap
 * field that matches its rarity.
 */
using UnityEngine;
using UnityEngine.UI;

public class BreakChipUI : MonoBehaviour
{
	public Image chipIcon;

	public Text chipName;

	public Text chipInfor;

	public GameObject[] Stars;

	public Text lbScrapValue;

	private int chipLevel;

	public int ChipLevel
	{
		get
		{
			return chipLevel;
		}
		set
		{
			chipLevel = value;
			// Only indices below chipLevel are set, so chipLevel must not exceed Stars.Length.
			for (int i = 0; i < chipLevel; i++)
			{
				Stars[i].SetActive(i <= chipLevel - 1);
			}
		}
	}

	private void OnEnable()
	{
		for (int i = 0; i < Stars.Length; i++)
		{
			Stars[i].SetActive(false);
		}
		for (int j = 0; j < ChipLevel; j++)
		{
			Stars[j].SetActive(j <= ChipLevel - 1);
		}
	}

	private ConfigBreakChipRecord BreakChip(ChipUI chipUI)
	{
		return SGConfigManager.configBreakChip.GetConfigByLevel(chipUI.ChipLevel);
	}

	public void GetScrapChipValueByRarity(ChipUI chipUI)
	{
		// A rarity other than these three leaves the label unchanged.
		switch (chipUI.ChipRarity)
		{
		case ChipRarity.Common:
			lbScrapValue.text = BreakChip(chipUI).scrapCommon.ToString();
			break;
		case ChipRarity.Rare:
			lbScrapValue.text = BreakChip(chipUI).scrapRare.ToString();
			break;
		case ChipRarity.Epic:
			lbScrapValue.text = BreakChip(chipUI).scrapEpic.ToString();
			break;
		}
	}
}
