/// <summary>
/// Per-level upgrade costs in scrap and coins, split by common, rare and epic rarity, indexed and
/// fetched by level.
/// </summary>
public class ConfigUpgradeChipRecord
{
	public int    level;
	public int    scrapCommon;
	public int    scrapRare;
	public int    scrapEpic;
	public int    coinCommon;
	public int    coinRare;
	public int    coinEpic;
}

public class ConfigUpgradeChip : SGConfigDataTable<ConfigUpgradeChipRecord>
{
    protected override void RebuildIndex()
    {
        // Level is the key, so each level may appear once.
        this.RebuildIndexByField<int>("level");
    }

    public ConfigUpgradeChipRecord GetConfigByLevel(int level)
    {
        return this.GetRecordByIndex<int>("level", level);
    }
}
