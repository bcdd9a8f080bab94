// The host's part of an online match. There is no dedicated match server process here: when the
// game's client (OverloadUnet in an online map scene) connects to the room's UNet port and nothing
// listens there, NetworkClient.OnNoServer calls StartMatchServer, which runs the game's own server
// code on the room the client is in: SFSUnetConnector's room join (the map's pieces, the game mode,
// the room variables gameTime/quitTime/teamNoBalance, then NetworkManager.StartServer on that port)
// and its getConfigs reply handler. The connector stays in the match scene, inactive (its Awake sets
// up a headless server's frame rate). The client then connects as the host's local client, so its
// match scene is also the match's server (host mode); the server's SmartFox part (getConfigs, the
// REWARD_MATCH message) goes over the client's own connection. A match's clock waits for two ready
// players: the host attaches a stand-in second player (MatchGuest), a UNet client that answers the
// server's prefab request as the game's client does and keeps its car alive with the heartbeat.
using System.Collections;
using System.Linq;
using System.Reflection;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.Networking;

namespace Example
{
    public static class MatchHost
    {
        /// <summary>Whether a match server started here gets the stand-in second player.</summary>
        public static bool SecondPlayer = true;

        public static void Install()
        {
            NetworkClient.OnNoServer = StartMatchServer;
        }

        static void StartMatchServer(string address, int port)
        {
            Room room = OverloadSFS.Instance != null && OverloadSFS.Instance.SFS != null ? OverloadSFS.Instance.SFS.LastJoinedRoom : null;
            if (room == null || !room.IsGame || NetworkManager.singleton == null) return;
            GameObject go = new GameObject("SFSUnetConnector");
            go.SetActive(false);
            SFSUnetConnector connector = go.AddComponent<SFSUnetConnector>();
            connector.manager = NetworkManager.singleton;
            connector.manager.networkPort = port;
            Call(connector, "OnRoomJoin", new SFSEvent(SFSEvent.ROOM_JOIN, new Hashtable { { "room", room } }));
            // The match's balancing tables (capture-point timings, item and gun properties), as the
            // connector asks for them: its reply handler fills them when the answer comes.
            SmartFox sfs = OverloadSFS.Instance.SFS;
            EventListenerDelegate onReply = null;
            onReply = e =>
            {
                if ((string)e.Params["cmd"] != "getConfigs") return;
                sfs.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE, onReply);
                if (connector != null) Call(connector, "OnExtensionResponse", e);
            };
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, onReply);
            SFSObject ask = new SFSObject();
            ask.PutBool("isUnityServer", true);
            sfs.Send(new ExtensionRequest("getConfigs", ask));
            if (SecondPlayer && NetworkServer.active) MatchGuest.Join(port, room);
        }

        static void Call(SFSUnetConnector connector, string method, BaseEvent e)
        {
            typeof(SFSUnetConnector).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(connector, new object[] { e });
        }
    }

    /// <summary>
    /// The stand-in second player of a match: a UNet client of the host's (bytes only, as a player in
    /// another process). It is the other user of the room when there is one (its uid, team and seat),
    /// else "stand-in" on the other team. It answers the prefab request, gives each new car its max HP,
    /// keeps its car alive, and respawns it after a death; hits between it and the player and the capture zone's triggers,
    /// which physics would deliver, are typed or called (TakeHit, HitPlayer, EnterCapturePoint,
    /// PlayerEntersCapturePoint).
    /// </summary>
    public class MatchGuest : MonoBehaviour
    {
        public string uid;
        public byte team;
        public byte slotId;
        public uint unetId;
        public short carIndex;
        /// <summary>The netId of its car (the server's Owner message), 0 before.</summary>
        public uint carNetId;

        NetworkClient client;

        public static MatchGuest Join(int port, Room room)
        {
            PlayerMeModel me = SGPlayersManager.Instance.PlayerMe;
            User other = room.PlayerList.FirstOrDefault(u => !u.IsItMe);
            MatchGuest guest = new GameObject("MatchGuest").AddComponent<MatchGuest>();
            guest.uid = other != null ? other.Name : "stand-in";
            guest.slotId = (byte)(me.SlotId ^ 1);
            ISFSArray seats = room.ContainsVariable("listPlayerInRoom") ? room.GetVariable("listPlayerInRoom").GetSFSArrayValue() : null;
            for (int i = 0; seats != null && i < seats.Size(); i++)
                if (seats.GetSFSObject(i).GetUtfString("uid") == guest.uid) guest.slotId = seats.GetSFSObject(i).GetByte("slot");
            guest.team = other != null && other.ContainsVariable("team") ? (byte)other.GetVariable("team").GetIntValue() : (byte)(1 - me.Team);
            guest.carIndex = (short)(other != null && other.ContainsVariable("car_chosen") ? other.GetVariable("car_chosen").GetIntValue() : 0);
            StandInServer.SfsServer server = StandInServer.SfsServer.Find(9933);
            guest.unetId = server != null && server.Profiles.TryGetValue(guest.uid, out StandInServer.Profile p) ? (uint)p.UnetId : 100000u + (uint)port;
            guest.Connect(port);
            return guest;
        }

        void Connect(int port)
        {
            client = new NetworkClient();
            client.RegisterHandler(MsgType.Connect, msg =>
            {
                ClientScene.Ready(msg.conn);
                ClientScene.AddPlayer(msg.conn, 0);
            });
            client.RegisterHandler(MsgType.Owner, msg =>
            {
                carNetId = msg.reader.ReadNetworkId().Value;
                SendMaxHP();
            });
            client.RegisterHandler((short)MsgTypes.customMsgType.Prefab, OnRequestPrefab);
            client.Connect("127.0.0.1", port);
            InvokeRepeating("SendHeartBeat", 0.1f, 0.5f);
        }

        // The game's client answer (OverloadUnet.OnRequestPrefab): its car, seat and name.
        void OnRequestPrefab(NetworkMessage netMsg)
        {
            MsgTypes.PlayerPrefabMsg msg = new MsgTypes.PlayerPrefabMsg();
            msg.controllerID = netMsg.ReadMessage<MsgTypes.PlayerPrefabMsg>().controllerID;
            msg.playerProps = new PlayerPrefabProperties { prefabIndex = carIndex, unetId = unetId, uid = uid, team = team, slotId = slotId,
                nickname = uid, idSkillSupport = 1, skinId = 1, playerSkill = string.Empty };
            msg.playerReconnectData = new PlayerReconnectData();
            client.Send((short)MsgTypes.customMsgType.Prefab, msg);
        }

        // PlayerControllerNetwork's CmdUpdateHP: a new car starts with its max HP (configStats), as the game's client sends it.
        void SendMaxHP()
        {
            SendCommand(-454568734, w => w.WritePackedUInt32((uint)SGConfigManager.configStats.GetStatsById(carIndex).maxHP));
        }

        // PlayerControllerNetwork's CmdUpdateHeartBeat: the server drops a car silent for 3 seconds.
        void SendHeartBeat()
        {
            if (carNetId != 0 && client.isConnected) SendCommand(-1595207710, w => { });
        }

        // A command of PlayerControllerNetwork on its car: hash, netId, then the arguments.
        void SendCommand(int cmdHash, System.Action<NetworkWriter> args)
        {
            NetworkWriter writer = new NetworkWriter();
            writer.StartMessage(MsgType.Command);
            writer.WritePackedUInt32(unchecked((uint)cmdHash));
            writer.Write(new NetworkInstanceId(carNetId));
            args(writer);
            writer.FinishMessage();
            client.SendWriter(writer, 0);
        }

        /// <summary>
        /// Its car is hit by the player: its client reports the damage (CmdSendDamage with the
        /// player's unetId as the last hitter), as the game's client does for its own car.
        /// </summary>
        public void TakeHit(int damage)
        {
            uint by = SGPlayersManager.Instance.PlayerMe.UnetId;
            SendCommand(1580274216, w => { w.WritePackedUInt32((uint)damage); w.WritePackedUInt32(by); });
        }

        /// <summary>Its car hits the player's: the player's client reports the damage it took.</summary>
        public void HitPlayer(int damage)
        {
            PlayerControllerNetwork.playerMeObject.CallCmdSendDamage((short)damage, unetId);
        }

        /// <summary>Its client aims its car's main gun at the car of targetId, 0 for none (CmdUpdateTargetId).</summary>
        public void Target(uint targetId)
        {
            SendCommand(-499859706, w => w.WritePackedUInt32(targetId));
        }

        /// <summary>Its client uses its car's special skill on the car of targetId (CmdUseSpecialSkill).</summary>
        public void UseSpecialSkill(uint targetId)
        {
            SendCommand(-1400988210, w => w.WritePackedUInt32(targetId));
        }

        /// <summary>Its car drives into the capture point's zone (the trigger the physics engine would send).</summary>
        public void EnterCapturePoint()
        {
            CaptureThePoint.Instance.SendMessage("OnTriggerEnter", Car.carProps.refColliders);
        }

        /// <summary>The player's car drives into the capture point's zone.</summary>
        public void PlayerEntersCapturePoint()
        {
            CaptureThePoint.Instance.SendMessage("OnTriggerEnter", PlayerControllerNetwork.playerMeObject.carProps.refColliders);
        }

        // A dead car is replaced after GameLogic.TimeRespawn (CmdRespawnPlayer), as the game's client does.
        void Update()
        {
            PlayerControllerNetwork car = Car;
            if (car == null || !car.carProps.IsDie || IsInvoking("Respawn")) return;
            respawnFor = carNetId;
            Invoke("Respawn", GameLogic.TimeRespawn);
        }

        uint respawnFor;

        void Respawn()
        {
            PlayerControllerNetwork car = Car;
            if (car == null || carNetId != respawnFor) return;
            PlayerPrefabProperties props = new PlayerPrefabProperties { prefabIndex = carIndex, unetId = unetId, team = team, slotId = slotId,
                nickname = uid, idSkillSupport = 1, skinId = 1, countKilled = car.countKilled, countDead = car.countDead, countAssist = car.countAssist,
                maxKillStreak = car.maxKillStreak, playerSkill = string.Empty, playerChip = string.Empty };
            SendCommand(1863999352, w => Unity.GeneratedNetworkCode._WritePlayerPrefabProperties_None(w, props));
        }

        /// <summary>Its car on the server (the host's object), or null.</summary>
        public PlayerControllerNetwork Car
        {
            get { GameObject car = carNetId == 0 ? null : NetworkServer.FindLocalObject(new NetworkInstanceId(carNetId)); return car != null ? car.GetComponent<PlayerControllerNetwork>() : null; }
        }

        void OnDestroy()
        {
            client?.Shutdown();
        }
    }
}
