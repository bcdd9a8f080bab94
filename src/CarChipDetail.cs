using System.Collections.Generic;

/// <summary>
/// Chips equipped on one car, chip id -> chip level, by chip type.
/// </summary>
public class CarChipDetail
{
    public Dictionary<int, int> dictBodyChip = new Dictionary<int, int>();
    public Dictionary<int, int> dictWeaponChip = new Dictionary<int, int>();
    public Dictionary<int, int> dictSpecificChip = new Dictionary<int, int>();

    /// <summary>
    /// All the equipped chips of the car, chip id -> chip level.
    /// </summary>
    public Dictionary<int, int> GetEquippedChips()
    {
        Dictionary<int, int> chips = new Dictionary<int, int>();
        foreach (var dict in new[] { dictBodyChip, dictWeaponChip, dictSpecificChip })
        {
            foreach (KeyValuePair<int, int> chip in dict)
            {
                chips[chip.Key] = chip.Value;
            }
        }
        return chips;
    }
}
