using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
/// <summary>
/// Request protocol for buy skill page
/// </summary>
public class BuySkillPageRequest : SGSFBaseRequest
{
    public int pageID;
    public BuySkillPageRequest(int _pageID) : base(SGSFRequestType.BUY_SKILL_PAGE)
    {
        pageID = _pageID;
    }

    public override void Write(ISFSArray body)
    {
        body.AddInt(pageID);
    }
}
