/// <summary>
/// Scrap amounts per rarity for one chip level; ConfigBreakChip indexes these records on level.
/// </summary>
public class ConfigBreakChipRecord
{
    public int level;
    public int scrapCommon;
    public int scrapRare;
    public int scrapEpic;
}

public class ConfigBreakChip : SGConfigDataTable<ConfigBreakChipRecord>
{
    protected override void RebuildIndex()
    {
        this.RebuildIndexByField<int>("level");
    }

    /// <summary>
    /// Returns the record whose level field matches, through the index RebuildIndex builds.
    /// </summary>
    public ConfigBreakChipRecord GetConfigByLevel(int level)
    {
        return this.GetRecordByIndex<int>("level", level);
    }
}
