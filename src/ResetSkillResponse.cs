using RALNEREX.SFS2X.Network;
/// <summary>
/// Response protocol for reset skill: only the error code.
/// </summary>
public class ResetSkillResponse : SGSFResponse
{
    public ResetSkillResponse(int type, string id, int errorCode) : base(type, id, errorCode) { }
}
