/*
 * Chip inventory holding int pairs in listChips, plus key names ID_CHIP and LEVEL.
 */
using System.Collections.Generic;
using Hashtable = System.Collections.Hashtable;

public class InventoryChipModel {
    public const string KEY_ID_CHIP = "ID_CHIP";
    public const string KEY_LEVEL = "LEVEL";

    public Dictionary<int, int> listChips = new Dictionary<int, int>();
}
