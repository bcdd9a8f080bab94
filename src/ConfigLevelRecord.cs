/// <summary>
/// Per-level row giving experience required and total skill points.
/// </summary>
public class ConfigLevelRecord
{
    public int lv;
    public int expRequired;
    public int totalSkillPoint;
}
