// Stand-in for the game's SmartFox server (not available here): the game room that a dedicated match
// server is started for. The game's server makes that room (quick play or a custom room) before it
// starts the match server with -port -room -pass -sec; the match server logs in as "<room>_<port>"
// with the secret and joins the room with its password. A match server started by hand (the example's
// server command) finds an empty stand-in server: the room it asks to join is made for it then, as a
// started quick-play room on a random map with the match server's host and port.
using Sfs2X.Entities.Data;

namespace StandInServer
{
	public partial class SfsServer
	{
		// A started game room for the match server on this UNet port (mapId -1: a random map).
		public ServerRoom OpenMatchRoom(string name, string password, int unetPort, int mapId = -1)
		{
			ServerRoom r = CreateRoom(name, "quicksolo", true, string.IsNullOrEmpty(password) ? null : password, GameRoomMaxUsers);
			r.Title = name;
			r.Started = true;
			r.UnetPort = unetPort;
			usedUnetPorts.Add(unetPort);
			SetRoomVars(r, "mapId", mapId < 0 ? Rng.Next(MapCount()) : mapId, "gameStarted", true, "prepareBattle", false,
				"roomInstanced", true, "timeCountdown", 0, "listPlayerInRoom", new SFSArray(), "host", UnetHost, "port", unetPort);
			return r;
		}

		// The room a match server logged in as "<room>_<port>" joins by name: made when it is not there.
		ServerRoom MatchServerRoom(ServerUser u, object roomName, string password)
		{
			string name = roomName as string;
			if (!u.IsMatchServer || name == null || !u.Name.StartsWith(name + "_")) return null;
			return int.TryParse(u.Name.Substring(name.Length + 1), out int port) ? OpenMatchRoom(name, password, port) : null;
		}
	}
}
