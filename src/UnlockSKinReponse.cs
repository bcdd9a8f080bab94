using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
/// <summary>
/// Response protocol for unlock skin: the unlocked group.
/// </summary>
public class UnlockSKinReponse : SGSFBaseResponse
{
    public int groupID;

    public UnlockSKinReponse(int type, string id, int errorCode) : base(type, id, errorCode) { }

    public override void Read(ISFSArray body)
    {
        if (ErrorCode != SGSFErrorCode.SUCCESS) return;
        groupID = body.GetInt(0);
    }
}
