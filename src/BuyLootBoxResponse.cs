using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
/// <summary>
/// Response protocol for buy loot box: whether the bought boxes may be opened now.
/// </summary>
public class BuyLootBoxResponse : SGSFBaseResponse
{
    public bool openLoot;

    public BuyLootBoxResponse(int type, string id, int errorCode) : base(type, id, errorCode) { }

    public override void Read(ISFSArray body)
    {
        if (ErrorCode != SGSFErrorCode.SUCCESS) return;
        openLoot = body.GetBool(0);
    }
}
