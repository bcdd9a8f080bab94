using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
/// <summary>
/// Response protocol for login as guest: the nickname and the user data of the account.
/// </summary>
public class LoginViaGuessResponse : SGSFBaseResponse
{
    public string nickname;
    public ISFSObject userdata;

    public LoginViaGuessResponse(int type, string id, int errorCode) : base(type, id, errorCode) { }

    public override void Read(ISFSArray body)
    {
        if (ErrorCode != SGSFErrorCode.SUCCESS) return;
        nickname = body.GetUtfString(0);
        userdata = body.GetSFSObject(1);
    }
}
