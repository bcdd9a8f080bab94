using System.Collections.Generic;

/// <summary>
/// Chips equipped on each car of the local player, car id -> chips.
/// </summary>
public class CarChipModel
{
    public Dictionary<int, CarChipDetail> listCarChip = new Dictionary<int, CarChipDetail>();
}
