/// <summary>
/// One player of a match, kept in SGPlayersManager.unetPlayers by network id. pNet is the player's
/// car once it exists; from then on Team is the team of that car.
/// </summary>
public class PlayerModel : OverloadProfile
{
    public PlayerControllerNetwork pNet;

    private byte team;

    public PlayerModel(string uid, string nickname, string fbId, uint unetId, PlayerControllerNetwork pNet)
    {
        UserId = uid;
        Nickname = nickname;
        FbId = fbId;
        UnetId = unetId;
        this.pNet = pNet;
    }

    public string UserId { get; private set; }

    public string Nickname { get; set; }

    public string FbId { get; private set; }

    public uint UnetId { get; set; }

    public byte Team
    {
        get { return pNet != null ? pNet.team : team; }
        set { team = value; }
    }
}
