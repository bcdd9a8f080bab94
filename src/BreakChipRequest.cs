/*
 * Builds a BREAK_CHIP request whose body carries only the given chip id, which Write adds as a
 * single int.
 */
using UnityEngine;
using RALNEREX.SFS2X.Network;
/// <summary>
/// Request protocol for break chip
/// </summary>
public class BreakChipRequest : SGSFBaseRequest
{
    public int chipID;
    public BreakChipRequest(int _chipID) : base(SGSFRequestType.BREAK_CHIP)
    {
        chipID = _chipID;
    }

    public override void Write(Sfs2X.Entities.Data.ISFSArray body)
    {
        body.AddInt(chipID);
    }
}
