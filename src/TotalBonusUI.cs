/*
 * Sum of the attribute bonuses of the chips equipped on the car shown in the chip menu. The chip
 * menu raises OnChipChanged after loading a car's chips, applying an equip change and upgrading a
 * chip; the summary is then rebuilt from ChipListUI.ListEquippedChip, one line per attribute with
 * the values of all chips added up (worded like a chip's own detail).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class TotalBonusUI : MonoBehaviour
{
    public static Action OnChipChanged;

    public ChipListUI chipListUI;
    public Text lbTotalBonus;

    void OnEnable()
    {
        OnChipChanged -= Refresh;
        OnChipChanged += Refresh;
        Refresh();
    }

    void OnDisable()
    {
        OnChipChanged -= Refresh;
    }

    public void Refresh()
    {
        List<int> order = new List<int>();
        Dictionary<int, float> totals = new Dictionary<int, float>();
        List<ChipUI> chips = chipListUI.ListEquippedChip;
        for (int i = 0; i < chips.Count; i++)
        {
            ConfigChipRecord data = chips[i].ChipData;
            if (data == null)
            {
                continue;
            }
            string[] attributes = data.idAttribute.Split(';');
            string[] values = data.GetChipValueByLevel(chips[i].ChipLevel).Split(';');
            for (int j = 0; j < attributes.Length && j < values.Length; j++)
            {
                int id;
                float value;
                if (!int.TryParse(attributes[j], out id) || !float.TryParse(values[j], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    continue;
                }
                if (!totals.ContainsKey(id))
                {
                    order.Add(id);
                    totals[id] = 0f;
                }
                totals[id] += value;
            }
        }

        string notes = string.Empty;
        for (int i = 0; i < order.Count; i++)
        {
            float value = totals[order[i]];
            ConfigChipAttributeRecord attr = SGConfigManager.configChipAttribute.GetChipByID(order[i]);
            if (attr == null || value == 0f)
            {
                continue;
            }
            if (value > 0)
            {
                notes += "<color=#00FF01FF>" + string.Format(attr.pros, Mathf.Abs(value)) + "</color>\n";
            }
            else
            {
                notes += "<color=#FF0000FF>" + string.Format(attr.cons, Mathf.Abs(value)) + "</color>\n";
            }
        }
        lbTotalBonus.text = notes;
    }
}
