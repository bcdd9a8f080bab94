/// <summary>
/// Loot box tiers, numbered by default as LEVEL_UP = 0, COMMON = 1 and RARE = 2.
/// </summary>
public enum LootBoxType
{
    LEVEL_UP,
    NONE = LEVEL_UP,
    Loot_Box_LevelUp = LEVEL_UP,
    COMMON,
    RARE
}
