/*
 * Runs the garage menu scene in one of two modes. With no live SmartFox connection and no player
 * record, it sets up offline practice and hides the online controls. Otherwise it hooks the server
 * event handlers, joins "The Lobby", and waits frame by frame until that join is confirmed. It
 * then requests the custom room list and starts a keepalive ping. Server events are routed by room
 * group id to the quick play, custom room, room list and prepare-battle panels, while player
 * property events keep the coin, gem, level and EXP labels current. The static lastRoomId lets a
 * relogin rejoin the game room the player was in.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GarageSceneController : ManualSingletonMono<GarageSceneController>
{
    [Header("UIs")]
    public GameObject mainGarageUI;
    public GameObject gameModeUI;
    public GameObject playerInfoUI;
    public GameObject menuUI;
    public GameObject menus;
    /// <summary>
    /// Only the entry whose index is passed to SetActiveBackButton stays active. The indices come
    /// from BackButton constants such as BackButton.Menu or BackButton.PlayMode.
    /// </summary>
    public GameObject[] BackButtons;
    public GameObject canvasGroupObj;
    public GameObject modelGarage;
    public GameObject inviteListUI;
    public GameObject btnInviteSelected;
    public GameObject characterList;
    public GameObject btnMenu;
    public GameObject btnExitOffline;
    public GameObject btnPlay;
    public GameObject btnChatSelected;
    public GameObject chatLobbyUI;
    public GameObject notiChatLobby;
    public GameObject playerProperties;
    public GameObject btnChat;
    public GameObject btnInvite;
    /// <summary>
    /// Each of these is hidden in offline mode, alongside the chat, invite and player property
    /// controls.
    /// </summary>
    public GameObject[] listTopToggle;

    [Header("Camera")]
    public Camera cameraOrbit;
    public Camera cameraUI;

    [Header("UI Components")]
    public QuickPlayUI quickPlayUI;
    public ListCustomRoomUI listCustomRoomUI;
    public CreateRoomUI createRoomUI;
    public CustomLobbyHandler customRoomUI;
    public PrepareBattleUI prepareBattleUI;
    public CarListComp carListComp;
    public PlayerPropComp playerPropComp;
    public ChipListUI chipMenuUI;
    public SkillTreeUI skillUI;

    [HideInInspector]
    public InvitationController invitation;

    [Header("Texts")]
    public Text lbPlayerName;
    public Text lbTimeCountUp;
    public Text lbNumInvitation;
    public Text lbCountPlayers;
    public Text lbPopupInvitation;
    public Text lbGameMode;
    public Text lbChatLobbyContent;
    public Text lbOffline;
    public Image iconChat;
    public Image iconInvite;
    public InputField inputChatLobby;
    public Scrollbar bar;
    public Animator animIconInvitation;
    public Animator animPopup;

    [HideInInspector]
    public bool isPlayingPractice;

    private SmartFox sfs;

    /// <summary>
    /// Keyed by invitation id. Its Count drives both the badge in UpdateNumInviteList and the popup
    /// text in HandleOnNewInvitation.
    /// </summary>
    public Dictionary<int, CWInvitation> dictInvitations = new Dictionary<int, CWInvitation>();
    /// <summary>
    /// Start's coroutine loops until this becomes true. OnRoomJoin sets it for a room in the
    /// "lobby" group, and OnRoomJoinError sets it when the lobby is already known.
    /// </summary>
    private bool isJoinedLobbyRoom = false;
    /// <summary>
    /// Set only in Start's offline branch. OnClickedButtonPlay and OnApplicationPause branch on it.
    /// </summary>
    private bool isOfflineMode = false;
    [HideInInspector]
    public GameMode currentGameMode = GameMode.None;

    /// <summary>
    /// Whole seconds counted by InvokeTimeCountUp and formatted there as mm:ss.
    /// </summary>
    private int curTimeCountUp = 0;
    /// <summary>
    /// Holds every lobby chat line received while no room panel is open. The label text is
    /// reassigned from the whole buffer on each message.
    /// </summary>
    private StringBuilder sbChatLobby = new StringBuilder();

    /// <summary>
    /// Copied from OverloadSFS.isRelogin in Start. The lobby branch of OnRoomJoin reads it to
    /// decide whether to send a rejoinRoom request.
    /// </summary>
    private bool isReConnect = false;
    // The game room joined last, kept across scenes for a rejoin after a lost connection.
    private static int lastRoomId = -1;

    /// <summary>
    /// Runs as a coroutine so it can yield until the lobby join is confirmed. In online mode, the
    /// profile labels, invitation hookup and player count timer are only set up after that wait.
    /// </summary>
    private IEnumerator Start()
    {
        /// offline mode
        if (OverloadSFS.Instance == null || !OverloadSFS.Instance.SFS.IsConnected)
        {
            /// Go back to login scene if`s Online mode. [Back from Garage Scene -> Login Scene -> click Home button]
            if (SGPlayersManager.Instance.PlayerMe != null)
            {
                UIManager.ShowLoading();
                OverloadSFS.Instance.ForceBackToLogin();
            }
            /// Normal offline mode from main menu
            else
            {
                // Offline: only the menu button and the offline label stay visible. The profile,
                // chat, invite, menus and top toggles are hidden.
                playerProperties.SetActive(false);
                btnChat.gameObject.SetActive(false);
                btnInvite.gameObject.SetActive(false);
                btnMenu.SetActive(true);
                btnExitOffline.SetActive(false);
                lbOffline.gameObject.SetActive(true);
                menus.SetActive(false);
                for (int i = 0; i < listTopToggle.Length; i++)
                {
                    listTopToggle[i].SetActive(false);
                }
                // With this flag set, OnClickedButtonPlay skips the game mode picker and opens the
                // prepare battle panel directly.
                isOfflineMode = true;
                currentGameMode = GameMode.Practice;
            }
        }
        else
        {
            sfs = OverloadSFS.Instance.SFS;

            // Handlers must be attached before the JoinRoomRequest below. Otherwise the ROOM_JOIN
            // reply that ends the wait loop could arrive unheard.
            SubscribeDelegates(false);

            // Join to the room first (back after a lost connection, the lobby join rejoins the last room).
            isReConnect = OverloadSFS.isRelogin;
            // Cleared right after reading, so a later load of this scene without a relogin does
            // not try to rejoin again.
            OverloadSFS.isRelogin = false;
            // Reset before sending, so the loop below ends only on this join's reply.
            isJoinedLobbyRoom = false;
            sfs.Send(new JoinRoomRequest("The Lobby"));
            // There is no timeout. The loop ends only when OnRoomJoin or OnRoomJoinError sets
            // isJoinedLobbyRoom.
            while (!isJoinedLobbyRoom)
            {
                yield return null;
            }

            // The reply comes back through OnExtensionResponse under "getCustomRooms", which
            // forwards it to listCustomRoomUI.
            ISFSObject data = new SFSObject();
            ExtensionRequest request = new ExtensionRequest("getCustomRooms", data);
            sfs.Send(request);

            // Calls Ping every 60 seconds, the first call 60 seconds from now.
            InvokeRepeating("Ping", 60, 60);
            
            //********************************* Daily login reward 
            bool hasReward = SGPlayersManager.Instance.PlayerMe.Property.HasReward;

            // The flag is cleared before the dialog opens, so coming back to this scene does not
            // show the reward again.
            if (hasReward)
            {
                SGPlayersManager.Instance.PlayerMe.Property.HasReward = false;
                UIManager.ShowDialog(UIDialogName.ExpUI);
            }
        }
        /// init and add listener to player profile properties.
        if (SGPlayersManager.Instance.sfsUserMe != null || SGPlayersManager.Instance.PlayerMe != null)
        {
            playerPropComp.lbCoin.text = SGPlayersManager.Instance.PlayerMe.Property.Coin + "";
            playerPropComp.lbGem.text = SGPlayersManager.Instance.PlayerMe.Property.Gem + "";
            playerPropComp.lbLevel.text = SGPlayersManager.Instance.PlayerMe.Property.Level + "";
            // ExpChanged also sets the EXP bar and the "current/required" label, not just a
            // number.
            ExpChanged(SGPlayersManager.Instance.PlayerMe.Property.Exp);
            lbPlayerName.text = SGPlayersManager.Instance.PlayerMe.Nickname;
            AddListeners();
            //Check player reward
            if (SGPlayersManager.Instance.PlayerMe.Property.RewardDailyLogin)
            {
            }
        }

        //show invitations
        invitation = GetComponent<InvitationController>();
        if (invitation == null)
        {
            Debug.LogError("Please add InvitationController script to GarageUI");
        }
        else
        {
            // Each new invitation from InvitationController goes to HandleOnNewInvitation, which
            // stores it and refreshes the badge and popup.
            invitation.OnNewInvitation += HandleOnNewInvitation;
        }

        // Refreshes the online count every second, starting one second from now. The label is
        // cleared whenever the connection is down.
        InvokeRepeating("IvkRefreshCountPlayers", 1, 1);
        isPlayingPractice = false;
    }

    /// <summary>
    /// Leaves the lobby while still connected, then detaches server, invitation and property
    /// handlers. A later load of this scene then starts with a fresh lobby join and one set of
    /// handlers.
    /// </summary>
    void OnDisable()
    {
        if (sfs != null && sfs.IsConnected)
        {
            // Leave the Lobby Room            
            Sfs2X.Entities.Room room = sfs.RoomManager.GetRoomByName("The Lobby");
            if (room != null)
            {
                sfs.Send(new LeaveRoomRequest(room));   
            }
        }

        UnsubscribeDelegates();

        if (invitation != null)
        {
            invitation.OnNewInvitation -= HandleOnNewInvitation;
        }

        RemoveListeners();
    }

    /// <summary>
    /// Repeats the removals from OnDisable. Removing a handler that is not attached with -= does
    /// nothing in C#, so running both is harmless.
    /// </summary>
    void OnDestroy()
    {
        RemoveListeners();
    }

    /// <summary>
    /// Must run before the lobby JoinRoomRequest in Start. ROOM_VARIABLES_UPDATE is removed before
    /// being added again, so this instance does not register that handler twice.
    /// </summary>
    void SubscribeDelegates(bool isReconnect)
    {
        OverloadSFS.Instance.OnExtensionResponseListener += OnExtensionResponse;
        OverloadSFS.Instance.SFS.AddEventListener(SFSEvent.ROOM_JOIN, OnRoomJoin);
        OverloadSFS.Instance.SFS.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, OnRoomJoinError);
        OverloadSFS.Instance.SFS.RemoveEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, OnRoomVarsUpdate);
        OverloadSFS.Instance.SFS.AddEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, OnRoomVarsUpdate);
        OverloadSFS.Instance.SFS.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
        OverloadSFS.Instance.SFS.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
        OverloadSFS.Instance.SFS.AddEventListener(SFSEvent.USER_VARIABLES_UPDATE, OnUserVarUpdate);
        OverloadSFS.Instance.SFS.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
    }

    /// <summary>
    /// The null checks let this run during teardown, when the connection singleton or its client
    /// may already be gone.
    /// </summary>
    void UnsubscribeDelegates()
    {
        if (OverloadSFS.Instance != null && OverloadSFS.Instance.SFS != null)
        {
            OverloadSFS.Instance.OnExtensionResponseListener -= OnExtensionResponse;
            OverloadSFS.Instance.SFS.RemoveEventListener(SFSEvent.ROOM_JOIN, OnRoomJoin);
            OverloadSFS.Instance.SFS.RemoveEventListener(SFSEvent.ROOM_JOIN_ERROR, OnRoomJoinError);
            OverloadSFS.Instance.SFS.RemoveEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, OnRoomVarsUpdate);
            OverloadSFS.Instance.SFS.RemoveEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
            OverloadSFS.Instance.SFS.RemoveEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
            OverloadSFS.Instance.SFS.RemoveEventListener(SFSEvent.USER_VARIABLES_UPDATE, OnUserVarUpdate);
            OverloadSFS.Instance.SFS.RemoveEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
        }
    }

    #region UI Actions
    /// <summary>
    /// Update the number of invitations
    /// </summary>
    public void UpdateNumInviteList(bool playAnim = false)
    {
        int count = dictInvitations.Count;

        if (count > 0)
        {
            lbNumInvitation.text = "" + count;
            lbNumInvitation.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            lbNumInvitation.text = "";
            lbNumInvitation.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Count up timer
    /// </summary>
    void InvokeTimeCountUp()
    {
        curTimeCountUp++;
        int minutes = curTimeCountUp / 60;
        string minutesStr = minutes >= 10 ? "" + minutes : "0" + minutes.ToString();
        int seconds = curTimeCountUp % 60;
        string secondsStr = seconds >= 10 ? "" + seconds : "0" + seconds.ToString();
        lbTimeCountUp.text = minutesStr + ":" + secondsStr;
    }

    #endregion

    #region SkullGirls API delegates

    /// <summary>
    /// Handlers attached in AddListeners. Each writes the new value straight into its label.
    /// </summary>
    private void CoinChanged(int _coin)
    {
        playerPropComp.lbCoin.text = _coin + "";
    }

    private void GemChanged(int _gem)
    {
        playerPropComp.lbGem.text = _gem + "";
    }

    /// <summary>
    /// Public because Start calls it directly and the expChanged event calls it on every change.
    /// The target is the next level's record, clamped to the record count, so a player at the top
    /// level is measured against the last record.
    /// </summary>
    public void ExpChanged(int _exp)
    {
        // Example: Level 4 with 10 records gives nextLevel 5. At Level 10 with 10 records, 11 is
        // clamped back to 10.
        int nextLevel = SGPlayersManager.Instance.PlayerMe.Property.Level + 1;
        if (nextLevel > SGConfigManager.configLevel.Records.Count)
        {
            nextLevel = SGConfigManager.configLevel.Records.Count;
        }
        ConfigLevelRecord level = SGConfigManager.configLevel.GetLevelInfo(nextLevel);
        if (level != null)
        {
            // The cast avoids integer division. Exp 150 against expRequired 300 fills the bar to
            // 0.5 and shows "150/300".
            float p = (float)SGPlayersManager.Instance.PlayerMe.Property.Exp / level.expRequired;
            playerPropComp.fillEXP.fillAmount = p;
            playerPropComp.lbExp.text = string.Format("{0}/{1}", _exp, level.expRequired);
        }
    }

    private void LevelChanged(int _level)
    {
        playerPropComp.lbLevel.text = _level.ToString();
    }

    private void LootCommonChanged(int _numLoot)
    {
    }

    private void LootRareChanged(int _numLoot)
    {
    }

    #endregion

    #region SFS Handles

    /// <summary>
    /// Every reply passes through here. "code" is read from the payload before dispatching on cmd,
    /// and 0 means success in each branch below that checks it.
    /// </summary>
    void OnExtensionResponse(BaseEvent evt, string cmd, ISFSObject dt)
    {
        int code = dt.GetInt("code");
        switch (cmd)
        {
            case "createCustomRoom":
                {
                    // Cleared whatever the code, so the create room screen can accept another
                    // request after a failure.
                    createRoomUI.onCreatingRoom = false;
                    if (code != 0)
                    {
                        UIManager.ShowMessage("Oops! Something went wrong", "ERROR");
                    }
                }
                break;

            case "joinCustomRoom":
                {
                    // Only the invite list and room list close here. The room screen itself opens
                    // when the server's ROOM_JOIN event reaches OnRoomJoin and then
                    // OnJoinCustomRoom.
                    if (code == 0)
                    {
                        UpdateNumInviteList();

                        inviteListUI.SetActive(false);
                        listCustomRoomUI.gameObject.SetActive(false);
                    }
                    else
                    {
                        // Codes 102 to 105 each get their own message. Code 98 is only logged, and
                        // any other non-zero code gets the generic error.
                        if (code == 102)
                        {
                            UIManager.ShowMessage("The game has already started!",
                                "Error", (MessageBox.DialogResult call) =>
                                {
                                    // Runs after the message is dismissed, refreshing the badge
                                    // and closing the invite list.
                                    UpdateNumInviteList();
                                    inviteListUI.SetActive(false);
                                    return true;
                                });
                        }
                        else if (code == 103) // Room required password
                        {
                            UIManager.ShowMessage("Room Require Password", "ERROR");
                        }
                        else if (code == 104) // wrong pass
                        {
                            UIManager.ShowMessage("Wrong Pass", "ERROR");
                        }
                        else if (code == 105) // cannot join
                        {
                            UIManager.ShowMessage("Can't join room!", "ERROR");
                        }
                        else if (code == 98) // had joined already the room
                        {
                            Debug.LogError("had joined already this room!");
                        }
                        else
                        {
                            UIManager.ShowMessage("Oops! Something went wrong", "ERROR");
                        }
                    }
                }
                break;

            case "startGameCustomRoom":
            case "changeTeam":
            case "changeMap":
                {
                    // These replies matter only to an open custom room screen. While it is hidden
                    // they are dropped.
                    if (customRoomUI.gameObject.activeSelf)
                        customRoomUI.OnExtensionResponse(evt);
                }
                break;

            case "rejoinRoom":
                {
                    // Code 0 restores the custom room screen. Codes 100 and 101 return to the
                    // garage with the orbit camera on. Any other code shows an error and returns
                    // without reaching HideLoading below.
                    switch (code)
                    {
                        case 100:
                        case 101:
                        case 0:
                            {
                                if (code == 0)
                                {
                                    customRoomUI.gameObject.SetActive(true);
                                    mainGarageUI.SetActive(false);
                                    characterList.SetActive(false);
                                    cameraOrbit.enabled = false;
                                }
                                else
                                {
                                    customRoomUI.gameObject.SetActive(false);
                                    mainGarageUI.SetActive(true);
                                    characterList.SetActive(true);
                                    cameraOrbit.enabled = true;

                                    if (cameraOrbit != null)
                                    {
                                        cameraOrbit.enabled = true;
                                    }
                                }
                            }
                            break;

                        default:
                            UIManager.ShowMessage("Something went wrong during rejoin room", "ERROR");
                            return;
                    }

                    UIManager.HideLoading();
                }
                break;

            case "getCustomRooms":
            case "customRoomAdded":
            case "customRoomRemoved":
                {
                    // All three room list events are forwarded with the same raw event, and the
                    // room list component tells them apart.
                    listCustomRoomUI.OnExtensionResponse(evt);
                }
                break;
            case "quickPlay":
                {
                    // Quick play gets the already-read code and the full payload instead of the
                    // event.
                    quickPlayUI.OnExtensionResponse(code, dt);
                }
                break;
        }
    }

    /// <summary>
    /// Reacts to room variable changes by group. For "quicksolo", nothing happens until gameStarted
    /// is true and a prepareBattle variable exists. While prepareBattle is true, the prepare panel
    /// shows with the server's countdown. Once it turns false, the battle server address is stored
    /// and the map's online scene is loaded. Custom groups are forwarded, and other groups are
    /// ignored.
    /// </summary>
    void OnRoomVarsUpdate(BaseEvent evt)
    {
        Sfs2X.Entities.Room room = (Sfs2X.Entities.Room)evt.Params["room"];
        switch (room.GroupId)
        {
            case "quicksolo":
                {
                    if (room.GetVariable("gameStarted").GetBoolValue())
                    {
                        if (room.ContainsVariable("prepareBattle"))
                        {
                            if (room.GetVariable("prepareBattle").GetBoolValue())
                            {
                                //show prepare battle start
                                prepareBattleUI.gameObject.SetActive(true);
                                prepareBattleUI.CurrentRoom = room;
                                // The server countdown is pushed only when no manual countdown is
                                // running. A manual one, started in OnJoinQuickRoom or
                                // OnJoinCustomRoom, drives the display on its own.
                                if (room.ContainsVariable("timeCountdown") && !prepareBattleUI.isManualCountdown)
                                {
                                    prepareBattleUI.OnTimeCountdown(room.GetVariable("timeCountdown").GetIntValue());
                                }
                            }
                            else if (!prepareBattleUI.isManualCountdown)
                            {
                                // Written to OverloadSFS's static fields before the scene load, so
                                // the values outlive this scene.
                                OverloadSFS.uServerPort = room.GetVariable("port").GetIntValue();
                                OverloadSFS.uServerHost = room.GetVariable("host").GetStringValue();
                                int mapId = room.GetVariable("mapId").GetIntValue();
                                ConfigMapRecord info = SGConfigManager.configMaps.GetMapByID(mapId);
                                // The scene loads only when the map id is found in the map config.
                                // An unknown id leaves the player in the garage with no message.
                                if (info != null)
                                {
                                    OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.START_GAME.ToString(), OverloadAnalytics.Param.StartGame.PLAY_MODE.ToString(), "QUICK_PLAY");
                                    SGSceneManager.LoadLevel(info.sceneNameOnline);
                                }
                            }
                        }
                    }
                }
                break;

            case "customsolo":
            case "customteam":
            case "customteamcapture":
                {
                    customRoomUI.OnRoomVarUpdate(evt);
                }
                break;
        }
    }

    /// <summary>
    /// Handles entering a quick play room. If the game has not started, the room goes to the quick
    /// play panel. If it has started, the prepare panel shows: while prepareBattle is true, a
    /// manual countdown starts only when the server's timeCountdown is below 10. For example, 7
    /// triggers it, and 12 leaves the countdown to OnRoomVarsUpdate. Once preparation is over, the
    /// server address is stored and a manual countdown starts.
    /// </summary>
    void OnJoinQuickRoom(Sfs2X.Entities.Room room)
    {
        if (room.GetVariable("gameStarted").GetBoolValue())
        {
            if (room.ContainsVariable("prepareBattle"))
            {
                if (room.GetVariable("prepareBattle").GetBoolValue())
                {
                    //show prepare battle start
                    prepareBattleUI.gameObject.SetActive(true);
                    prepareBattleUI.CurrentRoom = room;

                    if (room.ContainsVariable("timeCountdown"))
                    {
                        int timeCountdown = room.GetVariable("timeCountdown").GetIntValue();
                        if (timeCountdown < 10)
                        {
                            prepareBattleUI.ManualCountDown(GameLogic.TimeManualCountdown);
                        }
                    }
                }
                else
                {
                    OverloadSFS.uServerPort = room.GetVariable("port").GetIntValue();
                    OverloadSFS.uServerHost = room.GetVariable("host").GetStringValue();
                    prepareBattleUI.gameObject.SetActive(true);
                    prepareBattleUI.ManualCountDown(GameLogic.TimeManualCountdown);
                }
            }
        }
        else
        {
            quickPlayUI.curGameRoom = room;
            quickPlayUI.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// A started game stores the battle server address and goes straight to a manual countdown on
    /// the prepare panel. Otherwise the garage, game mode picker and room list are hidden and the
    /// custom room screen is set up for this client's own user.
    /// </summary>
    void OnJoinCustomRoom(Sfs2X.Entities.Room room)
    {
        if (room.GetVariable("gameStarted").GetBoolValue())
        {
            OverloadSFS.uServerPort = room.GetVariable("port").GetIntValue();
            OverloadSFS.uServerHost = room.GetVariable("host").GetStringValue();
            prepareBattleUI.gameObject.SetActive(true);
            prepareBattleUI.ManualCountDown(GameLogic.TimeManualCountdown);
        }
        else
        {
            gameModeUI.SetActive(false);
            mainGarageUI.SetActive(false);
            characterList.SetActive(false);
            cameraOrbit.enabled = false;
            listCustomRoomUI.gameObject.SetActive(false);
            customRoomUI.gameObject.SetActive(true);
            customRoomUI.InitRoom(sfs.MySelf, room);
        }
    }

    void OnRoomJoin(BaseEvent evt)
    {
        // Game room ids are recorded before the switch, so the static lastRoomId always holds the
        // most recent game room, even across scene loads.
        Sfs2X.Entities.Room room = (Room)evt.Params["room"];
        if (room.IsGame) lastRoomId = room.Id;

        switch (room.GroupId)
        {
            case "lobby":
                {
                    isJoinedLobbyRoom = true;

                    // Re-Join Room
                    if (isReConnect)
                    {
                        // Rejoins only when a game room id is recorded and differs from the
                        // lobby's id. Both values are then reset, so at most one rejoin request
                        // goes out per relogin.
                        if (room.Id != lastRoomId && lastRoomId != -1)
                        {
                            ISFSObject data = new SFSObject();
                            data.PutInt("roomId", lastRoomId);
                            ExtensionRequest request = new ExtensionRequest("rejoinRoom", data);
                            sfs.Send(request);

                            isReConnect = false;
                            lastRoomId = -1;
                        }
                        else
                        {
                            // There is no room to rejoin, so the loading overlay is hidden here.
                            UIManager.HideLoading();
                        }
                    }

                    break;
                }

            case "quicksolo":
                {
                    // Map id picks the mode: 0 is team deathmatch, 1 is capture the point, 2 is
                    // solo deathmatch. Other ids, or a missing mapId, leave both mode fields as
                    // they were. The mode is written both here and to MainGameObserver's static
                    // field.
                    if (room.ContainsVariable("mapId"))
                    {
                        int mapId = room.GetVariable("mapId").GetIntValue();
                        switch (mapId)
                        {
                            case 0:
                                currentGameMode = GameMode.TeamDeathMatch;
                                MainGameObserver.gameMode = GameMode.TeamDeathMatch;
                                break;

                            case 1:
                                currentGameMode = GameMode.CaptureThePoint;
                                MainGameObserver.gameMode = GameMode.CaptureThePoint;
                                break;
                            case 2:
                                currentGameMode = GameMode.SoloDeathMatch;
                                MainGameObserver.gameMode = GameMode.SoloDeathMatch;
                                break;
                        }
                    }
                    OnJoinQuickRoom(room);
                    break;
                }

            case "customsolo":
                {
                    // Custom room groups fix the mode by group name instead of by map id.
                    currentGameMode = GameMode.SoloDeathMatch;
                    MainGameObserver.gameMode = GameMode.SoloDeathMatch;
                    OnJoinCustomRoom(room);
                    break;
                }

            case "customteam":
                {
                    currentGameMode = GameMode.TeamDeathMatch;
                    MainGameObserver.gameMode = GameMode.TeamDeathMatch;
                    OnJoinCustomRoom(room);
                    break;
                }
            case "customteamcapture":
                {
                    currentGameMode = GameMode.CaptureThePoint;
                    MainGameObserver.gameMode = GameMode.CaptureThePoint;
                    OnJoinCustomRoom(room);
                    break;
                }
        }
    }

    /// <summary>
    /// Any failed join lands here. If the lobby is not in the client's room list, the player record
    /// is cleared and the login scene loads. If it is, the flag is set so Start's wait loop ends.
    /// The loading overlay is hidden in both cases.
    /// </summary>
    void OnRoomJoinError(BaseEvent evt)
    {
        Sfs2X.Entities.Room lobbyRoom = sfs.RoomManager.GetRoomByName("The Lobby");
        if (lobbyRoom == null)
        {
            if (SGPlayersManager.Instance != null) SGPlayersManager.Instance.ClearPlayerMe();
            SceneManager.LoadScene("scene_login");
        }
        else
        {
            isJoinedLobbyRoom = true;
        }
        UIManager.HideLoading();
    }

    void OnUserEnterRoom(BaseEvent evt)
    {
        // Users entering the lobby are forwarded only while the custom room screen is open. Custom
        // group rooms always forward, and quick play rooms are ignored.
        User user = (User)evt.Params["user"];
        Room room = (Room)evt.Params["room"];

        switch (room.GroupId)
        {
            case "lobby":
                {
                    if (customRoomUI.gameObject.activeSelf)
                        customRoomUI.OnUserEnterLobby(evt);
                }
                break;

            case "quicksolo":
                {

                }
                break;

            case "customsolo":
            case "customteam":
            case "customteamcapture":
                {
                    customRoomUI.OnUserEnterRoom(evt);
                }
                break;
        }
    }

    /// <summary>
    /// For this client's own exit, the recorded game room is cleared so a later relogin does not
    /// rejoin it, and the panel for that room group closes. Other users' exits are forwarded as in
    /// OnUserEnterRoom.
    /// </summary>
    void OnUserExitRoom(BaseEvent evt)
    {
        User user = (User)evt.Params["user"];
        Room room = (Room)evt.Params["room"];

        if (user.IsItMe)
        {
            // Cleared only when the room left is the recorded one, so leaving some other room
            // keeps the rejoin target.
            if (room.Id == lastRoomId) lastRoomId = -1;
            if (sfs.LastJoinedRoom == room)
            {
                sfs.RemoveJoinedRoom(room);
            }
            switch (room.GroupId)
            {
                case "quicksolo":
                    {
                        quickPlayUI.gameObject.SetActive(false);
                        break;
                    }
                case "customsolo":
                case "customteam":
                case "customteamcapture":
                    {
                        customRoomUI.gameObject.SetActive(false);
                        // Leaving a custom room returns to the room list, not to the garage, and
                        // hides the menu button.
                        listCustomRoomUI.gameObject.SetActive(true);
                        lbGameMode.text = string.Empty;
                        btnMenu.SetActive(false);
                        break;
                    }
            }
        }
        else
        {
            switch (room.GroupId)
            {
                case "lobby":
                    {
                        if (customRoomUI.gameObject.activeSelf)
                            customRoomUI.OnUserExitLobby(evt);
                    }
                    break;

                case "quicksolo":
                    {

                    }
                    break;
                case "customsolo":
                case "customteam":
                case "customteamcapture":
                    {
                        customRoomUI.OnUserExitRoom(evt);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Public messages go to the custom room screen first, then the prepare panel, whichever is
    /// open. Otherwise they become lobby chat, formatted with Unity rich text as a green
    /// "nickname:" followed by the message. The sender must carry a NICK_NAME user variable.
    /// </summary>
    void OnPublicMessage(BaseEvent evt)
    {
        if (customRoomUI.gameObject.activeSelf)
        {
            customRoomUI.OnPublicMessage(evt, false);
        }
        else if (prepareBattleUI.gameObject.activeSelf)
        {
            prepareBattleUI.OnPublicMessage(evt, false);
        }
        else
        {
            User sender = (User)evt.Params["sender"];
            string message = (string)evt.Params["message"];

            sbChatLobby.Append("<color=#00FF00>");
            sbChatLobby.Append(sender.GetVariable("NICK_NAME").GetStringValue());
            sbChatLobby.Append(":</color> ");
            sbChatLobby.Append(message);
            sbChatLobby.Append("\n");

            // Update UI
            lbChatLobbyContent.text = sbChatLobby.ToString();
            // The label is moved to half its preferred text height. For example, a height of 400
            // gives y = 200, so its position follows the text as it grows.
            lbChatLobbyContent.rectTransform.anchoredPosition = new Vector3(0, lbChatLobbyContent.preferredHeight / 2, 0);

            if (sender.IsItMe)
            {
                // The scrollbar resets to 0 only for the player's own message. Other players'
                // messages leave the view where it is.
                bar.value = 0;
            }

            if (!chatLobbyUI.activeSelf)
            {
                // A dot marks unread chat while the panel is closed. OnClickedChatUI hides it when
                // the panel opens.
                notiChatLobby.SetActive(true);
            }
        }
    }

    void OnUserVarUpdate(BaseEvent evt)
    {
        User user = (User)evt.Params["user"];

        if (user.ContainsVariable("posIdx"))
        {
            int posIdx = user.GetVariable("posIdx").GetIntValue();
        }
    }
    #endregion

    #region events & delegates

    /// <summary>
    /// Dictionary.Add throws if an invitation id is already stored. The popup and icon animations
    /// restart from time 0 only while the popup label is inactive, but its text always updates. For
    /// example, two stored invitations give "2 Invitation(s)" with the number in green.
    /// </summary>
    private void HandleOnNewInvitation(CWInvitation invitation)
    {
        dictInvitations.Add(invitation.id, invitation);

        UpdateNumInviteList(true);
        if (!lbPopupInvitation.gameObject.activeSelf)
        {
            animPopup.enabled = true;
            animPopup.Play("PopupInvitation", -1, 0);
            animIconInvitation.enabled = true;
            animIconInvitation.Play("NoticeInvitation", -1, 0);
        }
        lbPopupInvitation.text = "<color=#00ff00>" + dictInvitations.Count + "</color> Invitation(s)";
    }
    #endregion

    #region Buttons
    /// <summary>
    /// Checks the open panels in a fixed order, and the first active one decides which back button
    /// shows. When nothing matches, the menu back button shows and the garage model returns.
    /// </summary>
    public void OnButtonBackInventoryClicked()
    {
        if (gameModeUI.activeSelf)
        {
            SetActiveBackButton(BackButton.PlayMode);
            cameraOrbit.enabled = true;
        }
        else if (quickPlayUI.gameObject.activeInHierarchy)
        {
            SetActiveBackButton(BackButton.PlayMode);
            cameraOrbit.enabled = true;
        }
        // check xem neu dang o trang prepareBattle thi dong di
        else if (prepareBattleUI.gameObject.activeSelf)
        {
            SetActiveBackButton(BackButton.PrepareBattle);
            characterList.gameObject.SetActive(true);
        }
        else if (listCustomRoomUI.gameObject.activeSelf)
        {
            SetActiveBackButton(BackButton.LobbyRoom);
        }
        else if (customRoomUI.gameObject.activeSelf)
        {
            SetActiveBackButton(BackButton.CustomRoom);
        }
        else if (chipMenuUI.gameObject.activeInHierarchy)
        {
            SetActiveBackButton(BackButton.ChipMenu);
        }
        else if (skillUI.gameObject.activeInHierarchy)
        {
            // An interactable Apply button means unsaved skill changes. Yes applies them, and No
            // reloads the learned skills and disables Apply and Add. Whatever the answer, the code
            // then returns to the menu and garage model.
            if (skillUI.ButtonApply.interactable)
            {
                UIManager.ShowMessage("Do you want to save your changes?", "Skill", MessageBox.Buttons.YesNo, (MessageBox.DialogResult callback) =>
                {
                    if (callback == MessageBox.DialogResult.Yes)
                    {
                        skillUI.OnButtonApplyClicked();
                    }
                    if (callback == MessageBox.DialogResult.No)
                    {
                        skillUI.ResetSkill();
                        skillUI.GetLearnedSkillData(skillUI.PageList.tableID);
                        skillUI.ButtonApply.interactable = false;
                        skillUI.ButtonAdd.interactable = false;
                    }

                    SetActiveBackButton(BackButton.Menu);
                    SetActiveGarageModel(true);
                    return true;
                });
            }
            else
            {
                SetActiveBackButton(BackButton.Menu);
                SetActiveGarageModel(true);
            }
        }
        else
        {
            SetActiveBackButton(BackButton.Menu);
            SetActiveGarageModel(true);
        }
    }

    /// <summary>
    /// Any answer closes the chip menu and restores the garage model. Only Yes applies the pending
    /// changes first.
    /// </summary>
    public void OnButtonBackChipMenuClicked()
    {
        if (chipMenuUI.ButtonApply.interactable)
        {
            UIManager.ShowMessage("Do you want to save your changes?", "Equip Chip", MessageBox.Buttons.YesNo, (MessageBox.DialogResult callback) =>
            {
                if (callback == MessageBox.DialogResult.Yes)
                {
                    chipMenuUI.OnClickedActionButton("Apply");
                }
                SetActiveBackButton(BackButton.Menu);
                chipMenuUI.gameObject.SetActive(false);
                SetActiveGarageModel(true);

                return true;
            });
        }
        else
        {
            chipMenuUI.gameObject.SetActive(false);
            SetActiveBackButton(BackButton.Menu);
            SetActiveGarageModel(true);
        }
    }

    /// <summary>
    /// Toggles the chat panel and always closes the invite panel, so at most one of the two is
    /// open. Inactive icons are dimmed to alpha 150/255, about 0.59.
    /// </summary>
    public void OnClickedChatUI()
    {
        if (chatLobbyUI.activeSelf)
        {
            chatLobbyUI.SetActive(false);
            iconChat.color = new Color(1, 1, 1, 150f / 255);
        }
        else
        {
            chatLobbyUI.SetActive(true);
            iconChat.color = Color.white;
            notiChatLobby.SetActive(false);
        }
        iconInvite.color = new Color(1, 1, 1, 150f / 255);
        inviteListUI.SetActive(false);
    }

    public void OnClickedMenuButtons()
    {
        SetActiveGarageModel(false);
    }

    public void OnClickedExitOffline()
    {
        SGSceneManager.LoadLevel("scene_login");
    }

    /// <summary>
    /// Mirror of OnClickedChatUI: toggles the invite list and always closes chat, dimming the chat
    /// icon.
    /// </summary>
    public void OnClickedInviteList()
    {
        if (inviteListUI.activeSelf)
        {
            inviteListUI.SetActive(false);
            iconInvite.color = new Color(1, 1, 1, 150f / 255);
        }
        else
        {
            inviteListUI.SetActive(true);
            iconInvite.color = Color.white;
        }
        iconChat.color = new Color(1, 1, 1, 150f / 255);
        chatLobbyUI.SetActive(false);
    }

    public void OnClickedCloseChatInviteUI()
    {
        inviteListUI.SetActive(false);
        chatLobbyUI.SetActive(false);
    }

    /// <summary>
    /// Offline play goes straight to the prepare battle panel with the character list visible.
    /// Online play opens the game mode picker and hides the character list.
    /// </summary>
    public void OnClickedButtonPlay()
    {
        if (isOfflineMode)
        {
            mainGarageUI.SetActive(false);
            prepareBattleUI.gameObject.SetActive(true);
            characterList.SetActive(true);
        }
        else
        {
            mainGarageUI.SetActive(false);
            characterList.SetActive(false);
            gameModeUI.SetActive(true);
        }

        btnMenu.SetActive(false);
    }

    public void OnSubmitChatLobby()
    {
        // Text that is empty after trimming is not sent. Otherwise the untrimmed text is sent and
        // the field is cleared.
        if (inputChatLobby.text.Trim() != string.Empty)
        {
            sfs.Send(new PublicMessageRequest(inputChatLobby.text));
            inputChatLobby.text = string.Empty;
        }
    }

    #endregion

    /// <summary>
    /// Click change skin
    /// </summary>
    /// <param name="stepChanged"></param>
    public void OnClickedChangeSkin(int stepChanged)
    {
        carListComp.LoadSkinCarModel();
    }

    #region Set Methods

    /// <summary>
    /// Switches the garage panel, character list and orbit camera together. The camera is skipped
    /// when it is not assigned.
    /// </summary>
    public void SetActiveGarageModel(bool isActive)
    {
        mainGarageUI.SetActive(isActive);
        characterList.SetActive(isActive);
        if (cameraOrbit != null) {
            cameraOrbit.enabled = isActive;
        }
    }

    /// <summary>
    /// Like SetActiveGarageModel, but also switches the UI canvas and the UI camera.
    /// </summary>
    public void SetActiveGarageUI(bool isActive)
    {
        SetActiveGarageModel(isActive);
        canvasGroupObj.SetActive(isActive);
        cameraUI.enabled = isActive;
    }

    /// <summary>
    /// Example: with 4 buttons and index 2, only element 2 stays active. An index outside 0 to 3,
    /// including a negative one, hides them all.
    /// </summary>
    public void SetActiveBackButton(int index)
    {
        for (int i = 0; i < BackButtons.Length; i++)
        {
            BackButtons[i].SetActive(i == index);
        }
    }

    #endregion

    void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("Paused = " + pauseStatus);
        /// Go back to login when the application resumes online without a connection
        if (!pauseStatus && !isOfflineMode)
        {
            if (sfs == null || !sfs.IsConnected)
            {
                UIManager.ShowLoading();
                OverloadSFS.Instance.ForceBackToLogin();
            }
        }
    }


    #region SFS's API
    /// <summary>
    /// This method will be call every 1 minute, to keep connection alivve
    /// </summary>
    private void Ping()
    {
        // Sends the "customPingPong" extension request that Start schedules every 60 seconds. It
        // is skipped while no client is set, as in offline mode.
        if (sfs != null)
        {
            ISFSObject obj = new SFSObject();
            ExtensionRequest request = new ExtensionRequest("customPingPong", obj);
            sfs.Send(request);
        }
    }
    /// <summary>
    /// refresh count number players in lobby
    /// </summary>
    private void IvkRefreshCountPlayers()
    {
        // Example: 42 users in the lobby show "Online: 42". If the client is connected but the
        // lobby is not in its room list, the label keeps its last text.
        if (sfs != null && sfs.IsConnected)
        {
            Sfs2X.Entities.Room lobby = sfs.RoomManager.GetRoomByName("The Lobby");
            if (lobby != null)
            {
                lbCountPlayers.text = "Online: " + lobby.UserCount;
            }
        }
        else
        {
            lbCountPlayers.text = string.Empty;
        }
    }
    #endregion

    #region skull api
    /// <summary>
    /// Add listener to player properties
    /// </summary>
    private void AddListeners()
    {
        if (SGPlayersManager.Instance.PlayerMe != null)
        {
            SGPlayersManager.Instance.PlayerMe.Property.coinChanged += CoinChanged;
            SGPlayersManager.Instance.PlayerMe.Property.gemChanged += GemChanged;
            SGPlayersManager.Instance.PlayerMe.Property.expChanged += ExpChanged;
            SGPlayersManager.Instance.PlayerMe.Property.levelChanged += LevelChanged;
            SGPlayersManager.Instance.PlayerMe.Property.lootCommonChanged += LootCommonChanged;
            SGPlayersManager.Instance.PlayerMe.Property.lootRareChanged += LootRareChanged;
        }
    }

    /// <summary>
    /// remove tinh năng của properties
    /// </summary>
    private void RemoveListeners()
    {
        if (SGPlayersManager.Instance.PlayerMe != null)
        {
            SGPlayersManager.Instance.PlayerMe.Property.coinChanged -= CoinChanged;
            SGPlayersManager.Instance.PlayerMe.Property.gemChanged -= GemChanged;
            SGPlayersManager.Instance.PlayerMe.Property.expChanged -= ExpChanged;
            SGPlayersManager.Instance.PlayerMe.Property.levelChanged -= LevelChanged;
            SGPlayersManager.Instance.PlayerMe.Property.lootCommonChanged -= LootCommonChanged;
            SGPlayersManager.Instance.PlayerMe.Property.lootRareChanged -= LootRareChanged;
        }
        if (invitation != null)
        {
            invitation.OnNewInvitation -= HandleOnNewInvitation;
        }

        if (OverloadSFS.Instance != null)
        {
            OverloadSFS.Instance.OnExtensionResponseListener -= OnExtensionResponse;
        }
    }
    #endregion
}
