/*
 * Displays one chip as a selectable list cell. Setting ChipData copies a config record into the
 * cell and refreshes its name text and icon sprites, ChipLevel lights that many star objects, and
 * IsEquipped and IsConvert show the equipped marker or hide the cell. When the toggle changes,
 * OnChipSelected records the cell as the list's selected chip and raises one of two static events.
 * The two attribute methods pair semicolon-separated attribute ids with per-level values from the
 * record and build colour-tagged rich-text lines from attribute templates held in the shared
 * config.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChipUI : MonoBehaviour
{
    /// <summary>
    /// Static, so every cell shares one subscriber list; handlers receive the cell whose toggle was
    /// switched on.
    /// </summary>
    public static System.Action<ChipUI> OnChipItemSelected;    
    public static System.Action OnChipDeselected;

    public ChipListUI ListChip;
    public Image ImgChipIcon, ImgChipIconHiligh;
    public Text TextChipName;
    public Toggle ToggleButton;
    public GameObject IconEquipped;
    public GameObject[] Stars;

    private ConfigChipRecord chipData;
    private int chipLevel;
    private bool isEquipped, isConvert;
    /// <summary>
    /// Resets only the visuals; the chip record, level and flags keep their previous values.
    /// </summary>
    public void Init()
    {
        for (int i = 0; i < Stars.Length; i++)
        {
            Stars[i].gameObject.SetActive(false);
        }
        TextChipName.text = string.Empty;
        ToggleButton.isOn = false;
        ImgChipIconHiligh.gameObject.SetActive(false);
    }
    public string ChipName
    {
        get { return chipData.name; }
        set { chipData.name = value; TextChipName.text = value; }
    }
    public int ChipRarity
    {
        get { return chipData.rarity; }
        set { chipData.rarity = value; }
    }
    public int ChipType
    {
        get { return chipData.type; }
        // Reads the rarity already stored, so rarity must be set before type, as the ChipData
        // setter does; the highlight image reuses the same sprite.
        set { chipData.type = value; ImgChipIcon.sprite = ListChip.GetIconByTypeAndRarity(chipData.type, chipData.rarity); ImgChipIconHiligh.sprite = ImgChipIcon.sprite; }
    }
    public int ChipID
    {
        get { return chipData.id; }
        set { chipData.id = value; }
    }
    public int ChipRequireLevel
    {
        get { return chipData.requiredLevel; }
        set { chipData.requiredLevel = value; }
    }
    
    public int ChipLevel
    {
        get { return chipLevel; }
        // Star i is shown when i <= level - 1, so level 2 shows stars 0 and 1, and level 0 or
        // below hides them all.
        set { chipLevel = value; for (int i = 0; i < Stars.Length; i++) { Stars[i].SetActive(i <= chipLevel - 1); } }
    }

    public bool IsConvert
    {
        get { return isConvert; }
        // A converted chip hides its whole cell, not just an icon.
        set { isConvert = value; this.gameObject.SetActive(!value); }
    }

    public bool IsEquipped
    {
        get { return isEquipped; }
        set { isEquipped = value; IconEquipped.SetActive(value); }
    }
    public ConfigChipRecord ChipData
    {
        get { return chipData; }
        set
        {
            // Stored first so the setters below write into the new record, and ChipType finds the
            // rarity it needs.
            chipData = value;
            ChipName = value.name;
            this.ChipRarity = value.rarity;
            this.ChipType = value.type;
            ChipID = value.id;            
            ChipRequireLevel = value.requiredLevel;
        }
    }
    public void SetChipUI(ChipUI chip)
    {
        ImgChipIcon.sprite = chip.ImgChipIcon.sprite;
        ImgChipIconHiligh.sprite = chip.ImgChipIconHiligh.sprite;
        TextChipName.text = chip.TextChipName.text;
        TextChipName.color = chip.TextChipName.color;
        ChipData = chip.ChipData;        
        ChipLevel = chip.ChipLevel;
        ChipRequireLevel = chip.ChipRequireLevel;
    }
    public void OnChipSelected()
    {

        // Called when the toggle changes. The toggle's current state picks which event fires, and
        // no event fires when it has no subscribers.
        if (OnChipItemSelected != null && ToggleButton.isOn)
        {
            ChipListUI.selectedChipUI = this;
            OnChipItemSelected(this);
            CustomMusicController.instance.PlaySFX("Audio/UI_sfx/sfx_overload_chip_select", 0, CustomMusicController.VOLUME_SFX);
        }
        if(OnChipDeselected != null && !ToggleButton.isOn)
        {
            OnChipDeselected();
        }
    }

    public string GetAttributeDetail()
    {
        string notes = string.Empty;
        
        string[] chipAttributes = ChipData.idAttribute.Split(';');
        // The j-th value belongs to the j-th attribute id, so the two lists are matched by
        // position.
        string[] chipValues = ChipData.GetChipValueByLevel(ChipLevel).Split(';');
        
        for (int j = 0; j < chipAttributes.Length; j++)
        {
            ConfigChipAttributeRecord attr = GetChipAttributeByID(int.Parse(chipAttributes[j]));
            float value;
            // Entries that do not parse as a float are skipped. Positive values use the pros
            // template in green, while zero or negative values use the cons template in red with
            // the absolute value, so -5 is formatted as 5.
            if (float.TryParse(chipValues[j], out value))
            {
                if (value > 0)
                {
                    notes += "<color=#00FF01FF>" + string.Format(attr.pros, Mathf.Abs(value)) + "</color>\n";
                }
                else
                {                    
                    notes += "<color=#FF0000FF>" + string.Format(attr.cons, Mathf.Abs(value)) + "</color>\n";
                }
            }
        }
        return notes;
    }

    public string GetAttributeUpgradeDetail()
    {
        string notes = string.Empty, suffix = string.Empty;
        int level = 0;
        string[] chipAttributes = ChipData.idAttribute.Split(';');
        string[] chipValues = ChipData.GetChipValueByLevel(ChipLevel).Split(';');
        // Level 3 is treated as the top level. Below it the next level is ChipLevel + 1. At 3 or
        // above, level stays 0, and those next values are parsed but never shown.
        if (ChipLevel < 3)
        {
            level = ChipLevel;
            level++;
        }
        string[] chipNextValues = ChipData.GetChipValueByLevel(level).Split(';');
        for (int j = 0; j < chipAttributes.Length; j++)
        {
            ConfigChipAttributeRecord attr = GetChipAttributeByID(int.Parse(chipAttributes[j]));            
            // The percent sign is added to the next-level value when the pros template contains
            // one, so a current value of 10 and a next value of 15 give "(15%)".
            suffix = attr.pros.Contains("%") ? "%" : string.Empty;
            float value;
            float nextvalue = float.Parse(chipNextValues[j]);
            if (float.TryParse(chipValues[j], out value))
            {
                if (ChipLevel < 3)
                {
                    if (value > 0)
                    {
                        notes += "<color=#00FF01FF>" + string.Format(attr.pros, value) + " =></color><color=#DFE104FF> (" + nextvalue + suffix + ")</color>\n";
                    }
                    else
                    {
                        value = Mathf.Abs(value);
                        notes += "<color=#FF0000FF>" + string.Format(attr.cons, value) + "=></color><color=#DFE104FF> (" + nextvalue + suffix + ")</color>\n";
                    }
                }
                else
                {
                    if (value > 0)
                    {
                        notes += "<color=#00FF01FF>" + string.Format(attr.pros, value) + "</color>\n";
                    }
                    else
                    {
                        value = Mathf.Abs(value);
                        notes += "<color=#FF0000FF>" + string.Format(attr.cons, value) + "</color>\n";
                    }
                }
            }
        }
        return notes;
    }

    /// <summary>
    /// Looks the id up in the attribute table of the shared SGConfigManager config.
    /// </summary>
    public ConfigChipAttributeRecord GetChipAttributeByID(int id)
    {
        return SGConfigManager.configChipAttribute.GetChipByID(id);
    }

}
