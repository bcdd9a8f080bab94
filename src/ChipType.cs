/// <summary>
/// The integer constants and the enum share the values 1 to 3, so casts between them line up.
/// </summary>
public class ChipType
{
    public const int Body = 1;
    public const int Weapon = 2;
    public const int Special = 3;
    public const int BodyChip = Body;
    public const int WeaponChip = Weapon;
    public const int SpecialChip = Special;

    public enum CHIP_TYPE
    {
        Body = 1,
        Weapon = 2,
        Special = 3
    }
}

/// <summary>
/// Rarity levels ordered from 1 to 3.
/// </summary>
public class ChipRarity
{
    public const int Common = 1;
    public const int Rare = 2;
    public const int Epic = 3;
}
