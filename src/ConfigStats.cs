/// <summary>
/// Stats table indexed by id, with a second lookup by name.
/// </summary>
public class ConfigStats : SGConfigDataTable<ConfigStatsRecord>
{
    public ConfigStats()
    {

    }

    protected override void RebuildIndex()
    {
        this.RebuildIndexByField<int>("id");
    }

    public ConfigStatsRecord GetStatsById(int _id)
    {
        return this.GetRecordByIndex<int>("id", _id);
    }

    public ConfigStatsRecord GetStatsByName(string _name)
    {
        // Linear scan with case-sensitive equality, returning the first matching record or the
        // default when none match.
        return Records.Find((ConfigStatsRecord r) => {
            return r.name == _name;
        });
    }
}
