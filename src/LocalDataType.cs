/// <summary>
/// Keys naming each kind of value kept in local storage, such as uid and BestKill.
/// </summary>
public enum LocalDataType
{
    uid,
    fbid,
    SelectedTableSkill,
    BestKill,
    TestPlayerSkill
}
