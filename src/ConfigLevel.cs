/// <summary>
/// Level table indexed on lv, so GetLevelInfo fetches one level's record by its number.
/// </summary>
public class ConfigLevel : SGConfigDataTable<ConfigLevelRecord>
{
    protected override void RebuildIndex()
    {
        this.RebuildIndexByField<int>("lv");
    }

    public ConfigLevelRecord GetLevelInfo(int lv)
    {
        return this.GetRecordByIndex<int>("lv", lv);
    }
}
