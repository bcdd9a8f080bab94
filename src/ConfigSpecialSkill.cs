/// <summary>
/// Special skill table keyed by name rather than id, so every skill name must be unique.
/// </summary>
public class ConfigSpecialSkill : SGConfigDataTable<ConfigSpecialSkillRecord>
{
    protected override void RebuildIndex()
    {
        this.RebuildIndexByField<string>("name");
    }

    public ConfigSpecialSkillRecord GetSkillByName(string name)
    {
        return this.GetRecordByIndex<string>("name", name);
    }
}
