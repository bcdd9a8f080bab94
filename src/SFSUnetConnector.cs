/*
 * Boots this process as a game server for one SmartFox room. Awake sets the physics and timing
 * settings and finds the UNET NetworkManager. Start reads the -port, -room, -pass and -sec
 * arguments, then connects through OverloadSFS. Control then runs through callbacks in order:
 * connect, login as room_port, request configs, wait for the getConfigs reply, join the room, load
 * the map setup and start the UNET server. Connection, login or join failure, logout, connection
 * loss or an emptied room each quit the application. The static mapName, isCustomMode and
 * nonReward hold the results for other code.
 */
using System;
using UnityEngine;
using System.Collections;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;
using UnityEngine.Networking;
using System.Collections.Generic;
using Sfs2X.Entities.Variables;
using System.Linq;
using Sfs2X.Entities.Invitation;
using Sfs2X.Exceptions;
using Sfs2X.Logging;
using Sfs2X.Requests;

public class SFSUnetConnector : MonoBehaviour
{
    [HideInInspector]
    public NetworkManager manager;


    private int port;
    private string server;
    private string room;
	private string passRoom;
    private string secretKey;

    private SmartFox sfs;

    public static string mapName;
    public static bool isCustomMode;
    public static bool nonReward;

    void Awake()
    {
        // Sets zero gravity, no vSync and a 30 fps cap. With fixedDeltaTime 1, FixedUpdate and
        // physics step once per second of game time.
        Physics.gravity = Vector3.zero;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 30;
        Time.fixedDeltaTime = 1f;
        // The scene must contain an object tagged Unet. Otherwise FindGameObjectWithTag returns
        // null and GetComponent throws here.
        manager = GameObject.FindGameObjectWithTag("Unet").GetComponent<NetworkManager>();
    }

    void Start()
    {
        // The first ping fires after 60 s, then every 60 s. It starts even if argument parsing
        // fails, and Ping does nothing until sfs is assigned.
        InvokeRepeating("Ping", 60f, 60f);
        if (ParseArg())
        {
            if (manager != null)
            {
                manager.networkPort = port;
                DoLogin();
            }
        }
    }

    private void Ping()
    {
        if (sfs != null)
        {
            ISFSObject objOut = new SFSObject();
            ExtensionRequest req = new ExtensionRequest("customPingPong", objOut);
            sfs.Send(req);
        }
    }

    /// <summary>
    /// Each option's value is the token after its flag. For example, "-port 7777 -room r1 -pass p
    /// -sec s" gives port 7777 and room "r1". On any exception (a bad number, or an index past the
    /// end) the error is logged and Application.Quit is called. Returning false then keeps Start
    /// from logging in.
    /// </summary>
    bool ParseArg()
    {
        try
        {
            string[] strArr = Environment.GetCommandLineArgs();
            // Masking happens on a copy used only for the log line. The real values are read from
            // sList below.
            List<string> logList = new List<string>(strArr);
            // The bound i + 1 < Count means a flag that is the last token has no value to mask and
            // causes no out-of-range access.
            for (int i = 0; i + 1 < logList.Count; i++)
            {
                if (logList[i] == "-pass" || logList[i] == "-sec")
                {
                    logList[i + 1] = "***";
                }
            }
            Debug.Log("GetCommandLineArgs:" + string.Join(", ", logList.ToArray()));
            List<string> sList = new List<string>(strArr);

            int index = sList.IndexOf("-port");
            port = int.Parse(sList[index + 1]);
            index = sList.IndexOf("-room");
            
            room = sList[index + 1];
            index = sList.IndexOf("-pass");
            passRoom = sList[index + 1];
            index = sList.IndexOf("-sec");
            secretKey = sList[index + 1];
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("Cannot parse command line args:" + e.Message);
            Application.Quit();
        }
        return false;
    }

    /// <summary>
    /// Runs only when not yet connected. If already connected, no listeners are added and sfs stays
    /// unset, so no callbacks below fire from this object.
    /// </summary>
    public void DoLogin()
    {
        if (!OverloadSFS.Instance.SFS.IsConnected)
        {
            OverloadSFS.Instance.Connect();
            sfs = OverloadSFS.Instance.SFS;

            // register all SFS callbacks for the events we'll need in the game
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
            sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
            sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
            sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
            sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
            sfs.AddEventListener(SFSEvent.LOGOUT, OnLogout);
            sfs.AddEventListener(SFSEvent.ROOM_JOIN, OnRoomJoin);
            sfs.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, OnRoomJoinError);
            sfs.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
            sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
        }
    }
    /// <summary>
    /// The login name is room and port joined by an underscore, so room "r1" on port 7777 logs in
    /// as "r1_7777". The secret key is the password and the zone comes from OverloadSFS.
    /// </summary>
    void OnConnection(BaseEvent evt)
    {
        bool success = (bool)evt.Params["success"];
        if (success)
        {
            Debug.Log("Connect SFS Success");
            Debug.Log("Login request: " + room + "_" + port);
            ISFSObject parameters = new SFSObject();
            LoginRequest request = new LoginRequest(room + "_" + port, this.secretKey, OverloadSFS.Instance.zone, parameters);
            sfs.Send(request);
        }
        else
        {
            Debug.LogError("Cannot connect to server => Quit");
            Application.Quit();
        }
    }

    void OnConnectionLost(BaseEvent evt)
    {
        Debug.LogError("Disconnected => Quit");
        Application.Quit();
    }

    /// <summary>
    /// The room join is deferred to a coroutine so configs can arrive first.
    /// </summary>
    void OnLogin(BaseEvent evt)
    {
        User user = (User)evt.Params["user"];
        Debug.Log("User " + user.Name + " login SFS Success!");
        StartCoroutine(JoinGameRoom_Coroutine());
    }

    /// <summary>
    /// Set only by the getConfigs branch of OnExtensionResponse. The join coroutine polls it.
    /// </summary>
    bool isResponseGetConfig;
    /// <summary>
    /// The flag is reset before the request, so only a reply to this request releases the wait. The
    /// room is joined only after the configs arrive. That way SGConfigManager is filled before
    /// OnRoomJoin starts the UNET server. The wait checks once per frame.
    /// </summary>
    IEnumerator JoinGameRoom_Coroutine()
    {
        isResponseGetConfig = false;

        ISFSObject data = new SFSObject();
        data.PutBool("isUnityServer", true);
        ExtensionRequest request = new ExtensionRequest("getConfigs", data);
        sfs.Send(request);

        while (!isResponseGetConfig)
        {
            yield return null;
        }

        sfs.Send(new JoinRoomRequest(room, passRoom));
    }



    void OnLoginError(BaseEvent evt)
    {
        Debug.LogError("Login failed: " + (string)evt.Params["errorMessage"]);
        Application.Quit();
    }

    void OnLogout(BaseEvent evt)
    {
        Debug.Log("Logout executed!");
        Application.Quit();
    }

    /// <summary>
    /// isCustomMode is true for any group except quicksolo. Joins in the lobby group change nothing
    /// else. mapId indexes the MapName values in declared order, so 0 is the first member. An index
    /// past the end throws. If mapId is missing, the error is logged and the server is not started.
    /// </summary>
    void OnRoomJoin(BaseEvent evt)
    {
        Room room = (Room)evt.Params["room"];
        Debug.Log("You joined a Room: " + room.Name);
        isCustomMode = room.GroupId != "quicksolo";
        if (room.GroupId != "lobby")
        {
            if (room.ContainsVariable("mapId"))
            {
                int mapId = room.GetVariable("mapId").GetIntValue();
                mapName = System.Enum.GetValues(typeof(MapName)).GetValue(mapId).ToString();
            }
            else
            {
                Debug.LogError("NONE EXISTS ROOM_VAR_MAP_ID! PLS CHECK AGAIN");
                return;
            }

            #region INITIALIZE POS
            // Colosseum uses solo spawn prefabs and SoloDeathMatch. Loaded objects are renamed to
            // fixed names such as ItemRespawnPos.
            if (mapName == MapName.Colosseum.ToString())
            {
                MainGameObserver.gameMode = GameMode.SoloDeathMatch;
                SGGameObjectUtils.LoadGameObject("Prefabs/Online/PlayerSpawnPos/" + mapName + "_SpawnPos");
                var itemSpawnPos = SGGameObjectUtils.LoadGameObject("Prefabs/ItemSpawnPos/" + mapName + "_ItemSpawnPos");
                if (itemSpawnPos != null) itemSpawnPos.name = "ItemRespawnPos";

                if (mapName == "Colosseum")
                {
                    GameObject trap = Instantiate(Resources.Load("Prefabs/Online/ColosseumTrap")) as GameObject;
                    if (trap != null) trap.name = "ColosseumTrap";
                }
            }
            else
            {
                // Every other map uses team spawn prefabs. Only City and Desert set a mode here,
                // so any other map keeps whatever gameMode already held.
                var playersSpawn = SGGameObjectUtils.LoadGameObject("Prefabs/Online/PlayerTeamSpawnPos/" + mapName + "_TeamSpawnPos");
                if (playersSpawn != null) playersSpawn.name = "PlayersSpawnPos";
                var itemTeamSpawn = SGGameObjectUtils.LoadGameObject("Prefabs/ItemTeamSpawnPos/" + mapName + "_ItemTeamSpawnPos");
                if (itemTeamSpawn != null) itemTeamSpawn.name = "ItemRespawnPos";

                if (mapName == MapName.City.ToString())
                {
                    MainGameObserver.gameMode = GameMode.TeamDeathMatch;

                }
                else if (mapName == MapName.Desert.ToString())
                {
                    MainGameObserver.gameMode = GameMode.CaptureThePoint;
                }
                // Tested on gameMode rather than on the map name. The capture point is therefore
                // created whenever the mode is CaptureThePoint after the branch above.
                if (MainGameObserver.gameMode == GameMode.CaptureThePoint)
                {
                    GameObject cap = Instantiate(Resources.Load("Prefabs/Online/CapturePoints/" + mapName + "_CapturePoint")) as GameObject;
                    if (cap != null)
                        cap.name = "CapturePoint";
                }
            }
            #endregion

            // gameTime, quitTime and teamNoBalance are optional. When a variable is absent, the
            // existing static value is kept.
            if (room.ContainsVariable("gameTime"))
            {
                GameLogic.GameTime = room.GetVariable("gameTime").GetIntValue();
            }

            if (room.ContainsVariable("quitTime"))
            {
                GameLogic.RequireTimeToQuitGame = room.GetVariable("quitTime").GetIntValue();
            }

            if (room.ContainsVariable("teamNoBalance"))
            {
                nonReward = room.GetVariable("teamNoBalance").GetBoolValue();
            }

            Debug.Log("GameMode: " + MainGameObserver.gameMode.ToString());

            #region Start Online Server
            // Called last, after map objects, mode and timers are set.
            manager.StartServer();
            #endregion
        }
    }

    void OnRoomJoinError(BaseEvent evt)
    {
        Debug.LogError("Cannot join to room => Quit" + (string)evt.Params["errorMessage"]);
        Application.Quit();
    }

    void OnUserEnterRoom(BaseEvent evt)
    {
        User user = (User)evt.Params["user"];
        Room room = (Room)evt.Params["room"];
        Debug.Log("User " + user.Name + " entered the room '" + room.Name + "'");
    }

    /// <summary>
    /// When the last player leaves (PlayerList count 0 or less), the server leaves the room and
    /// quits.
    /// </summary>
    void OnUserExitRoom(BaseEvent evt)
    {
        User user = (User)evt.Params["user"];
        Room room = (Room)evt.Params["room"];
        Debug.Log("User " + user.Name + " exited the room '" + room.Name + "'");
        if (room.PlayerList.Count <= 0)
        {
            Debug.LogError("No one in room => quit");
            sfs.Send(new LeaveRoomRequest(room));
            Application.Quit();
        }
    }

    /// <summary>
    /// Only the getConfigs command is handled, and others are ignored. Each config section is
    /// optional. When present, it replaces the whole SGConfigManager array with a new one sized
    /// from the payload.
    /// </summary>
    void OnExtensionResponse(BaseEvent evt)
    {
        string cmd = (string)evt.Params["cmd"];
        ISFSObject dataReceive = (SFSObject)evt.Params["params"];
        switch (cmd)
        {
            case "getConfigs":
                {
                    if (dataReceive.ContainsKey("ConfigSpecialSkill"))
                    {
                        int cSpecialSkill = dataReceive.GetSFSArray("ConfigSpecialSkill").Size();
                        SGConfigManager.Instance.specialSkillProps = new SpecialSkillProperties[cSpecialSkill];
                        for (int i = 0; i < cSpecialSkill; i++)
                        {
                            ISFSObject data = dataReceive.GetSFSArray("ConfigSpecialSkill").GetSFSObject(i);
                            SGConfigManager.Instance.specialSkillProps[i].name = data.GetUtfString("name");
                            // Narrowing casts keep the low bits in an unchecked context. A
                            // maxStack of 300 becomes 44 as a byte.
                            SGConfigManager.Instance.specialSkillProps[i].maxStack = (byte)data.GetInt("maxStack");
                            SGConfigManager.Instance.specialSkillProps[i].timeUseCoolDown = data.GetInt("timeUseCoolDown");
                            SGConfigManager.Instance.specialSkillProps[i].timeStackCoolDown = data.GetInt("timeStackCoolDown");
                            SGConfigManager.Instance.specialSkillProps[i].speed = data.GetFloat("speed");
                            SGConfigManager.Instance.specialSkillProps[i].kineticDamage = (short)data.GetInt("kineticDamage");
                            SGConfigManager.Instance.specialSkillProps[i].burningDamage = (short)data.GetInt("burningDamage");
                            SGConfigManager.Instance.specialSkillProps[i].explosiveDamage = (short)data.GetInt("explosiveDamage");
                            SGConfigManager.Instance.specialSkillProps[i].powerImpact = data.GetInt("powerImpact");
                            SGConfigManager.Instance.specialSkillProps[i].radiusImpact = data.GetFloat("radiusImpact");
                            SGConfigManager.Instance.specialSkillProps[i].upwardsModifier = data.GetFloat("upwardsModifier");
                            SGConfigManager.Instance.specialSkillProps[i].durationEffect = data.GetFloat("durationEffect");
                            SGConfigManager.Instance.specialSkillProps[i].slowPercent = data.GetFloat("slowPercent");
                            SGConfigManager.Instance.specialSkillProps[i].timeDestroy = data.GetFloat("timeDestroy");
                        }
                    }

                    if (dataReceive.ContainsKey("ConfigGun"))
                    {
                        int cGun = dataReceive.GetSFSArray("ConfigGun").Size();
                        SGConfigManager.Instance.gunProps = new GunProperties[cGun];
                        for (int i = 0; i < cGun; i++)
                        {
                            ISFSObject data = dataReceive.GetSFSArray("ConfigGun").GetSFSObject(i);
                            SGConfigManager.Instance.gunProps[i].name = data.GetUtfString("name");
                            SGConfigManager.Instance.gunProps[i].iconName = data.GetUtfString("iconName");
                            SGConfigManager.Instance.gunProps[i].gunPrefab = data.GetUtfString("gunPrefab");
                            SGConfigManager.Instance.gunProps[i].bulletPrefab = data.GetUtfString("bulletPrefab");
                            SGConfigManager.Instance.gunProps[i].timeBulletCooldown = data.GetFloat("timeBulletCooldown");
                            SGConfigManager.Instance.gunProps[i].timeMuzzleCooldown = data.GetFloat("timeMuzzleCooldown");
                            SGConfigManager.Instance.gunProps[i].speed = data.GetFloat("speed");
                            SGConfigManager.Instance.gunProps[i].maxAmmo = (ushort)data.GetInt("maxAmmo");
                            SGConfigManager.Instance.gunProps[i].kineticDamage = (short)data.GetInt("kineticDamage");
                            SGConfigManager.Instance.gunProps[i].burningDamage = (short)data.GetInt("burningDamage");
                            SGConfigManager.Instance.gunProps[i].explosiveDamage = (short)data.GetInt("explosiveDamage");
                            SGConfigManager.Instance.gunProps[i].powerImpact = data.GetInt("powerImpact");
                            SGConfigManager.Instance.gunProps[i].radiusImpact = data.GetFloat("radiusImpact");
                            SGConfigManager.Instance.gunProps[i].upwardsModifier = data.GetFloat("upwardsModifier");
                            // bool.Parse accepts "true" or "false" in any case, with surrounding
                            // whitespace. Any other text throws a FormatException.
                            SGConfigManager.Instance.gunProps[i].followTarget = bool.Parse(data.GetUtfString("followTarget"));
                            SGConfigManager.Instance.gunProps[i].isGrenadeType = bool.Parse(data.GetUtfString("isGrenadeType"));
                        }
                    }

                    if (dataReceive.ContainsKey("ConfigStats"))
                    {
                        int cStats = dataReceive.GetSFSArray("ConfigStats").Size();
                        SGConfigManager.Instance.statProps = new StatProperties[cStats];
                        for (int i = 0; i < cStats; i++)
                        {
                            ISFSObject data = dataReceive.GetSFSArray("ConfigStats").GetSFSObject(i);
                            SGConfigManager.Instance.statProps[i].id = (short)data.GetInt("id");
                            SGConfigManager.Instance.statProps[i].maxHP = (short)data.GetInt("maxHP");
                            SGConfigManager.Instance.statProps[i].maxSpeed = (ushort)data.GetInt("maxSpeed");
                            SGConfigManager.Instance.statProps[i].maxSteerAngle = data.GetFloat("maxSteerAngle");
                            SGConfigManager.Instance.statProps[i].maxSteerAngleAtHighestSpeed = data.GetFloat("maxSteerAngleAtHighestSpeed");
                            SGConfigManager.Instance.statProps[i].steerAngleAtHighestSpeed = data.GetFloat("steerAngleAtHighestSpeed");
                            SGConfigManager.Instance.statProps[i].engineTorque = data.GetFloat("engineTorque");
                            // The float is truncated toward zero by the cast, so an antiRollForce
                            // of 1500.7 becomes 1500.
                            SGConfigManager.Instance.statProps[i].antiRollForce = (ushort)data.GetFloat("antiRollForce");
                            SGConfigManager.Instance.statProps[i].jumpForce = (short)data.GetFloat("jumpForce");
                        }
                    }

                    // Only the first element of the ConfigCapturePoint array is read.
                    if (dataReceive.ContainsKey("ConfigCapturePoint"))
                    {
                        SGConfigManager.Instance.configCapturePoint = new ConfigCapturePoint();
                        ISFSObject data = dataReceive.GetSFSArray("ConfigCapturePoint").GetSFSObject(0);
                        SGConfigManager.Instance.configCapturePoint.timeRequireCapture = data.GetFloat("timeRequireCapture");
                        SGConfigManager.Instance.configCapturePoint.timeStopCaptured = data.GetFloat("timeStopCaptured");
                        SGConfigManager.Instance.configCapturePoint.timeCountUp = data.GetFloat("timeCountUp");
                    }

                    if (dataReceive.ContainsKey("ConfigItem"))
                    {
                        int cItem = dataReceive.GetSFSArray("ConfigItem").Size();
                        SGConfigManager.Instance.itemProps = new ItemProperties[cItem];
                        for (int i = 0; i < cItem; i++)
                        {
                            ISFSObject data = dataReceive.GetSFSArray("ConfigItem").GetSFSObject(i);
                            // Item fields use GetShort and GetByte directly, so the payload must
                            // carry these exact types. The sections above read ints and cast them
                            // instead.
                            SGConfigManager.Instance.itemProps[i].id = data.GetShort("id");
                            SGConfigManager.Instance.itemProps[i].hpRestore = data.GetShort("hpRestore");
                            SGConfigManager.Instance.itemProps[i].armorGuard = data.GetShort("armorGuard");
                            SGConfigManager.Instance.itemProps[i].highDamage = data.GetFloat("highDamage");
                            SGConfigManager.Instance.itemProps[i].amount = data.GetByte("amount");
                            SGConfigManager.Instance.itemProps[i].duration = data.GetFloat("duration");
                        }
                    }

                    // Set after every section, including when none were present, so the join
                    // coroutine always continues.
                    isResponseGetConfig = true;
                }
                break;
        }
    }

    /// <summary>
    /// The SmartFox connection is closed before the UNET host stops. Both steps are skipped when no
    /// NetworkManager was found.
    /// </summary>
    void OnApplicationQuit()
    {
        if (manager != null)
        {
            if (sfs != null)
            {
                sfs.Disconnect();
            }
            manager.StopHost();
        }
    }
}
