/// <summary>
/// One skill of the skill tree: skillType is a SkillTreeType, value the ';'-separated numbers that
/// PlayerSkill reads (the first an integer), describe a format string over those numbers.
/// </summary>
public class ConfigPlayerSkillRecord
{
    public int id;
    public string name;
    public string describe;
    public int skillType;
    public int maxPoint;
    public string value;
}
