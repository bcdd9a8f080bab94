/*
 * Builds the upgrade-chip request: Write puts chipID as the body's only entry, an int at index 0.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
/// <summary>
/// Request protocol for upgrade chip
/// </summary>
public class UpgradeChipRequest : SGSFBaseRequest
{
    public int chipID;
    public UpgradeChipRequest(int _chipID) : base(SGSFRequestType.UPGRADE_CHIP)
    {
        chipID = _chipID;
    }

    public override void Write(ISFSArray body)
    {
        body.AddInt(chipID);
    }
}
