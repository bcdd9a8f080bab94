/*
 * The equip slots of one chip type on the chip menu (ChipListUI.EquipSlots is indexed by chip
 * type 1-3). Each slot is a toggle with an icon; a slot holds at most one chip of SlotType.
 * Turning a filled slot's toggle on selects its chip as a chip-list toggle does
 * (ChipUI.OnChipItemSelected), so the chip menu offers Remove; Remove then empties the selected
 * slot. A chip put in a slot leaves that slot selected (the chip menu hides Remove after an Equip
 * and turns the slots off after loading a car), so a refused Apply removes that chip again.
 * Equipping only changes these slots: ChipListUI sends the lists on Apply.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotChipUI : MonoBehaviour
{
    /// <summary>Chip type of the slots (ChipType.Body, Weapon or Special).</summary>
    public int SlotType;
    public Toggle[] ToggleSlots;
    /// <summary>Icon of each slot (same order as ToggleSlots).</summary>
    public Image[] SlotIcons;

    ChipUI[] chips;

    ChipUI[] Chips
    {
        get
        {
            if (chips == null || chips.Length != ToggleSlots.Length)
            {
                chips = new ChipUI[ToggleSlots.Length];
            }
            return chips;
        }
    }

    void Start()
    {
        for (int i = 0; i < ToggleSlots.Length; i++)
        {
            int slot = i;
            ToggleSlots[i].onValueChanged.AddListener(isOn => OnSlotToggled(slot, isOn));
        }
    }

    void OnSlotToggled(int slot, bool isOn)
    {
        ChipUI chip = Chips[slot];
        if (isOn && chip != null)
        {
            ChipListUI.selectedChipUI = chip;
            if (ChipUI.OnChipItemSelected != null)
            {
                ChipUI.OnChipItemSelected(chip);
            }
        }
    }

    /// <summary>Puts the chip in the first empty slot and selects that slot; a chip of another
    /// type, a chip already equipped here or full slots leave the slots as they are.</summary>
    public void EquipChipToEmptySlot(ChipUI chip)
    {
        if (chip == null || chip.ChipType != SlotType || isChipEquipped(chip))
        {
            return;
        }
        for (int i = 0; i < Chips.Length; i++)
        {
            if (Chips[i] == null)
            {
                SetSlot(i, chip);
                ToggleSlots[i].isOn = true;
                return;
            }
        }
    }

    /// <summary>Chip in the slot whose toggle is on, or null.</summary>
    public ChipUI GetSelectedChip()
    {
        for (int i = 0; i < ToggleSlots.Length; i++)
        {
            if (ToggleSlots[i].isOn)
            {
                return Chips[i];
            }
        }
        return null;
    }

    /// <summary>Empties the slot whose toggle is on.</summary>
    public void RemoveChip()
    {
        for (int i = 0; i < ToggleSlots.Length; i++)
        {
            if (ToggleSlots[i].isOn)
            {
                SetSlot(i, null);
                ToggleSlots[i].isOn = false;
                return;
            }
        }
    }

    public void RemoveAllSlot()
    {
        for (int i = 0; i < Chips.Length; i++)
        {
            SetSlot(i, null);
            ToggleSlots[i].isOn = false;
        }
    }

    public bool hasEmptySlot()
    {
        for (int i = 0; i < Chips.Length; i++)
        {
            if (Chips[i] == null)
            {
                return true;
            }
        }
        return false;
    }

    public bool isChipEquipped(ChipUI chip)
    {
        for (int i = 0; i < Chips.Length; i++)
        {
            if (Chips[i] != null && Chips[i] == chip)
            {
                return true;
            }
        }
        return false;
    }

    void SetSlot(int slot, ChipUI chip)
    {
        ChipUI old = Chips[slot];
        if (old != null)
        {
            old.IsEquipped = false;
        }
        Chips[slot] = chip;
        if (chip != null)
        {
            chip.IsEquipped = true;
        }
        if (slot < SlotIcons.Length)
        {
            SlotIcons[slot].sprite = chip != null ? chip.ImgChipIconHiligh.sprite : null;
            SlotIcons[slot].gameObject.SetActive(chip != null);
        }
    }
}
