using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
/// <summary>
/// Response protocol for open loot box: one SFSObject per reward, holding "coin", "newChip" or
/// "scrapConverted" {"chipConverted", "scrapReward"}.
/// </summary>
public class OpenLootBoxResponse : SGSFBaseResponse
{
    public ISFSArray arrReward;

    public OpenLootBoxResponse(int type, string id, int errorCode) : base(type, id, errorCode) { }

    public override void Read(ISFSArray body)
    {
        if (ErrorCode != SGSFErrorCode.SUCCESS) return;
        arrReward = body.GetSFSArray(0);
    }
}
