/*
 * Holds the session: the SmartFox user, the local player model, all network players by id, and
 * reconnect data. CreatePlayerMe fills the local player, and ClearPlayerMe wipes it together with
 * the network players.
 */
using Sfs2X.Entities;
using System.Collections.Generic;

public class SGPlayersManager : Singleton<SGPlayersManager>
{
    private User userMe;
    public User sfsUserMe { get { return userMe; } }
    private PlayerMeModel playerMe;
    public PlayerMeModel PlayerMe { get { return playerMe; } }

    /// <summary>
    /// Keyed by network id; status effects look up their caster here.
    /// </summary>
    public Dictionary<uint, PlayerModel> unetPlayers = new Dictionary<uint, PlayerModel>();

	public PlayerReconnectData reConnectData = new PlayerReconnectData();

    public void CreatePlayerMe(User user, string userID, string nickname, string fbId, uint unetId)
    {
        playerMe = new PlayerMeModel(userID, nickname, fbId, unetId);
        userMe = user;
    }

    public void ClearPlayerMe()
    {
        // Does nothing if no local player exists, in which case unetPlayers is left as it is.
        if (playerMe != null)
        {
            playerMe.ClearAllData();
            unetPlayers.Clear();
            playerMe = null;
			userMe = null;
        }
    }

}
