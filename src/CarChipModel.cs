using System.Collections.Generic;

/// <summary>
/// Chips equipped on each car of the local player, car id -> chips.
/// </summary>
public class CarChipModel
{
    public Dictionary<int, CarChipDetail> listCarChip = new Dictionary<int, CarChipDetail>();

    /// <summary>
    /// The chips a car was given (as an applied EquipChipRequest sends them), each at its inventory level.
    /// </summary>
    public void SetCarChips(int carID, List<int> body, List<int> weapon, List<int> special, InventoryChipModel inventory)
    {
        CarChipDetail detail = new CarChipDetail();
        foreach (int chipID in body) detail.dictBodyChip[chipID] = inventory.listChips[chipID];
        foreach (int chipID in weapon) detail.dictWeaponChip[chipID] = inventory.listChips[chipID];
        foreach (int chipID in special) detail.dictSpecificChip[chipID] = inventory.listChips[chipID];
        listCarChip[carID] = detail;
    }

    /// <summary>
    /// Every equipped chip takes its inventory level again; a chip gone from the inventory leaves its car.
    /// </summary>
    public void UpdateLevels(InventoryChipModel inventory)
    {
        foreach (CarChipDetail car in listCarChip.Values)
        {
            foreach (Dictionary<int, int> dict in new[] { car.dictBodyChip, car.dictWeaponChip, car.dictSpecificChip })
            {
                foreach (int chipID in new List<int>(dict.Keys))
                {
                    if (inventory.listChips.ContainsKey(chipID)) dict[chipID] = inventory.listChips[chipID];
                    else dict.Remove(chipID);
                }
            }
        }
    }
}
