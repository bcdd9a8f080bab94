/*
 * Maintains one SmartFoxServer client for a Unity scene object: it creates or adopts the client,
 * connects and logs in, and turns each client event into a call on a public Action field that
 * other code can replace. Every request and pushed message travels under one extension command.
 * Request registers a tracked unit keyed by id, and replies with that command are routed back to
 * it. Pushed messages are turned into instances of the Type that a subclass registered for their
 * message type, then read and processed. FixedUpdate drives everything: it dispatches queued
 * client events and then ages or drops the pending requests, so callbacks and timeouts run on
 * Unity's main thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Exceptions;
using Sfs2X.Logging;
using Sfs2X.Requests;
using Sfs2X.Util;
using UnityEngine;
using Sfs2X.Protocol.Serialization;

namespace RALNEREX.SFS2X.Network
{
    /// <summary>
    /// Subclasses must supply InitEventHandlers to map message types to handler Types, and may
    /// override CheckCreateClient to reuse an existing client and InitInternalHandlers to set up
    /// the client once.
    /// </summary>
    public abstract class SGSFBaseExtensionManager : MonoBehaviour
    {
        /// <summary>
        /// Set true only after Init has run for the current client, so the handler setup runs once
        /// per client rather than on every InitSFS call.
        /// </summary>
        protected bool Initialized { get; private set; }

        /// <summary>
        /// Holds the last lagValue reported by a PING_PONG event, and stays 0 until the first such
        /// event arrives.
        /// </summary>
        public int AvgPing { get; private set; }

        /// <summary>
        /// Every Request and SendMessageToServer goes out under this single extension command, and
        /// only extension responses carrying this same command are routed to OnReceivedMessage.
        /// </summary>
        private const string COMMAND_NAME = "$SG";

        public const string HEADER_KEY = "$H";

        /// <summary>
        /// Key under which OnReceivedMessage reads the message body array that it hands to the
        /// handler's Read method.
        /// </summary>
        public const string BODY_KEY = "$D";

        public string version;

        public string host = "127.0.0.1";

        public int port = 9933;

        public string zone = "BaseExample";

        public SGSFSServerType serverType;

        public bool useEncryption = false;

        /// <summary>
        /// Applied only when InitSFS creates a new SmartFox itself; a client returned by
        /// CheckCreateClient keeps its own setting.
        /// </summary>
        public bool useBlueBox = false;

        public bool debug = false;

        public bool showPing = false;

        #region SmartFoxClient

        /// <summary>
        /// Returns an existing smartfox instance, if any.
        /// </summary>
        /// <returns>The smartfox client, or null.</returns>
        protected virtual SmartFox CheckCreateClient()
        {
            // The base class never supplies a client, so InitSFS falls through to creating a new
            // SmartFox.
            return null;
        }
        /// <summary>
        /// Inits the smartfox client.
        /// </summary>
        public virtual void Awake()
        {
            // Running InitSFS in Awake makes the client and its listeners ready before any Start
            // method could call Connect.
            InitSFS();
        }

        /// <summary>
        /// Releases all resource used by the <see cref="SGSFBaseExtensionManager"/>
        /// object.
        /// </summary>
        public virtual void OnDestroy()
        {
            // A missing client means InitSFS never ran, so there is nothing to disconnect or
            // unregister, and Disconnect would fail on a null client.
            if (SFS == null) return;

            Disconnect();

            // Remove SFS2X listeners
            SFS.RemoveEventListener(SFSEvent.CONNECTION, OnConnection);
            // These removals mirror the AddEventListener calls in InitSFS one for one, so a
            // destroyed component no longer receives client events.
            SFS.RemoveEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
            SFS.RemoveEventListener(SFSEvent.PING_PONG, OnPingPong);
            SFS.RemoveEventListener(SFSEvent.LOGIN, OnLogin);
            SFS.RemoveEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
            SFS.RemoveEventListener(SFSEvent.LOGOUT, OnLogout);
            SFS.RemoveEventListener(SFSEvent.ROOM_JOIN, OnRoomJoin);
            SFS.RemoveEventListener(SFSEvent.ROOM_JOIN_ERROR, OnRoomJoinError);
            SFS.RemoveEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
            SFS.RemoveEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
            SFS.RemoveEventListener(SFSEvent.ROOM_GROUP_SUBSCRIBE, OnRoomGroupSubcribe);
            SFS.RemoveEventListener(SFSEvent.ROOM_GROUP_UNSUBSCRIBE, OnRoomGroupUnSubcribe);
            SFS.RemoveEventListener(SFSEvent.ROOM_GROUP_SUBSCRIBE_ERROR, OnRoomGroupSubcribeError);
            SFS.RemoveEventListener(SFSEvent.ROOM_GROUP_UNSUBSCRIBE_ERROR, OnRoomGroupUnSubcribeError);
            SFS.RemoveEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
            SFS.RemoveEventListener(SFSEvent.ADMIN_MESSAGE, OnAdminMessage);
            SFS.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);

            // Clear message from server handlers
            MessageFromServerHandler.Clear();
        }

        /// <summary>
        /// A call with no client first asks CheckCreateClient, then creates a new SmartFox. Either
        /// way Initialized is reset, so Init runs for that client. When a client already exists,
        /// only the listener registration below repeats.
        /// </summary>
        public void InitSFS()
        {
            if (SFS == null)
            {
                // Resetting Initialized here makes the handler setup in Init run again for
                // whichever client is adopted or created next.
                SFS = CheckCreateClient();
                Initialized = false;
            }
            if (SFS == null)
            {
                SFS = new SmartFox();
                SFS.UseBlueBox = useBlueBox;
                Initialized = false;
            }

            if (!Initialized)
            {
                // Init also sets Initialized and returns early when it is already true, so this
                // guard and Init's own check agree.
                Init();
                Initialized = true;
            }

            // Add basic SmartFoxServer event listeners
            SFS.AddEventListener(SFSEvent.CONNECTION, OnConnection);
            SFS.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
            SFS.AddEventListener(SFSEvent.PING_PONG, OnPingPong);

            SFS.AddEventListener(SFSEvent.LOGIN, OnLogin);
            SFS.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
            SFS.AddEventListener(SFSEvent.LOGOUT, OnLogout);
            SFS.AddEventListener(SFSEvent.ROOM_JOIN, OnRoomJoin);
            SFS.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, OnRoomJoinError);
            SFS.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
            SFS.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
            SFS.AddEventListener(SFSEvent.ROOM_GROUP_SUBSCRIBE, OnRoomGroupSubcribe);
            SFS.AddEventListener(SFSEvent.ROOM_GROUP_UNSUBSCRIBE, OnRoomGroupUnSubcribe);
            SFS.AddEventListener(SFSEvent.ROOM_GROUP_SUBSCRIBE_ERROR, OnRoomGroupSubcribeError);
            SFS.AddEventListener(SFSEvent.ROOM_GROUP_UNSUBSCRIBE_ERROR, OnRoomGroupUnSubcribeError);
            SFS.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
            SFS.AddEventListener(SFSEvent.ADMIN_MESSAGE, OnAdminMessage);
            SFS.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
        }

        /// <summary>
        /// Because Unity calls FixedUpdate on the main thread at the fixed timestep, all listener
        /// callbacks, request callbacks and timeout ticks happen there and not on network threads.
        /// </summary>
        private void FixedUpdate()
        {
            ProcessEvents();
        }

        #endregion

        /// <summary>
        /// Every listener starts as an empty lambda, so the handlers below can call them without
        /// extra setup. Their null checks matter only if code assigns null to a listener.
        /// </summary>
        public Action<bool> OnConnectionListener = (a) => { };
        public Action<string> OnConnectionLostListener = (a) => { };
        public Action OnConnectionResumeListener = () => { };
        public Action OnConnectionRetryListener = () => { };
        public Action<int> OnPingPongListener = (a) => { };
        public Action OnSocketErrorListener = () => { };
        public Action OnUDPInitListener = () => { };

        public Action<string, User, ISFSObject> OnLoginListener = (a, b, c) => { };
        public Action<string> OnLoginErrorListener = (a) => { };
        public Action OnLogoutListener = () => { };

        public Action OnRoomAddListener = () => { };
        public Action OnRoomRemoveListener = () => { };
        public Action OnRoomVariableUpdateListener = () => { };
        public Action OnRoomNameChangeListener = () => { };
        public Action OnRoomNameChangeErrorListener = () => { };
        public Action OnRoomPasswordStateChangeListener = () => { };
        public Action OnRoomPasswordStateChangeErrorListener = () => { };
        public Action OnRoomCapacityChangeListener = () => { };
        public Action OnRoomCapacityChangeErrorListener = () => { };
        public Action<string, string, List<Room>> OnRoomGroupSubcribeListener = (a, b, c) => { };
        public Action<string, string> OnRoomGroupUnSubcribeListener = (a, b) => { };
        public Action<Room> OnRoomJoinListener = (a) => { };
        public Action<string> OnRoomJoinErrorListener = (a) => { };
        public Action OnRoomCreationErrorListener = () => { };
        public Action<User, Room> OnUserEnterRoomListener = (a, b) => { };
        public Action<User, Room> OnUserExitRoomListener = (a, b) => { };
        public Action<string> OnAdminMessageListener = a => { };
        public Action<User, string> OnModeratorMessageListener = (a, b) => { };
        public Action OnPrivateMessageListener = () => { };
        public Action<User, string> OnPublicMessageListener = (a, b) => { };
        public Action OnPlayerToSpectatorListener = () => { };
        public Action OnPlayerToSpectatorErrorListener = () => { };
        public Action OnSpectatorToPlayerListener = () => { };
        public Action OnSpectatorToPlayerErrorListener = () => { };

        public Action<BaseEvent, string, ISFSObject> OnExtensionResponseListener = (a, b, c) => { };

        public Action OnObjectMessageListener = () => { };
        public Action OnUserVariableUpdateListener = () => { };
        public Action OnMMOItemVariableUpdateListener = () => { };
        public Action OnProximityListUpdateListener = () => { };

        public Action OnUserCountChangeListener = () => { };

        /// <summary>
        /// InitSFS sets this, and it may also be assigned from outside. Most members below throw or
        /// do nothing when it is null.
        /// </summary>
        public SmartFox SFS { get; set; }

        /// <summary>
        /// Client events are dispatched first, so a reply that arrives this frame completes its
        /// unit before ProcessRequests decides whether to remove or tick it.
        /// </summary>
        public void ProcessEvents()
        {
            if (SFS != null)
            {
                SFS.ProcessEvents();

                ProcessRequests();
            }
        }


        /// <summary>
        /// Untyped convenience overload that parses every reply as a plain SGSFResponse.
        /// </summary>
        public void Request(ISGSFRequest request, Action<SGSFResponse, SGSFRequestUnit.State, SGSFRequestUnit> callback = null, Room room = null, int timeout = 15)
        {
            Request<SGSFResponse>(request, callback, room, timeout);
        }

        /// <summary>
        /// Throws SFSError when there is no client or it is not connected, and sends nothing in
        /// that case. The timeout value goes to SGSFRequestUnit unchanged, and ProcessRequests
        /// later ticks it by frame time.
        /// </summary>
        public void Request<T>(ISGSFRequest request, Action<T, SGSFRequestUnit.State, SGSFRequestUnit> callback = null, Room room = null, int timeout = 15) where T : ISGSFResponse
        {
            if (SFS == null) throw new SFSError("Not initialize");
            if (!SFS.IsConnected) throw new SFSError("Not connected");

            SGSFRequestUnit unit = null;

            if (callback != null)
            {
                // The wrapper turns the raw reply into T before calling the caller's callback, and
                // passes the unit's current state and the unit itself along.
                unit = new SGSFRequestUnit(request, ((rawData, u) =>
                {
                    // A parse error or a throwing callback is logged and swallowed, so one bad
                    // reply does not break the event dispatch that delivered it.
                    try
                    {
                        callback.Invoke(SGSFBaseResponse.GetResponseData<T>(rawData), u.StateStatus, u);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Request callback error!");
                        Debug.LogException(e);
                    }
                }), timeout);
            }
            else
            {
                // A request without a callback is still registered, so its reply or timeout is
                // still matched and cleaned up.
                unit = new SGSFRequestUnit(request, null, timeout);
            }

            // The unit is registered before the send, so a reply can always find it. If a unit
            // with the same Id is already stored, the new one is not added, yet the request is
            // still sent.
            AddRequest(unit);

            SFS.Send(new ExtensionRequest(COMMAND_NAME, request.GetRequestData(), room));
        }


        /// <summary>
        /// Fire-and-forget path with no tracking or reply. Unlike Request, it throws only when the
        /// client is missing and quietly sends nothing while disconnected.
        /// </summary>
        public void SendMessageToServer(ISGSFMessageToServer message, Room room = null)
        {
            if (SFS == null) throw new NullReferenceException();

            if (!SFS.IsConnected)
                return;

            SFS.Send(new ExtensionRequest(COMMAND_NAME, message.GetRequestData(), room));
        }

        /// <summary>
        /// Internal client setup runs before the message handler map is filled. The flag keeps both
        /// from repeating for the same client.
        /// </summary>
        private void Init()
        {
            if (Initialized) return;

            InitInternalHandlers(SFS);
            // Init our internal message handlers
            InitEventHandlers(MessageFromServerHandler);

            Initialized = true;
        }

        /// <summary>
        /// Implementations add message-type-to-Type entries. Each Type must implement
        /// ISGSMessageFromServer and have a constructor that takes two ints, because
        /// OnReceivedMessage builds it through Activator.CreateInstance with two GetHashCode
        /// results.
        /// </summary>
        protected abstract void InitEventHandlers(
            Dictionary<SGSFMessageFromServerType, Type> messageFromServer);

        protected virtual void InitInternalHandlers(SmartFox sfs) { }

        /// <summary>
        /// Response to the event.
        /// </summary>
        /// <param name="evt">Event.</param>
        private void OnExtensionResponse(BaseEvent evt)
        {
            // The client's EXTENSION_RESPONSE event carries the command name under "cmd" and the
            // payload object under "params".
            var cmd = (string)evt.Params["cmd"];

            var data = (ISFSObject)evt.Params["params"];

            // Only replies to this class's own command go through header parsing. Any other
            // extension command is passed raw to OnExtensionResponseListener.
            if (COMMAND_NAME.Equals(cmd))
            {
                OnReceivedMessage(evt, data);
            }
            else
            {
                OnExtensionResponseListener(evt, cmd, data);
            }
        }

        /// <summary>
        /// Connect to SFS2X with the configured connection details
        /// </summary>
        public void Connect()
        {
            // The client must exist, so Awake or InitSFS has to run first. A call while connected
            // or mid-connect is ignored, so repeated calls do not start a second connection.
            if (SFS == null) throw new NullReferenceException("SFS null");

            if (SFS.IsConnected || SFS.IsConnecting) return;

            // Host, port, zone and debug are read from the public fields at call time, so
            // inspector changes take effect on the next Connect.
            ConfigData cfg = new ConfigData();

            cfg.Host = host;
            cfg.Port = port;
            cfg.Zone = zone;
            cfg.Debug = debug;

            // Any automatic reconnection still in progress is stopped first, so it does not race
            // with the fresh connection started below.
            if (SFS.GetSocketEngine() != null && SFS.GetSocketEngine().IsReconnecting)
            {
                SFS.GetSocketEngine().StopReconnection();
            }

            SFS.Connect(cfg);
        }

        /// <summary>
        /// Disconnect from server
        /// </summary>
        public void Disconnect()
        {
            // Assumes a client exists. OnDestroy checks for null before calling this, but other
            // callers must do the same.
            if (SFS.IsConnected)
                SFS.Disconnect();
        }

        /// <summary>
        /// The zone parameter hides the zone field, so the value passed here, or its empty default,
        /// goes into the LoginRequest rather than the configured zone. The result arrives later
        /// through OnLogin or OnLoginError.
        /// </summary>
        public void Login(string userName, string password, ISFSObject login_data = null, string zone = "")
        {
            SFS.Send(new LoginRequest(userName, password, zone, login_data));
        }

        public void Logout()
        {
            SFS.Send(new LogoutRequest());
        }

        #region SmartFoxServer event listeners

        /// <summary>
        /// Reads the "message" parameter and writes it to the Unity console with an INFO prefix.
        /// </summary>
        public void OnInfoMessage(BaseEvent evt)
        {
            string message = (string)evt.Params["message"];

            Debug.Log("[SFS2X INFO] " + message);
        }

        /// <summary>
        /// Like OnInfoMessage but with a WARN prefix. It still logs through Debug.Log, so only the
        /// prefix marks the level.
        /// </summary>
        public void OnWarnMessage(BaseEvent evt)
        {
            string message = (string)evt.Params["message"];

            Debug.Log("[SFS2X WARN] " + message);
        }

        /// <summary>
        /// Like OnInfoMessage but with an ERROR prefix, also through Debug.Log.
        /// </summary>
        public void OnErrorMessage(BaseEvent evt)
        {
            string message = (string)evt.Params["message"];

            Debug.Log("[SFS2X ERROR] " + message);
        }

        private void OnConnection(BaseEvent evt)
        {
            // "success" is false when the connection attempt failed, so listeners handle both
            // outcomes here.
            if (OnConnectionListener != null)
                OnConnectionListener((bool)evt.Params["success"]);
        }

        private void OnConnectionLost(BaseEvent evt)
        {
            if (OnConnectionLostListener != null)
                OnConnectionLostListener((string)evt.Params["reason"]);
        }

        private void OnPingPong(BaseEvent evt)
        {
            // Stored before the listener runs, so AvgPing already holds the new value inside the
            // callback.
            AvgPing = (int)evt.Params["lagValue"];

            if (OnPingPongListener != null)
                OnPingPongListener(AvgPing);
        }

        private void OnLogin(BaseEvent evt)
        {
            // The login reply's zone, user and server data are passed on to the listener in that
            // order.
            string zone = (string)evt.Params["zone"];
            User user = (User)evt.Params["user"];
            ISFSObject data = (ISFSObject)evt.Params["data"];

            if (OnLoginListener != null)
                OnLoginListener(zone, user, data);
        }

        private void OnLoginError(BaseEvent evt)
        {
            if (OnLoginErrorListener != null)
                OnLoginErrorListener((string)evt.Params["errorMessage"]);
        }

        private void OnLogout(BaseEvent evt)
        {
            if (OnLogoutListener != null)
                OnLogoutListener();
        }

        private void OnRoomJoin(BaseEvent evt)
        {
            Room room = (Room)evt.Params["room"];

            // printParams only formats the event parameters into a local string.
            printParams("OnRoomJoin", evt);

            if (OnRoomJoinListener != null)
                OnRoomJoinListener(room);
        }

        private void OnRoomJoinError(BaseEvent evt)
        {
            printParams("OnRoomJoinError", evt);

            if (OnRoomJoinErrorListener != null)
                OnRoomJoinErrorListener((string)evt.Params["errorMessage"]);
        }

        private void OnUserEnterRoom(BaseEvent evt)
        {
            printParams("OnUserEnterRoom", evt);

            User user = (User)evt.Params["user"];
            Room room = (Room)evt.Params["room"];

            if (OnUserEnterRoomListener != null)
                OnUserEnterRoomListener(user, room);
        }

        private void OnUserExitRoom(BaseEvent evt)
        {
            printParams("OnUserExitRoom", evt);

            // The user is read for every exit, but the room is read only when someone other than
            // the local user leaves.
            User user = (User)evt.Params["user"];
            Room room = null;

            // When the local user leaves, the listener receives a null room, and this is how it
            // can tell its own exit apart.
            if (user != SFS.MySelf)
                room = (Room)evt.Params["room"];

            if (OnUserExitRoomListener != null)
                OnUserExitRoomListener(user, room);
        }

        private void OnPublicMessage(BaseEvent evt)
        {
            User sender = (User)evt.Params["sender"];
            string message = (string)evt.Params["message"];

            if (OnPublicMessageListener != null)
                OnPublicMessageListener(sender, message);
        }

        private void OnModeratorMessage(BaseEvent evt)
        {
            User sender = (User)evt.Params["sender"];
            string message = (string)evt.Params["message"];

            if (OnModeratorMessageListener != null)
                OnModeratorMessageListener(sender, message);
        }

        private void OnAdminMessage(BaseEvent evt)
        {
            string message = (string)evt.Params["message"];

            if (OnAdminMessageListener != null)
                OnAdminMessageListener(message);
        }

        /// <summary>
        /// Subscribe success and subscribe error share one listener. On success the error argument
        /// is null and the new rooms are given. On error the rooms are null and the message is
        /// given.
        /// </summary>
        private void OnRoomGroupSubcribe(BaseEvent evt)
        {
            string groupId = (string)evt.Params["groupId"];
            List<Room> rooms = (List<Room>)evt.Params["newRooms"];

            if (OnRoomGroupSubcribeListener != null)
                OnRoomGroupSubcribeListener(null, groupId, rooms);
        }

        /// <summary>
        /// Unsubscribe success also shares its listener with the error case, and passes a null
        /// error message.
        /// </summary>
        private void OnRoomGroupUnSubcribe(BaseEvent evt)
        {
            string groupId = (string)evt.Params["groupId"];

            if (OnRoomGroupUnSubcribeListener != null)
                OnRoomGroupUnSubcribeListener(null, groupId);
        }

        private void OnRoomGroupSubcribeError(BaseEvent evt)
        {
            string groupId = (string)evt.Params["groupId"];
            string errorMessage = (string)evt.Params["errorMessage"];

            if (OnRoomGroupSubcribeListener != null)
                OnRoomGroupSubcribeListener(errorMessage, groupId, null);
        }

        private void OnRoomGroupUnSubcribeError(BaseEvent evt)
        {
            string groupId = (string)evt.Params["groupId"];
            string errorMessage = (string)evt.Params["errorMessage"];

            if (OnRoomGroupUnSubcribeListener != null)
                OnRoomGroupUnSubcribeListener(errorMessage, groupId);
        }

        /// <summary>
        /// Builds "eventName: " followed by one "[key : value]" line for each event parameter.
        /// </summary>
        public static void printParams(string eventName, BaseEvent evt)
        {
            string str = eventName + ": ";
            foreach (var key in evt.Params.Keys)
            {
                str += string.Format("[{0} : {1}]\n", key, evt.Params[key]);
            }
        }
        #endregion

        #region Message and request handling
        /// <summary>
        /// Filled lazily on first use, filled by InitEventHandlers during Init, and cleared in
        /// OnDestroy. OnReceivedMessage looks up each pushed message's type here.
        /// </summary>
        public Dictionary<SGSFMessageFromServerType, Type> MessageFromServerHandler
        {
            get
            {
                if (_messageFromServerHandler == null)
                {
                    _messageFromServerHandler = new Dictionary<SGSFMessageFromServerType, Type>();
                }

                return _messageFromServerHandler;
            }
        }

        /// <summary>
        /// Pending requests keyed by unit Id. AddRequest adds them, OnReceivedMessage completes
        /// them, and ProcessRequests removes finished or expired ones.
        /// </summary>
        public Dictionary<string, SGSFRequestUnit> RequestManager
        {
            get
            {
                if (_requestManager == null)
                {
                    _requestManager = new Dictionary<string, SGSFRequestUnit>();
                }

                return _requestManager;
            }
        }

        private Dictionary<SGSFMessageFromServerType, Type> _messageFromServerHandler;
        private Dictionary<string, SGSFRequestUnit> _requestManager;


        /// <summary>
        /// Keys are first collected and removed afterwards, because removing from a Dictionary
        /// while enumerating it throws. Example: A is Completed, B is in Timeout state, C is
        /// pending. A is dropped, B gets OnTimeout and is dropped, and only C is ticked.
        /// </summary>
        private void ProcessRequests()
        {
            HashSet<string> remove = new HashSet<string>();

            var enumerator = RequestManager.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var entry = enumerator.Current;
                // This branch is checked first, so an entry whose IsTimeOut is true is dropped
                // without OnTimeout being called, even if its state is also Timeout.
                if (entry.Value == null || entry.Value.IsTimeOut || entry.Value.StateStatus == SGSFRequestUnit.State.Completed)
                {
                    remove.Add(entry.Key);
                }
                else if (entry.Value != null && entry.Value.StateStatus == SGSFRequestUnit.State.Timeout)
                {
                    // The timeout callback runs before removal, so the unit is still registered
                    // while OnTimeout runs.
                    entry.Value.OnTimeout();
                    remove.Add(entry.Key);
                }
            }

            if (remove.Count > 0)
            {
                // The lock covers only the removals. The two enumerations around it run without
                // it.
                lock (RequestManager)
                {
                    foreach (var delKey in remove)
                    {
                        RequestManager.Remove(delKey);
                    }
                }
            }

            // Time.deltaTime read during FixedUpdate gives the fixed timestep, so pending units
            // age by a constant step each call.
            var delta = Time.deltaTime;
            enumerator = RequestManager.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var entry = enumerator.Current;
                if (entry.Value == null)
                    continue;
                entry.Value.Requesting(delta);
            }
        }

        /// <summary>
        /// Every stage has its own try/catch, so a bad header, a bad body or a throwing handler is
        /// logged and never reaches the client's event dispatch.
        /// </summary>
        private void OnReceivedMessage(BaseEvent evt, ISFSObject data)
        {
            try
            {
                SGSFResponseHeader responseHeader = SGSFResponseHeader.ParseResponse(data);

                switch (responseHeader.Type)
                {
                    case SGSFResponseHeader.HeaderType.Message:
                        // A pushed message whose type has no registered handler Type is logged and
                        // dropped.
                        if (MessageFromServerHandler.ContainsKey(responseHeader.MessageResponseType))
                        {
                            bool readDataSuccess = false;
                            ISGSMessageFromServer msg = null;
                            try
                            {
                                Type type = MessageFromServerHandler[responseHeader.MessageResponseType];

                                // Both constructor arguments are GetHashCode results, so the
                                // handler Type must have a constructor that accepts two ints.
                                msg = (ISGSMessageFromServer)Activator.CreateInstance(type
                                      , responseHeader.MessageResponseType.GetHashCode()
                                      , responseHeader.ErrorCode.GetHashCode());

                                // The body is the SFS array stored under BODY_KEY. If the read
                                // throws, readDataSuccess stays false and Process is skipped.
                                msg.Read(data.GetSFSArray(BODY_KEY));
                                readDataSuccess = true;

                            }
                            catch (Exception e)
                            {
                                Debug.LogErrorFormat("Could not read the data of messageType={0}", responseHeader.MessageResponseType);
                                Debug.LogException(e);
                                readDataSuccess = false;
                            }

                            // Read and process are kept apart, so a failure while processing is
                            // logged differently from a failure while reading.
                            if (readDataSuccess)
                            {
                                try
                                {
                                    msg.Process();
                                }
                                catch (Exception ex)
                                {
                                    Debug.LogErrorFormat("Could not process message messageType={0}", responseHeader.MessageResponseType);
                                    Debug.LogException(ex);
                                }
                            }
                        }
                        else
                        {
                            Debug.LogErrorFormat("Could not found message handler for messageType={0}", responseHeader.MessageResponseType);
                        }
                        break;
                    case SGSFResponseHeader.HeaderType.RequestResponse:
                        // A reply whose ResponseId is no longer registered, because it was already
                        // removed or never added, is only logged.
                        if (RequestManager.ContainsKey(responseHeader.ResponseId))
                        {
                            try
                            {
                                var reqUnit = RequestManager[responseHeader.ResponseId];
                                // The unit receives the whole payload object, not just the body,
                                // and removal is left to the next ProcessRequests pass.
                                reqUnit.OnCompleted(data);

                            }
                            catch (Exception e)
                            {
                                Debug.LogErrorFormat("Could not read the data of requestType={0}, id={1}", responseHeader.ResponseType, responseHeader.ResponseId);
                                Debug.LogException(e);
                            }

                        }
                        else
                        {
                            Debug.LogErrorFormat("Could not found request handler for requestType={0}", responseHeader.ResponseType);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Invalid header response from server!");
                Debug.LogException(ex);
            }
        }

        /// <summary>
        /// Null units and units whose Id is already present are ignored, so the first unit
        /// registered under an Id keeps it.
        /// </summary>
        private void AddRequest(SGSFRequestUnit unit)
        {
            if (unit == null)
                return;

            if (RequestManager.ContainsKey(unit.Id))
                return;

            RequestManager.Add(unit.Id, unit);
        }

        #endregion
    }
}
