/*
 * Runs offline practice. On start it spawns pooled items at marker children, caches enemy spawn
 * points and AI prefabs, spawns the chosen car, starts enemy waves and pings the server every
 * minute while connected. Each wave's size and strength come from the wave config, and destroying
 * a wave's last enemy starts the next wave. Collected items are despawned and respawned at the
 * same spot after their timer. Without a network manager instance, setup stops after loading and
 * debug buttons let the user pick a car.
 */
using UnityEngine;
using PathologicalGames;
using System.Collections;
using System.Collections.Generic;

public class SpawnManager : ManualSingletonMono<SpawnManager>
{
	/// <summary>
	/// Holds the next wave to spawn, starting at 1; a value of 0 or less turns enemy waves off.
	/// </summary>
	public int wave = 1;
	public int numEnemyInWave = 5;
	public int timeNotifySpawn = 5;

    [HideInInspector]
    public List<Transform> listItemTrans = new List<Transform>();

    [HideInInspector]
    public List<AIController> listEnemyInScene = new List<AIController>();

    private Transform[] listEnemySpawnPos;
    private Transform[] listItemSpawnPos;
    private GameObject[] listEnemyPrefab;
    private Transform mainCamTrans;

    private List<string> listItemsWeapon;
    private List<string> listItemsSupport;

    public GameObject itemSpawnPosContainer;
    public GameObject enemySpawnPosContainer;
    private GameObject waypointsContainer;
    /// <summary>
    /// Static, so enemy ids keep rising across scene loads. It is raised before use, so the first
    /// enemy gets 2.
    /// </summary>
    static uint increEnemyId = 1;

    [HideInInspector]
    public PlayerController player;
    /// <summary>
    /// Index into the shuffled prefab array for the next enemy; it wraps to 0 and is not reset
    /// between waves.
    /// </summary>
    private int curIdxPrefab = 0;
    private int idSelectedCar = 0;
    private bool isSpawnedPlayer = false;

    #region INIT

    private GUIStyle lbStyle;

    IEnumerator Start()
    {
        lbStyle = new GUIStyle();
        lbStyle.fontSize = 22;
        lbStyle.normal.textColor = Color.black;
        lbStyle.alignment = TextAnchor.MiddleCenter;

        ManualSingletonMono<PracticeUI>.instance.btnLeaderboard.SetActive(false);

        // Item prefabs are split by type into name lists, which supply random picks when a marker
        // names no prefab.
        BaseItem[] lstItems = Resources.LoadAll<BaseItem>("Prefabs/Items");
        if (lstItems != null)
        {
            listItemsWeapon = new List<string>();
            listItemsSupport = new List<string>();
            for (int i = 0; i < lstItems.Length; i++)
            {
                if (lstItems[i].itemType == ItemType.Weapon)
                {
                    listItemsWeapon.Add(lstItems[i].name);
                }
                else if (lstItems[i].itemType == ItemType.Support)
                {
                    listItemsSupport.Add(lstItems[i].name);
                }
            }
        }

        mainCamTrans = Camera.main.transform;

        if (itemSpawnPosContainer != null)
        {
            // Each child of the container is both a spawn point and a BaseItem that holds the
            // prefab name, item type and respawn time; its item spawns on the next frame.
            listItemSpawnPos = new Transform[itemSpawnPosContainer.transform.childCount];
            for (int i = 0; i < itemSpawnPosContainer.transform.childCount; i++)
            {
                listItemSpawnPos[i] = itemSpawnPosContainer.transform.GetChild(i);
                BaseItem item = listItemSpawnPos[i].GetComponent<BaseItem>();
                string itemNamePrefab = item.itemNamePrefab;
                // An empty prefab name gets a random prefab of the marker's type; markers of any
                // other type keep the empty name.
                if (itemNamePrefab == string.Empty && item.itemType == ItemType.Weapon)
                {
                    itemNamePrefab = listItemsWeapon[UnityEngine.Random.Range(0, listItemsWeapon.Count)];
                }
                else if (itemNamePrefab == string.Empty && item.itemType == ItemType.Support)
                {
                    itemNamePrefab = listItemsSupport[UnityEngine.Random.Range(0, listItemsSupport.Count)];
                }
                StartCoroutine(SpawnItem(itemNamePrefab,listItemSpawnPos[i].position,item.timeSpawn));
            }
        }
        else
        {
            Debug.LogError("MisSpawnEnemysing Item Spawn Pos Container!");
        }

        if (enemySpawnPosContainer != null)
        {
            listEnemySpawnPos = new Transform[enemySpawnPosContainer.transform.childCount];
            for (int i = 0; i < enemySpawnPosContainer.transform.childCount; i++)
            {
                listEnemySpawnPos[i] = enemySpawnPosContainer.transform.GetChild(i);
            }
        }
        else
        {
            Debug.LogError("Missing Enemy Spawn Pos Container!");
        }

        waypointsContainer = GameObject.FindGameObjectWithTag("WayPoint");
        if (waypointsContainer == null)
        {
            Debug.LogWarning("WayPoint not found!!!");
        }

        listEnemyPrefab = Resources.LoadAll<GameObject>("Prefabs/Offline/AI");
        // Without a network manager instance the player is not spawned here, and OnGUI offers the
        // debug car picker instead.
        if (OverloadSFS.Instance == null)
            yield break;

        SpawnPlayer(CarListComp.selectedIdxCar);

        if (wave > 0)
        {
            // The first wave starts two seconds after the player spawns, then waits its own notify
            // delay.
            yield return new WaitForSeconds(2);
            StartCoroutine(SpawnEnemy());
        }

        // The first ping comes after 60 seconds and repeats every 60 seconds; nothing is scheduled
        // if there is no connection at this point.
        if (OverloadSFS.Instance.SFS.IsConnected) // Ping Server
            InvokeRepeating("Ping", 60f, 60f);
    }

    #endregion

    void Update()
    {
        for (int i = 0; i < listItemTrans.Count; i++)
        {
            // Turns each item so its forward axis points opposite the camera's view direction,
            // using the camera's up, so items face the camera.
            listItemTrans[i].LookAt(listItemTrans[i].position + mainCamTrans.rotation * Vector3.back, mainCamTrans.rotation * Vector3.up);
        }
    }

    #region FUNC
    void OnGUI()
    {
        // The debug picker is shown only until a player is spawned.
        if (OverloadSFS.Instance == null)
        {
            if (!isSpawnedPlayer)
            {
                if (GUI.Button(new Rect(Screen.width / 2 - 50, 150, 100, 50), "Spawn Player"))
                {
                    CarListComp.selectedIdxCar = idSelectedCar;
                    SpawnPlayer(idSelectedCar);
                    if (wave > 0)
                    {
                        StartCoroutine(SpawnEnemy());
                    }
                }
                if (GUI.Button(new Rect(Screen.width / 2 - 150, 50, 50, 50), "Prev"))
                {
                    // Wraps both ways: with 4 character records, Prev from 0 gives 3 and Next from
                    // 3 gives 0.
                    idSelectedCar--;
                    if (idSelectedCar < 0)
                    {
                        idSelectedCar = SGConfigManager.configCharacter.Records.Count - 1;
                    }
                }
                if (GUI.Button(new Rect(Screen.width / 2 + 100, 50, 50, 50), "Next"))
                {
                    idSelectedCar++;
                    if (idSelectedCar >= SGConfigManager.configCharacter.Records.Count)
                    {
                        idSelectedCar = 0;
                    }
                }
                GUI.Label(new Rect(Screen.width / 2 - 50, 50, 100, 50), SGConfigManager.configCharacter.GetStatByID(idSelectedCar).carIcon, lbStyle);
            }
        }
    }

    public PlayerController SpawnPlayer(int _idCar)
    {
        ConfigCharacterRecord character = SGConfigManager.configCharacter.GetStatByID(_idCar);
        if (character != null)
        {
            // Loads the car's offline prefab using the name from the character config, and gives
            // the player gun id 0, which no enemy receives.
            player = SGGameObjectUtils.LoadGameObject("Prefabs/Offline/Player/" + character.carPlayerPrefab).GetComponent<PlayerController>();
            player.idCar = _idCar;
            player.tag = "Player";
            player.SetGunID(0);

            // The object tagged Respawn sets the start position and rotation; without one, the
            // position is left as loaded.
            GameObject respawn = GameObject.FindGameObjectWithTag("Respawn");
            if (respawn != null)
            {
                player.transform.position = respawn.transform.position;
                player.transform.rotation = respawn.transform.rotation;
            }

            GameObject cam = GameObject.Find("Cameras");
            if (cam != null)
            {
                // Camera targets are set only when an object named Cameras exists.
                Camera.main.GetComponent<SmoothFollow>().target = player.transform;
                Camera.main.transform.rotation = player.transform.rotation;
                if (Camera.main.GetComponent<CameraOrbit>() != null) {
                    Camera.main.GetComponent<CameraOrbit>().target = player.transform;
                }
                GameObject camTarget = GameObject.FindGameObjectWithTag("CamTarget");
                if (camTarget != null)
                {
                    camTarget.GetComponent<SmoothFollow>().target = player.transform;
                    camTarget.transform.rotation = player.transform.rotation;
                }
            }
            isSpawnedPlayer = true;
            return player;
        }
        // Returns null, and leaves the picker visible, when the id has no character config.
        return null;
    }

    /// <summary>
    /// Destroy enemy, spawn next wave when none is left
    /// </summary>
    /// <param name="enemy"></param>
    public void DestroyEnemy(AIController enemy)
    {
        listEnemyInScene.Remove(enemy);
        Destroy(enemy.gameObject);
        // Removing the last enemy starts the next wave, which announces itself and waits
        // timeNotifySpawn seconds before spawning.
        if (listEnemyInScene.Count <= 0)
        {
            StartCoroutine(SpawnEnemy());
        }
    }

    public IEnumerator SpawnEnemy()
    {
        if (this.wave <= 0)
        {
            yield break;
        }
        ManualSingletonMono<PracticeUI>.instance.NotifyWave(this.wave, timeNotifySpawn);
        yield return new WaitForSeconds(timeNotifySpawn);
        // Waves beyond the config reuse the last record: with 5 records, wave 7 uses record 5,
        // while the wave counter still climbs.
        int _curWave = this.wave;
        if (_curWave > SGConfigManager.configWave.Records.Count)
        {
            _curWave = SGConfigManager.configWave.Records.Count;
        }
        ConfigWaveRecord config = SGConfigManager.configWave.GetWave(_curWave);
        if (config != null)
        {
            int _numEnemies = config.numEnemies;
            float _hPercent = config.hPercent;
            float _damagePercent = config.damagePercent;
            bool _canDrift = config.canDrift;
            bool _canUseSpecialSkill = config.canUseSpecialSkill;
            // The prefab order is reshuffled every wave, but curIdxPrefab carries on from the last
            // wave, so consecutive waves draw from different shuffles.
            this.ReShuffleListCar();
            for (int i = 0; i < _numEnemies; i++)
            {
                AIController enemy = SGGameObjectUtils.LoadGameObject(listEnemyPrefab[curIdxPrefab]).GetComponent<AIController>();
                // Stats are looked up by the prefab name without its "_AI" part; if no record
                // matches, idCar is left unchanged.
                string carName = listEnemyPrefab[curIdxPrefab].name.Replace("_AI", string.Empty);
                ConfigStatsRecord conf = SGConfigManager.configStats.GetStatsByName(carName);
                if (conf != null)
                {
                    enemy.idCar = conf.id;
                }
                // Enemy i uses spawn point i, so the container needs at least as many children as
                // the largest enemy count of any wave.
                enemy.transform.position = listEnemySpawnPos[i].position;
                CarAI enemyAI = enemy.GetComponent<CarAI>();
                // Each enemy starts at a random waypoint index among the children of the WayPoint
                // object.
                enemyAI.currentWaypoint = UnityEngine.Random.Range(0, waypointsContainer.transform.childCount);
                enemyAI.canUseSpecialSkill = _canUseSpecialSkill;
                enemyAI.canDrift = _canDrift;
                CarProperties enemyCarProp = enemy.GetComponent<CarProperties>();
                enemy.hpPercent = _hPercent;
                enemy.damagePercent = _damagePercent;
                enemy.carProps = enemyCarProp;
                listEnemyInScene.Add(enemy);
                increEnemyId++;
                curIdxPrefab++;
                if (curIdxPrefab >= listEnemyPrefab.Length)
                {
                    curIdxPrefab = 0;
                }
				// Ids start at 2 for the first enemy, because the counter is raised before this
				// call.
				enemy.SetGunID (increEnemyId);
            }
        }
        else
        {
            Debug.LogError("Can't get config wave " + _curWave);
        }
        // The wave number advances even when the config is missing, so the next call asks for the
        // following wave.
        this.wave++;
    }
    IEnumerator SpawnItem(string itemName, Vector3 pos, float timeSpawn, float timeDelay = 0)
    {
        // A zero delay still waits one frame before spawning.
        if (timeDelay == 0)
        {
            yield return null;
        }
        else
        {
            yield return new WaitForSeconds(timeDelay);
        }
        SpawnPool sp = PoolManager.Pools[DefinedPoolName.ITEM];
        Transform item = sp.Spawn(itemName);
        item.position = pos;
        item.GetComponent<BaseItem>().timeSpawn = timeSpawn;
        listItemTrans.Add(item);
    }

    public void DestroyItem(GameObject item)
    {
        Vector3 itemPos = item.transform.position;
        listItemTrans.Remove(item.transform);
        SpawnPool sp = PoolManager.Pools[DefinedPoolName.ITEM];
        sp.Despawn(item.transform);
        BaseItem itemComp = item.GetComponent<BaseItem>();
        // A weapon item always respawns as a random weapon, even if it names a prefab. A support
        // item keeps its named prefab or gets a random support prefab, and any other type gets a
        // random weapon.
        string _itemNamePrefab = listItemsWeapon[UnityEngine.Random.Range(0, listItemsWeapon.Count)];
        if (itemComp.itemType == ItemType.Support)
        {
            if (itemComp.itemNamePrefab == string.Empty)
            {
                _itemNamePrefab = listItemsSupport[UnityEngine.Random.Range(0, listItemsSupport.Count)];
            }
            else
            {
                _itemNamePrefab = itemComp.itemNamePrefab;
            }
        }
        // The stored timeSpawn is both passed on and used as the delay, so the replacement appears
        // timeSpawn seconds later at the same position.
        StartCoroutine(SpawnItem(_itemNamePrefab, itemPos, itemComp.timeSpawn, itemComp.timeSpawn));
    }
    private void ReShuffleListCar()
    {
        {
            for (int i = 0; i < listEnemyPrefab.Length; i++)
            {
                var aPref = listEnemyPrefab[i];
                // Fisher-Yates shuffle: each slot swaps with a random slot from itself to the end,
                // since the int overload of Random.Range excludes the upper bound.
                int rndIndex = UnityEngine.Random.Range(i, listEnemyPrefab.Length);
                listEnemyPrefab[i] = listEnemyPrefab[rndIndex];
                listEnemyPrefab[rndIndex] = aPref;
            }
        }
    }
    #endregion

    private void Ping()
    {
        // Sends an extension request with an empty payload and the ping-pong command.
        if (OverloadSFS.Instance.SFS != null)
        {
            var payload = new Sfs2X.Entities.Data.SFSObject();
            var req = new Sfs2X.Requests.ExtensionRequest(LobbyConstants.CMD_CUSTOM_PINGPONG, payload);
            OverloadSFS.Instance.SFS.Send(req);
        }
    }
}
