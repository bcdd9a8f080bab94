/// <summary>
/// Integer identifiers for the three reward tabs, numbered 1 to 3.
/// </summary>
public class RewardTab
{
    public const int TabExp = 1;
    public const int TabCoin = 2;
    public const int TabSkill = 3;
}
