/*
 * Builds the unlock-skin request; Write puts the group id first and then a nested array of the car
 * skin ids, in list order.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
/// <summary>
/// Request protocol for unlock the skins of a group
/// </summary>
public class UnlockSkinRequest : SGSFBaseRequest
{
    public int groupID;
    public List<int> listCarSkinID;
    public UnlockSkinRequest(int _groupID, List<int> _listCarSkinID) : base(SGSFRequestType.UNLOCK_SKIN)
    {
        groupID = _groupID;
        listCarSkinID = _listCarSkinID;
    }

    public override void Write(ISFSArray body)
    {
        body.AddInt(groupID);
        ISFSArray skins = new SFSArray();
        // An empty list still sends an empty nested array, so the body always has two entries.
        foreach (int skinID in listCarSkinID)
        {
            skins.AddInt(skinID);
        }
        body.AddSFSArray(skins);
    }
}
