/// <summary>
/// Profile of a player: the base of PlayerModel. selectedTableSkill is the skill page in use.
/// </summary>
public class OverloadProfile
{
    public int selectedTableSkill;
}
