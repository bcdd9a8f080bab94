/*
 * Chip upgrade popup of the chip menu. ChipListUI fills the icon, name, level (stars) and the
 * attribute changes; GetValueChipByRarity shows the scrap and coins the next upgrade costs, from
 * the upgrade table row of the chip's current level and the column of its rarity (as BreakChipUI
 * does for breaking). A chip at the top level has no row: the costs are left empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeUI : MonoBehaviour
{
    public Image chipIcon;

    public Text chipName;

    public Text chipInfor;

    public GameObject[] Stars;

    public Text lbScrapValue;

    public Text lbCoinValue;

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
            for (int i = 0; i < Stars.Length; i++)
            {
                Stars[i].SetActive(i <= chipLevel - 1);
            }
        }
    }

    public void GetValueChipByRarity(ChipUI chipUI)
    {
        ConfigUpgradeChipRecord cost = SGConfigManager.configUpgradeChip.GetConfigByLevel(chipUI.ChipLevel);
        lbScrapValue.text = string.Empty;
        lbCoinValue.text = string.Empty;
        if (cost == null)
        {
            return;
        }
        switch (chipUI.ChipRarity)
        {
        case ChipRarity.Common:
            lbScrapValue.text = cost.scrapCommon.ToString();
            lbCoinValue.text = cost.coinCommon.ToString();
            break;
        case ChipRarity.Rare:
            lbScrapValue.text = cost.scrapRare.ToString();
            lbCoinValue.text = cost.coinRare.ToString();
            break;
        case ChipRarity.Epic:
            lbScrapValue.text = cost.scrapEpic.ToString();
            lbCoinValue.text = cost.coinEpic.ToString();
            break;
        }
    }
}
