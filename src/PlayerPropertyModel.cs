using System;

/// <summary>
/// Currencies and progress of the local player. Setting Coin, Gem, Exp, Level, LootCommon or
/// LootRare raises the matching event with the new value.
/// </summary>
public class PlayerPropertyModel
{
    public event Action<int> coinChanged;
    public event Action<int> gemChanged;
    public event Action<int> expChanged;
    public event Action<int> levelChanged;
    public event Action<int> lootCommonChanged;
    public event Action<int> lootRareChanged;

    private int coin;
    private int gem;
    private int exp;
    private int level;
    private int lootCommon;
    private int lootRare;

    public int Coin
    {
        get { return coin; }
        set { coin = value; if (coinChanged != null) coinChanged(value); }
    }

    public int Gem
    {
        get { return gem; }
        set { gem = value; if (gemChanged != null) gemChanged(value); }
    }

    public int Exp
    {
        get { return exp; }
        set { exp = value; if (expChanged != null) expChanged(value); }
    }

    public int Level
    {
        get { return level; }
        set { level = value; if (levelChanged != null) levelChanged(value); }
    }

    public int LootCommon
    {
        get { return lootCommon; }
        set { lootCommon = value; if (lootCommonChanged != null) lootCommonChanged(value); }
    }

    public int LootRare
    {
        get { return lootRare; }
        set { lootRare = value; if (lootRareChanged != null) lootRareChanged(value); }
    }

    public int Scrap { get; set; }

    public int LootLevelUp { get; set; }

    /// <summary>
    /// A match reward waits to be shown in the garage.
    /// </summary>
    public bool HasReward { get; set; }

    public bool RewardDailyLogin { get; set; }
}
