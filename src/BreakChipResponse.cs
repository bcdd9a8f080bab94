using RALNEREX.SFS2X.Network;
/// <summary>
/// Response protocol for break chip: only the error code.
/// </summary>
public class BreakChipResponse : SGSFResponse
{
    public BreakChipResponse(int type, string id, int errorCode) : base(type, id, errorCode) { }
}
