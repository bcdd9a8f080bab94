using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
/// <summary>
/// Response protocol for buy skill page: the gem left and the bought page.
/// </summary>
public class BuySkillPageResponse : SGSFBaseResponse
{
    public int newGem;
    public int tableID;

    public BuySkillPageResponse(int type, string id, int errorCode) : base(type, id, errorCode) { }

    public override void Read(ISFSArray body)
    {
        if (ErrorCode != SGSFErrorCode.SUCCESS) return;
        newGem = body.GetInt(0);
        tableID = body.GetInt(1);
    }
}
