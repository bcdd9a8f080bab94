using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
/// <summary>
/// Request protocol for reset the skills of a skill page
/// </summary>
public class ResetSkillRequest : SGSFBaseRequest
{
    public int tableID;
    public ResetSkillRequest(int _tableID) : base(SGSFRequestType.RESET_SKILL)
    {
        tableID = _tableID;
    }

    public override void Write(ISFSArray body)
    {
        body.AddInt(tableID);
    }
}
