/*
 * Packs end-of-match results into a REWARD_MATCH message to the server. The constructor stores two
 * mode flags and six arrays, and Write appends them to the body in a fixed order.
 */
using UnityEngine;
using RALNEREX.SFS2X.Network;

public class MessageRequestRewardMatch : SGSFBaseMessageToServer
{
    private bool teamMode;
    private bool customMode;
    private Sfs2X.Entities.Data.ISFSArray users;
    private Sfs2X.Entities.Data.ISFSArray countkill;
    private Sfs2X.Entities.Data.ISFSArray killstreak;
    private Sfs2X.Entities.Data.ISFSArray countAssist;
    private Sfs2X.Entities.Data.ISFSArray timeplayed;
    private Sfs2X.Entities.Data.ISFSArray results;

    public MessageRequestRewardMatch(bool _teamMode, bool _customMode, 
		Sfs2X.Entities.Data.ISFSArray _users, 
		Sfs2X.Entities.Data.ISFSArray _countkill, 
		Sfs2X.Entities.Data.ISFSArray _killstreak, 
		Sfs2X.Entities.Data.ISFSArray _countAssist, 
		Sfs2X.Entities.Data.ISFSArray _timeplayed, 
		Sfs2X.Entities.Data.ISFSArray _results)
        : base(SGSFMessageToServerType.REWARD_MATCH)
    {
        teamMode = _teamMode;
        customMode = _customMode;
        users = _users;
        countkill = _countkill;
        killstreak = _killstreak;
        countAssist = _countAssist;
        timeplayed = _timeplayed;
        results = _results;
    }

    /// <summary>
    /// The server reads by position, so this order must not change: two bools, then users, kills,
    /// killstreaks, assists, time played and results. The arrays are added as passed, and nothing
    /// checks their lengths.
    /// </summary>
    public override void Write(Sfs2X.Entities.Data.ISFSArray body)
    {
        body.AddBool(teamMode);
        body.AddBool(customMode);
        body.AddSFSArray(users);
        body.AddSFSArray(countkill);
        body.AddSFSArray(killstreak);
        body.AddSFSArray(countAssist);
        body.AddSFSArray(timeplayed);
        body.AddSFSArray(results);
    }
}
