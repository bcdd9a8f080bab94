/*
 * Connects a game client to a UNET battle server, and on the server spawns each client's chosen
 * vehicle with that player's data. Awake builds spawnPrefabs from the character config. On a
 * client, Start reads the host and port from the joined game room and starts the client. Spawning
 * is a two-step exchange on the Prefab message type: OnServerAddPlayer asks the client for its
 * data, OnRequestPrefab replies with its properties, chips and reconnect data, and
 * OnResponsePrefab writes these onto the chosen prefab before the base class spawns it. On a drop
 * the client saves its last stats in SGPlayersManager's reconnect data, so a retried connection
 * sends them back.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class OverloadUnet : NetworkManager
{
    /// <summary>
    /// Per-player values filled in Start and read by OnRequestPrefab. They are hidden in the
    /// Inspector because they are set at run time.
    /// </summary>
    [HideInInspector]
    public short playerPrefabIndex;
    [HideInInspector]
    public byte team;
    [HideInInspector]
    public byte slotId;
    [HideInInspector]
    public string uid;
    [HideInInspector]
    public string playerSkill;
    [HideInInspector]
    public ushort idSkillSupport = 1;
    [HideInInspector]
    public int skinId = 1;

    /// <summary>
    /// Every prefab in the online vehicles folder, loaded in Awake and used only to look up prefabs
    /// by name.
    /// </summary>
    GameObject[] listCarPrefab;
    private void Awake()
    {
        // The list is rebuilt so its order follows the config records, because OnResponsePrefab
        // indexes it with the prefabIndex a client sends.
        this.spawnPrefabs.Clear();
        listCarPrefab = Resources.LoadAll<GameObject>("Prefabs/Online/Vehicles/");

        // Each record adds at most one prefab. A record with no matching name adds nothing, so
        // every later record lands one index lower.
        for (int i = 0; i < SGConfigManager.configCharacter.Records.Count; i++)
        {
            string nameCarPlayer = SGConfigManager.configCharacter.Records[i].carPlayerPrefab;
            // A record naming "CarA_Offline" is looked up as "CarA_Online".
            nameCarPlayer = nameCarPlayer.Replace("Offline", "Online");

            for (int j = 0; j < listCarPrefab.Length; j++)
            {
                if (listCarPrefab[j].name == nameCarPlayer)
                {
                    this.spawnPrefabs.Add(listCarPrefab[j]);
                    // The loop stops at the first match, so a name that appears twice in the
                    // folder is added only once per record.
                    break;
                }
            }
        }
    }

    void Start()
    {
        // The dedicated server scene never starts a client.
        if (SceneManager.GetActiveScene().name == "scene_server_only") return;

        if (OverloadSFS.Instance != null && OverloadSFS.Instance.SFS != null)
        {
            // A zero UnetId is treated as invalid, so the client returns to login instead of
            // connecting.
            if (SGPlayersManager.Instance.PlayerMe.UnetId == 0)
            {
                Debug.LogError("unetID == 0??? => force back to login scene");
                OverloadSFS.Instance.ForceBackToLogin();
                return;
            }
            // The room variables replace the stored host and port only when the room has them;
            // otherwise the values already in OverloadSFS are used.
            if (OverloadSFS.Instance.SFS.LastJoinedRoom != null && OverloadSFS.Instance.SFS.LastJoinedRoom.IsGame)
            {
                if(OverloadSFS.Instance.SFS.LastJoinedRoom.ContainsVariable("port"))
                    OverloadSFS.uServerPort = OverloadSFS.Instance.SFS.LastJoinedRoom.GetVariable("port").GetIntValue();
                if(OverloadSFS.Instance.SFS.LastJoinedRoom.ContainsVariable("host"))
                    OverloadSFS.uServerHost = OverloadSFS.Instance.SFS.LastJoinedRoom.GetVariable("host").GetStringValue();
            }
            networkPort = OverloadSFS.uServerPort;
            networkAddress = OverloadSFS.uServerHost;
            playerPrefabIndex = OverloadSFS.playerPrefabIndex;
            uid = SGPlayersManager.Instance.PlayerMe.UserId;
            team = SGPlayersManager.Instance.PlayerMe.Team;
            slotId = SGPlayersManager.Instance.PlayerMe.SlotId;
            skinId = PrepareBattleUI.skinId;
            // The skill is picked from the list by selectedTableSkill. If the list is empty,
            // playerSkill keeps its earlier value, which is null at first.
            if (SGPlayersManager.Instance.PlayerMe.ListPlayerSkills.Count > 0)
            {
                int tableSkillID = SGPlayersManager.Instance.PlayerMe.selectedTableSkill;
                playerSkill = SGPlayersManager.Instance.PlayerMe.ListPlayerSkills[tableSkillID];
            }
            // The client is started only after every field is set, because OnRequestPrefab reads
            // them once the server asks.
            StartClient();
        }
    }

    /// <summary>
    /// Server side of the exchange: nothing is spawned yet. The client only gets a Prefab message
    /// with the controller id, and spawning waits for its reply in OnResponsePrefab.
    /// </summary>
    public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
    {
        MsgTypes.PlayerPrefabMsg msg = new MsgTypes.PlayerPrefabMsg();
        msg.controllerID = playerControllerId;
        NetworkServer.SendToClient(conn.connectionId, (short)MsgTypes.customMsgType.Prefab, msg);
    }

    #region NetworkServer

    public override void OnStartServer()
    {
        // The server handler is registered before the server starts, so the first client reply is
        // never missed.
        NetworkServer.RegisterHandler((short)MsgTypes.customMsgType.Prefab, OnResponsePrefab);
        base.OnStartServer();
        Debug.Log("===================================\n" +
                  "          SERVER IS RUNNING\n" +
                  "===================================");
    }

    public override void OnStopHost()
    {
        base.OnStopHost();
        // The shared player list is emptied so the next host session starts without stale entries.
        SGPlayersManager.Instance.unetPlayers.Clear();
    }

    #endregion

    #region NetworkClient
    public override void OnClientConnect(NetworkConnection conn)
    {
        // The handler is registered before base.OnClientConnect, which can add a player and so
        // trigger the server's Prefab message.
        client.RegisterHandler((short)MsgTypes.customMsgType.Prefab, OnRequestPrefab);
        base.OnClientConnect(conn);
    }

    /// <summary>
    /// Client side: the controller id is echoed back so that the server adds the same controller,
    /// and the rest is filled from this object and from manager state.
    /// </summary>
    void OnRequestPrefab(NetworkMessage netMsg)
    {
        MsgTypes.PlayerPrefabMsg msg = new MsgTypes.PlayerPrefabMsg();

        msg.controllerID = netMsg.ReadMessage<MsgTypes.PlayerPrefabMsg>().controllerID;
        msg.playerProps = new PlayerPrefabProperties() { };
        msg.playerProps.prefabIndex = playerPrefabIndex;
        msg.playerProps.unetId = SGPlayersManager.Instance.PlayerMe.UnetId;
        msg.playerProps.uid = uid;
        msg.playerProps.team = team;
        msg.playerProps.slotId = slotId;
        msg.playerProps.nickname = SGPlayersManager.Instance.PlayerMe != null ? SGPlayersManager.Instance.PlayerMe.Nickname : string.Empty;
        msg.playerProps.idSkillSupport = (ushort)SkillListComp.idSkillChosen;
        msg.playerProps.skinId = PrepareBattleUI.skinId;
        msg.playerProps.playerSkill = playerSkill;
        // After a fresh start the reconnect data holds default values. After a drop it holds what
        // OnClientDisconnect saved.
        msg.playerReconnectData = new PlayerReconnectData() { };
        msg.playerReconnectData.countKilled = SGPlayersManager.Instance.reConnectData.countKilled;
        msg.playerReconnectData.countDead = SGPlayersManager.Instance.reConnectData.countDead;
        msg.playerReconnectData.countAssist = SGPlayersManager.Instance.reConnectData.countAssist;
        msg.playerReconnectData.timeStart = SGPlayersManager.Instance.reConnectData.timeStart;
        msg.playerReconnectData.currentHP = SGPlayersManager.Instance.reConnectData.currentHP;
        msg.playerReconnectData.maxHP = SGPlayersManager.Instance.reConnectData.maxHP;

        msg.playerReconnectData.pos = SGPlayersManager.Instance.reConnectData.pos;
        msg.playerReconnectData.rot = SGPlayersManager.Instance.reConnectData.rot;

        // Chips are sent only for the car whose key is playerPrefabIndex. Otherwise arrCarChip
        // stays null.
        if (SGPlayersManager.Instance.PlayerMe != null &&
            SGPlayersManager.Instance.PlayerMe.CarChip.listCarChip.ContainsKey(playerPrefabIndex))
        {
            var carChip = SGPlayersManager.Instance.PlayerMe.CarChip.listCarChip[playerPrefabIndex];
            // The array holds the three dictionaries in the order body, weapon, specific, sharing
            // one index. With 2 body chips, 1 weapon chip and 0 specific chips, entries 0–1 are
            // body and entry 2 is weapon.
            msg.playerProps.arrCarChip = new CarChipPlayerPrefab[carChip.dictBodyChip.Count + carChip.dictWeaponChip.Count + carChip.dictSpecificChip.Count];
            int idx = 0;
            foreach (var chip in carChip.dictBodyChip)
            {
                msg.playerProps.arrCarChip[idx].chipID = chip.Key;
                msg.playerProps.arrCarChip[idx].chipLevel = chip.Value;
                idx++;
            }

            foreach (var chip in carChip.dictWeaponChip)
            {
                msg.playerProps.arrCarChip[idx].chipID = chip.Key;
                msg.playerProps.arrCarChip[idx].chipLevel = chip.Value;
                idx++;
            }

            foreach (var chip in carChip.dictSpecificChip)
            {
                msg.playerProps.arrCarChip[idx].chipID = chip.Key;
                msg.playerProps.arrCarChip[idx].chipLevel = chip.Value;
                idx++;
            }
        }

        // The reply uses the same message type as the request. The server and the client each
        // register their own handler for it.
        client.Send((short)MsgTypes.customMsgType.Prefab, msg);
    }

    /// <summary>
    /// The prefabIndex must match the order that Awake built on the server.
    /// </summary>
    void OnResponsePrefab(NetworkMessage netMsg)
    {
        MsgTypes.PlayerPrefabMsg msg = netMsg.ReadMessage<MsgTypes.PlayerPrefabMsg>();
        // playerPrefab is one shared field. It is set here and then spawned by
        // base.OnServerAddPlayer in the same call, so each response spawns its own car.
        playerPrefab = spawnPrefabs[msg.playerProps.prefabIndex];

        // numReady is counted for every response, even when the prefab has no
        // PlayerControllerNetwork and nothing is spawned.
        MainGameObserver.Instance.numReady++;
		
        // Values are written onto the prefab's component, and the spawned copy takes them from it.
        PlayerControllerNetwork pNet = playerPrefab.GetComponent<PlayerControllerNetwork>();
        if (pNet != null)
        {
            pNet.NetworkidxPlayerPrefab = msg.playerProps.prefabIndex;
            pNet.uid = msg.playerProps.uid;
            pNet.NetworkunetId = msg.playerProps.unetId;
            pNet.Networkteam = msg.playerProps.team;
            pNet.NetworkslotId = msg.playerProps.slotId;
            pNet.NetworknickName = msg.playerProps.nickname;
            pNet.NetworkidSkillSupport = msg.playerProps.idSkillSupport;
            pNet.NetworkskinId = msg.playerProps.skinId;
            pNet.NetworkstrSkills = msg.playerProps.playerSkill;
            // The string is cleared first because the prefab is shared, so the previous player's
            // chips would otherwise remain.
            pNet.NetworkstrCarChips = string.Empty;
            if (msg.playerProps.arrCarChip != null)
            {
                for (int i = 0; i < msg.playerProps.arrCarChip.Length; i++)
                {
                    // Appends "id:level;" for each chip, so chips (5,2) and (7,1) give "5:2;7:1;".
                    pNet.NetworkstrCarChips = pNet.strCarChips + string.Format("{0}:{1};", msg.playerProps.arrCarChip[i].chipID, msg.playerProps.arrCarChip[i].chipLevel);
                }
            }
            pNet.NetworkcountKilled = msg.playerReconnectData.countKilled;
            pNet.NetworkcountDead = msg.playerReconnectData.countDead;
            pNet.NetworkcountAssist = msg.playerReconnectData.countAssist;
            pNet.timeStart = msg.playerReconnectData.timeStart;
            pNet.NetworkreconnectCurrentHP = msg.playerReconnectData.currentHP == 0 ? (short)0 : msg.playerReconnectData.currentHP;
            pNet.NetworkreconnectMaxHP = msg.playerReconnectData.maxHP == 0 ? (short)0 : msg.playerReconnectData.maxHP;

            if(msg.playerReconnectData.pos != Vector3.zero)
            {
                pNet.NetworkreconnectPos = msg.playerReconnectData.pos;
            }
            else pNet.NetworkreconnectPos = Vector3.zero;

            if (msg.playerReconnectData.rot != Vector3.zero)
            {
                pNet.NetworkreconnectRot = msg.playerReconnectData.rot;
            }
            else pNet.NetworkreconnectRot = Vector3.zero;

            // Every spawn starts at 1000 current and max HP. The saved HP is passed separately in
            // the reconnect fields.
            pNet.NetworkcurrentHP = pNet.NetworkmaxHP = 1000;

            // Spawns the configured playerPrefab for this connection under the controller id the
            // client echoed.
            base.OnServerAddPlayer(netMsg.conn, msg.controllerID);
        }
    }

    public override void OnClientDisconnect(NetworkConnection conn)
    {
        base.OnClientDisconnect(conn);

        // Stats are saved only if a player object exists. The saved position is lifted 3 units on
        // y.
        if (SGPlayersManager.Instance.PlayerMe.pNet != null)
        {
            SGPlayersManager.Instance.reConnectData.countKilled = SGPlayersManager.Instance.PlayerMe.pNet.countKilled;
            SGPlayersManager.Instance.reConnectData.countDead = SGPlayersManager.Instance.PlayerMe.pNet.countDead;
            SGPlayersManager.Instance.reConnectData.countAssist = SGPlayersManager.Instance.PlayerMe.pNet.countAssist;
            SGPlayersManager.Instance.reConnectData.timeStart = SGPlayersManager.Instance.PlayerMe.pNet.timeStart;
            SGPlayersManager.Instance.reConnectData.currentHP = SGPlayersManager.Instance.PlayerMe.pNet.currentHP;
            SGPlayersManager.Instance.reConnectData.maxHP = SGPlayersManager.Instance.PlayerMe.pNet.maxHP;
            SGPlayersManager.Instance.reConnectData.pos = SGPlayersManager.Instance.PlayerMe.pNet.transform.position + new Vector3(0f, 3f, 0f);
            SGPlayersManager.Instance.reConnectData.rot = SGPlayersManager.Instance.PlayerMe.pNet.transform.rotation.eulerAngles;
        }
        // The Retry/Cancel dialog is shown only when a UIManager exists.
        if (UISingleton<UIManager>.Instance != null)
        {
            UIManager.HideLoading();
            UIManager.ShowMessage("Could not connect to server!", "ERROR", MessageBox.Buttons.RetryCancel, (MessageBox.DialogResult call)=> {
                if (call == MessageBox.DialogResult.Retry)
                {
                    if (OverloadSFS.Instance != null)
                    {
                        // Retry gives up when SmartFox is disconnected or the last room reports no
                        // spectators. In that case the player is sent to the garage after an error
                        // message; otherwise the client is started again.
                        if (!OverloadSFS.Instance.SFS.IsConnected || OverloadSFS.Instance.SFS.LastJoinedRoom.SpectatorCount <= 0) {
                            UIManager.ShowMessage("Network Error!", (MessageBox.DialogResult cb) =>
                            {
                                // Leaves the room, clears the players, resets the reconnect data
                                // so the next match starts from zero, and loads the garage.
                                OverloadSFS.Instance.LeaveLastJoinedRoom();
                                SGPlayersManager.Instance.unetPlayers.Clear();
                                SGPlayersManager.Instance.reConnectData = new PlayerReconnectData();
                                SGSceneManager.LoadLevel("scene_garage");
                                return true;
                            });
                            return true;
                        }
                    }
                    UIManager.ShowLoading();
                    StartClient();
                }
                else if (call == MessageBox.DialogResult.Cancel)
                {
                    // Cancel does the same cleanup as a failed retry.
                    OverloadSFS.Instance.LeaveLastJoinedRoom();
                    SGPlayersManager.Instance.unetPlayers.Clear();
                    SGPlayersManager.Instance.reConnectData = new PlayerReconnectData();
                    SGSceneManager.LoadLevel("scene_garage");
                }
                return true;
            });
        }
    }

    public override void OnServerError(NetworkConnection conn, int errorCode)
    {
        base.OnServerError(conn, errorCode);
        // Okie returns before the disconnect. Every other code, known or not, logs the connection
        // id and drops that connection.
        switch ((MsgTypes.ErrorMsgCode)errorCode)
        {
            case MsgTypes.ErrorMsgCode.Okie:
                return;
            case MsgTypes.ErrorMsgCode.NoResources:
                Debug.LogErrorFormat("NoResources OnServerError {0}", conn.connectionId);
                break;
            case MsgTypes.ErrorMsgCode.WrongConnection:
                Debug.LogErrorFormat("WrongConnection OnServerError {0}", conn.connectionId);
                break;
            default:
                Debug.LogErrorFormat("Something went wrong OnServerError {0}", conn.connectionId);
                break;
        }
        conn.Disconnect();
    }

    #endregion
}
