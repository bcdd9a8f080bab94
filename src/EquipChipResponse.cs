using RALNEREX.SFS2X.Network;
/// <summary>
/// Response protocol for equip chips: only the error code.
/// </summary>
public class EquipChipResponse : SGSFResponse
{
    public EquipChipResponse(int type, string id, int errorCode) : base(type, id, errorCode) { }
}
