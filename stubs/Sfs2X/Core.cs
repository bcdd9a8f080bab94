// Stand-in for the SmartFox 2X client's event types (the client library is not available here):
// an event is a type name plus a Hashtable of parameters, queued per client and dispatched by SmartFox.ProcessEvents.
using System.Collections;

namespace Sfs2X.Core
{
	public delegate void EventListenerDelegate(BaseEvent evt);

	public class BaseEvent
	{
		public BaseEvent(string type, Hashtable args)
		{
			Type = type;
			Params = args ?? new Hashtable();
		}

		public string Type { get; private set; }

		public Hashtable Params { get; set; }

		public object Target { get; set; }

		public override string ToString() { return Type; }
	}

	/// <summary>
	/// The SmartFox client's SFSEvent defines more event types than these, among them ROOM_ADD,
	/// ROOM_REMOVE, OBJECT_MESSAGE and MODERATOR_MESSAGE; in this stub only the types listed here
	/// exist.
	/// </summary>
	public class SFSEvent : BaseEvent
	{
		public static readonly string CONNECTION = "connection";
		public static readonly string CONNECTION_LOST = "connectionLost";
		public static readonly string PING_PONG = "pingPong";
		public static readonly string LOGIN = "login";
		public static readonly string LOGIN_ERROR = "loginError";
		public static readonly string LOGOUT = "logout";
		public static readonly string ROOM_JOIN = "roomJoin";
		public static readonly string ROOM_JOIN_ERROR = "roomJoinError";
		public static readonly string USER_ENTER_ROOM = "userEnterRoom";
		public static readonly string USER_EXIT_ROOM = "userExitRoom";
		public static readonly string ROOM_VARIABLES_UPDATE = "roomVariablesUpdate";
		public static readonly string USER_VARIABLES_UPDATE = "userVariablesUpdate";
		public static readonly string ROOM_GROUP_SUBSCRIBE = "roomGroupSubscribe";
		public static readonly string ROOM_GROUP_SUBSCRIBE_ERROR = "roomGroupSubscribeError";
		public static readonly string ROOM_GROUP_UNSUBSCRIBE = "roomGroupUnsubscribe";
		public static readonly string ROOM_GROUP_UNSUBSCRIBE_ERROR = "roomGroupUnsubscribeError";
		public static readonly string PUBLIC_MESSAGE = "publicMessage";
		public static readonly string PRIVATE_MESSAGE = "privateMessage";
		public static readonly string ADMIN_MESSAGE = "adminMessage";
		public static readonly string EXTENSION_RESPONSE = "extensionResponse";
		public static readonly string INVITATION = "invitation";
		public static readonly string INVITATION_REPLY = "invitationReply";
		public static readonly string INVITATION_REPLY_ERROR = "invitationReplyError";

		public SFSEvent(string type, Hashtable args) : base(type, args) { }
	}

	public class SFSBuddyEvent : BaseEvent
	{
		public static readonly string BUDDY_LIST_INIT = "buddyListInit";
		public static readonly string BUDDY_ADD = "buddyAdd";
		public static readonly string BUDDY_REMOVE = "buddyRemove";
		public static readonly string BUDDY_BLOCK = "buddyBlock";
		public static readonly string BUDDY_ERROR = "buddyError";
		public static readonly string BUDDY_ONLINE_STATE_UPDATE = "buddyOnlineStateUpdate";
		public static readonly string BUDDY_VARIABLES_UPDATE = "buddyVariablesUpdate";
		public static readonly string BUDDY_MESSAGE = "buddyMessage";

		public SFSBuddyEvent(string type, Hashtable args) : base(type, args) { }
	}
}
