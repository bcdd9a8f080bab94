using RALNEREX.SFS2X.Network;
/// <summary>
/// Response protocol for learn skill: only the error code.
/// </summary>
public class LearnSkillResponse : SGSFResponse
{
    public LearnSkillResponse(int type, string id, int errorCode) : base(type, id, errorCode) { }
}
