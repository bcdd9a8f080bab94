/// <summary>
/// Player skill table indexed by its id field, returning one record per id lookup.
/// </summary>
public class ConfigPlayerSkill : SGConfigDataTable<ConfigPlayerSkillRecord>
{
    protected override void RebuildIndex()
    {
        this.RebuildIndexByField<int>("id");
    }

    public ConfigPlayerSkillRecord GetSkillByID(int id)
    {
        return this.GetRecordByIndex<int>("id", id);
    }
}
