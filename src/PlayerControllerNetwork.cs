/*
 * Runs one networked player car on every machine in the match. It covers spawn setup, per-frame
 * targeting and firing, damage and shield accounting, item pickups, death, respawn, and a
 * heartbeat that drops silent clients. The owning client detects hits on its car, sums them and
 * reports them through Cmd methods. The server applies HP, kills, assists and team scores, then
 * sends the results out through Rpc methods and SyncVars that every copy applies. Setup runs
 * through Awake, OnStartLocalPlayer, the Start coroutine (which waits for a non-zero unetId) and
 * SetCarData. Cars find one another through the shared unetPlayers dictionary, keyed by unetId.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Thinksquirrel.Utilities;

using PathologicalGames;

using TMPro;
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Sends this behaviour's state updates on channel 0, at most once every 0.05 s.
/// GetNetworkSendInterval near the end of the class returns the same 0.05, so keep the two values
/// in step when changing either one.
/// </summary>
[NetworkSettingsAttribute(channel = 0, sendInterval = 0.05f)]
public class PlayerControllerNetwork : BaseControllerNetwork
{
    /// <summary>
    /// Display name. On the local copy it is set in OnStartLocalPlayer from
    /// SGPlayersManager.PlayerMe, or to "Anonymous" when there is no PlayerMe. It also becomes the
    /// GameObject name and the floating label other clients show above the car. The server copies
    /// it to the new object on respawn.
    /// </summary>
    [HideInInspector]
    [SyncVar]
    public string nickName;

    /// <summary>
    /// Support skill id. The local copy adds it to its skill manager in OnStartLocalPlayer, and
    /// other copies add it in SetSkillSupport. It is also cast to the Skills enum for the
    /// start-of-game analytics event.
    /// </summary>
    [SyncVar]
    [HideInInspector]
    public ushort idSkillSupport;
    
    /// <summary>
    /// Index of this car in NetworkManager.spawnPrefabs, and the key for the character, stat and
    /// voice lookups. It holds -1 until the server sets it through NetworkidxPlayerPrefab when it
    /// creates the car in CmdRespawnPlayer.
    /// </summary>
    [HideInInspector]
    [SyncVar]
    public short idxPlayerPrefab = -1;

    /// <summary>
    /// Skin config id that SetSkin looks up. In OnStartLocalPlayer the value 5 also makes the spawn
    /// voice always use clip 0 instead of a random pick between two clips.
    /// </summary>
    [HideInInspector]
    [SyncVar]
    public int skinId;

    /// <summary>
    /// unetId of the enemy the main guns aim at; 0 means no target. The local player chooses it
    /// each frame in UpdateLocalPlayer and sends it with CmdUpdateTargetId. Other clients read the
    /// replicated value in UpdateNonLocalPlayer, so their copy of this car fires at the same
    /// target.
    /// </summary>
    [SyncVar]
    [HideInInspector]
    public uint targetId;

    /// <summary>
    /// Repeat period in seconds for SendHitDamage. Hits are summed in totalDamage and reported at
    /// most about 20 times a second, rather than as one command per projectile.
    /// </summary>
    private float timeHitDamageSendToServer = 0.05f;

    /// <summary>
    /// Player skills as "id:level" pairs joined by '-', for example "3:2-7:1". SetCarData parses
    /// the string, and RespawnPlayer passes it unchanged to the new object.
    /// </summary>
    [SyncVar]
    [HideInInspector]
    public string strSkills;

    /// <summary>
    /// Car chips as "chip:level" pairs joined by ';', for example "12:3;15:1". SetCarData applies
    /// only the pairs in which both numbers parse to a non-zero value.
    /// </summary>
    [SyncVar]
    [HideInInspector]
    public string strCarChips;

    //reconnect properities
    [HideInInspector]
    [SyncVar]
    public Vector3 reconnectPos;

    /// <summary>
    /// Euler angles that go with reconnectPos. A reconnectPos of Vector3.zero means "no saved
    /// pose". OnStartLocalPlayer and SetCarData restore the pose only when it is non-zero, then
    /// zero both fields so the next spawn uses a normal spawn point.
    /// </summary>
    [HideInInspector]
    [SyncVar]
    public Vector3 reconnectRot;

    /// <summary>
    /// Kill count. The hook runs when a change arrives through OnDeserialize, and on a host it runs
    /// from the NetworkcountKilled setter. It updates the local HUD and sends analytics.
    /// </summary>
    [HideInInspector]
    [SyncVar(hook = "HookCountKilled")]
    public ushort countKilled;

    /// <summary>
    /// Death count, raised by the server when HP reaches 0. OnStartLocalPlayer plays a spawn voice
    /// only when this is a multiple of 3, so a player with 0, 3 or 6 deaths hears it and one with
    /// 1, 2, 4 or 5 does not.
    /// </summary>
    [SyncVar(hook = "HookCountDead")]
    [HideInInspector]
    public ushort countDead;

    /// <summary>
    /// Assist count, raised by the server on cars that hit a victim within
    /// GameLogic.MAX_TIME_ASSIST before its death without landing the kill.
    /// </summary>
    [HideInInspector]
    [SyncVar(hook = "HookCountAssist")]
    public ushort countAssist;

    /// <summary>
    /// Server-side map from attacker unetId to the Time.time of that attacker's latest reported
    /// hit. Only the capture-the-point and team deathmatch modes fill it. On a kill, entries still
    /// inside the assist window become assists, and the map is then emptied.
    /// </summary>
    private Dictionary<uint, float> dictAssists = new Dictionary<uint, float>();

    /// <summary>
    /// Static reference to the local player's car, set in OnStartLocalPlayer. A respawn creates a
    /// new object, so the reference moves to the new car each time.
    /// </summary>
    static public PlayerControllerNetwork playerMeObject;
    /// <summary>
    /// HUD panel for the local player, found by the name "PlayerInfo" in OnStartLocalPlayer. It
    /// stays null on other players' copies, which is why CurrentHP, Guard and the count hooks check
    /// it before use.
    /// </summary>
    [HideInInspector]
    public PlayerInfoUI playerMeInfoUI;

    /// <summary>
    /// Passed to the PlayerModel that Start creates when this car's unetId is not yet in
    /// unetPlayers.
    /// </summary>
    [HideInInspector]
    public string uid;

    /// <summary>
    /// Best kill streak. The server raises it when a kill pushes curKillStreak above it and when
    /// this car dies. RespawnPlayer carries it to the new object through PlayerPrefabProperties.
    /// </summary>
    [HideInInspector]
    public ushort maxKillStreak;

    /// <summary>
    /// Kills since this object spawned. RespawnPlayer does not copy it, so the streak starts again
    /// from 0 after a respawn.
    /// </summary>
    [HideInInspector]
    public ushort curKillStreak;

    /// <summary>
    /// Copied from the old object to the new one in CmdRespawnPlayer, so it survives respawns.
    /// </summary>
    [HideInInspector]
    public ushort timeStart = 0;

    /// <summary>
    /// While true, FireMainGun returns at once. Damage from the local player's projectiles to this
    /// car is then reported by the attacker through CmdSendDamageIdle, not by the victim's own
    /// client.
    /// </summary>
    [HideInInspector]
    public bool idleState;

    /// <summary>
    /// Damage the owning client has seen its car take since the last SendHitDamage. It is reset to
    /// 0 after each report, and also each tick while canTakeDamage is false.
    /// </summary>
    private Int16 totalDamage;

    /// <summary>
    /// unetId of the owner of the latest non-friendly projectile that hit this car. It is sent with
    /// the summed damage, so the server credits the whole batch to that player.
    /// </summary>
    private uint lastHitNetId;

    [HideInInspector]
    public string carName;

    [HideInInspector]
    public string charName;

    /// <summary>
    /// Seconds since the last CmdUpdateHeartBeat. Only the server counts it, in Update.
    /// </summary>
    private float curTimeHeartBeat;

    private bool sentCommandDie;

    public PlayerControllerNetwork()
    {
    }

    /// <summary>
    /// Replicated list of weapon items this car has picked up, so a client that first sees the car
    /// later can rebuild its guns in SetCarData. Each item is written as packed idxWeapon, packed
    /// amount and the weaponName string, and DeserializeItem must read the same three fields in the
    /// same order.
    /// </summary>
    public class SyncWeapons : SyncListStruct<SyncListWeaponsItem>
    {
        public override void SerializeItem(NetworkWriter writer, SyncListWeaponsItem item)
        {
            // A negative int cast to uint wraps, and the (int) cast in DeserializeItem wraps it
            // back, so a value such as -1 survives the trip unchanged.
            writer.WritePackedUInt32((uint)item.idxWeapon);
            writer.WritePackedUInt32((uint)item.amount);
            writer.Write(item.weaponName);
        }

        /// <summary>
        /// Builds a fresh struct from the three fields, in the order SerializeItem wrote them.
        /// </summary>
        public override SyncListWeaponsItem DeserializeItem(NetworkReader reader)
        {
            SyncListWeaponsItem syncListWeapon = new SyncListWeaponsItem();
            syncListWeapon.idxWeapon = (int)reader.ReadPackedUInt32();
            syncListWeapon.amount = (int)reader.ReadPackedUInt32();
            syncListWeapon.weaponName = reader.ReadString();
            return syncListWeapon;
        }
    }
    /// <summary>
    /// Bound to this behaviour in Awake with the id kListsyncWeaponsItem. The server updates or
    /// adds entries in CmdAddItemToList and clears the list when the car dies.
    /// </summary>
    public SyncWeapons syncWeaponsItem = new SyncWeapons();

    //Aim Target
    private Transform aimTarget; //sprite 
    /// <summary>
    /// Renderer of the idle crosshair. It is hidden while a target is locked, so only the lock
    /// marker under the aim target shows.
    /// </summary>
    private SpriteRenderer aimTargetSprite;

    //Lock target network
    [HideInInspector]
    public Animator lockTarget; //use in car control processing
    /// <summary>
    /// HUD images for the gun slots, filled in OnStartLocalPlayer from objects tagged "SlotItem" in
    /// name order. Entry i matches gun i in gunner.ListGuns.
    /// </summary>
    [HideInInspector]
    public List<Image> listSlotItemUI = new List<Image>();
    /// <summary>
    /// Receives the slot at sorted position 2. Grenade i, which is weapon index i + 2, is drawn in
    /// entry i.
    /// </summary>
    [HideInInspector]
    public List<Image> listSlotGrenadeUI = new List<Image>();

    //KillCam
    Transform killerTrans;

    //Secne camera
    private SmoothFollow mainCamSmoothFollow;

    // support skill
    BaseSkill activeSkill;

    /// <summary>
    /// Local position and scale of the aim target, saved in Awake. They are restored whenever no
    /// target is locked, after the crosshair has been moved and scaled onto an enemy.
    /// </summary>
    Vector3 originAimPos;
    Vector3 originAimScale;

    /// <summary>
    /// Support skill that the Q key triggers. UpdateLocalPlayer reads its cooldown for the HUD, and
    /// RpcUseActiveSkill replays it on every client.
    /// </summary>
    public BaseSkill ActiveSkill
    {
        get
        {
            return this.activeSkill;
        }
        set
        {
            this.activeSkill = value;
        }
    }

    /// <summary>
    /// Applies an HP value on this machine and refreshes its display. A dead car is forced to 0,
    /// then the value is clamped to 0..maxHP, so 150 with maxHP 120 becomes 120. The local player's
    /// HUD shows the numbers, another player's floating bar shows the fraction, and UpdateHPEvent
    /// fires last with the clamped value.
    /// </summary>
    public Int16 CurrentHP
    {
        get
        {
            return this.currentHP;
        }
        set
        {
            if (this.carProps.IsDie)
            {
                value = 0;
            }
            this.NetworkcurrentHP = value;
            this.NetworkcurrentHP = (Int16)Mathf.Clamp(this.currentHP, 0, this.maxHP);
            var hpPercent = this.currentHP / (float)this.maxHP;
            if (this.isLocalPlayer)
            {
                if (this.playerMeInfoUI != null)
                {
                    this.playerMeInfoUI.SetHP(this.currentHP, this.maxHP);
                }
            }
            else
            {
                if (this.carProps.healthBarTrans != null)
                {
                    this.carProps.healthBarImage.fillAmount = hpPercent;
                    // In DeathMatch the bar's colour moves from green toward red as HP falls. At
                    // 40 % HP red is 1 - 0.4 × 0.75 = 0.7 and green is 0.4; at full HP red is 0.25
                    // and green is 1.
                    if (MainGameObserver.gameMode == GameMode.DeathMatch)
                    {
                        this.carProps.healthBarImage.color = new Color(Mathf.Clamp(1 - (hpPercent * 0.75f), 0, 1), hpPercent, 0);
                    }
                }
            }

            this.carEvent.InvokeUpdateHPEvent(this.currentHP, this.maxHP);
        }
    }

    //NetworkGuard for all player
    public Int16 Guard
    {
        get
        {
            return this.guard;
        }
        // Applies a shield value. The HUD is refreshed every time. A positive value shows the
        // shield only on this copy. At 0 or below the shield is hidden, and the owning client also
        // asks the server, through CmdUpdateGuard(false), to hide it on every client.
        set
        {
            this.Networkguard = value;

            if (this.playerMeInfoUI != null)
            {
                this.playerMeInfoUI.SetGuard(this.guard);
            }

            if (this.guard <= 0)
            {
                this.carProps.shield.SetActive(false);

                if (this.isLocalPlayer)
                {
                    this.CallCmdUpdateGuard(false);
                }
            }
            else
            {
                this.carProps.shield.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Plain accessor for the damage that SendHitDamage will report next.
    /// </summary>
    public Int16 TotalDamage
    {
        get
        {
            return this.totalDamage;
        }
        set
        {
            this.totalDamage = value;
        }
    }

    /// <summary>
    /// Plain accessor for the attacker that the next damage report will credit.
    /// </summary>
    public uint LastHitNetId
    {
        get
        {
            return this.lastHitNetId;
        }
        set
        {
            this.lastHitNetId = value;
        }
    }


    #region Init And Start

    /// <summary>
    /// Runs on every copy of the car. canTakeDamage starts false, so SendHitDamage discards any
    /// hits until InvokeHideShield enables damage 3 s later.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        this.canTakeDamage = false;

        //Init Skill
        this.carProps.skillManager = ScriptableObject.CreateInstance<SkillManager>();
        // CreateInstance gives each car its own skill and status-effect managers, so their state
        // is never shared between cars. The passive skill is added here; support skills wait for
        // replicated data.
        this.carProps.skillManager.AddPassiveSkillByID((int)this.carProps.typePassiveSkill, this.gameObject);

        //Init status effect
        this.carProps.statusEffectManager = ScriptableObject.CreateInstance<StatusEffectManager>();

        //Set origin Aim Target Pos
        this.aimTarget = this.trans.FindChild("AimTarget");
        // Assumes the prefab has a child named "AimTarget" with a sprite. The lock Animator sits
        // on child 0 of that child's child 0.
        this.aimTargetSprite = this.aimTarget.GetComponent<SpriteRenderer>();
        this.lockTarget = this.aimTarget.GetChild(0).GetChild(0).GetComponent<Animator>();
        this.originAimPos = this.aimTarget.localPosition;
        this.originAimScale = this.aimTarget.localScale;

        //Init shield
        this.carProps.shield.SetActive(true);
        // Spawn protection: the shield stays up for 3 s, then InvokeHideShield removes it and
        // starts accepting damage.
        this.Invoke("InvokeHideShield", 3.0f);

        //Register events
        this.GetComponent<CarEventHandler>().OnCarDamageEvent += this.OnCarDamageByBullet;

        // Binds the sync list to this behaviour and to the id registered in the static
        // constructor. This must happen before the list is serialized or receives messages.
        this.syncWeaponsItem.InitializeBehaviour(this, kListsyncWeaponsItem);
    }

    /// <summary>
    /// Runs on the owning client only. It takes over the cameras, HUD and singleton UI for this
    /// car, places the car at its spawn or reconnect pose, resets the item slots, sets the name and
    /// skills, and starts the damage and heartbeat timers. A respawn creates a new object, so all
    /// of this runs again after each death. Start later relies on mainCamSmoothFollow, which is set
    /// here.
    /// </summary>
    public override void OnStartLocalPlayer()
    {
        base.OnStartLocalPlayer();

        //Reset main camera
        this.mainCamSmoothFollow = Camera.main.GetComponent<SmoothFollow>();

        //Register events
        this.carEvent.OnShieldDamageEvent += this.OnShieldDamageByBullet;
        // Shield, area damage and pickup handlers are attached only on the owner, while
        // OnCarDamageByBullet is attached on every copy in Awake.
        this.carEvent.OnTakeDamageAOEEvent += this.OnTakeDamageAOE;
        this.carEvent.OnGetItemEvent += this.OnGetItem;
        this.carProps.radarCol.GetComponent<RadarDetect>().OnLockedTargetEvent += this.OnLockedTarget;

        //Set tag to "Player"
        this.tag = "Player";
        // The "Player" tag marks the local car. The count hooks and the kill feed use it to tell
        // "me" apart from copies tagged "Ally" or "Enemy".
        PlayerControllerNetwork.playerMeObject = this;

        ManualSingletonMono<MainUI>.Instance.enabled = true;
        ManualSingletonMono<MainUI>.Instance.hudMainGame.SetActive(true);
        ManualSingletonMono<MainUI>.Instance.ResetAllCooldownItem();
        ManualSingletonMono<MainUI>.Instance.ResetIndicator();
        ManualSingletonMono<MainUI>.Instance.DisableSkillUI(false);

        ManualSingletonMono<HudTextNotifyUI>.Instance.HideRespawn();

        this.killerTrans = null;

        ManualSingletonMono<EffectIcon>.Instance.refPlayerMe = this;
        ManualSingletonMono<EffectIcon>.Instance.dictEffectIcons.Clear();
        SGGameObjectUtils.ClearAllChild(ManualSingletonMono<EffectIcon>.Instance.content);
        // The HUD object must be named exactly "PlayerInfo"; the damage direction indicator is
        // cleared for the new life.
        this.playerMeInfoUI = GameObject.Find("PlayerInfo").GetComponent<PlayerInfoUI>();
        this.playerMeInfoUI.ResetDamageDirection();

        this.mainCamSmoothFollow.enabled = true;
        this.mainCamSmoothFollow.Target = this.trans;

        // A second camera tagged "CamTarget" follows the car too. UpdateLocalPlayer scales the
        // crosshair by distance from its forward plane.
        this.carProps.camTarget = GameObject.FindGameObjectWithTag("CamTarget").GetComponent<Camera>();
        if (this.carProps.camTarget != null)
        {
            this.carProps.camTarget.GetComponent<SmoothFollow>().Target = this.trans;
            this.carProps.camTarget.enabled = true;
            this.carProps.camTarget.gameObject.SetActive(true);
        }
        

        // Hides the shield at once on the owner's screen. The fresh-spawn branch below then sets
        // Guard = 500, and that setter shows it again.
        this.carProps.shield.SetActive(false);

        //Check reconect pos reconnectRot
        if (this.reconnectPos != Vector3.zero)
        {
            // Reconnect: restores both the controller's start pose and the transform. The SyncVars
            // are then zeroed so a later respawn is not treated as a reconnect. This branch gives
            // no spawn shield.
            this.carUserControl.SetStartPosition(this.reconnectPos);
            this.carUserControl.SetStartRotation(Quaternion.Euler(this.reconnectRot));
            this.trans.position = this.reconnectPos;
            this.trans.rotation = Quaternion.Euler(this.reconnectRot);

            // Zeroing through the Network setters marks the values changed, so the cleared pose is
            // part of the next state update.
            this.NetworkreconnectPos = Vector3.zero;
            this.NetworkreconnectRot = Vector3.zero;
        }
        else
        {
            // Fresh spawn: 500 shield points. InvokeHideShield sets Guard back to 0 three seconds
            // after Awake, whatever is left.
            this.Guard = 500;

            //Set pos to spawn pos
            if (MainGameObserver.gameMode == GameMode.TeamDeathMatch || MainGameObserver.gameMode == GameMode.CaptureThePoint)
            {
                // Team modes: two slots share one spawn point per team, because slotId / 2 maps
                // slots 0 and 1 to entry 0 and slots 2 and 3 to entry 1. If the team's list is
                // empty, an error is logged and the car goes to the origin with zero rotation.
                float posX = 0;
                float posY = 0;
                float posZ = 0;
                float rotX = 0;
                float rotY = 0;
                float rotZ = 0;
                if (this.team == (byte)Team.A)
                {
                    if (MainGameObserver.Instance.listPosTeamA.Count > 0)
                    {
                        posX = MainGameObserver.Instance.listPosTeamA[slotId/2].posX;
                        posY = MainGameObserver.Instance.listPosTeamA[slotId/2].posY;
                        posZ = MainGameObserver.Instance.listPosTeamA[slotId/2].posZ;
                        rotX = MainGameObserver.Instance.listPosTeamA[slotId/2].rotX;
                        rotY = MainGameObserver.Instance.listPosTeamA[slotId/2].rotY;
                        rotZ = MainGameObserver.Instance.listPosTeamA[slotId / 2].rotZ;
                    }
                    else
                    {
                        Debug.LogError("Init Pos Team A Failed!");
                    }
                    // Avatar background tint: blue for team A here, orange for team B below.
                    this.playerMeInfoUI.teamBGAvatar.color = new Color(30/255f, 143/255f, 255/255f, 1);
                }
                else
                {
                    if (MainGameObserver.Instance.listPosTeamB.Count > 0)
                    {
                        posX = MainGameObserver.Instance.listPosTeamB[slotId/2].posX;
                        posY = MainGameObserver.Instance.listPosTeamB[slotId/2].posY;
                        posZ = MainGameObserver.Instance.listPosTeamB[slotId/2].posZ;
                        rotX = MainGameObserver.Instance.listPosTeamB[slotId/2].rotX;
                        rotY = MainGameObserver.Instance.listPosTeamB[slotId/2].rotY;
                        rotZ = MainGameObserver.Instance.listPosTeamB[slotId / 2].rotZ;
                    }
                    else
                    {
                        Debug.LogError("Init Pos Team B Failed!");
                    }
                    this.playerMeInfoUI.teamBGAvatar.color = new Color(255 /255f, 105/ 255f, 46/ 255f, 1);
                }
                this.carUserControl.SetStartPosition(new Vector3(posX, posY, posZ));
                this.carUserControl.SetStartRotation(Quaternion.Euler(rotX, rotY, rotZ));
                this.trans.position = new Vector3(posX, posY, posZ);
                this.trans.rotation = Quaternion.Euler(rotX, rotY, rotZ);
            }
            else
            {
                // Other modes keep the spawned position. Only the rotation is matched, taken from
                // the first configured spawn point within 2 units of the car's position. If no
                // spawn point is that close, the rotation is left unchanged.
                for (int i = 0; i < MainGameObserver.Instance.listSpawnPos.Count; i++)
                {
                    Vector3 pos = MainGameObserver.Instance.listSpawnPos[i];
                    if (Vector3.Distance(pos, this.trans.position) <= 2.0f)
                    {
                        this.trans.rotation = Quaternion.Euler(MainGameObserver.Instance.listSpawnRot[i]);
                        break;
                    }
                }
            }
        }

        // Points both follow cameras the same way as the car, so the view starts behind the car.
        Camera.main.transform.rotation = this.trans.rotation;
        this.carProps.camTarget.transform.rotation = this.trans.rotation;

        #region setup UI
        // Slot objects are found by tag and sorted by name, because FindGameObjectsWithTag returns
        // no fixed order. Each slot is then emptied: no sprite, full transparency and no count
        // text.
        GameObject[] slots = GameObject.FindGameObjectsWithTag("SlotItem");
        System.Array.Sort(slots, (GameObject go1, GameObject go2) => go1.name.CompareTo(go2.name));
        listSlotItemUI.Clear();
        if (slots != null && slots.Length > 0)
        {
            for (int i = 0; i < slots.Length; ++i)
            {
                Image imgSlot = slots[i].GetComponent<Image>();
                imgSlot.sprite = null;
                imgSlot.color = new Color(1f, 1f, 1f, 0f);
                slots[i].transform.FindChild("amount_Extra").GetComponent<TextMeshProUGUI>().text = string.Empty;

                // Sorted position 2 becomes the grenade slot and every other position becomes a
                // gun slot, which gives the split used by FireWeaponItem and RpcAddGunWeaponItem.
                if (i == 2)
                {
                    listSlotGrenadeUI.Add(imgSlot);
                }
                else
                {
                    listSlotItemUI.Add(imgSlot);
                }
            }
        }

        // The special skill icon comes from SpriteRepository. Its disabled version is loaded from
        // Resources under the same icon name with "_off" appended.
        var special = GameObject.Find("SlotSpecialSkill");
        if (special != null)
        {
            special.transform.GetComponent<Image>().sprite = SpriteRepository.GetSpecialSkillSprite(this.carProps.gunner.specialSkill.iconName);
            special.transform.FindChild("imgDisableSkill").GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/SpecialSkills/" + this.carProps.gunner.specialSkill.iconName + "_off");
            special.transform.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        }
        #endregion

        // The special skill is stamped with this car's unetId. Start does this again once unetId
        // is known to be non-zero.
        this.carProps.gunner.specialSkill.AssignSpecSkID(this.unetId);
        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
        {
            this.NetworknickName = Singleton<SGPlayersManager>.Instance.PlayerMe.Nickname;
            Singleton<SGPlayersManager>.Instance.PlayerMe.pNet = this;
        }
        else
        {
            this.NetworknickName = "Anonymous";
        }
        this.name = this.nickName;
        this.carProps.nickname = this.nickName;

        // Sets the HUD avatar for this prefab index and keeps the returned name for the kill feed.
        this.charName = this.playerMeInfoUI.SetAvatarByIdInfo(this.idxPlayerPrefab);

        // Adds and applies the support skill from the replicated idSkillSupport. The active choice
        // then comes from SkillListComp.idSkillChosen; other players' copies use idSkillSupport
        // for both steps in SetSkillSupport.
        this.carProps.skillManager.AddSupportSkillByID(this.idSkillSupport, this.gameObject);

        //Updaste skills
        this.carProps.skillManager.Apply();
        this.carProps.skillManager.SetSupportSkillByID(SkillListComp.idSkillChosen, this.gameObject);
        
        string skinName = string.Empty;
        this.SetSkin(out skinName);

        // Both timers stop when this object is destroyed on respawn; the new object's
        // OnStartLocalPlayer starts them again.
        this.InvokeRepeating("SendHitDamage", 0.05f, this.timeHitDamageSendToServer);
        this.InvokeRepeating("SendHeartBeat", 0.1f, 0.1f);

        if (UISingleton<UIManager>.Instance != null)
        {
            UIManager.HideLoading();
        }

        //Set player me conn
        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
        {
            // Points PlayerMe at this new object and registers it, or updates the entry, under
            // unetId in unetPlayers. Damage, kill and target lookups across cars go through this
            // dictionary.
            Singleton<SGPlayersManager>.Instance.PlayerMe.pNet = this;
            if (!Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(this.unetId))
            {
                Singleton<SGPlayersManager>.Instance.unetPlayers.Add(this.unetId, Singleton<SGPlayersManager>.Instance.PlayerMe);
            }
            else
            {
                Singleton<SGPlayersManager>.Instance.unetPlayers[this.unetId].pNet = this;
            }
        }
        //dict player 
        ConfigCharacterRecord ccRecord = SGConfigManager.configCharacter.GetStatByID(idxPlayerPrefab);
        if (ccRecord != null)
        {
            // The local copy takes carIcon as carName for analytics. Other copies take the
            // record's carName in SetCarData.
            this.carName = ccRecord.carIcon;
        }

        // isFirstPlayerSpawn is cleared in OnDie, so the start-of-game analytics are sent only on
        // the first spawn, not after respawns.
        if (ManualSingletonMono<MainUI>.Instance.isFirstPlayerSpawn)
        {
            OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.START_GAME.ToString(), OverloadAnalytics.Param.StartGame.GAME_MODE.ToString(), MainGameObserver.gameMode.ToString());
            OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.START_GAME.ToString(), OverloadAnalytics.Param.StartGame.SUPPORT_SKILL.ToString(), ((Skills)this.idSkillSupport).ToString());
            if (this.carName != string.Empty)
            {
                OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.START_GAME.ToString(), OverloadAnalytics.Param.StartGame.VEHICLE.ToString(), this.carName);
            }
            if (skinName != string.Empty)
            {
                OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.START_GAME.ToString(), OverloadAnalytics.Param.StartGame.SKIN.ToString(), this.carName + "-" + skinName);
            }
        }
        if (countDead % 3 == 0)
        {
            AudioClip[] arrClip = new AudioClip[2];
            // Voice clips 0 and 4 of this prefab's voice list are loaded. Skin 5 always plays clip
            // 0, and other skins pick one of the two at random: Range(0, 2) with integers returns
            // 0 or 1.
            if (skinId == 5)
            {
                arrClip[0] = Resources.Load<AudioClip>(SFXPath.Paths[SFXPath.GetVoicePathList((int)this.idxPlayerPrefab)[0]]);
                arrClip[1] = Resources.Load<AudioClip>(SFXPath.Paths[SFXPath.GetVoicePathList((int)this.idxPlayerPrefab)[4]]);
                CustomMusicController.instance.Play3DSFX(arrClip[0], Camera.main.transform.position, 0.5f, true, CustomMusicController.VOLUME_SFX);
            }
            else
            {
                arrClip[0] = Resources.Load<AudioClip>(SFXPath.Paths[SFXPath.GetVoicePathList((int)this.idxPlayerPrefab)[0]]);
                arrClip[1] = Resources.Load<AudioClip>(SFXPath.Paths[SFXPath.GetVoicePathList((int)this.idxPlayerPrefab)[4]]);
                CustomMusicController.instance.Play3DSFX(arrClip[UnityEngine.Random.Range(0, 2)], Camera.main.transform.position, 0.5f, true, CustomMusicController.VOLUME_SFX);
            }
        }
    }
    /// <summary>
    /// Clip played when the special skill fires. Start loads it on clients that are not the server,
    /// and RpcUseSpecialSkill plays it.
    /// </summary>
    private AudioClip skillVoice;

    /// <summary>
    /// Death voice. RpcOnDie loads it only while it is null, so it plays only the first time this
    /// object dies.
    /// </summary>
    private AudioClip cacheVoice;

    /// <summary>
    /// Coroutine that runs on every copy. It keeps the mesh and particles hidden and the rigidbody
    /// kinematic until unetId is non-zero, then shows the car, stamps gun ownership, registers the
    /// player, tags remote cars and calls SetCarData.
    /// </summary>
    IEnumerator Start()
    {
        // On a pure client, other players' radar and crosshair are switched off; the server and
        // the owner keep them.
        if (!this.isServer && !this.isLocalPlayer)
        {
            this.carProps.radarCol.gameObject.SetActive(false);
            this.aimTarget.gameObject.SetActive(false);
        }
        // Hidden and frozen until unetId arrives, so the car does not appear or fall before it can
        // be identified.
        this.carProps.refMeshTransform.gameObject.SetActive(false);
        this.carProps.particlesContainer.gameObject.SetActive(false);
        this.GetComponent<Rigidbody>().isKinematic = true;
        // Waits frame by frame until the replicated unetId is non-zero.
        while (this.unetId == 0)
        {
            yield return null;
        }

        // Turns the owner's cameras, radar and main UI canvas back on. It relies on
        // mainCamSmoothFollow having been set in OnStartLocalPlayer.
        if (this.isLocalPlayer)
        {
            this.mainCamSmoothFollow.enabled = true;
            this.carProps.camTarget.enabled = true;
            this.carProps.radarCol.enabled = true;

            ManualSingletonMono<MainUI>.Instance.enabled = true;
            ManualSingletonMono<MainUI>.Instance.GetComponent<Canvas>().enabled = true;
        }

        this.carProps.refMeshTransform.gameObject.SetActive(true);
        this.carProps.particlesContainer.gameObject.SetActive(true);
        this.GetComponent<Rigidbody>().isKinematic = false;
        
        // Each main gun carries the shooter's unetId. OnCarDamageByBullet reads it back as
        // projectile.OwnerId to find the attacker.
        for (int i = 0; i < this.carProps.gunner.mainGuns.Count; i++)
        {
            this.carProps.gunner.mainGuns[i].OwnerId = this.unetId;
        }        

        this.carProps.gunner.specialSkill.AssignSpecSkID(this.unetId);

        // Registers cars this client has not seen yet with a new PlayerModel, or points an
        // existing entry at this object.
        if (!Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(this.unetId))
        {
            Singleton<SGPlayersManager>.Instance.unetPlayers.Add(this.unetId, new PlayerModel(this.uid, this.nickName, string.Empty, this.unetId, this));
        }
        else
        {
            Singleton<SGPlayersManager>.Instance.unetPlayers[this.unetId].pNet = this;
        }

        // In team modes, remote cars are tagged by comparing teams with the local car, so the
        // check waits until PlayerMe.pNet exists. Without a PlayerMe, and in other modes, every
        // remote car becomes "Enemy". These tags drive radar targeting, friendly fire and bar
        // colours.
        if (this.isClient && !this.isLocalPlayer)
        {
            if (MainGameObserver.gameMode == GameMode.TeamDeathMatch || MainGameObserver.gameMode == GameMode.CaptureThePoint)
            {
                if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
                {
                    while (Singleton<SGPlayersManager>.Instance.PlayerMe.pNet == null)
                    {
                        yield return null;
                    }

                    if (this.team == Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.team)
                    {
                        this.tag = "Ally";
                    }
                    else
                    {
                        this.tag = "Enemy";
                    }
                }
                else
                {
                    this.tag = "Enemy";
                }
            }
            else
            {
                this.tag = "Enemy";
            }
        }
        this.SetCarData();

        //Play voice skill
        if (!this.isServer)
        {
            // Voice clip 1 plays with the special skill, except for prefab 5, which uses clip 4.
            int idxChoose = 1;
            if (this.idxPlayerPrefab == 5)
            {
                idxChoose = 4;
            }
            this.skillVoice = Resources.Load<AudioClip>(SFXPath.Paths[SFXPath.GetVoicePathList((int)this.idxPlayerPrefab)[idxChoose]]);
        }
    }

    /// <summary>
    /// Applies config data and the replicated skill and chip strings to this car. Stats and special
    /// skill values come from caches in SGConfigManager that the first car fills. The owner then
    /// sets its HP and reports it to the server. Other copies get support skill, name, skin,
    /// floating health bar and spawn pose, and rebuild picked-up guns from syncWeaponsItem.
    /// </summary>
    private void SetCarData()
    {
        #region Init car properties
        // Get Special Skill Properties
        if (SGConfigManager.Instance.specialSkillProps == null)
        {
            // Built once and shared by all cars. Each array element's fields are written in place,
            // which works because SpecialSkillProperties is used as a value type here.
            var specialSkillRecords = SGConfigManager.configSpecialSkill.Records;
            SGConfigManager.Instance.specialSkillProps = new SpecialSkillProperties[specialSkillRecords.Count];
            for (int i = 0; i < specialSkillRecords.Count; i++)
            {
                SGConfigManager.Instance.specialSkillProps[i].name = specialSkillRecords[i].name;
                SGConfigManager.Instance.specialSkillProps[i].maxStack = (byte)specialSkillRecords[i].maxStack;
                SGConfigManager.Instance.specialSkillProps[i].timeUseCoolDown = specialSkillRecords[i].timeUseCoolDown;
                SGConfigManager.Instance.specialSkillProps[i].timeStackCoolDown = specialSkillRecords[i].timeStackCoolDown;
                SGConfigManager.Instance.specialSkillProps[i].speed = specialSkillRecords[i].speed;
                SGConfigManager.Instance.specialSkillProps[i].kineticDamage = (short)specialSkillRecords[i].kineticDamage;
                SGConfigManager.Instance.specialSkillProps[i].burningDamage = (short)specialSkillRecords[i].burningDamage;
                SGConfigManager.Instance.specialSkillProps[i].explosiveDamage = (short)specialSkillRecords[i].explosiveDamage;
                SGConfigManager.Instance.specialSkillProps[i].powerImpact = specialSkillRecords[i].powerImpact;
                SGConfigManager.Instance.specialSkillProps[i].radiusImpact = specialSkillRecords[i].radiusImpact;
                SGConfigManager.Instance.specialSkillProps[i].upwardsModifier = specialSkillRecords[i].upwardsModifier;
                SGConfigManager.Instance.specialSkillProps[i].durationEffect = specialSkillRecords[i].durationEffect;
                SGConfigManager.Instance.specialSkillProps[i].slowPercent = specialSkillRecords[i].slowPercent;
                SGConfigManager.Instance.specialSkillProps[i].timeDestroy = specialSkillRecords[i].timeDestroy;
            }
        }

        // Get Special Skill Properties with Gunner
        SpecialSkillProperties specialSkillProps = new SpecialSkillProperties();
        // Linear search by skill name; the first match wins.
        for (int i = 0; i < SGConfigManager.Instance.specialSkillProps.Length; i++)
        {
            if (this.carProps.gunner.specialSkill.name == SGConfigManager.Instance.specialSkillProps[i].name)
            {
                specialSkillProps = SGConfigManager.Instance.specialSkillProps[i];
                break;
            }
        }
        if (specialSkillProps.name != string.Empty)
        {
            this.carProps.gunner.specialSkill.InitSpecialSkill(specialSkillProps);
            this.carProps.skillManager.Apply();
        }
        else
        {
            Debug.LogError("Cannot set special skill: " + this.carProps.gunner.specialSkill.name);
        }

        //Set default stat and equip skills            
        if (SGConfigManager.Instance.statProps == null)
        {
            // Same caching for stat records, keyed later by id.
            var statRecords = SGConfigManager.configStats.Records;
            SGConfigManager.Instance.statProps = new StatProperties[statRecords.Count];
            for (int i = 0; i < statRecords.Count; i++)
            {
                SGConfigManager.Instance.statProps[i].id = statRecords[i].id;
                SGConfigManager.Instance.statProps[i].maxHP = (Int16)statRecords[i].maxHP;
                SGConfigManager.Instance.statProps[i].maxSpeed = (UInt16)statRecords[i].maxSpeed;
                SGConfigManager.Instance.statProps[i].maxSteerAngle = statRecords[i].maxSteerAngle;
                SGConfigManager.Instance.statProps[i].maxSteerAngleAtHighestSpeed = statRecords[i].maxSteerAngleAtHighestSpeed;
                SGConfigManager.Instance.statProps[i].steerAngleAtHighestSpeed = statRecords[i].steerAngleAtHighestSpeed;
                SGConfigManager.Instance.statProps[i].engineTorque = statRecords[i].engineTorque;
                SGConfigManager.Instance.statProps[i].antiRollForce = statRecords[i].antiRollForce;
                SGConfigManager.Instance.statProps[i].jumpForce = statRecords[i].jumpForce;
            }
        }

        // Get StatProperties
        StatProperties statProps = new StatProperties();
        // The record whose id equals idxPlayerPrefab is copied out. If none matches, the struct
        // keeps its default maxHP of 0, which the check below treats as "not found".
        for (int i = 0; i < SGConfigManager.Instance.statProps.Length; i++)
        {
            if (this.idxPlayerPrefab == SGConfigManager.Instance.statProps[i].id)
            {
                statProps = SGConfigManager.Instance.statProps[i];
                break;
            }
        }
        if (statProps.maxHP != 0)
        {
            this.NetworkmaxHP = statProps.maxHP;
            this.carController.maxspeed = statProps.maxSpeed;
            // originSpeed keeps the configured top speed, so the controller's speed can be changed
            // and later restored to it.
            this.carController.originSpeed = this.carController.maxspeed;
            this.carController.steerAngle = statProps.maxSteerAngle;
            this.carController.highspeedsteerAngle = statProps.maxSteerAngleAtHighestSpeed;
            this.carController.highspeedsteerAngleAtspeed = statProps.steerAngleAtHighestSpeed;
            this.carController.antiRoll = statProps.antiRollForce;
            this.carController.engineTorque = statProps.engineTorque;
            this.carProps.jumpForce = statProps.jumpForce;
        }
        else
        {
            Debug.LogError("Cannot set statProps id: " + this.idxPlayerPrefab);
        }

        // Parses strSkills: "3:2-7:1-" yields {3: 2, 7: 1}. Blank pieces and pieces without ':'
        // are skipped, and non-numeric parts parse to 0.
        if (this.strSkills != string.Empty)
        {
            Dictionary<int, int> dictSkills = new Dictionary<int, int>();
            string[] result = this.strSkills.Split('-');
            for (int i = 0; i < result.Length; i++)
            {
                if (result[i].Trim() == string.Empty)
                {
                    continue;
                }

                string[] skillInfo = result[i].Split(':');
                if (skillInfo.Length >= 2)
                {
                    int skillId = 0;
                    int.TryParse(skillInfo[0], out skillId);
                    int level = 0;
                    int.TryParse(skillInfo[1], out level);
                    // Dictionary.Add throws on a skill id that is already present.
                    dictSkills.Add(skillId, level);
                }
            }
            this.carProps.skillManager.ApplyPlayerSkill(this, dictSkills);
        }

        // Parses strCarChips the same way, with ';' between pairs.
        if (this.strCarChips != string.Empty)
        {
            string[] result = this.strCarChips.Split(';');
            for (int i = 0; i < result.Length; i++)
            {
                if (result[i].Trim() == string.Empty)
                {
                    continue;
                }

                string[] chipInfo = result[i].Split(':');
                if (chipInfo.Length >= 2)
                {
                    int chip = 0;
                    int.TryParse(chipInfo[0], out chip);
                    int level = 0;
                    int.TryParse(chipInfo[1], out level);
                    // A chip or level that parses to 0 is skipped, so "abc:2" or "12:0" applies
                    // nothing.
                    if (chip != 0 && level != 0)
                    {
                        this.carProps.chipManager.ApplyChip(chip, level);
                    }
                }
            }
        }

        // Owner path. Non-zero reconnect values restore the maxHP and HP saved from a dropped
        // session. When the saved HP is 0, the car starts at full maxHP. The copies in
        // SGPlayersManager are zeroed so they are used only once.
        if (this.isLocalPlayer)
        {
            if (this.reconnectMaxHP != 0 )
            {
                this.NetworkmaxHP = this.reconnectMaxHP;
                Singleton<SGPlayersManager>.Instance.reConnectData.maxHP = 0;
            }

            this.CurrentHP = this.reconnectCurrentHP == 0 ? this.maxHP : this.reconnectCurrentHP;
            Singleton<SGPlayersManager>.Instance.reConnectData.currentHP = 0;

            // Reports the starting HP to the server, which stores and broadcasts it unless the car
            // is already dead.
            this.CallCmdUpdateHP(this.CurrentHP);
        }
        else
        {
            // Copies of other players' cars get their support skill, nickname and skin from
            // replicated values here.
            this.SetSkillSupport();

            this.SetNickName(this.nickName);

            // The skin is applied here only when this process is not the server.
            if (!this.isServer)
            {
                string skinName = string.Empty;
                this.SetSkin(out skinName);
            }

            // set char data
            var ccRecord = SGConfigManager.configCharacter.GetStatByID(idxPlayerPrefab);
            if (ccRecord != null)
            {
                this.charName = ccRecord.characterIcon;
                this.carName = ccRecord.carName;
            }

            // Runs the CurrentHP setter once with the replicated value, so the clamping and HP
            // event run for this copy.
            this.CurrentHP = this.currentHP;

            // The floating bar is a prefab placed under the camera canvas, not under the car.
            // UpdateNonLocalPlayer moves it each frame and OnDestroy removes it.
            if (this.carProps.cameraCanvas != null)
            {
                this.carProps.healthBarTrans = SGGameObjectUtils.LoadGameObject("Prefabs/GameStuffs/HealthBar").transform;
                this.carProps.healthBarTrans.SetParent(this.carProps.cameraCanvas.transform);
                this.carProps.healthBarTrans.position = this.carProps.com.transform.position;
                this.carProps.healthBarTrans.localScale = Vector3.one;
                this.carProps.healthBarTrans.gameObject.SetActive(true);
                // Both the background and the fill start disabled. OnLockedTarget shows them only
                // while this car is in the local player's radar.
                this.carProps.healthBarTrans.GetComponent<Image>().enabled = false;
                this.carProps.healthBarImage = this.carProps.healthBarTrans.GetChild(0).GetComponent<Image>();
                this.carProps.healthBarImage.enabled = false;

                // Blue fill for allies, red for enemies; a car with any other tag keeps the prefab
                // colour.
                if (this.CompareTag("Ally"))
                {
                    this.carProps.healthBarImage.color = new Color(0, 161 / 255f, 255 / 255f, 255 / 255f);
                }
                else if (this.CompareTag("Enemy"))
                {
                    this.carProps.healthBarImage.color = new Color(255 / 255f, 26 / 255f, 0/ 255f, 255/ 255f);
                }

                // The name label is a child of the bar named "TextNickname". Its first child holds
                // the rank icon that SetRankIcon sets.
                this.carProps.nicknameTrans = this.carProps.healthBarTrans.FindChild("TextNickname");
                this.carProps.nicknameTrans.GetComponent<Text>().text = this.nickName;
                if (this.CompareTag("Ally"))
                {
                    if (MainGameObserver.gameMode == GameMode.TeamDeathMatch || MainGameObserver.gameMode == GameMode.CaptureThePoint)
                    {
                        this.carProps.nicknameTrans.GetComponent<Text>().color = Color.white;
                    }
                }
                else if (this.CompareTag("Enemy"))
                {
                    this.carProps.nicknameTrans.GetComponent<Text>().color = new Color(255 / 255f, 26 / 255f, 0 / 255f, 255 / 255f);
                }
            }

            //Reset pos follow local transform
            this.carUserControl._results.position = this.trans.position;
            // Seeds the controller's _results pose from the current transform, so the remote car
            // starts where it already stands.
            this.carUserControl._results.rotation = this.trans.rotation;

            //Check reconect pos reconnectRot
            if (this.reconnectPos != Vector3.zero)
            {
                // Same reconnect restore as the owner's path, for other players' copies.
                this.carUserControl.SetStartPosition(this.reconnectPos);
                this.carUserControl.SetStartRotation(Quaternion.Euler(this.reconnectRot));
                this.trans.position = this.reconnectPos;
                this.trans.rotation = Quaternion.Euler(this.reconnectRot);

                this.NetworkreconnectPos = Vector3.zero;
                this.NetworkreconnectRot = Vector3.zero;
            }
            //Set pos to spawn pos
            else if (MainGameObserver.gameMode == GameMode.TeamDeathMatch || MainGameObserver.gameMode == GameMode.CaptureThePoint)
            {
                // Team spawn for remote copies, using the same slotId / 2 mapping. Unlike the
                // owner's path, this one does not check for an empty list.
                float posX = 0;
                float posY = 0;
                float posZ = 0;
                float rotX = 0;
                float rotY = 0;
                float rotZ = 0;
                if (this.team == (byte)Team.A)
                {
                    posX = MainGameObserver.Instance.listPosTeamA[slotId/2].posX;
                    posY = MainGameObserver.Instance.listPosTeamA[slotId/2].posY;
                    posZ = MainGameObserver.Instance.listPosTeamA[slotId/2].posZ;
                    rotX = MainGameObserver.Instance.listPosTeamA[slotId/2].rotX;
                    rotY = MainGameObserver.Instance.listPosTeamA[slotId/2].rotY;
                    rotZ = MainGameObserver.Instance.listPosTeamA[slotId/2].rotZ;
                }
                else
                {
                    posX = MainGameObserver.Instance.listPosTeamB[slotId/2].posX;
                    posY = MainGameObserver.Instance.listPosTeamB[slotId/2].posY;
                    posZ = MainGameObserver.Instance.listPosTeamB[slotId/2].posZ;
                    rotX = MainGameObserver.Instance.listPosTeamB[slotId/2].rotX;
                    rotY = MainGameObserver.Instance.listPosTeamB[slotId/2].rotY;
                    rotZ = MainGameObserver.Instance.listPosTeamB[slotId / 2].rotZ;
                }
                this.carUserControl.SetStartPosition(new Vector3(posX, posY, posZ));
                this.carUserControl.SetStartRotation(Quaternion.Euler(rotX, rotY, rotZ));
                this.trans.position = new Vector3(posX, posY, posZ);
                this.trans.rotation = Quaternion.Euler(rotX, rotY, rotZ);
            }
        #endregion

            //Spawn guns from old info
            for (int i = 0; i < this.syncWeaponsItem.Count; i++)
            {
                // Recreates guns this car picked up before this client saw it, using the
                // replicated weapon names and remaining ammo.
                this.AddGunItemPrefab(this.syncWeaponsItem[i].weaponName, (ushort)this.syncWeaponsItem[i].amount);
            }
        }
    }

    #endregion

    #region Update

    /// <summary>
    /// The server watches the heartbeat. Clients tick skill and status managers while alive, then
    /// run the local or remote per-frame logic. A host runs both blocks.
    /// </summary>
    void Update()
    {
        // With heartBeatTimeout at 3 s and a beat every 0.1 s, about 30 missed beats in a row
        // disconnect the owner.
        if (this.isServer)
        {
            this.curTimeHeartBeat += Time.deltaTime;
            if (this.curTimeHeartBeat > this.heartBeatTimeout)
            {
                // Drops the owner's connection and restarts the count.
                this.GetComponent<NetworkIdentity>().connectionToClient.Disconnect();
                this.curTimeHeartBeat = 0;
            }
        }
        if (this.isClient)
        {
            // Skill and status effect timers pause while the car is dead.
            if (!this.carProps.IsDie) {
                this.carProps.skillManager.Update();
                this.carProps.statusEffectManager.Update();
            }

            if (!this.isLocalPlayer)
            {
                this.UpdateNonLocalPlayer();
            }
            else
            {
                this.UpdateLocalPlayer();
            }
        }
    }

    /// <summary>
    /// Keyboard shortcuts. J fires the special skill; K and L fire gun slots 0 and 1; E fires
    /// weapon index 2, which is grenade 0; Q uses the support skill.
    /// </summary>
    private void CheckHotKey()
    {
        if (Input.GetKeyDown(KeyCode.J))
        {
            this.FireSpecialGun();
        }

        if (Input.GetKeyDown(KeyCode.K))
        {
            this.FireWeaponItem(0);
        }

        if (Input.GetKeyDown(KeyCode.L))
        {
            this.FireWeaponItem(1);
        }

        if (Input.GetKeyDown(KeyCode.E))
        {
            this.FireWeaponItem(2);
        }

        if (Input.GetKeyDown(KeyCode.Q))
        {
            this.UseActiveSkill();
        }
    }

    /// <summary>
    /// Per-frame work for other players' cars on this client. It keeps the floating bar over the
    /// car and mirrors their firing from the replicated targetId.
    /// </summary>
    private void UpdateNonLocalPlayer()
    {
        //Update transform
        if (this.carProps.healthBarTrans != null)
        {
            // Bar placed 1.5 units above the car's centre of mass.
            this.carProps.healthBarTrans.position = this.carProps.com.transform.position + new Vector3(0, 1.5f, 0);
        }

        if (!this.carProps.IsDie)
        {
            for (int i = 0; i < this.carProps.gunner.mainGuns.Count; i++)
            {
                // Each frame, Slerp with t = 0.1 closes about 10 % of the remaining angle between
                // each gun and the aim target, so the turn looks smooth; how fast it turns depends
                // on frame rate.
                this.carProps.gunner.mainGuns[i].transform.localRotation = Quaternion.Slerp(this.carProps.gunner.mainGuns[i].transform.localRotation, Quaternion.LookRotation(this.aimTarget.transform.localPosition - this.carProps.gunner.mainGuns[i].transform.localPosition), 0.1f);
            }

            // A non-zero targetId means the owner is firing, so the remote copy fires too; 0 stops
            // the guns.
            if (this.targetId != 0u)
            {
                this.FireMainGun(this.targetId);
            }
            else
            {
                this.CancelFireMainGun();
            }
        }
    }

    /// <summary>
    /// Per-frame work for the owner. It shows the support skill cooldown, picks the nearest valid
    /// enemy from the radar list, syncs and fires at it, moves and scales the crosshair, then faces
    /// the crosshair to the camera and reads hotkeys.
    /// </summary>
    private void UpdateLocalPlayer()
    {
        if (this.activeSkill != null)
        {
            // Refreshes the support skill cooldown shown on the HUD every frame.
            ManualSingletonMono<MainUI>.Instance.MakeCooldownSupportSkill(this.activeSkill.GetSkillCoolDown);
        }

        if (!this.carProps.IsDie)
        {
            //check active target
            if (this.carProps.listRadarTarget.Count > 0)
            {
                // Starting point far away on x, so the first valid enemy always counts as nearer.
                Vector3 targetPos = new Vector3(1000000, 0, 0);
                uint _targetId = 0u;
                // Walks the list backwards so that RemoveAt(i) does not skip the next entry.
                for (int i = this.carProps.listRadarTarget.Count - 1; i >= 0; i--)
                {
                    var item = this.carProps.listRadarTarget[i];
                    if (item == null)
                    {
                        this.carProps.listRadarTarget.RemoveAt(i);
                    }
                    else
                    {
                        var player = item.GetComponent<PlayerControllerNetwork>();
                        // Dead or jammed cars leave the radar list, so they cannot be chosen again
                        // until the radar locks them anew.
                        if (player.currentHP <= 0 || player.isJamming)
                        {
                            this.carProps.listRadarTarget.Remove(item);
                        }
                        else if (item.CompareTag("Enemy"))
                        {
                            if (this.carProps.gunner != null)
                            {
                                // Distance is measured to the radar entry's transform. The stored
                                // point is the enemy's centre of mass, which the crosshair then
                                // moves to.
                                if (Vector3.Distance(this.carProps.gunner.transform.position, item.position) < Vector3.Distance(this.carProps.gunner.transform.position, targetPos))
                                {
                                    targetPos = player.carProps.com.position;
                                    _targetId = player.unetId;
                                }
                            }
                        }
                    }
                }                

                //update car target
                if (this.targetId != _targetId)
                {
                    // The command is sent only when the choice changes. The SyncVar is also set
                    // locally, so this frame already uses the new target.
                    this.CallCmdUpdateTargetId(_targetId);
                }
                this.NetworktargetId = _targetId;
                
                //Fire at target
                if (this.targetId != 0u && ManualSingletonMono<MainUI>.Instance.isActiveAndEnabled)
                {
                    // Fires only while the main UI is active, so a hidden HUD also stops
                    // auto-fire.
                    this.FireMainGun(this.targetId);
                }
                else
                {
                    this.CancelFireMainGun();
                }

                if (this.targetId != 0u)
                {
                    // Locked: the crosshair jumps to the enemy and the lock marker replaces the
                    // idle sprite.
                    this.aimTarget.position = targetPos;
                    this.aimTarget.transform.GetChild(0).gameObject.SetActive(true);
                    this.aimTargetSprite.enabled = false;

                    // The crosshair scale follows the distance from the CamTarget camera plane, so
                    // it keeps a similar size on screen. At 20 units the scale is 5; anything
                    // closer than 12 counts as 12, which gives a smallest scale of 3.
                    Plane pl = new Plane(this.carProps.camTarget.transform.forward, this.carProps.camTarget.transform.position);
                    var distance = pl.GetDistanceToPoint(targetPos);

                    if (distance < 12)
                    {
                        distance = 12;
                    }

                    this.aimTarget.localScale = Vector3.one * distance * 0.25f;
                }
                else
                {
                    // No target: the crosshair goes back to its saved pose, and the guns drift
                    // back to point at it.
                    this.aimTarget.localPosition = this.originAimPos;
                    this.aimTarget.localScale = this.originAimScale;
                    this.aimTargetSprite.enabled = true;
                    this.aimTarget.transform.GetChild(0).gameObject.SetActive(false);

                    for (int i = 0; i < this.carProps.gunner.mainGuns.Count; i++)
                    {
                        this.carProps.gunner.mainGuns[i].transform.localRotation = Quaternion.Slerp(this.carProps.gunner.mainGuns[i].transform.localRotation, Quaternion.LookRotation(this.aimTarget.transform.localPosition - this.carProps.gunner.mainGuns[i].transform.localPosition), 0.1f);
                    }
                }
            }
            else
            {
                //call cmd clear targetid
                if (this.targetId != 0u)
                {
                    // Radar empty: clears the target on the server only when one was set, then
                    // stops firing.
                    this.CallCmdUpdateTargetId(0u);
                }
                this.NetworktargetId = 0u;

                this.CancelFireMainGun();

                this.aimTarget.localPosition = this.originAimPos;
                this.aimTarget.localScale = this.originAimScale;
                this.aimTargetSprite.enabled = true;
                this.aimTarget.transform.GetChild(0).gameObject.SetActive(false);

                for (int i = 0; i < this.carProps.gunner.mainGuns.Count; i++)
                {
                    this.carProps.gunner.mainGuns[i].transform.localRotation = Quaternion.Slerp(this.carProps.gunner.mainGuns[i].transform.localRotation, Quaternion.LookRotation(this.aimTarget.transform.localPosition - this.carProps.gunner.mainGuns[i].transform.localPosition), 0.1f);
                }
            }
        }

        // Turns the crosshair to face the camera.
        this.SetLookAtCam();

        //Fire hotkey
        this.CheckHotKey();
    }

    /// <summary>
    /// Aims every main gun straight at the centre of the target's collider bounds, then fires
    /// through the gunner. An idle car, a null target or a jammed target returns without firing. An
    /// id missing from unetPlayers still fires, with a null target.
    /// </summary>
    private void FireMainGun(uint _targetId)
    {
        // Idle cars never fire their main guns.
        if(this.idleState)
        {
            return;
        }
        Transform target = null;
        if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(_targetId))
        {
            var player = Singleton<SGPlayersManager>.Instance.unetPlayers[_targetId].pNet;
            if (player == null || player.isJamming)
            {
                return;
            }
            target = player.transform;
            // fire at target
            for (int i = 0; i < this.carProps.gunner.mainGuns.Count; i++)
            {
                var q = Quaternion.LookRotation(player.carProps.refColliders.bounds.center - this.carProps.gunner.mainGuns[i].transform.position);
                this.carProps.gunner.mainGuns[i].transform.rotation = q;
            }
            
        }
        
        // The ignore list keeps projectiles from hitting this car's own colliders.
        this.carProps.gunner.FireMainGun(target, this.carProps.listIgnoreCol);
    }

    /// <summary>
    /// Stops every main gun. Called whenever there is no target or the local UI is inactive.
    /// </summary>
    public void CancelFireMainGun()
    {
        for (int i = 0; i < this.carProps.gunner.mainGuns.Count; i++)
        {
            this.carProps.gunner.mainGuns[i].CancelFire();
        }
    }

    /// <summary>
    /// Local checks before asking the server to fire the special skill. The server rolls the
    /// critical hit, and every client plays the shot through RpcUseSpecialSkill.
    /// </summary>
    public void FireSpecialGun()
    {
        if (this.carProps.IsDie)
        {
            return;
        }

        if (this.carProps.gunner == null || this.carProps.gunner.specialSkill == null)
        {
            Debug.LogError("Special gun not found! Pls recheck in car prefab");
            return;
        }

        // isCanUse is checked on the client, so the command is not sent while the skill is
        // unavailable.
        if (this.carProps.gunner.specialSkill.isCanUse())
        {
            this.CallCmdUseSpecialSkill(this.targetId);
        }
    }

    /// <summary>
    /// Weapon index 0 or 1 selects a gun; 2 and above select grenades. Ammo is checked locally. The
    /// shot starts 0.5 units in front of itemWeaponTrans, and the car's rotation is sent compressed
    /// to keep the message small.
    /// </summary>
    public void FireWeaponItem(byte idxWeapon)
    {
        if (this.carProps.IsDie)
        {
            return;
        }

        // ElementAt takes the nth entry in ListGuns' enumeration order, the same order
        // RpcFireWeaponItem and the slot UI use.
        if (idxWeapon < 2)
        {
            if (idxWeapon < this.carProps.gunner.ListGuns.Count)
            {
                var kvp = this.carProps.gunner.ListGuns.ElementAt(idxWeapon);
                if (kvp.Value.CurrentAmmo > 0)
                {
                    this.CallCmdFireWeaponItem(idxWeapon, this.targetId, this.carProps.itemWeaponTrans.position + this.carProps.itemWeaponTrans.forward * 0.5f, DataCompression.WriteCompressedRotation(this.trans.rotation));
                }
            }
        }
        else
        {
            // Grenade numbering: weapon index 2 is grenade 0. The original index is rebuilt when
            // sending, so RpcFireWeaponItem can make the same split.
            idxWeapon -= (byte)2;
            if (idxWeapon < this.carProps.gunner.ListGrenadeItem.Count)
            {
                var kvpGrenade = this.carProps.gunner.ListGrenadeItem.ElementAt(idxWeapon);
                if (kvpGrenade.Value.CurrentAmmo > 0)
                {
                    this.CallCmdFireWeaponItem((byte)(idxWeapon + (byte)2), this.targetId, this.carProps.itemWeaponTrans.position + this.carProps.itemWeaponTrans.forward * 0.5f, DataCompression.WriteCompressedRotation(this.trans.rotation));
                }
            }
        }
    }

    /// <summary>
    /// Activates the support skill on this client first, targeting the car itself or the current
    /// target. Only when Active reports success is the server asked to replay it on every client.
    /// </summary>
    public void UseActiveSkill()
    {
        if (this.carProps.IsDie)
        {
            return;
        }

        bool isSuccesSkill = false;
        // "Self" skills get no target. "CurrentTarget" skills need targetId in unetPlayers;
        // otherwise nothing happens.
        if (this.activeSkill.skillTarget == SkillTargeting.Self)
        {
            isSuccesSkill = this.activeSkill.Active(null);
        }
        else if (this.activeSkill.skillTarget == SkillTargeting.CurrentTarget)
        {
            if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(this.targetId))
            {
                var target = Singleton<SGPlayersManager>.Instance.unetPlayers[this.targetId].pNet.gameObject;
                if (target != null)
                {
                    isSuccesSkill = this.activeSkill.Active(target);
                }
            }
        }

        // The command runs only after local success, so a skill on cooldown or without a target is
        // not broadcast.
        if (isSuccesSkill)
        {
            this.CallCmdUseActiveSkill();
        }
    }

    /// <summary>
    /// Rank index 0..2 copies the matching sprite from the first three children of the camera
    /// canvas onto the name label's icon. Higher ranks change nothing.
    /// </summary>
    public void SetRankIcon(int i)
    {
        if (this.carProps.cameraCanvas != null && this.carProps.nicknameTrans != null)
        {
            // The icon is shown only on other players' cars.
            if (i < 3)
            {
                this.carProps.nicknameTrans.GetChild(0).GetComponent<Image>().sprite = this.carProps.cameraCanvas.transform.GetChild(i).GetComponent<Image>().sprite;

                if (!this.isLocalPlayer)
                {
                    this.carProps.nicknameTrans.GetChild(0).gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Hides the rank icon on the name label.
    /// </summary>
    public void HideRankIcon()
    {
        if (this.carProps.nicknameTrans != null)
        {
            this.carProps.nicknameTrans.GetChild(0).gameObject.SetActive(false);
        }
    }
    #endregion

    #region Event

    /// <summary>
    /// Runs on every copy when a projectile hits the car body. It computes the damage, sorts out
    /// friendly fire, and on the owner adds the damage to totalDamage for the next report. It also
    /// handles ambulance healing and idle-target reports, and shows the floating damage number.
    /// </summary>
    public void OnCarDamageByBullet(BaseProjectile projectile, bool isAOEDamage = false)
    {
        Int16 dmgTaken = 0;
        // Example: kinetic 20 while burning with rateBurningDamage 0.5 gives 10; no sneak gives 0;
        // rateItemBuffDamage 0.2 gives 4; total 34. Int16 casts drop fractions, so 20 × 0.33 = 6.6
        // becomes 6.
        if (projectile.kineticDamage > 0)
        {
            var burningReal = this.carProps.isBurning ? (Int16)(projectile.kineticDamage * projectile.rateBurningDamage) : (Int16)0;
            var sneakReal = projectile.isSneakDamage ? (Int16)(projectile.kineticDamage * projectile.rateSneakDamage) : (Int16)0;
            var itemReal = (Int16)(projectile.kineticDamage * projectile.rateItemBuffDamage);
            Int16 missileReal = 0;
            // Machine projectiles add a share of the victim's maxHP: percentDamage 0.05 with maxHP
            // 1000 adds 50.
            if (projectile is MachineProjectile)
            {
                missileReal = (Int16)(this.maxHP * ((MachineProjectile)projectile).percentDamage);
            }
            dmgTaken += (Int16)(projectile.kineticDamage + burningReal + sneakReal + itemReal + missileReal);
        }
        if (projectile.explosiveDamage > 0)
        {
            var burningReal = this.carProps.isBurning ? (Int16)(projectile.explosiveDamage * projectile.rateBurningDamage) : (Int16)0;
            var sneakReal = projectile.isSneakDamage ? (Int16)(projectile.explosiveDamage * projectile.rateSneakDamage) : (Int16)0;
            var itemReal = (Int16)(projectile.explosiveDamage * projectile.rateItemBuffDamage);
            dmgTaken += (Int16)(projectile.explosiveDamage + burningReal + sneakReal + itemReal);
            // Explosive damage shakes the owner's camera unless the car is immune to shock.
            if (!this.carProps.immuneShock && this.isLocalPlayer)
            {
                Camera.main.GetComponent<CameraShake>().Shake();
            }
        }

        // Damage is clamped to 0..9999 before it is used.
        dmgTaken = (Int16)Mathf.Clamp(dmgTaken, 0, 9999);

        bool friendlyFire = false;

        Int16 recoverHP = dmgTaken;

        // When the owner is not in unetPlayers, none of the code below runs: the hit is not added
        // to totalDamage and only the floating number appears.
        if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(projectile.OwnerId))
        {
            var gunnerParent = Singleton<SGPlayersManager>.Instance.unetPlayers[projectile.OwnerId].pNet;
            if (gunnerParent != null)
            {
                // Only the "Ally" tag counts as friendly. In modes without teams every remote car
                // is tagged "Enemy", so friendly fire never applies there.
                if (gunnerParent.CompareTag("Ally"))
                {
                    friendlyFire = true;
                }
            }

            if (!friendlyFire)
            {
                // Owner's copy: damage is summed for SendHitDamage, and the attacker is remembered
                // for kill credit.
                if (this.isLocalPlayer)
                {
                    this.totalDamage += dmgTaken;
                    this.lastHitNetId = projectile.OwnerId;

                    // Direct missile hits from an ambulance gunner heal that attacker by damage ×
                    // hpAbsorb; 40 damage at 0.25 returns 10 HP.
                    if (projectile.isMissileType() && !isAOEDamage)
                    {
                        if (gunnerParent.carProps.typePassiveSkill == PassiveSkills.AmbulancePassiveSkill)
                        {
                            float hpAbsorb = ((AmbulancePassiveSkill)(gunnerParent.carProps.skillManager.passiveSkill)).hpAbsorb;
                            if (hpAbsorb > 0)
                            {
                                this.CallCmdHealHP(projectile.OwnerId, (Int16)(dmgTaken * hpAbsorb));
                            }
                        }
                    }
                }
                else
                {
                    // An idle car does not report its own damage. When the local player's
                    // projectile hits it, this client reports the damage through its own car,
                    // since commands go out through the object this client owns.
                    if (idleState)
                    {
                        if (projectile.isPlayerMeProjectile())
                        {
                            if (Singleton<SGPlayersManager>.Instance.PlayerMe.pNet != null)
                            {
                                Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.CallCmdSendDamageIdle(dmgTaken, this.unetId);
                            }
                        }
                    }
                }
            }
            else
            {
                // Friendly ambulance missiles heal instead. The owner's copy asks the server to
                // heal itself by damage × healHpPercent.
                if (projectile.isMissileType() && !isAOEDamage)
                {
                    if (gunnerParent.carProps.typePassiveSkill == PassiveSkills.AmbulancePassiveSkill)
                    {
                        float healHpPercent = ((AmbulancePassiveSkill)(gunnerParent.carProps.skillManager.passiveSkill)).healHpPercent;
                        if (healHpPercent > 0)
                        {
                            recoverHP = (Int16)(dmgTaken * healHpPercent);
                            if (this.isLocalPlayer)
                            {
                                this.CallCmdHealHP(this.unetId, (Int16)(dmgTaken * healHpPercent));
                            }
                        }
                    }
                }
            }
        }

        // Machine projectiles and friendly hits show no damage number.
        if (!(projectile is MachineProjectile) && !friendlyFire)
        {
            ManualSingletonMono<SGHUDTextManager>.Instance.AddText(dmgTaken.ToString(), this.carProps.refColliders.transform, Color.red);
        }
    }

    /// <summary>
    /// Same damage formula as the body hit, without the machine share, taken from the shield
    /// instead of HP. Guard 500 hit for 34 becomes 466, and the Guard setter hides the shield at 0.
    /// </summary>
    public void OnShieldDamageByBullet(BaseProjectile projectile)
    {
        Int16 dmgTaken = 0;
        if (projectile.kineticDamage > 0)
        {
            var burningReal = this.carProps.isBurning ? (Int16)(projectile.kineticDamage * projectile.rateBurningDamage) : (Int16)0;
            var sneakReal = projectile.isSneakDamage ? (Int16)(projectile.kineticDamage * projectile.rateSneakDamage) : (Int16)0;
            var itemReal = (Int16)(projectile.kineticDamage * projectile.rateItemBuffDamage);
            dmgTaken += (Int16)(projectile.kineticDamage + burningReal + sneakReal + itemReal);
        }
        if (projectile.explosiveDamage > 0)
        {
            var burningReal = this.carProps.isBurning ? (Int16)(projectile.explosiveDamage * projectile.rateBurningDamage) : (Int16)0;
            var sneakReal = projectile.isSneakDamage ? (Int16)(projectile.explosiveDamage * projectile.rateSneakDamage) : (Int16)0;
            var itemReal = (Int16)(projectile.explosiveDamage * projectile.rateItemBuffDamage);
            dmgTaken += (Int16)(projectile.explosiveDamage + burningReal + sneakReal + itemReal);
        }
        dmgTaken = (Int16)Mathf.Clamp(dmgTaken, 0, 9999);

        // The remainder is clamped to 0..9999.
        var tempHP = (Int16)(this.guard - dmgTaken);
        tempHP = (Int16)Mathf.Clamp(tempHP, 0, 9999);
        this.Guard = tempHP;

    }

    /// <summary>
    /// Direct shield damage with no projectile formula, clamped the same way.
    /// </summary>
    public void OnShieldDamage(Int16 damage)
    {
        var tempHP = (Int16)(this.guard - damage);
        tempHP = (Int16)Mathf.Clamp(tempHP, 0, 9999);
        this.Guard = tempHP;
    }

    /// <summary>
    /// Area damage goes to the shield while it has any points, otherwise to the body.
    /// </summary>
    public void OnTakeDamageAOE(BaseProjectile projectile)
    {
        if (this.guard > 0)
        {
            this.OnShieldDamageByBullet(projectile);
        }
        else
        {
            this.OnCarDamageByBullet(projectile);
        }
    }

    /// <summary>
    /// Radar callback on the owner. Cars entering the radar are added to the target list and their
    /// floating bar is shown; cars leaving are removed and their bar is hidden.
    /// </summary>
    private void OnLockedTarget(bool isLock, Transform targetObj)
    {
        if (targetObj != null)
        {
            PlayerControllerNetwork target = targetObj.GetComponent<PlayerControllerNetwork>();

            if (isLock)
            {
                // Duplicates and dead cars are not added.
                if (!this.carProps.listRadarTarget.Contains(targetObj))
                { 
                    if(!target.carProps.IsDie)
                    {
                        this.carProps.listRadarTarget.Add(targetObj); 
                        if (target.carProps.healthBarTrans != null)
                        {
                            target.carProps.healthBarTrans.GetComponent<Image>().enabled = true;
                            target.carProps.healthBarImage.enabled = true;
                        }
                    }                  
                }
            }
            else
            {
                // Removal also hides the bar, using GetChild(0) to reach the fill image.
                if (this.carProps.listRadarTarget.Contains(targetObj))
                {
                    this.carProps.listRadarTarget.Remove(targetObj);

                    if (target.carProps.healthBarTrans != null)
                    {
                        target.carProps.healthBarTrans.GetComponent<Image>().enabled = false;
                        target.carProps.healthBarTrans.GetChild(0).GetComponent<Image>().enabled = false;
                    }
                }
            }
        }
    }

    #endregion

    #region FSM
    /// <summary>
    /// Runs every 0.05 s on the owner. Damage taken during spawn protection is discarded. Otherwise
    /// the whole batch is sent and then reset, so two hits of 34 and 20 in one window become one
    /// CmdSendDamage(54) credited to the last hitter.
    /// </summary>
    private void SendHitDamage()
    {
        // Spawn protection: canTakeDamage stays false until InvokeHideShield.
        if (!this.canTakeDamage)
        {
            this.totalDamage = 0;
        }

        if (this.totalDamage > 0 && !this.carProps.IsDie)
        {
            this.CallCmdSendDamage(this.totalDamage, this.lastHitNetId);
            this.totalDamage = 0;
        }
    }

    /// <summary>
    /// Sends a heartbeat every 0.1 s while the network client is active, which keeps the server's
    /// counter in Update below the timeout.
    /// </summary>
    private void SendHeartBeat()
    {
        if (NetworkClient.active)
        {
            CallCmdUpdateHeartBeat();
        }
    }

    /// <summary>
    /// Invoked 2 s after death on the owner. If a killer is known, the camera follows the killer
    /// and the HUD is hidden. The respawn countdown then starts and ticks once per second.
    /// </summary>
    void SwitchCameraToKiller()
    {
        if (this.killerTrans != null)
        {
            this.mainCamSmoothFollow.Target = killerTrans;
            this.mainCamSmoothFollow.enabled = true;
            ManualSingletonMono<MainUI>.Instance.hudMainGame.SetActive(false);
        }
        // The countdown starts from 0 and is shortened by decreaseRespawnTime.
        ManualSingletonMono<HudTextNotifyUI>.Instance.countTimeRespawn = 0;
        ManualSingletonMono<HudTextNotifyUI>.Instance.DownFillRespawn(this.carProps.decreaseRespawnTime);
        InvokeRepeating("CountdownRespawn", 0, 1);
    }

    /// <summary>
    /// One tick of the respawn countdown display.
    /// </summary>
    void CountdownRespawn()
    {
        ManualSingletonMono<HudTextNotifyUI>.Instance.CountTimeRespawn(this.carProps.decreaseRespawnTime);
    }

    /// <summary>
    /// Packs the stats and settings the new car must inherit, then asks the server to replace this
    /// object. curKillStreak is not included, so the streak resets.
    /// </summary>
    void RespawnPlayer()
    {
        //Respawn
        PlayerPrefabProperties playerProps = new PlayerPrefabProperties();

        playerProps.prefabIndex = this.idxPlayerPrefab;
        playerProps.unetId = this.unetId;
        playerProps.team = this.team;
        playerProps.slotId = this.slotId;
        playerProps.nickname = this.nickName;
        playerProps.idSkillSupport = this.idSkillSupport;
        playerProps.skinId = this.skinId;
        playerProps.countKilled = this.countKilled;
        playerProps.countDead = this.countDead;
        playerProps.countAssist = this.countAssist;
        playerProps.maxKillStreak = this.maxKillStreak;
        playerProps.playerSkill = this.strSkills;
        playerProps.playerChip = this.strCarChips;

        // The server builds the new car from these values and destroys this object, whose timers
        // and handlers end with it.
        this.CallCmdRespawnPlayer(playerProps);
    }

    /// <summary>
    /// Turns the crosshair to face the CamTarget camera.
    /// </summary>
    private void SetLookAtCam()
    {
        if (this.carProps.camTarget != null)
        {
            this.aimTarget.LookAt(this.carProps.camTarget.transform.position);
        }
    }

    #endregion

    #region Destroy

    /// <summary>
    /// The floating bar lives under the camera canvas, not under the car, so it has to be destroyed
    /// explicitly or it would stay on screen.
    /// </summary>
    private void OnDestroy()
    {
        if (this.carProps.healthBarTrans != null)
        {
            GameObject.Destroy(this.carProps.healthBarTrans.gameObject);
        }

        if (this.carProps.nicknameTrans != null)
        {
            GameObject.Destroy(this.carProps.nicknameTrans.gameObject);
        }
    }

    #endregion

    #region GetItem
    /// <summary>
    /// Pickup handler on the owner. Once the pickup is accepted, the item is hidden and made
    /// non-collidable locally right away, while the server grants it and destroys the item through
    /// a command.
    /// </summary>
    private void OnGetItem(BaseItem item)
    {
        // Only clients process pickups.
        if (!this.isClient)
        {
            return;
        }

        if (this.isLocalPlayer && !this.carProps.IsDie && item != null)
        {
            bool isSuccessCatchItem = false;
            switch (item.itemType)
            {
                case ItemType.Weapon:
                    {
                        // Weapons are taken only when the gunner's precheck accepts the prefab;
                        // the server then adds the gun on every client through
                        // RpcAddGunWeaponItem.
                        isSuccessCatchItem = this.carProps.gunner.PreCheckGetItem(item.itemNamePrefab);
                        if (isSuccessCatchItem)
                        {
                            this.CallCmdAddGunWeaponItem((Int16)item.id, item.GetComponent<NetworkIdentity>().netId.Value);
                        }
                    }
                    break;
                case ItemType.Support:
                    {
                        // Support items are always accepted here; the server works out HP and
                        // damage buff values.
                        this.CallCmdGetSupportItem((Int16)item.id, item.GetComponent<NetworkIdentity>().netId.Value);
                        isSuccessCatchItem = true;
                    }
                    break;
            }

            // The item is hidden locally before the server destroys it, so it cannot be picked up
            // again on this screen meanwhile.
            if (isSuccessCatchItem)
            {
                if (item.spriteRenderer != null)
                {
                    item.spriteRenderer.enabled = false;
                }

                if (item.col != null)
                {
                    item.col.enabled = false;
                }

                if (item.transform.childCount > 0)
                {
                    item.transform.GetChild(0).gameObject.SetActive(false);
                }

                // A pickup effect from the pool is parented to the car, 2 units above its origin.
                Transform _effect = PathologicalGames.PoolManager.Pools[DefinedPoolName.GET_ITEM_FX].Spawn(item.collideFx);
                _effect.SetParent(this.trans);
                _effect.localPosition = new Vector3(0, 2, 0);
            }
        }
    }
    #endregion

    #region Die

    /// <summary>
    /// Death effects on every copy: control, guns, colliders, wheels, shield and speed particles
    /// off, HP shown as 0. The owner also starts the killer camera and the respawn timer and
    /// carries the special skill cooldown over. The car then becomes a kinematic wreck with burning
    /// particles and scattering debris.
    /// </summary>
    public void OnDie()
    {
        this.carEvent.InvokeDieEvent();
        this.carUserControl.enabled = false;
        this.carController.enabled = false;

        // Turning off the gunner object stops all its guns.
        this.carProps.gunner.gameObject.SetActive(false);

        this.carProps.refColliders.enabled = false;
        this.carProps.refWheelHubs.SetActive(false);
        this.carProps.shield.SetActive(false);
        this.carProps.particleSpeed.SetActive(false);

        this.CurrentHP = 0;

        if (this.isLocalPlayer)
        {
            this.mainCamSmoothFollow.enabled = false;
            this.carProps.camTarget.enabled = false;
            this.aimTarget.gameObject.SetActive(false);
            ManualSingletonMono<EffectIcon>.Instance.dictEffectIcons.Clear();
            SGGameObjectUtils.ClearAllChild(ManualSingletonMono<EffectIcon>.Instance.content);

            // The killer camera starts 2 s after death. The respawn request is sent after
            // GameLogic.TimeRespawn minus decreaseRespawnTime.
            this.Invoke("SwitchCameraToKiller", 2f);

            this.Invoke("RespawnPlayer", GameLogic.TimeRespawn - this.carProps.decreaseRespawnTime);

            //Not first spawn aka Respawn
            ManualSingletonMono<MainUI>.Instance.isFirstPlayerSpawn = false;
            // The special skill's stack and cooldown are saved in MainUI, so the new car can
            // continue from them after respawn.
            ManualSingletonMono<MainUI>.Instance.playerCurStack = this.carProps.gunner.specialSkill.CurrentStack;
            float timeCoolDown = this.carProps.gunner.specialSkill.currentTimeStackCoolDown;

            // Cooldown time also passes while dead. Example: currentTimeStackCoolDown 5,
            // TimeRespawn 10, decrease 2 gives 5 - (10 + 2 - 2) = -5. When below max stack, the
            // stack gains 1 and the cooldown becomes TimeUseCoolDown - 5, so 15 becomes 10.
            timeCoolDown -= GameLogic.TimeRespawn + 2f - this.carProps.decreaseRespawnTime;
            if (timeCoolDown < 0 && this.carProps.gunner.specialSkill.CurrentStack < this.carProps.gunner.specialSkill.maxStack)
            {
                ManualSingletonMono<MainUI>.Instance.playerCurStack++;
                timeCoolDown = this.carProps.gunner.specialSkill.TimeUseCoolDown + timeCoolDown;
            }

            ManualSingletonMono<MainUI>.Instance.playerCurTimeCooldown = timeCoolDown;
        }

        this.carProps.radarCol.enabled = false;

        // Stops the chassis and makes it kinematic, so the wreck stays where it died.
        this.carController.rigid.velocity = Vector3.zero;
        this.carController.antiRoll = 0.0f;
        this.carController.rigid.isKinematic = true;

        // Explosion effect taken from the pool, placed at the car.
        Transform explo = PoolManager.Pools[DefinedPoolName.COLLIDE_HIT].Spawn("CW_carExplosion");
        explo.position = this.trans.position;

        this.carProps.particleBurning.SetActive(true);
        if (this.carProps.refBody != null)
        {
            this.carProps.particleBurning.transform.SetParent(this.carProps.refBody.transform);
            this.carProps.particleBurning.transform.position = this.carProps.refBody.transform.position;
        }
        this.carProps.particleBurning.transform.localScale = Vector3.one;

        // Each car mesh becomes loose debris: a rigidbody with mass 10 and continuous collision,
        // plus a box collider shrunk by 1.2.
        if (this.carProps.carMeshes != null && this.carProps.carMeshes.Length > 0)
        {
            for (int i = 0; i < this.carProps.carMeshes.Length; ++i)
            {
                if (this.carProps.carMeshes[i] != null)
                {
                    Rigidbody rigid = this.carProps.carMeshes[i].gameObject.GetComponent<Rigidbody>();
                    if (rigid == null)
                    {
                        rigid = this.carProps.carMeshes[i].gameObject.AddComponent<Rigidbody>();
                        rigid.interpolation = RigidbodyInterpolation.Interpolate;
                    }
                    rigid.mass = 10.0f;
                    rigid.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                    BoxCollider box = this.carProps.carMeshes[i].gameObject.AddComponent<BoxCollider>();
                    box.size /= 1.2f;
                    // Acceleration mode ignores mass, so every piece is thrown alike, within a
                    // radius of 5 and lifted by the upward modifier of 3.
                    rigid.AddExplosionForce(400, this.trans.position, 5.0f, 3.0f, ForceMode.Acceleration);
                }
            }
        }

        // Shadow components are switched off on the wreck.
        if (this.carProps.refBody != null && this.carProps.swiftShadowComp != null)
        {
            if (this.carProps.checkRenderSwiftComp != null)
            {
                this.carProps.checkRenderSwiftComp.enabled = false;
            }
            this.carProps.swiftShadowComp.enabled = false;
        }
    }

    #endregion

    /// <summary>
    /// False from Awake until InvokeHideShield; while false, SendHitDamage discards damage.
    /// </summary>
    private bool canTakeDamage;
    /// <summary>
    /// A jammed car is dropped from radar target lists and cannot be fired at by FireMainGun.
    /// </summary>
    [HideInInspector]
    public bool isJamming;

    /// <summary>
    /// End of spawn protection, 3 s after Awake: damage counts from now on and the shield goes to
    /// 0.
    /// </summary>
    private void InvokeHideShield()
    {
        this.canTakeDamage = true;
        this.carProps.shield.SetActive(false);
        this.Guard = 0;
    }

    //Sync to local and non local - Server
    [ClientRpc]
    public void RpcUseSpecialSkill(uint _targetId, bool isCritical)
    {
        // Runs on every client. With a known target, the shot aims from the special skill's
        // transform to the target's centre of mass; otherwise it fires untargeted.
        if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(_targetId))
        {
            var tempTarget = Singleton<SGPlayersManager>.Instance.unetPlayers[_targetId].pNet.transform;
            Quaternion q = Quaternion.LookRotation(tempTarget.GetComponent<PlayerControllerNetwork>().carProps.com.position - this.carProps.gunner.specialSkill.transform.position);

            // The voice plays only when the gunner reports that the skill actually fired.
            if (carProps.gunner.UseSpecialSkill(tempTarget.root, q, carProps.listIgnoreCol, isCritical))
            {
                CustomMusicController.instance.Play3DSFX(skillVoice, trans.position, 0f, true, CustomMusicController.VOLUME_SFX);
            }            
        }
        else
        {
            if (carProps.gunner.UseSpecialSkill(carProps.listIgnoreCol, isCritical))
            {
                CustomMusicController.instance.Play3DSFX(skillVoice, trans.position, 0f, true, CustomMusicController.VOLUME_SFX);
            }
        }
    }

    ///////////////////Client - only player me control////////////////////////////
    [Command]
    public void CmdUseSpecialSkill(uint _targetId)
    {
        // Server side. A dead car cannot fire.
        if (this.carProps.IsDie)
        {
            return;
        }

        // The critical roll happens on the server and is sent to everyone, so all clients agree. p
        // is uniform in [0, 1], so criticalRate 0.2 gives about 20 %.
        bool isCritical = false;
        float p = UnityEngine.Random.Range(0.0f, 1.0f);
        if (p <= this.carProps.criticalRate)
        {
            isCritical = true;
        }
        this.CallRpcUseSpecialSkill(_targetId, isCritical);
    }

    [ClientRpc]
    public void RpcFireWeaponItem(byte idxWeaponItem, uint targetInstanceId, Vector3 pos, CompressedRotation _compressedRotation, bool isCritical)
    {
        // Runs on every client for a fired item. Weapon index below 2 is a gun, and its shot may
        // be critical. Otherwise the index minus 2 selects a grenade, which never crits. The
        // owner's copy also refreshes the slot UI.
        if (idxWeaponItem < 2)
        {
            if (idxWeaponItem < this.carProps.gunner.ListGuns.Count)
            {
                Transform target = null;
                if (targetInstanceId != 0u && Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(targetInstanceId))
                {
                    target = Singleton<SGPlayersManager>.Instance.unetPlayers[targetInstanceId].pNet.carProps.com.transform;
                }

                // The compressed rotation from the command is expanded back to a Quaternion.
                var q = DataCompression.ReadCompressedRotation(_compressedRotation);
                var kvp = this.carProps.gunner.ListGuns.ElementAt(idxWeaponItem);
                kvp.Value.Fire(pos, q, target, this.carProps.listIgnoreCol, isCritical);

                //Check reload to update UI
                if (this.isLocalPlayer)
                {
                    var kvpCheck = this.carProps.gunner.ListGuns.ElementAt(idxWeaponItem);
                    // Empty: the slot is cleared and the gun's cooldown restored. Otherwise the
                    // slot shows the remaining ammo.
                    if (kvpCheck.Value.CurrentAmmo == 0)
                    {
                        this.listSlotItemUI[idxWeaponItem].sprite = null;
                        this.listSlotItemUI[idxWeaponItem].color = new Color(1f, 1f, 1f, 0);

                        this.listSlotItemUI[idxWeaponItem].transform.FindChild("amount_Extra").GetComponent<TextMeshProUGUI>().text = string.Empty;

                        var kvpReload = this.carProps.gunner.ListGuns.ElementAt(idxWeaponItem);
                        kvpReload.Value.RestoreCooldown();
                    }
                    else
                    {
                        this.listSlotItemUI[idxWeaponItem].transform.FindChild("amount_Extra").GetComponent<TextMeshProUGUI>().text = this.carProps.gunner.ListGuns.ElementAt(idxWeaponItem).Value.CurrentAmmo.ToString();
                    }
                }
            }
        }
        else
        {
            // Grenade index: weapon index 2 becomes grenade 0.
            idxWeaponItem -= (byte)2;
            if (idxWeaponItem < this.carProps.gunner.ListGrenadeItem.Count)
            {
                Transform target = null;
                if (targetInstanceId != 0u && Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(targetInstanceId))
                {
                    target = Singleton<SGPlayersManager>.Instance.unetPlayers[targetInstanceId].pNet.carProps.com;
                }

                var q = DataCompression.ReadCompressedRotation(_compressedRotation);
                var kvp = this.carProps.gunner.ListGrenadeItem.ElementAt(idxWeaponItem);
                // Grenades always get isCritical = false.
                kvp.Value.Fire(pos, q, target, this.carProps.listIgnoreCol, false);

                //Check reload to update UI
                if (this.isLocalPlayer)
                {
                    var kvpCheck = this.carProps.gunner.ListGrenadeItem.ElementAt(idxWeaponItem);
                    if (kvpCheck.Value.CurrentAmmo == 0)
                    {
                        this.listSlotGrenadeUI[idxWeaponItem].sprite = null;
                        this.listSlotGrenadeUI[idxWeaponItem].color = new Color(1f, 1f, 1f, 0f);

                        this.listSlotGrenadeUI[idxWeaponItem].transform.FindChild("amount_Extra").GetComponent<TextMeshProUGUI>().text = string.Empty;

                        var kvpReload = this.carProps.gunner.ListGrenadeItem.ElementAt(idxWeaponItem);
                        kvpReload.Value.RestoreCooldown();
                    }
                    else
                    {
                        this.listSlotGrenadeUI[idxWeaponItem].transform.FindChild("amount_Extra").GetComponent<TextMeshProUGUI>().text = this.carProps.gunner.ListGrenadeItem.ElementAt(idxWeaponItem).Value.CurrentAmmo.ToString();
                    }
                }
            }
        }
    }

    [Command]
    public void CmdFireWeaponItem(byte idxWeaponItem, uint targetInstanceId, Vector3 pos, CompressedRotation _compressedRotation)
    {
        // Item crits add the missile bonus to the base rate: 0.1 + 0.15 gives about 25 %.
        bool isCritical = false;
        float p = UnityEngine.Random.Range(0.0f, 1.0f);
        if (p <= this.carProps.criticalRate + this.carProps.criticalRateMissile)
        {
            isCritical = true;
        }
        this.CallRpcFireWeaponItem(idxWeaponItem, targetInstanceId, pos, _compressedRotation, isCritical);
    }

    [ClientRpc]
    public void RpcSendDamage(Int16 _currentHP, uint _lastHitNetId)
    {
        // Applies the server's HP value on every copy.
        this.CurrentHP = _currentHP;

        if (!this.isLocalPlayer)
        {
            // When the local player dealt this damage to another car, the lock animation restarts
            // as a hit marker.
            if (_lastHitNetId == Singleton<SGPlayersManager>.Instance.PlayerMe.UnetId)
            {
                if (Singleton<SGPlayersManager>.Instance.PlayerMe.pNet != null)
                {
                    Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.lockTarget.enabled = true;
                    Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.lockTarget.Play("target_anim", -1, 0);
                }
            }
        }
    }

    [Command]
    public void CmdSendDamage(Int16 _damage, uint _lastHitNetId)
    {
        // Server applies damage reported by the victim's owner. Example: 120 HP and 34 damage
        // leaves 86, broadcast with RpcSendDamage. At 0 or below it records the death: counts,
        // kill streaks, assists, the killer's kill and team score, and clears weapons before
        // RpcOnDie.
        this.NetworkcurrentHP = (Int16)(this.currentHP - _damage);

        // Assist times are recorded only in capture-the-point and team deathmatch, so in other
        // modes the assist string stays empty.
        if (MainGameObserver.gameMode == GameMode.CaptureThePoint || MainGameObserver.gameMode == GameMode.TeamDeathMatch)
        {
            if (this.dictAssists.ContainsKey(_lastHitNetId))
            {
                this.dictAssists[_lastHitNetId] = Time.time;
            }
            else
            {
                this.dictAssists.Add(_lastHitNetId, Time.time);
            }
        }

        if (this.currentHP <= 0)
        {
            // IsDie is set first, so later damage reports for a car already at 0 HP do not count a
            // second death or kill.
            if (!this.carProps.IsDie)
            {
                this.carProps.IsDie = true;
                var killerId = _lastHitNetId;
                string strAssists = string.Empty;

                //cancel invoke regen
                this.CancelInvoke("InvokeAutoRegenHP");

                // The death count goes up, HP is set to 0, and the saved reconnect state is
                // cleared, so a reconnect after death does not restore the old life.
                this.NetworkcountDead = (UInt16)(this.countDead + 1);
                this.NetworkcurrentHP = 0;

                this.NetworkreconnectMaxHP = 0;
                this.NetworkreconnectCurrentHP = 0;

                this.NetworkreconnectPos = Vector3.zero;
                this.NetworkreconnectRot = Vector3.zero;

                this.carProps.IsDie = true;

                // The victim's streak ends here, so its best streak is saved first.
                if (this.curKillStreak > this.maxKillStreak)
                {
                    this.maxKillStreak = this.curKillStreak;
                }

                // The capture-point logic is told about the death when that mode's instance
                // exists.
                if (CaptureThePoint.Instance != null)
                {
                    CaptureThePoint.Instance.OnPlayerDie(Singleton<SGPlayersManager>.Instance.unetPlayers[unetId].pNet);
                }
                //Increase assist for all player deal damage before
                var enumerator = this.dictAssists.GetEnumerator();
                // Walks every recorded attacker and includes those whose last hit is within
                // GameLogic.MAX_TIME_ASSIST of now.
                while (enumerator.MoveNext())
                {
                    var item = enumerator.Current;
                    float assistTime = item.Value;
                    if (Time.time - assistTime <= GameLogic.MAX_TIME_ASSIST)
                    {
                        var idAssist = enumerator.Current.Key;
                        // The killer is included in the string, for example "12;15;". RpcOnDie
                        // removes it when building names.
                        strAssists += idAssist + ";";
                        if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(idAssist))
                        {
                            // The killer's own entry is not counted as an assist.
                            if (idAssist != killerId)
                            {
                                if (Singleton<SGPlayersManager>.Instance.unetPlayers[idAssist].pNet != null)
                                {
                                    var playerAssist = Singleton<SGPlayersManager>.Instance.unetPlayers[idAssist].pNet;
                                    playerAssist.NetworkcountAssist = (UInt16)(playerAssist.countAssist + 1);
                                }
                            }
                        }
                    }
                }
                // Emptied after every death, so assists never carry into the next life.
                this.dictAssists.Clear();

                //Call update countKilled -> update for target
                if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(killerId))
                {
                    // The killer's kill count, streak and best streak go up, and its kill event
                    // fires on the server.
                    var player = Singleton<SGPlayersManager>.Instance.unetPlayers[killerId].pNet;
                    player.NetworkcountKilled = (UInt16)(player.countKilled + 1);
                    player.curKillStreak++;
                    if (player.curKillStreak > player.maxKillStreak)
                    {
                        player.maxKillStreak = player.curKillStreak;
                    }
                    player.carEvent.InvokeKillEvent(player.countKilled);

                    // Only team deathmatch turns a kill into a team point: team A's score for team
                    // A killers, team B's otherwise.
                    if (MainGameObserver.gameMode == GameMode.TeamDeathMatch)
                    {
                        int team = Singleton<SGPlayersManager>.Instance.unetPlayers[killerId].pNet.team;
                        if (team == (int)Team.A)
                        {
                            MainGameObserver.Instance.NetworkscoreTeamA = (UInt16)(MainGameObserver.Instance.scoreTeamA + 1);
                        }
                        else
                        {
                            MainGameObserver.Instance.NetworkscoreTeamB = (UInt16)(MainGameObserver.Instance.scoreTeamB + 1);
                        }
                    }
                }

                //clear all weapons
                this.syncWeaponsItem.Clear();

                // The killer id is the last hitter reported with this batch.
                this.CallRpcOnDie(_lastHitNetId, strAssists);
            }
        }
        else
        {
            // Not dead: every client gets the new HP.
            this.CallRpcSendDamage(this.currentHP, _lastHitNetId);
        }



    }

    //Sync to local and non local - Server - Use for taken dmg when one player is idle

    [ClientRpc]
    public void RpcSendDamageIdle(Int16 _currentHP, uint _lastHitNetId, uint _unetIDTakeDamage)
    {
        // Runs on the attacker's object but updates the victim, found by _unetIDTakeDamage;
        // nothing happens if the victim is unknown.
        PlayerControllerNetwork _pNet = null;
        if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(_unetIDTakeDamage)){
            _pNet = Singleton<SGPlayersManager>.Instance.unetPlayers[_unetIDTakeDamage].pNet;
        }
        if (_pNet == null){ return; }

        // The server's HP value is applied to the victim.
        _pNet.CurrentHP = _currentHP;

        if (!this.isLocalPlayer)
        {
            if (_lastHitNetId == Singleton<SGPlayersManager>.Instance.PlayerMe.UnetId)
            {
                if (Singleton<SGPlayersManager>.Instance.PlayerMe.pNet != null)
                {
                    Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.lockTarget.enabled = true;
                    Singleton<SGPlayersManager>.Instance.PlayerMe.pNet.lockTarget.Play("target_anim", -1, 0);
                }
            }
        }
    }

    [Command]
    public void CmdSendDamageIdle(Int16 _damage, uint _unetIDTakeDamage)
    {
        // Server side for damage reported by the attacker against an idle car. Uses the attacker's
        // unetId as killer, records the hit in the attacker object's dictAssists, and runs the
        // same death bookkeeping on the victim.
        PlayerControllerNetwork _pNet = null;
        if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(_unetIDTakeDamage)){
            _pNet = Singleton<SGPlayersManager>.Instance.unetPlayers[_unetIDTakeDamage].pNet;
        }
        if (_pNet == null){ return; }
        // The command is ignored unless the victim is still idle on the server.
        if (!_pNet.idleState){ return; }

        _pNet.NetworkcurrentHP = (Int16)(_pNet.currentHP - _damage);

        // The attacker is the object this command arrived on.
        uint _lastHitNetId = this.unetId;
        if (MainGameObserver.gameMode == GameMode.CaptureThePoint || MainGameObserver.gameMode == GameMode.TeamDeathMatch)
        {
            if (this.dictAssists.ContainsKey(_lastHitNetId))
            {
                this.dictAssists[_lastHitNetId] = Time.time;
            }
            else
            {
                this.dictAssists.Add(_lastHitNetId, Time.time);
            }
        }

        // Same death handling as CmdSendDamage, applied to the victim object.
        if (_pNet.currentHP <= 0)
        {
            if (!_pNet.carProps.IsDie)
            {
                _pNet.carProps.IsDie = true;
                var killerId = _lastHitNetId;
                string strAssists = string.Empty;

                //cancel invoke regen
                _pNet.CancelInvoke("InvokeAutoRegenHP");
                
                _pNet.NetworkcountDead = (UInt16)(_pNet.countDead + 1);
                _pNet.NetworkcurrentHP = 0;
                _pNet.NetworkreconnectMaxHP = _pNet.NetworkreconnectCurrentHP = 0;
                _pNet.NetworkreconnectPos = _pNet.NetworkreconnectRot = Vector3.zero;

                _pNet.carProps.IsDie = true;

                if (_pNet.curKillStreak > _pNet.maxKillStreak)
                {
                    _pNet.maxKillStreak = _pNet.curKillStreak;
                }

                if (CaptureThePoint.Instance != null)
                {
                    CaptureThePoint.Instance.OnPlayerDie(Singleton<SGPlayersManager>.Instance.unetPlayers[_pNet.unetId].pNet);
                }
                //Increase assist for all player deal damage before
                var enumerator = this.dictAssists.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var item = enumerator.Current;
                    float assistTime = item.Value;
                    if (Time.time - assistTime <= GameLogic.MAX_TIME_ASSIST)
                    {
                        var idAssist = enumerator.Current.Key;
                        strAssists += idAssist + ";";
                        if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(idAssist))
                        {
                            if (idAssist != killerId)
                            {
                                if (Singleton<SGPlayersManager>.Instance.unetPlayers[idAssist].pNet != null)
                                {
                                    var playerAssist = Singleton<SGPlayersManager>.Instance.unetPlayers[idAssist].pNet;
                                    playerAssist.NetworkcountAssist = (UInt16)(playerAssist.countAssist + 1);
                                }
                            }
                        }
                    }
                }
                // Empties this object's assist map after the kill.
                this.dictAssists.Clear();

                //Call update countKilled -> update for target
                if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(killerId))
                {
                    var player = Singleton<SGPlayersManager>.Instance.unetPlayers[killerId].pNet;
                    player.NetworkcountKilled = (UInt16)(player.countKilled + 1);
                    player.curKillStreak++;
                    if (player.curKillStreak > player.maxKillStreak)
                    {
                        player.maxKillStreak = player.curKillStreak;
                    }
                    player.carEvent.InvokeKillEvent(player.countKilled);

                    if (MainGameObserver.gameMode == GameMode.TeamDeathMatch)
                    {
                        int team = Singleton<SGPlayersManager>.Instance.unetPlayers[killerId].pNet.team;
                        if (team == (int)Team.A)
                        {
                            MainGameObserver.Instance.NetworkscoreTeamA = (UInt16)(MainGameObserver.Instance.scoreTeamA + 1);
                        }
                        else
                        {
                            MainGameObserver.Instance.NetworkscoreTeamB = (UInt16)(MainGameObserver.Instance.scoreTeamB + 1);
                        }
                    }
                }

                //clear all weapons
                _pNet.syncWeaponsItem.Clear();

                // Sent from the attacker's object with the victim's id, so clients apply it to the
                // right car.
                this.CallRpcOnDieIdle(_unetIDTakeDamage, _lastHitNetId, strAssists);
            }
        }
        else
        {
            // Not dead: clients get the victim's new HP.
            this.CallRpcSendDamageIdle(_pNet.currentHP, _lastHitNetId, _unetIDTakeDamage);
        }
    }

    [Command]
    public void CmdUpdateTargetId(uint _targetId)
    {
        // Stores the owner's chosen target, so other clients fire at the same enemy.
        this.NetworktargetId = _targetId; 
    }

    [Command]
    public void CmdUpdateHP(Int16 _hp)
    {
        // Accepts the owner's HP value only while the car is alive, then broadcasts it.
        if(!this.carProps.IsDie)
        {
            this.NetworkcurrentHP = _hp;
            this.CallRpcUpdateHP(_hp);
        }       
    }

    [Command]
    public void CmdHealHP(uint unetId, Int16 _hp)
    {
        // Heals the target by the given amount, clamped to maxHP: 90 + 40 with maxHP 120 gives
        // 120. Unknown, missing or dead targets are left alone.
        if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(unetId))
        {
            var target = Singleton<SGPlayersManager>.Instance.unetPlayers[unetId].pNet;
            if (target != null)
            {
                if (!target.carProps.IsDie)
                {
                    target.NetworkcurrentHP = (Int16)(target.currentHP + _hp);
                    // Clamped after adding, so healing never goes above maxHP.
                    target.NetworkcurrentHP = (Int16)Mathf.Clamp(target.currentHP, 0, target.maxHP);
                    target.CallRpcUpdateHP(target.currentHP);
                }
            }
        }
    }

    [ClientRpc]
    public void RpcUpdateHP(Int16 _hp)
    {
        // Applies the server's HP through CurrentHP on every copy.
        this.CurrentHP = _hp;
    }

    [Command]
    public void CmdUpdateGuard(bool activeGuard)
    {
        // Relays the shield state to every client.
        this.CallRpcUpdateGuard(activeGuard);
    }

    [ClientRpc]
    public void RpcUpdateGuard(bool activeGuard)
    {
        // Shows or hides the shield object on this copy.
        this.carProps.shield.SetActive(activeGuard);
    }

    /////////////////////////////////////////////////////////////////////////////

    [ClientRpc]
    public void RpcTakeForceImpact(Int16 damage, float powerImpact, float radiusImpact, uint ownerId)
    {
        // Runs on every client. The explosion is centred on the car itself, with an upward
        // modifier of 1, using impulse mode.
        if (!this.carProps.immuneShock)
        {
            this.carController.rigid.AddExplosionForce(powerImpact, this.trans.position, radiusImpact, 1.0f, ForceMode.Impulse);
        }
        // The force damage event fires on every copy, even for cars immune to shock.
        this.carEvent.OnTakeForceDamage(damage, powerImpact, radiusImpact, 1.0f, ownerId);
        // The damage is added to totalDamage, but only the owner's copy runs SendHitDamage, so
        // only the owner reports it.
        this.totalDamage += damage;
    }

    [Command]
    public void CmdTakeForceImpact(Int16 damage, float powerImpact, float radiusImpact, uint ownerId)
    {
        // Relays the force impact to every client.
        this.CallRpcTakeForceImpact(damage, powerImpact, radiusImpact, ownerId);
    }

    [ClientRpc]
    public void RpcAddGunWeaponItem(Int16 id, uint itemNetId)
    {
        // Adds a picked-up gun on every client. The ammo amount comes from the cached itemProps at
        // index id - 1. If that index is out of range, the exception is logged and the amount
        // falls back to the config record's amount.
        ushort amount = 0;
        var item = SGConfigManager.configItem.GetItemById(id);
        if (item != null)
        {
            if (SGConfigManager.Instance.itemProps != null)
            {
                try
                {
                    // The item cache is 0-based and item ids start at 1, so id 3 reads entry 2.
                    var itemProps = SGConfigManager.Instance.itemProps[id - (Int16)1];
                    amount = itemProps.amount;
                }
                catch (Exception)
                {
                    Debug.LogErrorFormat("Error get config item at index {0}", id - 1);
                    amount = (ushort)item.amount;
                }
                
            }
            else
            {
                amount = (ushort)item.amount;
            }

            // AddGunItemPrefab returns the weapon index used, or -1 when nothing was added.
            int idxAdded = this.AddGunItemPrefab(item.gunPrefab, amount);
            if (idxAdded != -1)
            {
                if (this.isLocalPlayer)
                {
                    BaseItem baseItem = Resources.Load<BaseItem>("Prefabs/Items/" + item.itemPrefab);
                    int leftAmount = 0;
                    if (baseItem != null)
                    {
                        // Index below 2 fills a gun slot; otherwise the index minus 2 fills a
                        // grenade slot. The slot takes the item prefab's sprite and the current
                        // ammo.
                        if (idxAdded < 2)
                        {
                            this.listSlotItemUI[idxAdded].sprite = baseItem.GetComponent<SpriteRenderer>().sprite;
                            this.listSlotItemUI[idxAdded].color = new Color(1f, 1f, 1f, 1f);

                            var gun = this.carProps.gunner.ListGuns.ElementAt(idxAdded);
                            leftAmount = gun.Value.CurrentAmmo;
                            if (idxAdded < this.listSlotItemUI.Count && idxAdded < this.carProps.gunner.ListGuns.Count)
                            {
                                this.listSlotItemUI[idxAdded].transform.FindChild("amount_Extra").GetComponent<TextMeshProUGUI>().text = leftAmount.ToString();
                            }
                        }
                        else
                        {
                            idxAdded -= 2;
                            this.listSlotGrenadeUI[idxAdded].sprite = baseItem.GetComponent<SpriteRenderer>().sprite;
                            this.listSlotGrenadeUI[idxAdded].color = new Color(1f, 1f, 1f, 1f);

                            var gun = this.carProps.gunner.ListGrenadeItem.ElementAt(idxAdded);
                            leftAmount = gun.Value.CurrentAmmo;
                            if (idxAdded < this.listSlotGrenadeUI.Count && idxAdded < this.carProps.gunner.ListGrenadeItem.Count)
                            {
                                this.listSlotGrenadeUI[idxAdded].transform.FindChild("amount_Extra").GetComponent<TextMeshProUGUI>().text = leftAmount.ToString();
                            }
                        }
                    }

                    // The owner reports the slot and ammo, so the server stores them in
                    // syncWeaponsItem for clients that see this car later.
                    this.CallCmdAddItemToList(idxAdded, leftAmount, item.gunPrefab);
                }
            }
        }
    }

    [Command]
    public void CmdAddItemToList(int idxWeapon, int currentAmmo, string weaponName)
    {
        // Server side. Updates the entry with the same idxWeapon, or adds a new one.
        bool isUpdated = false;
        for (int i = 0; i < this.syncWeaponsItem.Count; i++)
        {
            if (this.syncWeaponsItem[i].idxWeapon == idxWeapon)
            {
                // List entries are structs, so the copy is changed and written back through the
                // indexer, which makes the list send the change.
                var syncWeapon = this.syncWeaponsItem[i];
                syncWeapon.amount = currentAmmo;
                this.syncWeaponsItem[i] = syncWeapon;

                isUpdated = true;
                break;
            }
        }

        if (!isUpdated)
        {
            SyncListWeaponsItem syncListWeapon = new SyncListWeaponsItem();
            syncListWeapon.idxWeapon = idxWeapon;
            syncListWeapon.weaponName = weaponName;
            syncListWeapon.amount = currentAmmo;
            this.syncWeaponsItem.Add(syncListWeapon);
        }
    }

    [Command]
    public void CmdAddGunWeaponItem(Int16 configItemID, uint itemNetId)
    {
        // Dead cars cannot pick up. The gun is added on every client and the item is then
        // destroyed on the server.
        if (!this.carProps.IsDie)
        {
            this.CallRpcAddGunWeaponItem(configItemID, itemNetId);
            MainGameObserver.Instance.DestroyItem(itemNetId);
        }
    }

    [ClientRpc]
    public void RpcGetSupportItem(Int16 itemId, uint itemNetId, Int16 _currentHP, float _highDamage, float _duration)
    {
        // Applies a support item on every client: HP from the server, and an optional damage buff.
        if (!this.carProps.IsDie)
        {
            this.CurrentHP = _currentHP;

            //Buff dmg
            if (_highDamage > 0)
            {
                this.carProps.gunner.OnBuffDamageByItem(_highDamage);

                // The buff effect object is created once, under meshParticle when there is one,
                // otherwise under the particles container, and reused afterwards.
                if (this.carProps.highDamage == null)
                {
                    if (this.carProps.meshParticle != null)
                    {
                        this.carProps.highDamage = SGGameObjectUtils.LoadGameObject(this.carProps.meshParticle.transform, "Prefabs/Effects/Power_Up");
                    }
                    else
                    {
                        this.carProps.highDamage = SGGameObjectUtils.LoadGameObject(this.carProps.particlesContainer, "Prefabs/Effects/Power_Up");
                    }
                }

                if (this.carProps.meshParticle != null)
                {
                    this.carProps.meshParticle.SetActive(true);
                }

                this.carProps.highDamage.SetActive(true);

                // Cancelling before Invoke restarts the timer, so a second buff extends the effect
                // instead of ending at the first buff's time.
                this.CancelInvoke("InvokeDisableBuffDamage");
                this.Invoke("InvokeDisableBuffDamage", _duration);
            }
        }
    }

    [Command]
    public void CmdGetSupportItem(Int16 configItemID, uint itemNetId)
    {
        if (!this.carProps.IsDie)
        {
            // Server side. Reads HP restore, damage buff and duration from the item cache, falling
            // back to the config record when the cache is missing or the index is out of range.
            Int16 hpRestore = 0;
            float highDamage = 0;
            float duration = 0;
            if (SGConfigManager.Instance.itemProps != null)
            {
                try
                {
                    var itemProps = SGConfigManager.Instance.itemProps[configItemID - (Int16)1];
                    hpRestore = itemProps.hpRestore;
                    highDamage = itemProps.highDamage;
                    duration = itemProps.duration;
                }
                catch (Exception)
                {
                    Debug.LogErrorFormat("Error get config item at index {0}", configItemID - 1);
                    var item = SGConfigManager.configItem.GetItemById(configItemID);
                    if(item != null)
                    {
                        hpRestore = (Int16)item.hpRestore;
                        highDamage = item.highDamage;
                        duration = item.duration;
                    }
                }
                
            }
            else
            {
                var item = SGConfigManager.configItem.GetItemById(configItemID);
                if (item != null)
                {
                    hpRestore = (Int16)item.hpRestore;
                    highDamage = item.highDamage;
                    duration = item.duration;
                }
            }

            if (hpRestore > 0)
            {
                // HP gain includes the car's moreSupport bonus and is clamped: 80 + 30 + 10 with
                // maxHP 100 gives 100.
                this.NetworkcurrentHP = (Int16)Mathf.Clamp(this.currentHP + hpRestore + this.carProps.moreSupport, 0, this.maxHP);
            }
            // The item is destroyed on the server before clients apply the effect.
            MainGameObserver.Instance.DestroyItem(itemNetId);
            this.CallRpcGetSupportItem(configItemID, itemNetId, this.currentHP, highDamage, duration);
        }
    }

    [ClientRpc]
    public void RpcUseActiveSkill()
    {
        // Replays the support skill on every client; a null activeSkill is skipped.
        if (this.activeSkill != null)
        {
            activeSkill.DoActiveSupportSkill();
        }
    }

    [Command]
    public void CmdUseActiveSkill()
    {
        // A dead car cannot use its support skill.
        if (this.carProps.IsDie)
        {
            return;
        }
        this.CallRpcUseActiveSkill();
    }

    [Command]
    public void CmdRespawnPlayer(PlayerPrefabProperties _playerProps)
    {
        // Server builds the replacement car. In DeathMatch it starts at a NetworkManager start
        // position; elsewhere it starts at the origin, and the team spawn code on clients moves
        // it.
        Vector3 pos = Vector3.zero;
        Quaternion rot = Quaternion.identity;
        if (MainGameObserver.gameMode == GameMode.DeathMatch)
        {
            pos = NetworkManager.singleton.GetStartPosition().position;
            rot = NetworkManager.singleton.GetStartPosition().rotation;
        }

        // spawnPrefabs is indexed by prefabIndex, so the new car uses the same prefab.
        var tempCar = UnityEngine.Object.Instantiate(NetworkManager.singleton.spawnPrefabs[_playerProps.prefabIndex], pos, rot);

        var tempCarComp = tempCar.GetComponent<PlayerControllerNetwork>();
        tempCarComp.NetworkidxPlayerPrefab = _playerProps.prefabIndex;
        tempCarComp.NetworkcountKilled = _playerProps.countKilled;
        tempCarComp.NetworkcountDead = _playerProps.countDead;
        tempCarComp.NetworkcountAssist = _playerProps.countAssist;
        tempCarComp.NetworkunetId = _playerProps.unetId;
        tempCarComp.Networkteam = _playerProps.team;
        tempCarComp.NetworkslotId = _playerProps.slotId;
        tempCarComp.NetworknickName = _playerProps.nickname;
        tempCarComp.NetworkidSkillSupport = _playerProps.idSkillSupport;
        tempCarComp.NetworkskinId = _playerProps.skinId ;
        tempCarComp.NetworkstrSkills = _playerProps.playerSkill;
        tempCarComp.NetworkstrCarChips = _playerProps.playerChip;
        // maxKillStreak and timeStart are plain fields, set here on the server object only.
        tempCarComp.maxKillStreak = _playerProps.maxKillStreak;
        tempCarComp.timeStart = this.timeStart;
        // Reconnect values are zeroed, so the new car spawns fresh instead of restoring a saved
        // pose.
        tempCarComp.NetworkreconnectMaxHP = 0;
        tempCarComp.NetworkreconnectCurrentHP = 0;
        tempCarComp.NetworkreconnectPos = Vector3.zero;
        tempCarComp.NetworkreconnectRot = Vector3.zero;
        // The connection's player becomes the new car, and the old car is destroyed on every
        // machine.
        NetworkServer.ReplacePlayerForConnection(this.connectionToClient, tempCar, this.playerControllerId);
        NetworkServer.Destroy(this.gameObject);
    }

    [ClientRpc]
    public void RpcOnDie(uint killerId, string strAssists)
    {
        // Runs on every client. Marks this copy dead, remembers the killer for the victim's own
        // camera, plays the death effects, the voice and the kill-feed entry, and triggers the
        // killer's on-kill passive skill.
        this.carProps.IsDie = true;
        this.NetworkreconnectMaxHP = this.NetworkreconnectCurrentHP = 0;
        this.NetworkreconnectPos = this.NetworkreconnectRot = Vector3.zero;
        this.CurrentHP = 0;

        // killerTrans is set only on the victim's own screen and never for a self-kill.
        if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(killerId))
        {
            if (this.unetId != killerId)
            {
                if (this.unetId == Singleton<SGPlayersManager>.Instance.PlayerMe.UnetId)
                {
                    this.killerTrans = Singleton<SGPlayersManager>.Instance.unetPlayers[killerId].pNet.transform;
                }
            }
        }

        // The death effects run after the state above is set.
        this.OnDie();

        //Trigger voice skill when die
        if (this.cacheVoice == null)
        {
            // Voice clip 3 of the victim's list plays at the victim. When the local player is the
            // killer, clip 2 of the local player's selected car plays instead.
            this.cacheVoice = Resources.Load<AudioClip>(SFXPath.Paths[SFXPath.GetVoicePathList((int)this.idxPlayerPrefab)[3]]);
            if (killerId == Singleton<SGPlayersManager>.Instance.PlayerMe.UnetId) // me die and don't play skillVoice yet
            {
                this.cacheVoice = Resources.Load<AudioClip>(SFXPath.Paths[SFXPath.GetVoicePathList(CarListComp.selectedIdxCar)[2]]);
            }
            CustomMusicController.instance.Play3DSFX(cacheVoice, trans.position, 0f, true, CustomMusicController.VOLUME_SFX);
        }

        if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(killerId))
        {
            var killerPNet = Singleton<SGPlayersManager>.Instance.unetPlayers[killerId].pNet;
            if (this.unetId != killerId)
            {
				// The killer is "me" or an ally, so the kill feed can style it.
				bool isKillerPlayer = false;
				if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey (killerId) 
					&& Singleton<SGPlayersManager>.Instance.unetPlayers [killerId].pNet != null) {
					if (Singleton<SGPlayersManager>.Instance.unetPlayers [killerId].pNet.CompareTag ("Ally")
						|| Singleton<SGPlayersManager>.Instance.unetPlayers [killerId].pNet.CompareTag ("Player")) {
						isKillerPlayer = true;
					}
				}
                // True when this client's own car died.
                bool isVictimMe = this.isLocalPlayer ? true : false; 
                // True when the killer's team value is 0.
                bool isKillerEnemy = killerPNet.team == 0 ? true : false;

                List<string> listAssists = new List<string>();
                // Assist string "12;15;" with killer 15 splits into "12", "15" and "": the empty
                // part and the killer are skipped, and 12's character name is listed.
                var arrByStr = strAssists.Trim().Split(';');
                for (int i = 0; i < arrByStr.Length; i++)
                {
                    if (arrByStr[i] == string.Empty)
                    {
                        continue;
                    }

                    uint tempId = 0;
                    uint.TryParse(arrByStr[i], out tempId);
                    if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(tempId))
                    {
                        if (tempId != killerId)
                        {
                            if (Singleton<SGPlayersManager>.Instance.unetPlayers[tempId].pNet != null)
                            {
                                listAssists.Add(Singleton<SGPlayersManager>.Instance.unetPlayers[tempId].pNet.charName);
                            }
                        }
                    }
                }

                // Kill feed entry with killer, assist names and victim.
                ManualSingletonMono<HudTextNotifyUI>.Instance.AddKillNotification(killerPNet.nickName, killerPNet.charName, listAssists, this.nickName, this.charName, isKillerPlayer, isVictimMe, isKillerEnemy);
            }
            else
            {
                Debug.LogError("Error Notify killer!!!");
                Debug.LogErrorFormat("KillerID = {0}, VictimID = {1}", killerId, this.unetId);
            }

            // The killer's on-kill passive skills trigger on every client. A self-kill logs an
            // error but still reaches this line.
            killerPNet.carProps.skillManager.ActivePassiveSkill(SkillCondition.OnKilledEnemy, null);
        }
        else
        {
            Debug.LogError("Can't find killerID -> id = " + killerId);
        }
    }

    [ClientRpc]
    public void RpcOnDieIdle(uint victimId, uint killerId, string strAssists)
    {
        // Same as RpcOnDie, applied to the victim named by victimId rather than to this object.
        PlayerControllerNetwork _pNet = null;
        if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(victimId)){
            _pNet = Singleton<SGPlayersManager>.Instance.unetPlayers[victimId].pNet;
        }
        // Nothing happens if the victim is unknown on this client.
        if (_pNet == null){ return; }

        _pNet.carProps.IsDie = true;
        _pNet.NetworkreconnectMaxHP = _pNet.NetworkreconnectCurrentHP = 0;
        _pNet.NetworkreconnectPos = _pNet.NetworkreconnectRot = Vector3.zero;
        _pNet.CurrentHP = 0;

        if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(killerId))
        {
            if (_pNet.unetId != killerId)
            {
                if (_pNet.unetId == Singleton<SGPlayersManager>.Instance.PlayerMe.UnetId)
                {
                    _pNet.killerTrans = Singleton<SGPlayersManager>.Instance.unetPlayers[killerId].pNet.transform;
                }
            }
        }

        // Death effects on the victim object.
        _pNet.OnDie();

        if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(killerId))
        {
            var killerPNet = Singleton<SGPlayersManager>.Instance.unetPlayers[killerId].pNet;
            if (_pNet.unetId != killerId)
            {
                bool isKillerPlayer = false;
                if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(killerId)
                    && Singleton<SGPlayersManager>.Instance.unetPlayers[killerId].pNet != null)
                {
                    if (Singleton<SGPlayersManager>.Instance.unetPlayers[killerId].pNet.CompareTag("Ally")
                        || Singleton<SGPlayersManager>.Instance.unetPlayers[killerId].pNet.CompareTag("Player"))
                    {
                        isKillerPlayer = true;
                    }
                }
                bool isVictimMe = _pNet.isLocalPlayer ? true : false;
                bool isKillerEnemy = killerPNet.team == 0 ? true : false;

                List<string> listAssists = new List<string>();
                var arrByStr = strAssists.Trim().Split(';');
                for (int i = 0; i < arrByStr.Length; i++)
                {
                    if (arrByStr[i] == string.Empty)
                    {
                        continue;
                    }

                    uint tempId = 0;
                    uint.TryParse(arrByStr[i], out tempId);
                    if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(tempId))
                    {
                        if (tempId != killerId)
                        {
                            if (Singleton<SGPlayersManager>.Instance.unetPlayers[tempId].pNet != null)
                            {
                                listAssists.Add(Singleton<SGPlayersManager>.Instance.unetPlayers[tempId].pNet.charName);
                            }
                        }
                    }
                }

                // Kill feed entry, with names taken from the victim object.
                ManualSingletonMono<HudTextNotifyUI>.Instance.AddKillNotification(killerPNet.nickName, killerPNet.charName, listAssists, _pNet.nickName, _pNet.charName, isKillerPlayer, isVictimMe, isKillerEnemy);
            }
            else
            {
                Debug.LogError("Error Notify killer!!!");
                Debug.LogErrorFormat("KillerID = {0}, VictimID = {1}", killerId, _pNet.unetId);
            }

            killerPNet.carProps.skillManager.ActivePassiveSkill(SkillCondition.OnKilledEnemy, null);
        }
        else
        {
            Debug.LogError("Can't find killerID -> id = " + killerId);
        }
    }

    /// <summary>
    /// Seconds of silence after which the server disconnects the owner.
    /// </summary>
    private float heartBeatTimeout = 3.0f;

    [Command]
    void CmdUpdateHeartBeat()
    {
        // Resets the server's silence counter.
        this.curTimeHeartBeat = 0;
    }

    /// <summary>
    /// A hook replaces the normal assignment, so it stores the value itself. On the local car it
    /// refreshes the HUD and sends analytics. KDA is kills + assists - deaths: 5 + 2 - 3 = 4, and 0
    /// + 0 - 1 gives -1 because the ushorts add up as int.
    /// </summary>
    void HookCountKilled(UInt16 _countKill)
    {
        // Writing through the setter is safe here: on a host syncVarHookGuard stops the hook from
        // running again, and elsewhere the setter does not call the hook.
        this.NetworkcountKilled = _countKill;
        if (this.CompareTag("Player")) //is mynet
        {
            if (this.playerMeInfoUI != null)
            {
                this.playerMeInfoUI.SetKillNumber(_countKill);
                if (this.countKilled > 0)
                {
                    OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.IN_GAME.ToString(), OverloadAnalytics.Param.InGame.KILL.ToString(), this.carName);
                    OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.IN_GAME.ToString(), OverloadAnalytics.Param.InGame.KDA.ToString(), this.countKilled + this.countAssist - this.countDead);
                }
            }
        }
    }

    /// <summary>
    /// Same hook pattern for deaths; analytics are sent only once the count is above 0.
    /// </summary>
    void HookCountDead(UInt16 _countDead)
    {
        this.NetworkcountDead = _countDead;
        if (this.CompareTag("Player")) //is mynet
        {
            if (this.playerMeInfoUI != null)
            {
                this.playerMeInfoUI.SetDeadNumber(this.countDead);
                if (this.countDead > 0)
                {
                    OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.IN_GAME.ToString(), OverloadAnalytics.Param.InGame.DEATH.ToString(), this.carName);
                    OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.IN_GAME.ToString(), OverloadAnalytics.Param.InGame.KDA.ToString(), this.countKilled + this.countAssist - this.countDead);
                }
            }
        }
    }

    /// <summary>
    /// Same hook pattern for assists.
    /// </summary>
    void HookCountAssist(UInt16 _countAssist)
    {
        this.NetworkcountAssist = _countAssist;
        if (this.CompareTag("Player"))
        {
            if (this.playerMeInfoUI != null)
            {
                this.playerMeInfoUI.SetAssistNumber(this.countAssist);
                if (this.countAssist > 0)
                {
                    OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.IN_GAME.ToString(), OverloadAnalytics.Param.InGame.ASSIST.ToString(), this.carName);
                    OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.IN_GAME.ToString(), OverloadAnalytics.Param.InGame.KDA.ToString(), this.countKilled + this.countAssist - this.countDead);
                }
            }
        }
    }

    /// <summary>
    /// Stores the name as a SyncVar and on carProps, and updates the floating label on other
    /// players' cars when the name is not empty.
    /// </summary>
    void SetNickName(string _nickname)
    {
        this.NetworknickName = _nickname;

        this.carProps.nickname = this.nickName;
        if (this.nickName != string.Empty)
        {
            if (!this.isLocalPlayer)
            {
                if (this.carProps.nicknameTrans != null)
                {
                    this.carProps.nicknameTrans.GetComponent<Text>().text = this.nickName;
                }
            }
        }
    }

    /// <summary>
    /// Support skill for other players' copies, using the replicated idSkillSupport for both adding
    /// and choosing.
    /// </summary>
    void SetSkillSupport()
    {
        this.carProps.skillManager.AddSupportSkillByID(this.idSkillSupport, this.gameObject);
        
        //Updaste skills
        this.carProps.skillManager.Apply();
        this.carProps.skillManager.SetSupportSkillByID(this.idSkillSupport, this.gameObject);
    }

    /// <summary>
    /// Looks up skinId, loads its texture from Resources under "Sprites/Skins/", and applies it to
    /// the body, all four wheels and any extra wheels. skinName is set only when the texture loads,
    /// so callers get an empty string on failure.
    /// </summary>
    void SetSkin(out string skinName)
    {
        skinName = string.Empty;
        //dict skin
        SGConfigManager.configSkin.RebuildSkinID();
        // A skin id with no record leaves the default look and an empty name.
        var ccRecord = SGConfigManager.configSkin.GetSkinByID(this.skinId);
        if (ccRecord != null)
        {
            this.carProps.skinTexture = Resources.Load<Texture>("Sprites/Skins/" + ccRecord.skinBody);
            if (this.carProps.skinTexture != null)
            {
                // Reading .material gives each renderer its own material instance, so changing
                // this car's texture does not change other cars that share the material.
                this.carProps.refBody.material.SetTexture("_MainTex", this.carProps.skinTexture);
                this.carController.FrontLeftWheelTransform.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", this.carProps.skinTexture);
                this.carController.FrontRightWheelTransform.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", this.carProps.skinTexture);
                this.carController.RearLeftWheelTransform.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", this.carProps.skinTexture);
                this.carController.RearRightWheelTransform.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", this.carProps.skinTexture);
                for (int i = 0; i < this.carController.ExtraRearWheelsTransform.Length; i++)
                {
                    this.carController.ExtraRearWheelsTransform[i].GetComponent<MeshRenderer>().material.SetTexture("_MainTex", this.carProps.skinTexture);
                }
                for (int i = 0; i < this.carController.ExtraRotateTransformByWheel.Length; i++)
                {
                    this.carController.ExtraRotateTransformByWheel[i].GetComponent<MeshRenderer>().material.SetTexture("_MainTex", this.carProps.skinTexture);
                }

                skinName = ccRecord.skinName;
            }
        }
    }

    /// <summary>
    /// End of the damage buff: the gunner's buff is reset and both effect objects are hidden.
    /// </summary>
    void InvokeDisableBuffDamage()
    {
        this.carProps.gunner.OnResetBuffDamageItem();
        if (this.carProps.meshParticle != null)
        {
            this.carProps.meshParticle.SetActive(false);
        }

        if (this.carProps.highDamage != null)
        {
            this.carProps.highDamage.SetActive(false);
        }
    }

    /// <summary>
    /// Starts HP regeneration: first tick after 5 s, then every intervalRegen seconds.
    /// CmdSendDamage cancels it on death.
    /// </summary>
    public void AutoRegenHP(float intervalRegen)
    {
        this.InvokeRepeating("InvokeAutoRegenHP", 5.0f, intervalRegen);
    }

	/// <summary>
	/// Adds autoRegenHP, clamps to maxHP and broadcasts the result. A dead car gets nothing.
	/// </summary>
	private void InvokeAutoRegenHP()
    {
        if (!this.carProps.IsDie)
        {
            this.NetworkcurrentHP = (Int16)(this.currentHP + this.carProps.autoRegenHP);
            this.NetworkcurrentHP = (Int16)Mathf.Clamp(this.currentHP, 0, this.maxHP);
            this.CallRpcUpdateHP(this.currentHP);
        }
    }

    #region UNET ----------------------------------------------------------

    /// <summary>
    /// Message ids for each command, RPC and the sync list. The static constructor assigns them,
    /// and each outgoing message carries its id so the receiver can find the matching handler.
    /// </summary>
    private static int kListsyncWeaponsItem;
    private static int kRpcRpcUseSpecialSkill;
    private static int kCmdCmdUseSpecialSkill;
    private static int kRpcRpcFireWeaponItem;
    private static int kCmdCmdFireWeaponItem;
    private static int kRpcRpcSendDamage;
    private static int kCmdCmdSendDamage;
    private static int kRpcRpcSendDamageIdle;
    private static int kCmdCmdSendDamageIdle;
    private static int kCmdCmdUpdateTargetId;
    private static int kCmdCmdUpdateHP;
    private static int kCmdCmdHealHP;
    private static int kRpcRpcUpdateHP;
    private static int kCmdCmdUpdateGuard;
    private static int kRpcRpcUpdateGuard;
    private static int kRpcRpcTakeForceImpact;
    private static int kCmdCmdTakeForceImpact;
    private static int kRpcRpcAddGunWeaponItem;
    private static int kCmdCmdAddItemToList;
    private static int kCmdCmdAddGunWeaponItem;
    private static int kRpcRpcGetSupportItem;
    private static int kCmdCmdGetSupportItem;
    private static int kRpcRpcUseActiveSkill;
    private static int kCmdCmdUseActiveSkill;
    private static int kCmdCmdRespawnPlayer;
    private static int kRpcRpcOnDie;
    private static int kRpcRpcOnDieIdle;
    private static int kCmdCmdUpdateHeartBeat;

    void UNetVersion()
    {
    }



    /// <summary>
    /// Each Network-prefixed property stores its field through SetSyncVar with its own dirty bit:
    /// 256 here, then 512, 1024, doubling up to 524288 for countAssist. OnSerialize writes and
    /// OnDeserialize reads a field only when its bit is set, so the three places must use the same
    /// value.
    /// </summary>
    public string NetworknickName
    {
        get
        {
            return this.nickName;
        }
        [param: In]
        set
        {
            this.SetSyncVar<string>(value, ref this.nickName, 256u);
        }
    }

    /// <summary>
    /// Dirty bit 512.
    /// </summary>
    public UInt16 NetworkidSkillSupport
    {
        get
        {
            return this.idSkillSupport;
        }
        [param: In]
        set
        {
            this.SetSyncVar<UInt16>(value, ref this.idSkillSupport, 512u);
        }
    }

    public Int32 NetworkskinId
    {
        get
        {
            return this.skinId;
        }
        [param: In]
        set
        {
            this.SetSyncVar<Int32>(value, ref this.skinId, 1024u);
        }
    }

    public Int16 NetworkidxPlayerPrefab
    {
        get
        {
            return this.idxPlayerPrefab;
        }
        [param: In]
        set
        {
            this.SetSyncVar<Int16>(value, ref this.idxPlayerPrefab, 2048u);
        }
    }

    /// <summary>
    /// Dirty bit 4096. The owner sets this property directly as well as sending CmdUpdateTargetId.
    /// </summary>
    public UInt32 NetworktargetId
    {
        get
        {
            return this.targetId;
        }
        [param: In]
        set
        {
            this.SetSyncVar<UInt32>(value, ref this.targetId, 4096u);
        }
    }

    public string NetworkstrSkills
    {
        get
        {
            return this.strSkills;
        }
        [param: In]
        set
        {
            this.SetSyncVar<string>(value, ref this.strSkills, 8192u);
        }
    }

    public string NetworkstrCarChips
    {
        get
        {
            return this.strCarChips;
        }
        [param: In]
        set
        {
            this.SetSyncVar<string>(value, ref this.strCarChips, 16384u);
        }
    }

    /// <summary>
    /// Dirty bit 32768; zeroed after every reconnect restore and on death.
    /// </summary>
    public Vector3 NetworkreconnectPos
    {
        get
        {
            return this.reconnectPos;
        }
        [param: In]
        set
        {
            this.SetSyncVar<Vector3>(value, ref this.reconnectPos, 32768u);
        }
    }

    public Vector3 NetworkreconnectRot
    {
        get
        {
            return this.reconnectRot;
        }
        [param: In]
        set
        {
            this.SetSyncVar<Vector3>(value, ref this.reconnectRot, 65536u);
        }
    }

    /// <summary>
    /// On a host, where NetworkServer.localClientActive is true, the hook runs here directly.
    /// syncVarHookGuard stops the hook's own write through this setter from calling the hook again.
    /// </summary>
    public UInt16 NetworkcountKilled
    {
        get
        {
            return this.countKilled;
        }
        [param: In]
        set
        {
            UInt16 b = value;
            ref UInt16 c = ref this.countKilled;
            int d = 131072;
            if (NetworkServer.localClientActive && !base.syncVarHookGuard)
            {
                base.syncVarHookGuard = true;
                this.HookCountKilled(value);
                base.syncVarHookGuard = false;
            }
            // The value is stored and marked dirty after the hook has run.
            base.SetSyncVar<UInt16>(b, ref c, (uint)d);
        }
    }

    /// <summary>
    /// Same pattern as NetworkcountKilled, with dirty bit 262144.
    /// </summary>
    public UInt16 NetworkcountDead
    {
        get
        {
            return this.countDead;
        }
        [param: In]
        set
        {
            UInt16 b = value;
            ref UInt16 c = ref this.countDead;
            int d = 262144;
            if (NetworkServer.localClientActive && !base.syncVarHookGuard)
            {
                base.syncVarHookGuard = true;
                this.HookCountDead(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar<UInt16>(b, ref c, (uint)d);
        }
    }

    /// <summary>
    /// Same pattern as NetworkcountKilled, with dirty bit 524288.
    /// </summary>
    public UInt16 NetworkcountAssist
    {
        get
        {
            return this.countAssist;
        }
        [param: In]
        set
        {
            UInt16 b = value;
            ref UInt16 c = ref this.countAssist;
            int d = 524288;
            if (NetworkServer.localClientActive && !base.syncVarHookGuard)
            {
                base.syncVarHookGuard = true;
                this.HookCountAssist(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar<UInt16>(b, ref c, (uint)d);
        }
    }

    /// <summary>
    /// Client-side handler for sync list messages; it hands the reader to the list.
    /// </summary>
    protected static void InvokeSyncListsyncWeaponsItem(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("SyncList syncWeaponsItem called on server.");
            return;
        }
        ((PlayerControllerNetwork)(object)obj).syncWeaponsItem.HandleMsg(reader);
    }

    /// <summary>
    /// Server-side entry for CmdUseSpecialSkill. It reads the arguments in the order
    /// CallCmdUseSpecialSkill wrote them.
    /// </summary>
    protected static void InvokeCmdCmdUseSpecialSkill(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdUseSpecialSkill called on client.");
            return;
        }
        ((PlayerControllerNetwork)(object)obj).CmdUseSpecialSkill(reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads the four fields in the order CallCmdFireWeaponItem wrote them. The byte index comes
    /// back from a packed uint.
    /// </summary>
    protected static void InvokeCmdCmdFireWeaponItem(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdFireWeaponItem called on client.");
            return;
        }
        ((PlayerControllerNetwork)(object)obj).CmdFireWeaponItem((byte)reader.ReadPackedUInt32(), reader.ReadPackedUInt32(), reader.ReadVector3(), Unity.GeneratedNetworkCode._ReadCompressedRotation_None(reader));
    }

    /// <summary>
    /// Int16 damage travels as a packed uint. -5 becomes 4294967291 and the (Int16) cast here turns
    /// it back into -5.
    /// </summary>
    protected static void InvokeCmdCmdSendDamage(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSendDamage called on client.");
            return;
        }
        ((PlayerControllerNetwork)(object)obj).CmdSendDamage((Int16)reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Damage and victim id, read in the order CallCmdSendDamageIdle wrote them.
    /// </summary>
    protected static void InvokeCmdCmdSendDamageIdle(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSendDamageIdle called on client.");
            return;
        }
        ((PlayerControllerNetwork)(object)obj).CmdSendDamageIdle((Int16)reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
    }

    protected static void InvokeCmdCmdUpdateTargetId(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdUpdateTargetId called on client.");
            return;
        }
        ((PlayerControllerNetwork)(object)obj).CmdUpdateTargetId(reader.ReadPackedUInt32());
    }

    protected static void InvokeCmdCmdUpdateHP(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdUpdateHP called on client.");
            return;
        }
        ((PlayerControllerNetwork)(object)obj).CmdUpdateHP((Int16)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Target unetId first, then the heal amount.
    /// </summary>
    protected static void InvokeCmdCmdHealHP(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdHealHP called on client.");
            return;
        }
        ((PlayerControllerNetwork)(object)obj).CmdHealHP(reader.ReadPackedUInt32(), (Int16)reader.ReadPackedUInt32());
    }

    protected static void InvokeCmdCmdUpdateGuard(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdUpdateGuard called on client.");
            return;
        }
        ((PlayerControllerNetwork)(object)obj).CmdUpdateGuard(reader.ReadBoolean());
    }

    /// <summary>
    /// Damage, then two floats and the owner id, matching CallCmdTakeForceImpact.
    /// </summary>
    protected static void InvokeCmdCmdTakeForceImpact(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdTakeForceImpact called on client.");
            return;
        }
        ((PlayerControllerNetwork)(object)obj).CmdTakeForceImpact((Int16)reader.ReadPackedUInt32(), (float)reader.ReadSingle(), (float)reader.ReadSingle(), reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Index, ammo and name, matching CallCmdAddItemToList.
    /// </summary>
    protected static void InvokeCmdCmdAddItemToList(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdAddItemToList called on client.");
            return;
        }
        ((PlayerControllerNetwork)(object)obj).CmdAddItemToList((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadString());
    }

    protected static void InvokeCmdCmdAddGunWeaponItem(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdAddGunWeaponItem called on client.");
            return;
        }
        ((PlayerControllerNetwork)(object)obj).CmdAddGunWeaponItem((Int16)reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
    }

    protected static void InvokeCmdCmdGetSupportItem(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdGetSupportItem called on client.");
            return;
        }
        ((PlayerControllerNetwork)(object)obj).CmdGetSupportItem((Int16)reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
    }

    protected static void InvokeCmdCmdUseActiveSkill(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdUseActiveSkill called on client.");
            return;
        }
        ((PlayerControllerNetwork)(object)obj).CmdUseActiveSkill();
    }

    /// <summary>
    /// The struct is read with a shared reader that matches the writer used in
    /// CallCmdRespawnPlayer.
    /// </summary>
    protected static void InvokeCmdCmdRespawnPlayer(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRespawnPlayer called on client.");
            return;
        }
        ((PlayerControllerNetwork)(object)obj).CmdRespawnPlayer(Unity.GeneratedNetworkCode._ReadPlayerPrefabProperties_None(reader));
    }

    /// <summary>
    /// The heartbeat command has no arguments.
    /// </summary>
    protected static void InvokeCmdCmdUpdateHeartBeat(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdUpdateHeartBeat called on client.");
            return;
        }
        ((PlayerControllerNetwork)(object)obj).CmdUpdateHeartBeat();
    }

    /// <summary>
    /// Client-side sender. On a host the command runs directly, without a message. Otherwise the
    /// writer gets a leading short 0, the Command message type, the command id, this object's netId
    /// and the arguments, and is sent on channel 0.
    /// </summary>
    public void CallCmdUseSpecialSkill(uint _targetId)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdUseSpecialSkill called on server.");
            return;
        }
        // The host shortcut also means the server's own car never writes this message.
        if (base.isServer)
        {
            this.CmdUseSpecialSkill(_targetId);
            return;
        }
        // The field order here must match the reading order in InvokeCmdCmdUseSpecialSkill.
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdUseSpecialSkill);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32(_targetId);
        base.SendCommandInternal(networkWriter, 0, "CmdUseSpecialSkill");
    }

    /// <summary>
    /// The position is written as a raw Vector3 and the rotation with the compressed rotation
    /// writer.
    /// </summary>
    public void CallCmdFireWeaponItem(byte idxWeaponItem, uint targetInstanceId, Vector3 pos, CompressedRotation _compressedRotation)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdFireWeaponItem called on server.");
            return;
        }
        if (base.isServer)
        {
            this.CmdFireWeaponItem(idxWeaponItem, targetInstanceId, pos, _compressedRotation);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdFireWeaponItem);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)idxWeaponItem);
        networkWriter.WritePackedUInt32(targetInstanceId);
        networkWriter.Write(pos);
        Unity.GeneratedNetworkCode._WriteCompressedRotation_None(networkWriter, _compressedRotation);
        base.SendCommandInternal(networkWriter, 0, "CmdFireWeaponItem");
    }

    /// <summary>
    /// Damage and attacker id are written packed. InvokeCmdCmdSendDamage reads them back in the
    /// same order.
    /// </summary>
    public void CallCmdSendDamage(Int16 _damage, uint _lastHitNetId)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSendDamage called on server.");
            return;
        }
        if (base.isServer)
        {
            this.CmdSendDamage(_damage, _lastHitNetId);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdSendDamage);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)_damage);
        networkWriter.WritePackedUInt32(_lastHitNetId);
        base.SendCommandInternal(networkWriter, 0, "CmdSendDamage");
    }

    /// <summary>
    /// Sent through the attacker's car, naming the idle victim.
    /// </summary>
    public void CallCmdSendDamageIdle(Int16 _damage, uint _unetIDTakeDamage)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSendDamageIdle called on server.");
            return;
        }
        if (base.isServer)
        {
            this.CmdSendDamageIdle(_damage, _unetIDTakeDamage);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdSendDamageIdle);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)_damage);
        networkWriter.WritePackedUInt32(_unetIDTakeDamage);
        base.SendCommandInternal(networkWriter, 0, "CmdSendDamageIdle");
    }

    public void CallCmdUpdateTargetId(uint _targetId)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdUpdateTargetId called on server.");
            return;
        }
        if (base.isServer)
        {
            this.CmdUpdateTargetId(_targetId);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdUpdateTargetId);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32(_targetId);
        base.SendCommandInternal(networkWriter, 0, "CmdUpdateTargetId");
    }

    /// <summary>
    /// Sends the owner's HP, used once at spawn from SetCarData.
    /// </summary>
    public void CallCmdUpdateHP(Int16 _hp)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdUpdateHP called on server.");
            return;
        }
        if (base.isServer)
        {
            this.CmdUpdateHP(_hp);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdUpdateHP);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)_hp);
        base.SendCommandInternal(networkWriter, 0, "CmdUpdateHP");
    }

    /// <summary>
    /// Target id first, then the amount, the order InvokeCmdCmdHealHP expects.
    /// </summary>
    public void CallCmdHealHP(uint unetId, Int16 _hp)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdHealHP called on server.");
            return;
        }
        if (base.isServer)
        {
            this.CmdHealHP(unetId, _hp);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdHealHP);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32(unetId);
        networkWriter.WritePackedUInt32((uint)_hp);
        base.SendCommandInternal(networkWriter, 0, "CmdHealHP");
    }

    /// <summary>
    /// A single bool field.
    /// </summary>
    public void CallCmdUpdateGuard(bool activeGuard)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdUpdateGuard called on server.");
            return;
        }
        if (base.isServer)
        {
            this.CmdUpdateGuard(activeGuard);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdUpdateGuard);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(activeGuard);
        base.SendCommandInternal(networkWriter, 0, "CmdUpdateGuard");
    }

    /// <summary>
    /// Floats are written unpacked and read with ReadSingle.
    /// </summary>
    public void CallCmdTakeForceImpact(Int16 damage, float powerImpact, float radiusImpact, uint ownerId)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdTakeForceImpact called on server.");
            return;
        }
        if (base.isServer)
        {
            this.CmdTakeForceImpact(damage, powerImpact, radiusImpact, ownerId);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdTakeForceImpact);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)damage);
        networkWriter.Write(powerImpact);
        networkWriter.Write(radiusImpact);
        networkWriter.WritePackedUInt32(ownerId);
        base.SendCommandInternal(networkWriter, 0, "CmdTakeForceImpact");
    }

    /// <summary>
    /// The name is written as a string after the two packed ints.
    /// </summary>
    public void CallCmdAddItemToList(int idxWeapon, int currentAmmo, string weaponName)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdAddItemToList called on server.");
            return;
        }
        if (base.isServer)
        {
            this.CmdAddItemToList(idxWeapon, currentAmmo, weaponName);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdAddItemToList);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)idxWeapon);
        networkWriter.WritePackedUInt32((uint)currentAmmo);
        networkWriter.Write(weaponName);
        base.SendCommandInternal(networkWriter, 0, "CmdAddItemToList");
    }

    public void CallCmdAddGunWeaponItem(Int16 configItemID, uint itemNetId)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdAddGunWeaponItem called on server.");
            return;
        }
        if (base.isServer)
        {
            this.CmdAddGunWeaponItem(configItemID, itemNetId);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdAddGunWeaponItem);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)configItemID);
        networkWriter.WritePackedUInt32(itemNetId);
        base.SendCommandInternal(networkWriter, 0, "CmdAddGunWeaponItem");
    }

    public void CallCmdGetSupportItem(Int16 configItemID, uint itemNetId)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdGetSupportItem called on server.");
            return;
        }
        if (base.isServer)
        {
            this.CmdGetSupportItem(configItemID, itemNetId);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdGetSupportItem);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)configItemID);
        networkWriter.WritePackedUInt32(itemNetId);
        base.SendCommandInternal(networkWriter, 0, "CmdGetSupportItem");
    }

    /// <summary>
    /// No arguments beyond the header.
    /// </summary>
    public void CallCmdUseActiveSkill()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdUseActiveSkill called on server.");
            return;
        }
        if (base.isServer)
        {
            this.CmdUseActiveSkill();
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdUseActiveSkill);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        base.SendCommandInternal(networkWriter, 0, "CmdUseActiveSkill");
    }

    /// <summary>
    /// The whole PlayerPrefabProperties struct is written with its own writer.
    /// </summary>
    public void CallCmdRespawnPlayer(PlayerPrefabProperties _playerProps)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRespawnPlayer called on server.");
            return;
        }
        if (base.isServer)
        {
            this.CmdRespawnPlayer(_playerProps);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdRespawnPlayer);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        Unity.GeneratedNetworkCode._WritePlayerPrefabProperties_None(networkWriter, _playerProps);
        base.SendCommandInternal(networkWriter, 0, "CmdRespawnPlayer");
    }

    /// <summary>
    /// Called from SendHeartBeat every 0.1 s; on a host it resets the counter directly.
    /// </summary>
    public void CallCmdUpdateHeartBeat()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdUpdateHeartBeat called on server.");
            return;
        }
        if (base.isServer)
        {
            this.CmdUpdateHeartBeat();
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdUpdateHeartBeat);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        base.SendCommandInternal(networkWriter, 0, "CmdUpdateHeartBeat");
    }

    /// <summary>
    /// Client-side entry for RPCs. It refuses to run when no client is active, then reads the
    /// fields in the order the matching CallRpc method wrote them.
    /// </summary>
    protected static void InvokeRpcRpcUseSpecialSkill(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcUseSpecialSkill called on server.");
            return;
        }
        ((PlayerControllerNetwork)(object)obj).RpcUseSpecialSkill(reader.ReadPackedUInt32(), reader.ReadBoolean());
    }

    /// <summary>
    /// Reads five fields, ending with the critical flag, in the order CallRpcFireWeaponItem wrote
    /// them.
    /// </summary>
    protected static void InvokeRpcRpcFireWeaponItem(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcFireWeaponItem called on server.");
            return;
        }
        ((PlayerControllerNetwork)(object)obj).RpcFireWeaponItem((byte)reader.ReadPackedUInt32(), reader.ReadPackedUInt32(), reader.ReadVector3(), Unity.GeneratedNetworkCode._ReadCompressedRotation_None(reader), reader.ReadBoolean());
    }

    protected static void InvokeRpcRpcSendDamage(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSendDamage called on server.");
            return;
        }
        ((PlayerControllerNetwork)(object)obj).RpcSendDamage((Int16)reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
    }

    protected static void InvokeRpcRpcSendDamageIdle(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSendDamageIdle called on server.");
            return;
        }
        ((PlayerControllerNetwork)(object)obj).RpcSendDamageIdle((Int16)reader.ReadPackedUInt32(), reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
    }

    protected static void InvokeRpcRpcUpdateHP(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcUpdateHP called on server.");
            return;
        }
        ((PlayerControllerNetwork)(object)obj).RpcUpdateHP((Int16)reader.ReadPackedUInt32());
    }

    protected static void InvokeRpcRpcUpdateGuard(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcUpdateGuard called on server.");
            return;
        }
        ((PlayerControllerNetwork)(object)obj).RpcUpdateGuard(reader.ReadBoolean());
    }

    protected static void InvokeRpcRpcTakeForceImpact(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcTakeForceImpact called on server.");
            return;
        }
        ((PlayerControllerNetwork)(object)obj).RpcTakeForceImpact((Int16)reader.ReadPackedUInt32(), (float)reader.ReadSingle(), (float)reader.ReadSingle(), reader.ReadPackedUInt32());
    }

    protected static void InvokeRpcRpcAddGunWeaponItem(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcAddGunWeaponItem called on server.");
            return;
        }
        ((PlayerControllerNetwork)(object)obj).RpcAddGunWeaponItem((Int16)reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
    }

    /// <summary>
    /// The HP, damage buff and duration read here are the values worked out by CmdGetSupportItem.
    /// </summary>
    protected static void InvokeRpcRpcGetSupportItem(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcGetSupportItem called on server.");
            return;
        }
        ((PlayerControllerNetwork)(object)obj).RpcGetSupportItem((Int16)reader.ReadPackedUInt32(), reader.ReadPackedUInt32(), (Int16)reader.ReadPackedUInt32(), (float)reader.ReadSingle(), (float)reader.ReadSingle());
    }

    protected static void InvokeRpcRpcUseActiveSkill(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcUseActiveSkill called on server.");
            return;
        }
        ((PlayerControllerNetwork)(object)obj).RpcUseActiveSkill();
    }

    /// <summary>
    /// Killer id, then the assist string.
    /// </summary>
    protected static void InvokeRpcRpcOnDie(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcOnDie called on server.");
            return;
        }
        ((PlayerControllerNetwork)(object)obj).RpcOnDie(reader.ReadPackedUInt32(), reader.ReadString());
    }

    /// <summary>
    /// Victim id, killer id, then the assist string.
    /// </summary>
    protected static void InvokeRpcRpcOnDieIdle(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcOnDieIdle called on server.");
            return;
        }
        ((PlayerControllerNetwork)(object)obj).RpcOnDieIdle(reader.ReadPackedUInt32(), reader.ReadPackedUInt32(), reader.ReadString());
    }

    /// <summary>
    /// Server-side RPC sender. Unlike the command senders, it has no direct-call shortcut: the
    /// message is always built and handed to SendRPCInternal on channel 0.
    /// </summary>
    public void CallRpcUseSpecialSkill(uint _targetId, bool isCritical)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcUseSpecialSkill called on client.");
            return;
        }
        // Header layout is the same as for commands, except for the Rpc message type.
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcUseSpecialSkill);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32(_targetId);
        networkWriter.Write(isCritical);
        base.SendRPCInternal(networkWriter, 0, "RpcUseSpecialSkill");
    }

    /// <summary>
    /// Writes the index, target, position, compressed rotation and critical flag, in the order
    /// InvokeRpcRpcFireWeaponItem reads them.
    /// </summary>
    public void CallRpcFireWeaponItem(byte idxWeaponItem, uint targetInstanceId, Vector3 pos, CompressedRotation _compressedRotation, bool isCritical)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcFireWeaponItem called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcFireWeaponItem);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)idxWeaponItem);
        networkWriter.WritePackedUInt32(targetInstanceId);
        networkWriter.Write(pos);
        Unity.GeneratedNetworkCode._WriteCompressedRotation_None(networkWriter, _compressedRotation);
        networkWriter.Write(isCritical);
        base.SendRPCInternal(networkWriter, 0, "RpcFireWeaponItem");
    }

    /// <summary>
    /// HP travels packed as a uint, like damage in the command.
    /// </summary>
    public void CallRpcSendDamage(Int16 _currentHP, uint _lastHitNetId)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSendDamage called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSendDamage);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)_currentHP);
        networkWriter.WritePackedUInt32(_lastHitNetId);
        base.SendRPCInternal(networkWriter, 0, "RpcSendDamage");
    }

    /// <summary>
    /// The third field names the victim, so the receiver updates that car rather than the sender.
    /// </summary>
    public void CallRpcSendDamageIdle(Int16 _currentHP, uint _lastHitNetId, uint _unetIDTakeDamage)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSendDamageIdle called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSendDamageIdle);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)_currentHP);
        networkWriter.WritePackedUInt32(_lastHitNetId);
        networkWriter.WritePackedUInt32(_unetIDTakeDamage);
        base.SendRPCInternal(networkWriter, 0, "RpcSendDamageIdle");
    }

    /// <summary>
    /// Used by CmdUpdateHP, CmdHealHP and InvokeAutoRegenHP to push the server's HP to every
    /// client.
    /// </summary>
    public void CallRpcUpdateHP(Int16 _hp)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcUpdateHP called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcUpdateHP);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)_hp);
        base.SendRPCInternal(networkWriter, 0, "RpcUpdateHP");
    }

    public void CallRpcUpdateGuard(bool activeGuard)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcUpdateGuard called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcUpdateGuard);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(activeGuard);
        base.SendRPCInternal(networkWriter, 0, "RpcUpdateGuard");
    }

    public void CallRpcTakeForceImpact(Int16 damage, float powerImpact, float radiusImpact, uint ownerId)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcTakeForceImpact called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcTakeForceImpact);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)damage);
        networkWriter.Write(powerImpact);
        networkWriter.Write(radiusImpact);
        networkWriter.WritePackedUInt32(ownerId);
        base.SendRPCInternal(networkWriter, 0, "RpcTakeForceImpact");
    }

    public void CallRpcAddGunWeaponItem(Int16 id, uint itemNetId)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcAddGunWeaponItem called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcAddGunWeaponItem);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)id);
        networkWriter.WritePackedUInt32(itemNetId);
        base.SendRPCInternal(networkWriter, 0, "RpcAddGunWeaponItem");
    }

    /// <summary>
    /// Five fields: item id, item netId, HP and the two buff floats.
    /// </summary>
    public void CallRpcGetSupportItem(Int16 itemId, uint itemNetId, Int16 _currentHP, float _highDamage, float _duration)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcGetSupportItem called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcGetSupportItem);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)itemId);
        networkWriter.WritePackedUInt32(itemNetId);
        networkWriter.WritePackedUInt32((uint)_currentHP);
        networkWriter.Write(_highDamage);
        networkWriter.Write(_duration);
        base.SendRPCInternal(networkWriter, 0, "RpcGetSupportItem");
    }

    public void CallRpcUseActiveSkill()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcUseActiveSkill called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcUseActiveSkill);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        base.SendRPCInternal(networkWriter, 0, "RpcUseActiveSkill");
    }

    /// <summary>
    /// Sent once per death, after the server's bookkeeping in CmdSendDamage.
    /// </summary>
    public void CallRpcOnDie(uint killerId, string strAssists)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcOnDie called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcOnDie);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32(killerId);
        networkWriter.Write(strAssists);
        base.SendRPCInternal(networkWriter, 0, "RpcOnDie");
    }

    /// <summary>
    /// The idle variant carries the victim id, because it is sent from the attacker's object.
    /// </summary>
    public void CallRpcOnDieIdle(uint victimId, uint killerId, string strAssists)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcOnDieIdle called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcOnDieIdle);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32(victimId);
        networkWriter.WritePackedUInt32(killerId);
        networkWriter.Write(strAssists);
        base.SendRPCInternal(networkWriter, 0, "RpcOnDieIdle");
    }

    /// <summary>
    /// Same 0.05 s as the attribute on the class.
    /// </summary>
    public override float GetNetworkSendInterval()
    {
        return 0.05f;
    }

    /// <summary>
    /// Runs once for the type. It assigns the fixed id of each of the 15 commands, 12 RPCs and the
    /// sync list, and registers the static handler for each. Senders and receivers must use the
    /// same ids.
    /// </summary>
    static PlayerControllerNetwork()
    {
        // Each id is assigned before its handler is registered, so the id written by the Call
        // methods finds this handler.
        kCmdCmdUseSpecialSkill = -1400988210;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdUseSpecialSkill, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdUseSpecialSkill));
        kCmdCmdFireWeaponItem = -1900221770;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdFireWeaponItem, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdFireWeaponItem));
        kCmdCmdSendDamage = 1580274216;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdSendDamage, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSendDamage));
        kCmdCmdSendDamageIdle = -575770084;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdSendDamageIdle, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSendDamageIdle));
        kCmdCmdUpdateTargetId = -499859706;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdUpdateTargetId, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdUpdateTargetId));
        kCmdCmdUpdateHP = -454568734;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdUpdateHP, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdUpdateHP));
        kCmdCmdHealHP = -378421631;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdHealHP, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdHealHP));
        kCmdCmdUpdateGuard = -24994709;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdUpdateGuard, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdUpdateGuard));
        kCmdCmdTakeForceImpact = -1979764071;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdTakeForceImpact, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdTakeForceImpact));
        kCmdCmdAddItemToList = 627790716;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdAddItemToList, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdAddItemToList));
        kCmdCmdAddGunWeaponItem = -1852938785;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdAddGunWeaponItem, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdAddGunWeaponItem));
        kCmdCmdGetSupportItem = 875026141;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdGetSupportItem, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdGetSupportItem));
        kCmdCmdUseActiveSkill = 1427138421;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdUseActiveSkill, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdUseActiveSkill));
        kCmdCmdRespawnPlayer = 1863999352;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdRespawnPlayer, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdRespawnPlayer));
        kCmdCmdUpdateHeartBeat = -1595207710;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdUpdateHeartBeat, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdUpdateHeartBeat));
        kRpcRpcUseSpecialSkill = 1635095352;
        NetworkBehaviour.RegisterRpcDelegate(typeof(PlayerControllerNetwork), kRpcRpcUseSpecialSkill, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcUseSpecialSkill));
        kRpcRpcFireWeaponItem = 968663052;
        NetworkBehaviour.RegisterRpcDelegate(typeof(PlayerControllerNetwork), kRpcRpcFireWeaponItem, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcFireWeaponItem));
        kRpcRpcSendDamage = -555949442;
        NetworkBehaviour.RegisterRpcDelegate(typeof(PlayerControllerNetwork), kRpcRpcSendDamage, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcSendDamage));
        kRpcRpcSendDamageIdle = -2001852558;
        NetworkBehaviour.RegisterRpcDelegate(typeof(PlayerControllerNetwork), kRpcRpcSendDamageIdle, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcSendDamageIdle));
        kRpcRpcUpdateHP = -505953608;
        NetworkBehaviour.RegisterRpcDelegate(typeof(PlayerControllerNetwork), kRpcRpcUpdateHP, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcUpdateHP));
        kRpcRpcUpdateGuard = -1823418667;
        NetworkBehaviour.RegisterRpcDelegate(typeof(PlayerControllerNetwork), kRpcRpcUpdateGuard, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcUpdateGuard));
        kRpcRpcTakeForceImpact = 1056319491;
        NetworkBehaviour.RegisterRpcDelegate(typeof(PlayerControllerNetwork), kRpcRpcTakeForceImpact, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcTakeForceImpact));
        kRpcRpcAddGunWeaponItem = 2071338421;
        NetworkBehaviour.RegisterRpcDelegate(typeof(PlayerControllerNetwork), kRpcRpcAddGunWeaponItem, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcAddGunWeaponItem));
        kRpcRpcGetSupportItem = -551056333;
        NetworkBehaviour.RegisterRpcDelegate(typeof(PlayerControllerNetwork), kRpcRpcGetSupportItem, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcGetSupportItem));
        kRpcRpcUseActiveSkill = 1055947;
        NetworkBehaviour.RegisterRpcDelegate(typeof(PlayerControllerNetwork), kRpcRpcUseActiveSkill, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcUseActiveSkill));
        kRpcRpcOnDie = -1365747622;
        NetworkBehaviour.RegisterRpcDelegate(typeof(PlayerControllerNetwork), kRpcRpcOnDie, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcOnDie));
        kRpcRpcOnDieIdle = 2143506254;
        NetworkBehaviour.RegisterRpcDelegate(typeof(PlayerControllerNetwork), kRpcRpcOnDieIdle, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcOnDieIdle));
        // Sync list id, also passed to InitializeBehaviour in Awake.
        kListsyncWeaponsItem = -1402194148;
        NetworkBehaviour.RegisterSyncListDelegate(typeof(PlayerControllerNetwork), kListsyncWeaponsItem, new NetworkBehaviour.CmdDelegate(InvokeSyncListsyncWeaponsItem));
        // Registers this behaviour's name for the network CRC check.
        NetworkCRC.RegisterBehaviour("PlayerControllerNetwork", 0);
    }

    /// <summary>
    /// Writes SyncVar state. A full write sends every field in a fixed order. A delta write puts
    /// the dirty mask before the first changed field and then the changed fields in bit order.
    /// Example: a new nickName and countDead give mask 256 | 262144 = 262400, then the name string,
    /// then countDead.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool flag;
        // The base class writes its own state first; the result is true when either part wrote
        // something.
        bool flag2 = base.OnSerialize(writer, forceAll);
        // Full state: every field, in the order OnDeserialize reads them when initialState is
        // true.
        if (forceAll)
        {
            writer.Write(this.nickName);
            writer.WritePackedUInt32((uint)this.idSkillSupport);
            writer.WritePackedUInt32((uint)this.skinId);
            writer.WritePackedUInt32((uint)this.idxPlayerPrefab);
            writer.WritePackedUInt32(this.targetId);
            writer.Write(this.strSkills);
            writer.Write(this.strCarChips);
            writer.Write(this.reconnectPos);
            writer.Write(this.reconnectRot);
            writer.WritePackedUInt32((uint)this.countKilled);
            writer.WritePackedUInt32((uint)this.countDead);
            writer.WritePackedUInt32((uint)this.countAssist);
            Unity.GeneratedNetworkCode._WriteStructSyncWeapons_PlayerControllerNetwork(writer, this.syncWeaponsItem);
            return true;
        }
        // flag records whether the mask has been written yet, so it appears once, before the first
        // changed field.
        flag = false;
        // Each block tests the same bit that its Network property's setter sets.
        if ((base.syncVarDirtyBits & 256u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            writer.Write(this.nickName);
        }
        if ((base.syncVarDirtyBits & 512u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            writer.WritePackedUInt32((uint)this.idSkillSupport);
        }
        if ((base.syncVarDirtyBits & 1024u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            writer.WritePackedUInt32((uint)this.skinId);
        }
        if ((base.syncVarDirtyBits & 2048u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            writer.WritePackedUInt32((uint)this.idxPlayerPrefab);
        }
        if ((base.syncVarDirtyBits & 4096u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            writer.WritePackedUInt32(this.targetId);
        }
        if ((base.syncVarDirtyBits & 8192u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            writer.Write(this.strSkills);
        }
        if ((base.syncVarDirtyBits & 16384u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            writer.Write(this.strCarChips);
        }
        if ((base.syncVarDirtyBits & 32768u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            writer.Write(this.reconnectPos);
        }
        if ((base.syncVarDirtyBits & 65536u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            writer.Write(this.reconnectRot);
        }
        if ((base.syncVarDirtyBits & 131072u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            writer.WritePackedUInt32((uint)this.countKilled);
        }
        if ((base.syncVarDirtyBits & 262144u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            writer.WritePackedUInt32((uint)this.countDead);
        }
        if ((base.syncVarDirtyBits & 524288u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            writer.WritePackedUInt32((uint)this.countAssist);
        }
        // Bit 1048576 marks the weapon list as changed.
        if ((base.syncVarDirtyBits & 1048576u) != 0u)
        {
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                flag = true;
            }
            Unity.GeneratedNetworkCode._WriteStructSyncWeapons_PlayerControllerNetwork(writer, this.syncWeaponsItem);
        }
        // Nothing changed: the mask is still written, so the reader always finds one.
        if (!flag)
        {
            writer.WritePackedUInt32(base.syncVarDirtyBits);
        }
        // Reports whether this part or the base class wrote changes.
        return flag || flag2;
    }

    /// <summary>
    /// Reads SyncVar state written by OnSerialize. Initial state sets every field directly, without
    /// hooks. A delta reads the mask and then only the flagged fields, and the three counters go
    /// through their hooks, which store the value and refresh the HUD.
    /// </summary>
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
        // The initial-state reading order must match OnSerialize's full-write order exactly.
        if (initialState)
        {
            this.nickName = reader.ReadString();
            this.idSkillSupport = (UInt16)reader.ReadPackedUInt32();
            this.skinId = (Int32)reader.ReadPackedUInt32();
            this.idxPlayerPrefab = (Int16)reader.ReadPackedUInt32();
            this.targetId = reader.ReadPackedUInt32();
            this.strSkills = reader.ReadString();
            this.strCarChips = reader.ReadString();
            this.reconnectPos = reader.ReadVector3();
            this.reconnectRot = reader.ReadVector3();
            this.countKilled = (UInt16)reader.ReadPackedUInt32();
            this.countDead = (UInt16)reader.ReadPackedUInt32();
            this.countAssist = (UInt16)reader.ReadPackedUInt32();
            Unity.GeneratedNetworkCode._ReadStructSyncWeapons_PlayerControllerNetwork(reader, this.syncWeaponsItem);
            return;
        }
        // The mask is read once and then tested bit by bit, in the order the fields were written.
        int num = (int)reader.ReadPackedUInt32();
        if ((num & 256) != 0)
        {
            this.nickName = reader.ReadString();
        }
        if ((num & 512) != 0)
        {
            this.idSkillSupport = (UInt16)reader.ReadPackedUInt32();
        }
        if ((num & 1024) != 0)
        {
            this.skinId = (Int32)reader.ReadPackedUInt32();
        }
        if ((num & 2048) != 0)
        {
            this.idxPlayerPrefab = (Int16)reader.ReadPackedUInt32();
        }
        if ((num & 4096) != 0)
        {
            this.targetId = reader.ReadPackedUInt32();
        }
        if ((num & 8192) != 0)
        {
            this.strSkills = reader.ReadString();
        }
        if ((num & 16384) != 0)
        {
            this.strCarChips = reader.ReadString();
        }
        if ((num & 32768) != 0)
        {
            this.reconnectPos = reader.ReadVector3();
        }
        if ((num & 65536) != 0)
        {
            this.reconnectRot = reader.ReadVector3();
        }
        // The count hooks store the value themselves, so there is no separate assignment here.
        if ((num & 131072) != 0)
        {
            this.HookCountKilled((UInt16)reader.ReadPackedUInt32());
        }
        if ((num & 262144) != 0)
        {
            this.HookCountDead((UInt16)reader.ReadPackedUInt32());
        }
        if ((num & 524288) != 0)
        {
            this.HookCountAssist((UInt16)reader.ReadPackedUInt32());
        }
        // Replaces the weapon list contents with what the server sent.
        if ((num & 1048576) != 0)
        {
            Unity.GeneratedNetworkCode._ReadStructSyncWeapons_PlayerControllerNetwork(reader, this.syncWeaponsItem);
        }
    }
    #endregion
}
