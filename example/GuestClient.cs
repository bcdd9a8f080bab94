// The host's second player (there is no second game scene here): a plain SmartFox
// client that the host drives, by typed commands or from a test, with the room requests the game's
// client sends (quick play, custom rooms, teams, start, invitations, chat). Its labels show what it
// got back; it answers nothing on its own.
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Invitation;
using Sfs2X.Requests;
using Sfs2X.Requests.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public class GuestClient : MonoBehaviour
	{
		public Text lbState;
		public Text lbReply;
		public Text lbInvitation;

		public SmartFox Sfs;
		// The last "code" of each extension reply, by command.
		public readonly Dictionary<string, int> Codes = new Dictionary<string, int>();
		public readonly List<Invitation> Invitations = new List<Invitation>();
		// The custom rooms the server listed (getCustomRooms, customRoomAdded/Removed), in that order.
		public readonly List<int> CustomRooms = new List<int>();
		string uid;

		public bool LoggedIn { get { return Sfs != null && Sfs.MySelf != null; } }
		public Room GameRoom { get { return Sfs?.JoinedRooms.Find(r => r.IsGame); } }

		void Awake()
		{
			// Made outside a scene build (a test), it gets its own labels.
			if (lbState == null) lbState = gameObject.AddComponent<Text>();
			if (lbReply == null) lbReply = gameObject.AddComponent<Text>();
			if (lbInvitation == null) lbInvitation = gameObject.AddComponent<Text>();
		}

		public void Login(string userName)
		{
			uid = userName;
			Sfs = new SmartFox();
			Sfs.AddEventListener(SFSEvent.CONNECTION, e => { if ((bool)e.Params["success"]) Sfs.Send(new LoginRequest(uid, "", "BaseExample")); });
			Sfs.AddEventListener(SFSEvent.LOGIN, e =>
			{
				Sfs.Send(new JoinRoomRequest("The Lobby"));
				Sfs.Send(new ExtensionRequest("getCustomRooms", new SFSObject()));
			});
			Sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtension);
			Sfs.AddEventListener(SFSEvent.INVITATION, e =>
			{
				Invitation inv = (Invitation)e.Params["invitation"];
				Invitations.Add(inv);
				lbInvitation.text = "invitation " + inv.Id + " from " + inv.Inviter.Name + ": " + inv.Params.GetUtfString("mode") + ", " + inv.Params.GetUtfString("map");
			});
			Sfs.AddEventListener(SFSEvent.INVITATION_REPLY, e =>
				lbInvitation.text = ((User)e.Params["invitee"]).Name + " replied " + e.Params["reply"]);
			Sfs.AddEventListener(SFSEvent.PUBLIC_MESSAGE, e =>
				lbReply.text = ((User)e.Params["sender"]).Name + ": " + e.Params["message"]);
			Sfs.AddEventListener(SFSEvent.ADMIN_MESSAGE, e => lbReply.text = "admin: " + e.Params["message"]);
			Sfs.Connect("127.0.0.1", 9933);
		}

		void OnExtension(BaseEvent e)
		{
			string cmd = (string)e.Params["cmd"];
			ISFSObject data = (ISFSObject)e.Params["params"];
			if (cmd == "getCustomRooms")
				for (int i = 0; i < data.GetSFSArray("arrRooms").Size(); i++) CustomRooms.Add(data.GetSFSArray("arrRooms").GetSFSObject(i).GetInt("roomId"));
			else if (cmd == "customRoomAdded") CustomRooms.Add(data.GetInt("roomId"));
			else if (cmd == "customRoomRemoved") CustomRooms.Remove(data.GetInt("roomId"));
			else
			{
				Codes[cmd] = data.GetInt("code");
				lbReply.text = cmd + ": code " + Codes[cmd];
			}
		}

		void Update()
		{
			if (Sfs == null) return;
			Sfs.ProcessEvents();
			Room room = GameRoom;
			lbState.text = !LoggedIn ? uid + " not logged in" : room == null ? uid + " in the lobby"
				: uid + " in " + room.Name + " (" + room.GroupId + "), team " + Sfs.MySelf.GetVariable("team")?.GetIntValue();
		}

		void OnDestroy()
		{
			Sfs?.Disconnect();
		}

		void Extension(string cmd, params object[] keyValues)
		{
			SFSObject p = new SFSObject();
			for (int i = 0; i + 1 < keyValues.Length; i += 2)
			{
				if (keyValues[i + 1] is int n) p.PutInt((string)keyValues[i], n);
				else if (keyValues[i + 1] is bool b) p.PutBool((string)keyValues[i], b);
				else if (keyValues[i + 1] is string s) p.PutUtfString((string)keyValues[i], s);
			}
			Sfs.Send(new ExtensionRequest(cmd, p));
		}

		public void QuickPlay() { Extension("quickPlay", "car_chosen", 0, "support_skill", 1); }
		public void CreateCustomRoom(int typeRoom) { Extension("createCustomRoom", "TypeRoom", typeRoom, "car_chosen", 0, "support_skill", 1); }
		public void CreateCustomRoom(int typeRoom, string pass) { Extension("createCustomRoom", "TypeRoom", typeRoom, "car_chosen", 0, "support_skill", 1, "Pass", pass); }
		// Joins the custom room the server listed last.
		public void JoinCustomRoom() { JoinCustomRoom(CustomRooms[CustomRooms.Count - 1]); }
		public void JoinCustomRoom(int roomId) { Extension("joinCustomRoom", "RoomID", roomId, "car_chosen", 0, "support_skill", 1); }
		public void JoinCustomRoom(int roomId, string pass) { Extension("joinCustomRoom", "RoomID", roomId, "car_chosen", 0, "support_skill", 1, "Pass", pass); }
		public void ChangeTeam(int slotId) { Extension("changeTeam", "slotId", slotId); }
		public void StartGame() { Extension("startGameCustomRoom"); }
		public void StartGameNoBalance() { Extension("startGameCustomRoom", "teamNoBalance", true); }
		public void Leave() { Sfs.Send(new LeaveRoomRequest(GameRoom)); }
		public void Chat(string text) { Sfs.Send(new PublicMessageRequest(text)); }

		// Invites a user of the lobby into this guest's room, with the parameters the game's client sends.
		public void Invite(string userName)
		{
			Room room = GameRoom;
			SFSObject p = new SFSObject();
			p.PutUtfString("mode", room.GroupId == "customsolo" ? "Deatchmatch" : room.GroupId == "customteam" ? "Team Deatchmatch" : "Capture The Flag");
			p.PutUtfString("map", StandInServer.ConfigTable.Str(StandInServer.ConfigTable.Get("configMaps").Find("id", room.GetVariable("mapId").GetIntValue()), "titleName"));
			p.PutInt("roomId", room.Id);
			p.PutBool("passProtected", room.IsPasswordProtected);
			Sfs.Send(new InviteUsersRequest(new List<object> { Sfs.UserManager.GetUserByName(userName) }, 20, p));
		}

		// Answers the last invitation: accepting joins its room, as the game's client does.
		public void AcceptInvitation()
		{
			Invitation inv = Invitations[Invitations.Count - 1];
			SFSObject data = new SFSObject();
			data.PutBool("JoinCustomRoom", true);
			Sfs.Send(new InvitationReplyRequest(inv, InvitationReply.ACCEPT, data));
			JoinCustomRoom(inv.Params.GetInt("roomId"));
		}

		// Accepts the last invitation as a friend request (the inviter then adds this guest as a buddy).
		public void AcceptAsFriend()
		{
			SFSObject data = new SFSObject();
			data.PutBool("IsAddFriend", true);
			Sfs.Send(new InvitationReplyRequest(Invitations[Invitations.Count - 1], InvitationReply.ACCEPT, data));
		}

		public void RefuseInvitation()
		{
			Sfs.Send(new InvitationReplyRequest(Invitations[Invitations.Count - 1], InvitationReply.REFUSE));
		}
	}
}
