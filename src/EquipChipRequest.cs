/*
 * Builds the EQUIP_CHIP request that sends the server a car and the chip ids it carries. Write
 * lays out the body as the car id, then three int arrays in a fixed order: body, weapon and
 * specific chips. The server must read them in that same order.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
/// <summary>
/// Request protocol for equip chips: the car and its body, weapon and specific chip ids
/// </summary>
public class EquipChipRequest : SGSFBaseRequest
{
    public int carID;
    public List<int> listBodyChips;
    public List<int> listWeaponChips;
    public List<int> listSpecificChips;
    public EquipChipRequest(int _carID, List<int> _listBodyChips, List<int> _listWeaponChips, List<int> _listSpecificChips) : base(SGSFRequestType.EQUIP_CHIP)
    {
        carID = _carID;
        listBodyChips = _listBodyChips;
        listWeaponChips = _listWeaponChips;
        listSpecificChips = _listSpecificChips;
    }

    public override void Write(ISFSArray body)
    {
        body.AddInt(carID);
        body.AddSFSArray(ToSFSArray(listBodyChips));
        body.AddSFSArray(ToSFSArray(listWeaponChips));
        body.AddSFSArray(ToSFSArray(listSpecificChips));
    }

    /// <summary>
    /// Copies the ids in list order, keeping any duplicates.
    /// </summary>
    private static ISFSArray ToSFSArray(List<int> chips)
    {
        ISFSArray arr = new SFSArray();
        foreach (int chipID in chips)
        {
            arr.AddInt(chipID);
        }
        return arr;
    }
}
