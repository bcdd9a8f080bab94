using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
/// <summary>
/// Request protocol for login as guest: the server knows the guest from the SmartFox login.
/// </summary>
public class LoginViaGuessRequest : SGSFBaseRequest
{
    public LoginViaGuessRequest() : base(SGSFRequestType.LOGIN_VIA_GUESS)
    {
    }

    public override void Write(ISFSArray body)
    {
        // The body stays an empty array: the request has no arguments.
    }
}
