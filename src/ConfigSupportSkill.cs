/*
 * Support skill definitions with names, icons, an effect name, a class name and a cooldown,
 * indexed by id for single lookups, with the full list also exposed.
 */
using System.Collections.Generic;

public class ConfigSupportSkillRecord
{
    public int    id;
    public string name;
    public string description;
    public string iconName;
    public string nameSkillFX;
    public string classNameActive;
    /// <summary>
    /// Stored as float, so fractional cooldowns are allowed.
    /// </summary>
    public float  timeCooldown;
}

public class ConfigSupportSkill : SGConfigDataTable<ConfigSupportSkillRecord>
{
    protected override void RebuildIndex()
    {
        this.RebuildIndexByField<int>("id");
    }

    public ConfigSupportSkillRecord GetSkillByID(int id)
    {
        return this.GetRecordByIndex<int>("id", id);
    }

    public List<ConfigSupportSkillRecord> GetAllSkills()
    {
        return Records;
    }
}
