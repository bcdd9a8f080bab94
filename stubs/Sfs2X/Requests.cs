// Stand-in for the SmartFox 2X client's requests (the client library is not available here):
// each request records its arguments; SmartFox.Send hands it to the stand-in server in this process.
using System.Collections.Generic;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Requests
{
	public interface IRequest
	{
		string Name { get; }
	}

	/// <summary>
	/// Requests of the SmartFox client validate their arguments, throwing an error when a request
	/// is malformed, and are turned into wire messages when sent; this stub's requests only hold
	/// their arguments, check nothing and are named after their class.
	/// </summary>
	public abstract class BaseRequest : IRequest
	{
		public string Name { get { return GetType().Name; } }
		public override string ToString() { return Name; }
	}

	public class LoginRequest : BaseRequest
	{
		public LoginRequest(string userName, string password, string zoneName, ISFSObject parameters)
		{
			UserName = userName;
			Password = password;
			ZoneName = zoneName;
			Params = parameters;
		}
		public LoginRequest(string userName, string password, string zoneName) : this(userName, password, zoneName, null) { }

		public string UserName { get; private set; }
		public string Password { get; private set; }
		public string ZoneName { get; private set; }
		public ISFSObject Params { get; private set; }
	}

	public class LogoutRequest : BaseRequest { }

	public class PingPongRequest : BaseRequest { }

	public class JoinRoomRequest : BaseRequest
	{
		// roomIdToLeave: a room id, null to leave nothing; the shorter forms leave the last joined room.
		public JoinRoomRequest(object id, string pass, int? roomIdToLeave, bool asSpect)
		{
			Id = id;
			Password = pass;
			RoomIdToLeave = roomIdToLeave;
			AsSpectator = asSpect;
		}
		public JoinRoomRequest(object id, string pass) : this(id, pass, LEAVE_LAST, false) { }
		public JoinRoomRequest(object id) : this(id, null, LEAVE_LAST, false) { }

		/// <summary>
		/// LEAVE_LAST is this stub's own value: here -1 leaves the last joined room and null leaves
		/// none, while the SmartFox client leaves the last joined room when given null and none
		/// when given a negative id.
		/// </summary>
		public const int LEAVE_LAST = -1;
		public object Id { get; private set; }
		public string Password { get; private set; }
		public int? RoomIdToLeave { get; private set; }
		public bool AsSpectator { get; private set; }
	}

	public class LeaveRoomRequest : BaseRequest
	{
		public LeaveRoomRequest(Room room) { Room = room; }
		public LeaveRoomRequest() : this(null) { }
		public Room Room { get; private set; }
	}

	public class ExtensionRequest : BaseRequest
	{
		public ExtensionRequest(string extCmd, ISFSObject parameters, Room room)
		{
			Command = extCmd;
			Params = parameters ?? new SFSObject();
			Room = room;
		}
		public ExtensionRequest(string extCmd, ISFSObject parameters) : this(extCmd, parameters, null) { }

		public string Command { get; private set; }
		public ISFSObject Params { get; private set; }
		public Room Room { get; private set; }
	}

	public class PublicMessageRequest : BaseRequest
	{
		public PublicMessageRequest(string message, ISFSObject parameters, Room targetRoom)
		{
			Message = message;
			Params = parameters;
			TargetRoom = targetRoom;
		}
		public PublicMessageRequest(string message) : this(message, null, null) { }

		public string Message { get; private set; }
		public ISFSObject Params { get; private set; }
		public Room TargetRoom { get; private set; }
	}

	public class PrivateMessageRequest : BaseRequest
	{
		public PrivateMessageRequest(string message, int recipientId, ISFSObject parameters)
		{
			Message = message;
			RecipientId = recipientId;
			Params = parameters;
		}

		public string Message { get; private set; }
		public int RecipientId { get; private set; }
		public ISFSObject Params { get; private set; }
	}

	public class SetUserVariablesRequest : BaseRequest
	{
		public SetUserVariablesRequest(List<UserVariable> userVariables) { UserVariables = userVariables ?? new List<UserVariable>(); }
		public List<UserVariable> UserVariables { get; private set; }
	}

	public class SubscribeRoomGroupRequest : BaseRequest
	{
		public SubscribeRoomGroupRequest(string groupId) { GroupId = groupId; }
		public string GroupId { get; private set; }
	}

	public class UnsubscribeRoomGroupRequest : BaseRequest
	{
		public UnsubscribeRoomGroupRequest(string groupId) { GroupId = groupId; }
		public string GroupId { get; private set; }
	}
}

namespace Sfs2X.Requests.Game
{
	using Sfs2X.Entities.Invitation;

	public class InviteUsersRequest : BaseRequest
	{
		public InviteUsersRequest(List<object> invitedUsers, int secondsForAnswer, ISFSObject parameters)
		{
			InvitedUsers = invitedUsers ?? new List<object>();
			SecondsForAnswer = secondsForAnswer;
			Params = parameters;
		}

		public List<object> InvitedUsers { get; private set; }
		public int SecondsForAnswer { get; private set; }
		public ISFSObject Params { get; private set; }
	}

	public class InvitationReplyRequest : BaseRequest
	{
		public InvitationReplyRequest(Invitation invitation, InvitationReply invitationReply, ISFSObject parameters)
		{
			Invitation = invitation;
			Reply = invitationReply;
			Params = parameters;
		}
		public InvitationReplyRequest(Invitation invitation, InvitationReply invitationReply) : this(invitation, invitationReply, null) { }

		public Invitation Invitation { get; private set; }
		public InvitationReply Reply { get; private set; }
		public ISFSObject Params { get; private set; }
	}
}

namespace Sfs2X.Requests.Buddylist
{
	public class InitBuddyListRequest : BaseRequest { }

	public class AddBuddyRequest : BaseRequest
	{
		public AddBuddyRequest(string buddyName) { BuddyName = buddyName; }
		public string BuddyName { get; private set; }
	}

	public class GoOnlineRequest : BaseRequest
	{
		public GoOnlineRequest(bool online) { Online = online; }
		public bool Online { get; private set; }
	}
}
