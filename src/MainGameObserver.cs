/*
 * Runs one match on the server and mirrors it on clients. In Start the server fills two synced
 * lists with team start points, spawns one pickup per marker and respawns a pickup 10 seconds
 * after it is taken; once two players are ready, Update starts a once-a-second timer. Each
 * countdown tick sends the clock to clients, and the tick after zero sends rewards and triggers
 * the end screen. The end screen then waits for the reward answer before leaving the room. Awake
 * must run first, because the static prefab lists and spawn handlers it fills are used by every
 * later step.
 */
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X;
using UnityEngine;
using UnityEngine.Networking;
using System.Linq;
using PathologicalGames;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Sync vars and sync lists on this object go out on channel 0, at most once every 0.1 seconds.
/// </summary>
[NetworkSettings(channel = 0, sendInterval = 0.1f)]
public class MainGameObserver : NetworkBehaviour {
    /// <summary>
    /// Static, so it outlives this object and is already read in Awake; it must be set before this
    /// object wakes.
    /// </summary>
    public static GameMode gameMode;

    /// <summary>
    /// The server starts the match clock in Update once this count reaches 2.
    /// </summary>
    [HideInInspector]
    public int numReady;

    /// <summary>
    /// Keeps Update from adding another repeating timer on every frame after the start condition is
    /// met.
    /// </summary>
    private bool isStartedGame;
    /// <summary>
    /// 120 is only the starting value: countdown modes overwrite it with GameLogic.GameTime,
    /// clients receive it through RpcTimeCountdown, and capture mode never changes it.
    /// </summary>
    [HideInInspector]
    public int currentTimeInGame = 120;
    /// <summary>
    /// Set when the countdown reaches zero; the next tick then rewards the players and stops the
    /// timer.
    /// </summary>
    [HideInInspector]
    public bool isEndGame;


    /// <summary>
    /// Item prefabs sorted by type in Awake; static so the static SpawnHandler can match an
    /// incoming assetId against them.
    /// </summary>
    private static List<BaseItem> listItemSupports = new List<BaseItem>();
    private static List<BaseItem> listItemWeapons = new List<BaseItem>();
    /// <summary>
    /// Each Awake overwrites this, so Instance is always the most recently woken observer.
    /// </summary>
    private static MainGameObserver mInstance;
    /// <summary>
    /// Server only: marker items under ItemRespawnPos whose type, prefab name and timeSpawn decide
    /// what InitSpawnItem places at each spot.
    /// </summary>
    private BaseItem[] listItemSpawnPos;

    private Camera mainCam;
    /// <summary>
    /// Live pickups keyed by netId. The server adds them when spawning, clients add them in
    /// SpawnHandler, and they are removed by DestroyItem, UnSpawnHandler and the client prune in
    /// Update.
    /// </summary>
    private static List<ItemSpawn> listItems = new List<ItemSpawn>();

    //Score
    private SmartFox sfs;

    /// <summary>
    /// With a hook set, UNet leaves the client field unchanged and calls the hook instead, so
    /// UpdateScoreTeamA must assign the value itself. A ushort caps the score at 65535.
    /// </summary>
    [SyncVar(hook = "UpdateScoreTeamA")]
    [HideInInspector]
    public ushort scoreTeamA;
    [SyncVar(hook = "UpdateScoreTeamB")]
    [HideInInspector]
    public ushort scoreTeamB;

    /// <summary>
    /// Raised on the server once per countdown tick with the remaining seconds, after clamping.
    /// </summary>
    public delegate void OnTimeCountdownDelegate(int timeRemaining);
    public event OnTimeCountdownDelegate OnTimeCountdownEvent;
    /// <summary>
    /// Prefabs kept for the client spawn handler. The same names inside Start are locals that hold
    /// scene objects, not these prefabs.
    /// </summary>
    private static GameObject capturePoint;
    private static GameObject arenaTrap;

    // spawn character
    [SerializeField]
    public TeamNetworkStartPos listPosTeamA = new TeamNetworkStartPos();

    /// <summary>
    /// Team B's start points come from whichever child of PlayersSpawnPos team A did not get. Both
    /// lists are SyncLists, so what the server adds in Start reaches clients.
    /// </summary>
    [SerializeField]
    public TeamNetworkStartPos listPosTeamB = new TeamNetworkStartPos();

    /// <summary>
    /// Filled only in Awake, on non-headless instances, for colosseum deathmatch; index i in this
    /// list and in listSpawnRot describe the same point.
    /// </summary>
    public List<Vector3> listSpawnPos = new List<Vector3>();
    public List<Vector3> listSpawnRot = new List<Vector3>();
    /// <summary>
    /// A single cached wait shared by every respawn coroutine, so every respawn waits 10 seconds.
    /// </summary>
    private WaitForSeconds delaySpawnItem = new WaitForSeconds(10f);
    /// <summary>
    /// Sends each start point as six floats because SyncListStruct needs explicit item
    /// serialization here.
    /// </summary>
    public class TeamNetworkStartPos : SyncListStruct<CustomNetworkStartPos> {
        /// <summary>
        /// The order is position x, y, z, then Euler rotation x, y, z; DeserializeItem must read in
        /// exactly this order.
        /// </summary>
        public override void SerializeItem(NetworkWriter writer, CustomNetworkStartPos item) {
            writer.Write(item.posX);
            writer.Write(item.posY);
            writer.Write(item.posZ);
            writer.Write(item.rotX);
            writer.Write(item.rotY);
            writer.Write(item.rotZ);
        }

        /// <summary>
        /// Reads back in the same six-float order that SerializeItem writes; swapping two fields
        /// would swap those axes on clients.
        /// </summary>
        public override CustomNetworkStartPos DeserializeItem(NetworkReader reader) {
            CustomNetworkStartPos item = new CustomNetworkStartPos()
            {
                posX = reader.ReadSingle(),
                posY = reader.ReadSingle(),
                posZ = reader.ReadSingle(),
                rotX = reader.ReadSingle(),
                rotY = reader.ReadSingle(),
                rotZ = reader.ReadSingle(),
            };
            return item;
        }
    }

    public static MainGameObserver Instance {
        get { return MainGameObserver.mInstance; }
    }

    /// <summary>
    /// Registers pool-based spawn handlers for every item prefab, the capture point and the trap,
    /// so clients build those objects through SpawnHandler instead of plain instantiation. It also
    /// sorts the item prefabs by type and starts the minute-long ping.
    /// </summary>
    void Awake() {
        listPosTeamA.InitializeBehaviour(this, kListlistPosTeamA);
        listPosTeamB.InitializeBehaviour(this, kListlistPosTeamB);
        mInstance = this;
        mainCam = Camera.main;
        OpenCubeUI.isFromLoginScene = false;
        // Every prefab in this folder needs a NetworkIdentity and a BaseItem; a missing one throws
        // a NullReferenceException at the GetComponent calls below.
        var objectsToSpawn = Resources.LoadAll<GameObject>("Prefabs/Items/");

        for (int i = 0; i < objectsToSpawn.Length; i++) {
            ClientScene.RegisterSpawnHandler(objectsToSpawn[i].GetComponent<NetworkIdentity>().assetId, SpawnHandler, UnSpawnHandler);
        }

        capturePoint = Resources.Load<GameObject>("Prefabs/Online/CapturePoints/Desert_CapturePoint");
        ClientScene.RegisterSpawnHandler(capturePoint.GetComponent<NetworkIdentity>().assetId, SpawnHandler, UnSpawnHandler);

        arenaTrap = Resources.Load<GameObject>("Prefabs/Online/ColosseumTrap");
        ClientScene.RegisterSpawnHandler(arenaTrap.GetComponent<NetworkIdentity>().assetId, SpawnHandler, UnSpawnHandler);

        // These lists are static and survive scene loads, so they are cleared first to stop a
        // second match from holding duplicates.
        listItemSupports.Clear();
        listItemWeapons.Clear();
        for (int i = 0; i < objectsToSpawn.Length; i++) {
            // A prefab that is neither Support nor Weapon still gets a spawn handler but lands in
            // neither list, so SpawnHandler finds no match for it and returns null.
            if (objectsToSpawn[i].GetComponent<BaseItem>().itemType == ItemType.Support) {
                listItemSupports.Add(objectsToSpawn[i].GetComponent<BaseItem>());
            } else if (objectsToSpawn[i].GetComponent<BaseItem>().itemType == ItemType.Weapon) {
                listItemWeapons.Add(objectsToSpawn[i].GetComponent<BaseItem>());
            }
        }

        if (OverloadSFS.Instance != null && OverloadSFS.Instance.SFS != null) {
            sfs = OverloadSFS.Instance.SFS;
            // Sends the customPingPong extension request after 60 seconds and then every 60
            // seconds, while the timer is not cancelled.
            InvokeRepeating("Ping", 60f, 60f);
        } else {
            Debug.LogError("Error SFS!!!");
        }



        //init position spawn
        if (!OverloadSFS.isServerHeadless) {
            // The spawn-point prefab is instantiated only to read its children's world positions
            // and rotations, then destroyed straight away.
            if (SceneManager.GetActiveScene().name == "scene_colosseum_online" && gameMode == GameMode.DeathMatch) {
                // set pos cho scene
                GameObject posObj = Instantiate(Resources.Load("Prefabs/Online/PlayerSpawnPos/Colosseum_SpawnPos")) as GameObject;
                for (int i = 0; i < posObj.transform.childCount; i++) {
                    listSpawnPos.Add(posObj.transform.GetChild(i).position);
                    listSpawnRot.Add(posObj.transform.GetChild(i).rotation.eulerAngles);
                }
                Destroy(posObj);
            }
        }
    }

    /// <summary>
    /// Sets up the score widgets when the client starts. TeamDeathMatch shows the scores and the
    /// clock, CaptureThePoint shows the capture bars at 0% and hides the clock, and DeathMatch
    /// changes neither.
    /// </summary>
    public override void OnStartClient() {
        base.OnStartClient();
        RankingManager.Instance.SetTeamSideUI(Singleton<SGPlayersManager>.Instance.PlayerMe.Team == (byte)Team.A);
        if (gameMode == GameMode.TeamDeathMatch) {
            RankingManager.Instance.scoreTeamObj.SetActive(true);
            RankingManager.Instance.scoreObj.SetActive(true);
            RankingManager.Instance.countdownObj.SetActive(true);
            // Sync vars arrive in the initial state before OnStartClient, so a client that joins
            // late shows the scores already reached.
            RankingManager.Instance.lbScoreTeamA.text = scoreTeamA + string.Empty;
            RankingManager.Instance.lbScoreTeamB.text = scoreTeamB + string.Empty;
        } else if (gameMode == GameMode.CaptureThePoint) {
            RankingManager.Instance.scoreTeamObj.SetActive(true);
            RankingManager.Instance.captureBarObj.SetActive(true);
            RankingManager.Instance.countdownObj.SetActive(false);
            RankingManager.Instance.lbCaptureTeamA.text = "0%";
            RankingManager.Instance.lbCaptureTeamB.text = "0%";
        }
    }

    void Start() {
        if (isServer) {
            // Range with integer bounds excludes the upper bound, so rand is 0 or 1. For example,
            // rand 1 gives child 1 to team A; rand then flips to 0, and child 0 goes to team B.
            // PlayersSpawnPos needs at least two children.
            int rand = UnityEngine.Random.Range(0, 2);
            GameObject posNetwork = GameObject.Find("PlayersSpawnPos");
            if (posNetwork != null) {
                for (int i = 0; i < posNetwork.transform.GetChild(rand).childCount; i++) {
                    var pos = posNetwork.transform.GetChild(rand).GetChild(i);
                    listPosTeamA.Add(new CustomNetworkStartPos(pos.position.x, pos.position.y, pos.position.z, pos.rotation.eulerAngles.x, pos.rotation.eulerAngles.y, pos.rotation.eulerAngles.z));
                }
                rand = rand == 0 ? 1 : 0;
                for (int i = 0; i < posNetwork.transform.GetChild(rand).childCount; i++) {
                    var pos = posNetwork.transform.GetChild(rand).GetChild(i);
                    listPosTeamB.Add(new CustomNetworkStartPos(pos.position.x, pos.position.y, pos.position.z, pos.rotation.eulerAngles.x, pos.rotation.eulerAngles.y, pos.rotation.eulerAngles.z));
                }
            }

            //setup Item
            GameObject itemRespawn = GameObject.Find("ItemRespawnPos");
            // With no ItemRespawnPos object, no pickups are placed and listItemSpawnPos stays
            // null.
            if (itemRespawn != null) {
                listItemSpawnPos = new BaseItem[itemRespawn.transform.childCount];
                for (int i = 0; i < itemRespawn.transform.childCount; i++) {
                    listItemSpawnPos[i] = itemRespawn.transform.GetChild(i).GetComponent<BaseItem>();
                }
                InitSpawnItem();
            }

            //Spawn CapturePoint
            if (gameMode == GameMode.CaptureThePoint) {
                // Spawns the scene object over the network; clients rebuild it from the
                // capture-point prefab registered in Awake, because the asset ids match.
                GameObject capturePoint = GameObject.Find("CapturePoint");
                if (capturePoint != null) {
                    NetworkServer.Spawn(capturePoint);
                }
            }


            //Spawn ColosseumTrap
            if (gameMode == GameMode.DeathMatch && SFSUnetConnector.mapName == MapName.Colosseum.ToString()) {
                GameObject arenaTrap = GameObject.Find("ColosseumTrap");
                if (arenaTrap != null) {
                    NetworkServer.Spawn(arenaTrap);
                }
            }
        }

        Mine.incrementMine = 0;
    }

    /// <summary>
    /// Places one pickup per marker. A Support marker with an empty prefab name gets a random
    /// support item, and a named one gets the first support item with that name; if no name
    /// matches, the marker is skipped. A Weapon marker always gets a random weapon, and any other
    /// type gets nothing.
    /// </summary>
    void InitSpawnItem() {
        for (int i = 0; i < listItemSpawnPos.Length; i++) {
            BaseItem item = null;
            if (listItemSpawnPos[i].itemType == ItemType.Support) {
                if (listItemSpawnPos[i].itemNamePrefab == string.Empty) {
                    //Spawn random support item
                    item = listItemSupports[UnityEngine.Random.Range(0, listItemSupports.Count)];
                } else {
                    //Spawn item type setup in ItemRespawnPos
                    item = listItemSupports.FirstOrDefault(r => r.itemNamePrefab == listItemSpawnPos[i].itemNamePrefab);
                }
            } else if (listItemSpawnPos[i].itemType == ItemType.Weapon) {
                //Spawn weapon
                item = listItemWeapons[UnityEngine.Random.Range(0, listItemWeapons.Count)];
            }
            if (item != null) {
                // Writes the marker's timeSpawn onto the prefab's own BaseItem, not onto the
                // object spawned below.
                item.timeSpawn = listItemSpawnPos[i].timeSpawn;
                var itemSpawn = SGGameObjectUtils.LoadGameObject(item.gameObject).GetComponent<BaseItem>();
                if (itemSpawn != null) {
                    // Uses the marker's local position as a world position, so this matches the
                    // marker only while ItemRespawnPos sits at the origin without rotation or
                    // scale.
                    itemSpawn.transform.position = listItemSpawnPos[i].transform.localPosition;
                    itemSpawn.name = item.name;
                }
                NetworkServer.Spawn(itemSpawn.gameObject);
                // Reads the netId after NetworkServer.Spawn, because UNet assigns it during that
                // call.
                listItems.Add(new ItemSpawn(itemSpawn.GetComponent<NetworkIdentity>().netId.Value, itemSpawn));
            }
        }
    }

    /// <summary>
    /// On the server, starts the match clock once. On clients, turns every pickup toward the camera
    /// each frame and drops entries whose object is gone.
    /// </summary>
    void Update() {
        if (isServer) {
            if (numReady >= 2 && isStartedGame == false) {
                if (gameMode != GameMode.CaptureThePoint) {
                    //Hẹn giờ end game
                    InvokeRepeating("InvokeTimeCountdown", 1, 1);
                    currentTimeInGame = GameLogic.GameTime;
                } else {
                    // Capture mode only counts each player's play time up; this timer never ends
                    // the match.
                    InvokeRepeating("InvokeTimeCountUp", 1, 1);
                }
                isStartedGame = true;
            }
        } else {
            for (int i = 0; i < listItems.Count; i++) {
                var itemSpawn = listItems[i];
                if (itemSpawn != null && itemSpawn.item != null) {
                    if (mainCam != null) {
                        // The look target is one step along the camera's back direction, so each
                        // pickup faces the camera with the camera's up; this gives a billboard
                        // sprite.
                        itemSpawn.item.transform.LookAt(itemSpawn.item.transform.position + mainCam.transform.rotation * Vector3.back, mainCam.transform.rotation * Vector3.up);
                    }

                }
            }
            // A destroyed Unity object compares equal to null. Removing during the forward loop
            // means the entry right after a removed one is checked on the next frame instead.
            for (int i = 0; i < listItems.Count; i++) {
                ItemSpawn item = listItems[i];
                if (item == null || item.item == null) {
                    listItems.Remove(item);
                }
            }
        }
    }

    /// <summary>
    /// Client-side factory for the assetIds registered in Awake. It checks support items, then
    /// weapons, then the capture point, then the trap. Items come from the ITEM pool with their
    /// sprite and collider turned back on; the capture point and trap are fresh copies. An unknown
    /// id returns null.
    /// </summary>
    private static GameObject SpawnHandler(Vector3 position, NetworkHash128 assetID) {
        for (int i = 0; i < listItemSupports.Count; i++) {
            NetworkHash128 itemCheck = listItemSupports[i].GetComponent<NetworkIdentity>().assetId;
            if (itemCheck.ToString() == assetID.ToString()) {
                SpawnPool poolItem = PoolManager.Pools[DefinedPoolName.ITEM];
                Transform itemTrans = poolItem.Spawn(listItemSupports[i].name);
                itemTrans.position = position;
                itemTrans.name = listItemSupports[i].name;
                itemTrans.gameObject.SetActive(true);
                itemTrans.GetComponent<SpriteRenderer>().enabled = true;
                itemTrans.GetComponent<Collider>().enabled = true;
                listItems.Add(new ItemSpawn(itemTrans.GetComponent<NetworkIdentity>().netId.Value, itemTrans.GetComponent<BaseItem>()));
                return itemTrans.gameObject;
            }
        }


        for (int i = 0; i < listItemWeapons.Count; i++) {
            NetworkHash128 itemCheck = listItemWeapons[i].GetComponent<NetworkIdentity>().assetId;
            if (itemCheck.ToString() == assetID.ToString()) {
                SpawnPool poolItem = PoolManager.Pools[DefinedPoolName.ITEM];
                Transform itemTrans = poolItem.Spawn(listItemWeapons[i].name);
                itemTrans.position = position;
                itemTrans.name = listItemWeapons[i].name;
                itemTrans.gameObject.SetActive(true);
                itemTrans.GetComponent<SpriteRenderer>().enabled = true;
                itemTrans.GetComponent<Collider>().enabled = true;
                listItems.Add(new ItemSpawn(itemTrans.GetComponent<NetworkIdentity>().netId.Value, itemTrans.GetComponent<BaseItem>()));
                return itemTrans.gameObject;
            }
        }

        if (capturePoint != null) {
            NetworkHash128 itemCheck = capturePoint.GetComponent<NetworkIdentity>().assetId;
            if (itemCheck.ToString() == assetID.ToString()) {
                GameObject spawnedPrefab = GameObject.Instantiate(capturePoint);
                spawnedPrefab.transform.position = position;
                spawnedPrefab.name = capturePoint.name;
                return spawnedPrefab;
            }
        }

        if (arenaTrap != null) {
            NetworkHash128 itemCheck = arenaTrap.GetComponent<NetworkIdentity>().assetId;
            if (itemCheck.ToString() == assetID.ToString()) {
                GameObject spawnedPrefab = GameObject.Instantiate(arenaTrap);
                spawnedPrefab.transform.position = position;
                spawnedPrefab.name = arenaTrap.name;
                return spawnedPrefab;
            }
        }

        return null;
    }

    /// <summary>
    /// Drops the object's entry from listItems (found by its item: SpawnHandler runs before the
    /// netId is set), then returns the object to the ITEM pool.
    /// </summary>
    private static void UnSpawnHandler(GameObject gameObject) {
        if (gameObject.GetComponent<NetworkIdentity>() != null) {
            ItemSpawn itemSpawn = listItems.Find(r => r.item == gameObject.GetComponent<BaseItem>());
            if (itemSpawn != null) {
                listItems.Remove(itemSpawn);
            }
        }
        SpawnPool poolItem = PoolManager.Pools[DefinedPoolName.ITEM];
        poolItem.Despawn(gameObject.transform);
    }

    /// <summary>
    /// The timeDelay argument does not change the wait; the shared 10-second delay is always used.
    /// </summary>
    IEnumerator WaitSpawnItem(Vector3 spawnPos, ItemType itemType, float timeDelay, string itemNamePrefab) {
        yield return delaySpawnItem;
        SpawnItem(spawnPos, itemType, itemNamePrefab);
    }

    /// <summary>
    /// Chooses a prefab by the same rules as InitSpawnItem, but a Weapon spot always gets a random
    /// weapon again and the object comes from Instantiate rather than LoadGameObject.
    /// </summary>
    void SpawnItem(Vector3 spawnPos, ItemType itemType, string itemNamePrefab) {
        GameObject item = null;
        if (itemType == ItemType.Support) {
            if (itemNamePrefab == string.Empty) {
                item = listItemSupports[UnityEngine.Random.Range(0, listItemSupports.Count)].gameObject;
            } else {
                item = listItemSupports.FirstOrDefault(r => r.itemNamePrefab == itemNamePrefab).gameObject;
            }
        } else if (itemType == ItemType.Weapon) {
            item = listItemWeapons[UnityEngine.Random.Range(0, listItemWeapons.Count)].gameObject;
        }
        GameObject spawnedItem = Instantiate(item);
        spawnedItem.transform.position = spawnPos;
        NetworkServer.Spawn(spawnedItem);
        listItems.Add(new ItemSpawn(spawnedItem.GetComponent<NetworkIdentity>().netId.Value, spawnedItem.GetComponent<BaseItem>()));
    }

    /// <summary>
    /// Server-side pickup removal. An unknown uid is ignored. Otherwise the item's position and
    /// type are captured before it is destroyed for all clients, and a new item of that type comes
    /// back at the same spot after 10 seconds.
    /// </summary>
    public void DestroyItem(uint uid) {
        ItemSpawn itemSpawn = listItems.FirstOrDefault(r => r.uid == uid);
        if (itemSpawn != null) {
            Transform item = itemSpawn.item.transform;
            Vector3 posSpawn = item.position;
            NetworkServer.Destroy(item.gameObject);
            listItems.Remove(itemSpawn);
            // Unity defers destruction to the end of the frame, so the item's fields are still
            // readable here just after NetworkServer.Destroy.
            StartCoroutine(WaitSpawnItem(posSpawn, itemSpawn.item.itemType, itemSpawn.item.timeSpawn, itemSpawn.item.itemNamePrefab));
        }
    }

    /// <summary>
    /// Runs each second on the server. It lowers the clock, clamped to 0 through GameTime, and
    /// sends it to clients. The tick after zero sends rewards, ends the game on clients and stops
    /// the timer.
    /// </summary>
    private void InvokeTimeCountdown() {
        //Kiểm tra kết thúc trận đấu
        if (NetworkServer.active) {
            if (isEndGame == false) {
                --currentTimeInGame;
                currentTimeInGame = Mathf.Clamp(currentTimeInGame, 0, GameLogic.GameTime);
                if (OnTimeCountdownEvent != null) {
                    OnTimeCountdownEvent(currentTimeInGame);
                }
                foreach (var item in Singleton<SGPlayersManager>.Instance.unetPlayers) {
                    // A player still at 0 gets the remaining seconds when first seen. For example,
                    // with GameTime 300 a player seen at 240 keeps 240, which RewardEndMatch turns
                    // into (240+10)/60 = 4 minutes.
                    if (item.Value.pNet.timeStart == 0) {
                        item.Value.pNet.timeStart = (ushort)currentTimeInGame;
                    }
                }
                CallRpcTimeCountdown(currentTimeInGame);
                // The game ends one tick after the clock reaches 0:00, because rewards are sent in
                // the else branch on the next call.
                if (currentTimeInGame == 0) {
                    isEndGame = true;
                }

            } else {
                RewardEndMatch();
                CallRpcEndGame();
                // CancelInvoke with no arguments stops every invoke on this behaviour, including
                // the 60-second Ping.
                CancelInvoke();
            }
        }

    }

    /// <summary>
    /// Capture mode adds one second per tick to each player's timeStart and stops below 10000, so
    /// the ushort never overflows.
    /// </summary>
    void InvokeTimeCountUp() {
        if (Singleton<SGPlayersManager>.Instance == null)
            return;

        foreach (var item in Singleton<SGPlayersManager>.Instance.unetPlayers) {
            if (item.Value.pNet.timeStart < 10000) {
                item.Value.pNet.timeStart += 1;
            }
        }
    }
    /// <summary>
    /// BackToLobby_Coroutine polls this flag every frame; RpcNoReward sets it.
    /// </summary>
    public bool gotCheckMatchResponse { get; set; }

    /// <summary>
    /// The order matters: show the ranking, hide the result banner, then wait for the reward answer
    /// before leaving the SmartFox room, stopping the host and clearing player and reconnect data.
    /// </summary>
    private IEnumerator BackToLobby_Coroutine(float timeDelay) {
        yield return new WaitForSeconds(timeDelay);
        RankingManager.Instance.ShowRanking();
        RankingManager.Instance.lbMatchResult.transform.parent.gameObject.SetActive(false);
        while(!gotCheckMatchResponse) {
            yield return null;
        }
        OverloadSFS.Instance.LeaveLastJoinedRoom();
        NetworkManager.singleton.StopHost();
        Singleton<SGPlayersManager>.Instance.unetPlayers.Clear();
        Singleton<SGPlayersManager>.Instance.reConnectData = new PlayerReconnectData();
        RankingManager.Instance.btnBackToGarage.gameObject.SetActive(true);
    }

    /// <summary>
    /// Formats seconds as minutes:seconds with a padded second, for example 125 gives 2:05; minutes
    /// are not padded.
    /// </summary>
    [ClientRpc]
    private void RpcTimeCountdown(int _currentTimeInGame) {
        currentTimeInGame = _currentTimeInGame;
        int minute = _currentTimeInGame / 60;
        int second = _currentTimeInGame % 60;
        string s = (second >= 10) ? (second + string.Empty) : ("0" + second);


        MainUI.Instance.lbTime.text = (minute + ":" + s);

        if (!MainUI.Instance.lbTime.transform.parent.gameObject.activeSelf) {
            MainUI.Instance.lbTime.transform.parent.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Locks the menus and clears notifications. Team modes show the result banner and the other
    /// mode shows the ranking; then the lobby return starts after 2 seconds.
    /// </summary>
    [ClientRpc]
    public void RpcEndGame() {
        MainUI.Instance.enabled = false;
        RankingManager.Instance.btnExitRanking.gameObject.SetActive(false);
        RankingManager.Instance.btnMenuOption.interactable = false;
        RankingManager.Instance.btnClose.gameObject.SetActive(false);
        RankingManager.Instance.menuObj.SetActive(false);
        HudTextNotifyUI.Instance.Clear();
        int idx = PlayerControllerNetwork.playerMeObject.idxPlayerPrefab;
        if (gameMode == GameMode.TeamDeathMatch || gameMode == GameMode.CaptureThePoint) {
            RankingManager.Instance.lbMatchResult.transform.parent.gameObject.SetActive(true);
            if(gameMode == GameMode.TeamDeathMatch) {
                // The result is 0 when team A wins, 1 when team B wins and 2 on equal scores, then
                // compared with the local player's team. In CaptureThePoint the banner appears
                // without text being set here.
                int winner = scoreTeamA > scoreTeamB ? 0 : (scoreTeamA < scoreTeamB ? 1 : 2);
                int localTeam = Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.team;
                if(winner == 2) {
                    RankingManager.Instance.lbMatchResult.text = "DRAW";
                    RankingManager.Instance.lbMatchResult.transform.parent.GetComponent<Image>().color = new Color32(255, 163, 0, 150);
                } else {
                    if(localTeam == winner) {
                        RankingManager.Instance.lbMatchResult.text = "VICTORY";
                        RankingManager.Instance.lbMatchResult.transform.parent.GetComponent<Image>().color = new Color32(255, 163, 0, 150);
                        // Entries 2 and 3 of the voice list for the local player's prefab index
                        // are used for victory and defeat.
                        AudioClip playerVictoryVoice = Resources.Load<AudioClip>(SFXPath.Paths[SFXPath.GetVoicePathList(idx)[2]]);
                        CustomMusicController.instance.Play3DSFX(playerVictoryVoice, PlayerControllerNetwork.playerMeObject.transform.position, 0, true, CustomMusicController.VOLUME_SFX);
                    } else {
                        RankingManager.Instance.lbMatchResult.text = "DEFEAT";
                        RankingManager.Instance.lbMatchResult.transform.parent.GetComponent<Image>().color = new Color32(255, 26, 0, 150);
                        AudioClip playerDefeatVoice = Resources.Load<AudioClip>(SFXPath.Paths[SFXPath.GetVoicePathList(idx)[3]]);
                        CustomMusicController.instance.Play3DSFX(playerDefeatVoice, PlayerControllerNetwork.playerMeObject.transform.position, 0, true, CustomMusicController.VOLUME_SFX);
                    }
                }
            }
        } else {
            RankingManager.Instance.ShowRanking();
        }
        StartCoroutine(BackToLobby_Coroutine(2f));
    }

    [ClientRpc]
    public void RpcNoReward() {
        gotCheckMatchResponse = true;
    }

    void Ping() {
        if (sfs != null) {
            ISFSObject data = new SFSObject();
            ExtensionRequest request = new ExtensionRequest("customPingPong", data);
            sfs.Send(request);
        }
    }

    /// <summary>
    /// Sets the field itself, as a sync var hook must, and updates the label only once the local
    /// player and its network part exist.
    /// </summary>
    public void UpdateScoreTeamA(ushort _score) {
        scoreTeamA = _score;
        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null && Singleton<SGPlayersManager>.Instance.PlayerMe.pNet != null) {
            RankingManager.Instance.lbScoreTeamA.text = scoreTeamA + string.Empty;
        }

    }

    public void UpdateScoreTeamB(ushort _score) {
        scoreTeamB = _score;
        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null && Singleton<SGPlayersManager>.Instance.PlayerMe.pNet != null) {
            RankingManager.Instance.lbScoreTeamB.text = scoreTeamB + string.Empty;
        }
    }

    /// <summary>
    /// Every mode except DeathMatch counts as a team match. In DeathMatch the players are re-sorted
    /// by kills, most first, with fewer deaths breaking ties. The first three in that order are
    /// logged as winners in analytics.
    /// </summary>
    public void RewardEndMatch() {
        bool isTeamMatch = (MainGameObserver.gameMode == GameMode.DeathMatch) ? false : true;
        int winTeam = 0;
        if (!isTeamMatch) {
            Singleton<SGPlayersManager>.Instance.unetPlayers = Singleton<SGPlayersManager>.Instance.unetPlayers
                                                                .Where(r => r.Value.pNet != null)
                                                                .OrderByDescending(r => r.Value.pNet.countKilled)
                                                                .ThenBy(r => r.Value.pNet.countDead)
                                                                .ToDictionary(x => x.Key, x => x.Value);
        } else {
            if (gameMode == GameMode.TeamDeathMatch) {
                // The same 0, 1 or 2 encoding as in RpcEndGame.
                winTeam = scoreTeamA > scoreTeamB ? 0 : (scoreTeamA < scoreTeamB ? 1 : 2);
            } else if (gameMode == GameMode.CaptureThePoint) {
                winTeam = CaptureThePoint.Instance.pointTeamA <= CaptureThePoint.Instance.pointTeamB ? 1 : 0;
            }
        }

        ISFSArray uidArray = new SFSArray();
        ISFSArray killsArray = new SFSArray();
        ISFSArray maxKillStreakArray = new SFSArray();
        ISFSArray assistArray = new SFSArray();
        ISFSArray timeArray = new SFSArray();
        ISFSArray resultArray = new SFSArray();

        int countIndex = 0;
        foreach (KeyValuePair<uint, PlayerModel> item in Singleton<SGPlayersManager>.Instance.unetPlayers) {
            if (item.Value.pNet != null) {
                uidArray.AddUtfString(item.Value.UserId);
                killsArray.AddShort((short)item.Value.pNet.countKilled);
                maxKillStreakArray.AddShort((short)item.Value.pNet.maxKillStreak);
                assistArray.AddShort((short)item.Value.pNet.countAssist);
                // Integer division rounds up from 50 seconds, for example 590 gives 600/60 = 10
                // and 49 gives 0. The reward clamps to 10 minutes, while analytics gets the
                // unclamped value.
                var timePlayed = (short)((item.Value.pNet.timeStart + 10) / 60);
                short minute = (short)Mathf.Clamp(timePlayed, 0, 10);
                timeArray.AddShort(minute);
                // resultArray is filled only for team matches, so in DeathMatch it goes to the
                // server empty.
                if (isTeamMatch) {
                    if (item.Value.Team == winTeam) {
                        resultArray.AddByte((byte)SGPlayerResult.Win);
                    } else if (winTeam == 2) {
                        resultArray.AddByte((byte)SGPlayerResult.Draw);
                    } else {
                        resultArray.AddByte((byte)SGPlayerResult.Lose);
                    }
                }

                var eventEndGame = OverloadAnalytics.Event.END_GAME.ToString();
                var paramTime = OverloadAnalytics.Param.EndGame.TIME.ToString();
                OverloadAnalytics.AddCustomEvent(eventEndGame, paramTime, (int)timePlayed);

                if (!isTeamMatch) {
                    if (item.Value.pNet != null) {
                        if (countIndex <= 2) {
                            OverloadAnalytics.AddCustomEvent(eventEndGame, OverloadAnalytics.Param.EndGame.WIN.ToString(), item.Value.pNet.carName);
                        } else {
                            OverloadAnalytics.AddCustomEvent(eventEndGame, OverloadAnalytics.Param.EndGame.LOSE.ToString(), item.Value.pNet.carName);
                        }
                    }
                } else {
                    if (item.Value.pNet != null) {
                        if (winTeam == 2) {
                            OverloadAnalytics.AddCustomEvent(eventEndGame, OverloadAnalytics.Param.EndGame.DRAW.ToString(), item.Value.pNet.carName);
                        } else {
                            if (item.Value.pNet.team == winTeam) {
                                OverloadAnalytics.AddCustomEvent(eventEndGame, OverloadAnalytics.Param.EndGame.WIN.ToString(), item.Value.pNet.carName);
                            } else {
                                OverloadAnalytics.AddCustomEvent(eventEndGame, OverloadAnalytics.Param.EndGame.LOSE.ToString(), item.Value.pNet.carName);
                            }
                        }
                    }
                }
            }
            // The counter also moves for players without a network part; in DeathMatch those were
            // already filtered out.
            countIndex++;
        }

        bool isCustomMatch = SFSUnetConnector.isCustomMode;
        //Send request reward
        if (SFSUnetConnector.nonReward) {
            CallRpcNoReward();
        } else {
            OverloadSFS.Instance.SendMessageToServer(new MessageRequestRewardMatch(isTeamMatch, isCustomMatch, uidArray, killsArray, maxKillStreakArray, assistArray, timeArray, resultArray), null);
        }

    }

    #region UNET ----------------------------------------------------------

    private static int kListlistPosTeamA;
    private static int kListlistPosTeamB;
    private static int kRpcRpcTimeCountdown;
    private static int kRpcRpcEndGame;
    private static int kRpcRpcNoReward;

    protected static void InvokeRpcRpcTimeCountdown(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcTimeCountdown called on server.");
            return;
        }
        ((MainGameObserver)(object)obj).RpcTimeCountdown((int)reader.ReadPackedUInt32());
    }

    protected static void InvokeRpcRpcEndGame(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcEndGame called on server.");
            return;
        }
        ((MainGameObserver)(object)obj).RpcEndGame();
    }

    protected static void InvokeRpcRpcNoReward(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcNoReward called on server.");
            return;
        }
        ((MainGameObserver)(object)obj).RpcNoReward();
    }

    public void CallRpcTimeCountdown(int _currentTimeInGame)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcTimeCountdown called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcTimeCountdown);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)_currentTimeInGame);
        base.SendRPCInternal(networkWriter, 0, "RpcTimeCountdown");
    }

    public void CallRpcEndGame()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcEndGame called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcEndGame);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        base.SendRPCInternal(networkWriter, 0, "RpcEndGame");
    }

    public void CallRpcNoReward()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcNoReward called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcNoReward);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        base.SendRPCInternal(networkWriter, 0, "RpcNoReward");
    }

    public UInt16 NetworkscoreTeamA
    {
        get
        {
            return this.scoreTeamA;
        }
        set
        {
            UInt16 b = value;
            ref UInt16 c = ref this.scoreTeamA;
            int d = 1;
            if (NetworkServer.localClientActive && !base.syncVarHookGuard)
            {
                base.syncVarHookGuard = true;
                this.UpdateScoreTeamA(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar<UInt16>(b, ref c, (uint)d);
        }
    }

    public UInt16 NetworkscoreTeamB
    {
        get
        {
            return this.scoreTeamB;
        }
        set
        {
            UInt16 b = value;
            ref UInt16 c = ref this.scoreTeamB;
            int d = 2;
            if (NetworkServer.localClientActive && !base.syncVarHookGuard)
            {
                base.syncVarHookGuard = true;
                this.UpdateScoreTeamB(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar<UInt16>(b, ref c, (uint)d);
        }
    }

    protected static void InvokeSyncListlistPosTeamA(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("SyncList listPosTeamA called on server.");
            return;
        }
        ((MainGameObserver)(object)obj).listPosTeamA.HandleMsg(reader);
    }

    protected static void InvokeSyncListlistPosTeamB(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("SyncList listPosTeamB called on server.");
            return;
        }
        ((MainGameObserver)(object)obj).listPosTeamB.HandleMsg(reader);
    }

    public override float GetNetworkSendInterval()
    {
        return 0.1f;
    }

    static MainGameObserver()
    {
        kRpcRpcTimeCountdown = -442551273;
        NetworkBehaviour.RegisterRpcDelegate(typeof(MainGameObserver), kRpcRpcTimeCountdown, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcTimeCountdown));
        kRpcRpcEndGame = 1432470664;
        NetworkBehaviour.RegisterRpcDelegate(typeof(MainGameObserver), kRpcRpcEndGame, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcEndGame));
        kRpcRpcNoReward = -219063291;
        NetworkBehaviour.RegisterRpcDelegate(typeof(MainGameObserver), kRpcRpcNoReward, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcNoReward));
        kListlistPosTeamA = 889417360;
        NetworkBehaviour.RegisterSyncListDelegate(typeof(MainGameObserver), kListlistPosTeamA, new NetworkBehaviour.CmdDelegate(InvokeSyncListlistPosTeamA));
        kListlistPosTeamB = 939750217;
        NetworkBehaviour.RegisterSyncListDelegate(typeof(MainGameObserver), kListlistPosTeamB, new NetworkBehaviour.CmdDelegate(InvokeSyncListlistPosTeamB));
        NetworkCRC.RegisterBehaviour("MainGameObserver", 0);
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool flag;
        if (forceAll)
        {
            writer.WritePackedUInt32((uint)this.scoreTeamA);
            writer.WritePackedUInt32((uint)this.scoreTeamB);
            Unity.GeneratedNetworkCode._WriteStructTeamNetworkStartPos_MainGameObserver(writer, this.listPosTeamA);
            Unity.GeneratedNetworkCode._WriteStructTeamNetworkStartPos_MainGameObserver(writer, this.listPosTeamB);
            return true;
        }
        flag = false;
        if ((base.syncVarDirtyBits & 1u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            writer.WritePackedUInt32((uint)this.scoreTeamA);
        }
        if ((base.syncVarDirtyBits & 2u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            writer.WritePackedUInt32((uint)this.scoreTeamB);
        }
        if ((base.syncVarDirtyBits & 4u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            Unity.GeneratedNetworkCode._WriteStructTeamNetworkStartPos_MainGameObserver(writer, this.listPosTeamA);
        }
        if ((base.syncVarDirtyBits & 8u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            Unity.GeneratedNetworkCode._WriteStructTeamNetworkStartPos_MainGameObserver(writer, this.listPosTeamB);
        }
        if (!flag)
        {
            writer.WritePackedUInt32(base.syncVarDirtyBits);
        }
        return flag;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        if (initialState)
        {
            this.scoreTeamA = (UInt16)reader.ReadPackedUInt32();
            this.scoreTeamB = (UInt16)reader.ReadPackedUInt32();
            Unity.GeneratedNetworkCode._ReadStructTeamNetworkStartPos_MainGameObserver(reader, this.listPosTeamA);
            Unity.GeneratedNetworkCode._ReadStructTeamNetworkStartPos_MainGameObserver(reader, this.listPosTeamB);
            return;
        }
        int num = (int)reader.ReadPackedUInt32();
        if ((num & 1) != 0)
        {
            this.UpdateScoreTeamA((UInt16)reader.ReadPackedUInt32());
        }
        if ((num & 2) != 0)
        {
            this.UpdateScoreTeamB((UInt16)reader.ReadPackedUInt32());
        }
        if ((num & 4) != 0)
        {
            Unity.GeneratedNetworkCode._ReadStructTeamNetworkStartPos_MainGameObserver(reader, this.listPosTeamA);
        }
        if ((num & 8) != 0)
        {
            Unity.GeneratedNetworkCode._ReadStructTeamNetworkStartPos_MainGameObserver(reader, this.listPosTeamB);
        }
    }
    #endregion
}
