using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
/// <summary>
/// Response protocol for upgrade chip: the new chip level and the scrap and coin left.
/// </summary>
public class UpgradeChipResponse : SGSFBaseResponse
{
    public int chipLevel;
    public int userScrap;
    public int userCoin;

    public UpgradeChipResponse(int type, string id, int errorCode) : base(type, id, errorCode) { }

    public override void Read(ISFSArray body)
    {
        if (ErrorCode != SGSFErrorCode.SUCCESS) return;
        chipLevel = body.GetInt(0);
        userScrap = body.GetInt(1);
        userCoin = body.GetInt(2);
    }
}
