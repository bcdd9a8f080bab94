using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
/// <summary>
/// Request protocol for learn skill: the skill page and its skills as "id:level" strings
/// </summary>
public class LearnSkillRequest : SGSFBaseRequest
{
    public int tableID;
    public ISFSArray skills;
    public LearnSkillRequest(int _tableID, ISFSArray _skills) : base(SGSFRequestType.LEARN_SKILL)
    {
        tableID = _tableID;
        skills = _skills;
    }

    public override void Write(ISFSArray body)
    {
        body.AddInt(tableID);
        body.AddSFSArray(skills);
    }
}
