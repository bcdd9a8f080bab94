/// <summary>
/// Two tables, chips and chip attributes, each indexed by its own id field and read back through a
/// GetChipByID method of the same name.
/// </summary>
public class ConfigChip : SGConfigDataTable<ConfigChipRecord>
{
    /// <summary>
    /// Id boundaries for common, rare and epic chips, spaced 100000 apart.
    /// </summary>
    public const int RANGE_ID_COMMON_CHIP = 100000;
    public const int RANGE_ID_RARE_CHIP = 200000;
    public const int RANGE_ID_EPIC_CHIP = 300000;

    protected override void RebuildIndex()
    {
        this.RebuildIndexByField<int>("id");
    }

    public ConfigChipRecord GetChipByID(int id)
    {
        return this.GetRecordByIndex<int>("id", id);
    }
}
public class ConfigChipAttribute : SGConfigDataTable<ConfigChipAttributeRecord>
{
    protected override void RebuildIndex()
    {
        this.RebuildIndexByField<int>("id");
    }

    public ConfigChipAttributeRecord GetChipByID(int id)
    {
        return this.GetRecordByIndex<int>("id", id);
    }
}
