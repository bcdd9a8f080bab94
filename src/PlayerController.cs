/*
 * Awake creates this car's own skill and status-effect managers, adds its passive skill and caches
 * the aim sprite. Start then wires the HUD and slots, adds the support skill, the skill page and
 * the chips, fills HP and raises the spawn guard. Every frame, Update ticks the managers, picks a
 * target, fires or stops the main guns and reads the hotkeys. The damage and pickup handlers
 * change HP, Guard and the slots through the property setters, which keep the HUD in step. OnDie
 * freezes and wrecks the car and schedules the result screen; from then on Update and every action
 * method return early.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using Thinksquirrel.Utilities;
using TMPro;

/// <summary>
/// The player's car in the practice mode (offline), the counterpart of PlayerControllerNetwork with
/// everything done on this machine: HP and guard (while the guard lasts - the spawn shield - hits wear
/// it down instead of the HP), the nearest enemy in the radar as target of the main guns, the special
/// skill, the weapon items and the support skill (MainUI buttons and hotkeys), pickups, kills, and at
/// death the practice result (PracticeUI.ShowResult with the kills of the run).
/// SpawnManager loads it from Prefabs/Offline/Player and sets idCar before its Start.
/// </summary>
public class PlayerController : BaseController
{
    /// <summary>
    /// Set in Start from the scene object named PlayerInfo; it stays null when that object is
    /// missing, and every HUD update checks for that.
    /// </summary>
    [HideInInspector]
    public PlayerInfoUI playerMeInfoUI;

    //Lock target: played when the player's bullets hit an enemy (AIController)
    [HideInInspector]
    public Animator lockTarget;
    /// <summary>
    /// Filled by SetupSlotsUI with the weapon-item slot images; index 0 and 1 match
    /// FireWeaponItem(0) and (1).
    /// </summary>
    [HideInInspector]
    public List<Image> listSlotItemUI = new List<Image>();
    /// <summary>
    /// Holds the grenade slot image, which is index 0 here and matches FireWeaponItem(2).
    /// </summary>
    [HideInInspector]
    public List<Image> listSlotGrenadeUI = new List<Image>();

    /// <summary>
    /// An unsigned count of kills in this run; its setter raises the kill event, and the result
    /// screen reads it.
    /// </summary>
    private ushort countKilled;
    /// <summary>
    /// Read by Update for the cooldown display and used by UseActiveSkill; while it is null,
    /// neither does anything.
    /// </summary>
    private BaseSkill activeSkill;

    //Aim Target
    private Transform aimTarget;
    /// <summary>
    /// The plain crosshair, shown only while there is no target.
    /// </summary>
    private SpriteRenderer aimTargetSprite;
    /// <summary>
    /// The aim object's local position and scale, taken in Awake so UpdateTarget can put it back
    /// when the target is lost.
    /// </summary>
    private Vector3 originAimPos;
    private Vector3 originAimScale;

    /// <summary>
    /// The voice clip played when a special shot goes off; it stays null if loading fails, and
    /// FireSpecialGun checks for that.
    /// </summary>
    private AudioClip skillVoice;

    public BaseSkill ActiveSkill
    {
        get { return activeSkill; }
        set { activeSkill = value; }
    }

    public short CurrentHP
    {
        get { return currentHP; }
        set
        {
            // A dead car cannot be healed: whatever is assigned becomes 0.
            if (carProps.IsDie)
            {
                value = 0;
            }
            // Clamped to 0..maxHP. With maxHP 1000, HP 300 and a hit of 350, the value 300-350 =
            // -50 is stored as 0.
            currentHP = (short)Mathf.Clamp(value, 0, maxHP);
            if (playerMeInfoUI != null)
            {
                playerMeInfoUI.SetHP(currentHP, maxHP);
            }
            carEvent.InvokeUpdateHPEvent(currentHP, maxHP);
        }
    }

    public short Guard
    {
        get { return guard; }
        set
        {
            // The upper bound 9999 matches the damage cap in the handlers. The shield visual below
            // stays on while any guard is left.
            guard = (short)Mathf.Clamp(value, 0, 9999);
            if (playerMeInfoUI != null)
            {
                playerMeInfoUI.SetGuard(guard);
            }
            carProps.shield.SetActive(guard > 0);
        }
    }

    /// <summary>
    /// Enemies killed in this run; each kill raises the kill event and the OnKilledEnemy passive skill.
    /// </summary>
    public ushort CountKilled
    {
        get { return countKilled; }
        set
        {
            // Only a rise in the count counts as a kill. Setting the same or a lower value updates
            // the label but raises no event and triggers no passive skill.
            bool isNewKill = value > countKilled;
            countKilled = value;
            if (playerMeInfoUI != null)
            {
                playerMeInfoUI.SetKillNumber(countKilled);
            }
            if (isNewKill)
            {
                carEvent.InvokeKillEvent(countKilled);
                carProps.skillManager.ActivePassiveSkill(SkillCondition.OnKilledEnemy, null);
            }
        }
    }

    #region Init And Start

    protected override void Awake()
    {
        base.Awake();

        // Each car gets its own manager instances, so skills and effects are not shared between
        // cars.
        carProps.skillManager = ScriptableObject.CreateInstance<SkillManager>();
        carProps.statusEffectManager = ScriptableObject.CreateInstance<StatusEffectManager>();
        // The passive skill is added in Awake, before Start adds the support skill and the account
        // skills.
        carProps.skillManager.AddPassiveSkillByID((int)carProps.typePassiveSkill, gameObject);

        aimTarget = trans.FindChild("AimTarget");
        aimTargetSprite = aimTarget.GetComponent<SpriteRenderer>();
        // The lock animator is the grandchild at index 0/0 of AimTarget, so the prefab must keep
        // that hierarchy.
        lockTarget = aimTarget.GetChild(0).GetChild(0).GetComponent<Animator>();
        originAimPos = aimTarget.localPosition;
        originAimScale = aimTarget.localScale;
    }

    void Start()
    {
        GameObject playerInfo = GameObject.Find("PlayerInfo");
        if (playerInfo != null)
        {
            playerMeInfoUI = playerInfo.GetComponent<PlayerInfoUI>();
            playerMeInfoUI.ResetDamageDirection();
            playerMeInfoUI.SetAvatarByIdInfo(idCar);
            playerMeInfoUI.SetKillNumber(countKilled);
        }

        // MainUI must be enabled here: Update fires the main guns only while MainUI is active and
        // enabled.
        ManualSingletonMono<MainUI>.Instance.enabled = true;
        ManualSingletonMono<MainUI>.Instance.hudMainGame.SetActive(true);
        ManualSingletonMono<MainUI>.Instance.ResetAllCooldownItem();
        ManualSingletonMono<MainUI>.Instance.ResetIndicator();
        ManualSingletonMono<MainUI>.Instance.DisableSkillUI(false);

        // The status-effect icons left over from an earlier run are cleared.
        ManualSingletonMono<EffectIcon>.Instance.dictEffectIcons.Clear();
        SGGameObjectUtils.ClearAllChild(ManualSingletonMono<EffectIcon>.Instance.content);

        SetupSlotsUI();
        AssignConfigs();

        //Support skill, then the skill page and the chips of the player's account
        carProps.skillManager.AddSupportSkillByID(SkillListComp.idSkillChosen, gameObject);
        // Order matters: the support skill is added, the managers' skills are applied, then it is
        // selected. The account skill page and the chips follow.
        carProps.skillManager.Apply();
        carProps.skillManager.SetSupportSkillByID(SkillListComp.idSkillChosen, gameObject);
        ApplyAccountSkillsAndChips();

        // HP is filled only after skills and chips have run, so the car starts at whatever maxHP
        // holds by then.
        CurrentHP = maxHP;

        //Spawn shield
        Guard = 500;
        // The spawn guard lasts 3 s, unless OnDie cancels the Invoke first.
        Invoke("InvokeHideShield", 3.0f);

        // Car 5 uses entry 4 of its voice path list, and every other car uses entry 1.
        int idxChoose = idCar == 5 ? 4 : 1;
        skillVoice = Resources.Load<AudioClip>(SFXPath.Paths[SFXPath.GetVoicePathList(idCar)[idxChoose]]);
    }

    private void SetupSlotsUI()
    {
        GameObject[] slots = GameObject.FindGameObjectsWithTag("SlotItem");
        // The slots are sorted by name so their order stays stable between scenes, whatever order
        // the tag search returns.
        System.Array.Sort(slots, (GameObject go1, GameObject go2) => go1.name.CompareTo(go2.name));
        listSlotItemUI.Clear();
        listSlotGrenadeUI.Clear();
        for (int i = 0; i < slots.Length; ++i)
        {
            Image imgSlot = slots[i].GetComponent<Image>();
            imgSlot.sprite = null;
            imgSlot.color = new Color(1f, 1f, 1f, 0f);
            slots[i].transform.FindChild("amount_Extra").GetComponent<TextMeshProUGUI>().text = string.Empty;

            // The slot at sorted position 2 is the grenade slot; all other slots go to the item
            // list in order.
            if (i == 2)
            {
                listSlotGrenadeUI.Add(imgSlot);
            }
            else
            {
                listSlotItemUI.Add(imgSlot);
            }
        }

        GameObject special = GameObject.Find("SlotSpecialSkill");
        if (special != null)
        {
            // The special-skill button gets the gunner's icon, plus an "_off" variant from
            // Resources for its disabled state.
            special.transform.GetComponent<Image>().sprite = SpriteRepository.GetSpecialSkillSprite(carProps.gunner.specialSkill.iconName);
            special.transform.FindChild("imgDisableSkill").GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/SpecialSkills/" + carProps.gunner.specialSkill.iconName + "_off");
            special.transform.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        }
    }

    /// <summary>
    /// The selected skill page ("id:level-id:level") and the chips equipped on this car, as the
    /// online car gets them through strSkills and strCarChips.
    /// </summary>
    private void ApplyAccountSkillsAndChips()
    {
        PlayerMeModel playerMe = Singleton<SGPlayersManager>.Instance.PlayerMe;
        if (playerMe == null)
        {
            return;
        }

        string strSkills;
        // A missing or empty page applies no skills, but the chips are still applied below.
        if (playerMe.ListPlayerSkills.TryGetValue(playerMe.selectedTableSkill, out strSkills) && !string.IsNullOrEmpty(strSkills))
        {
            Dictionary<int, int> arraySkills = new Dictionary<int, int>();
            string[] result = strSkills.Split('-');
            for (int i = 0; i < result.Length; i++)
            {
                // Entries are split on '-' and then ':'. "3:2-7:1" gives {3:2, 7:1}. An entry that
                // does not parse is skipped, and a repeated id keeps its last level.
                string[] skillInfo = result[i].Trim().Split(':');
                int sk = 0;
                int level = 0;
                if (skillInfo.Length >= 2 && int.TryParse(skillInfo[0], out sk) && int.TryParse(skillInfo[1], out level))
                {
                    arraySkills[sk] = level;
                }
            }
            carProps.skillManager.ApplyPlayerSkill(this, arraySkills);
        }

        if (playerMe.CarChip.listCarChip.ContainsKey(idCar))
        {
            foreach (var chip in playerMe.CarChip.listCarChip[idCar].GetEquippedChips())
            {
                // Chip entries with a key or value of 0 are skipped.
                if (chip.Key != 0 && chip.Value != 0)
                {
                    carProps.chipManager.ApplyChip(chip.Key, chip.Value);
                }
            }
        }
    }

    private void InvokeHideShield()
    {
        Guard = 0;
    }

    #endregion

    #region Update

    void Update()
    {
        if (activeSkill != null)
        {
            // The cooldown display updates even after death, before the IsDie check below.
            ManualSingletonMono<MainUI>.Instance.MakeCooldownSupportSkill(activeSkill.GetSkillCoolDown);
        }

        if (carProps.IsDie)
        {
            return;
        }

        carProps.skillManager.Update();
        carProps.statusEffectManager.Update();

        UpdateTarget();

        // Each frame either fires or cancels, so losing the target or hiding the HUD stops the
        // main guns at once.
        if (carTargeted != null && ManualSingletonMono<MainUI>.Instance.isActiveAndEnabled)
        {
            FireMainGun();
        }
        else
        {
            CancelFireMainGun();
        }

        if (carProps.camTarget != null)
        {
            aimTarget.LookAt(carProps.camTarget.transform.position);
        }

        CheckHotKey();
    }

    /// <summary>
    /// Targets the nearest living enemy in the radar and moves the aim sprite onto it.
    /// </summary>
    private void UpdateTarget()
    {
        Transform nearest = null;
        float nearestDistance = float.MaxValue;
        // The loop runs backwards so that RemoveAt does not skip the next entry. Destroyed, dead
        // or 0-HP cars are removed from the radar here.
        for (int i = carProps.listRadarTarget.Count - 1; i >= 0; i--)
        {
            Transform item = carProps.listRadarTarget[i];
            BaseController car = item == null ? null : item.GetComponent<BaseController>();
            if (car == null || car.carProps.IsDie || car.GetCurrentHP <= 0)
            {
                carProps.listRadarTarget.RemoveAt(i);
                continue;
            }
            // Only cars tagged Enemy that are not invisible can be chosen. Distance is measured
            // from the gunner, not from the car body.
            if (item.CompareTag("Enemy") && !car.carProps.isInvisible)
            {
                float distance = Vector3.Distance(carProps.gunner.transform.position, item.position);
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearest = item;
                }
            }
        }
        carTargeted = nearest;

        if (carTargeted != null)
        {
            aimTarget.position = carTargeted.GetComponent<CarProperties>().com.position;
            // While there is a target, the lock indicator shows instead of the crosshair.
            aimTarget.GetChild(0).gameObject.SetActive(true);
            aimTargetSprite.enabled = false;
        }
        else
        {
            aimTarget.localPosition = originAimPos;
            aimTarget.localScale = originAimScale;
            aimTargetSprite.enabled = true;
            aimTarget.GetChild(0).gameObject.SetActive(false);
            for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
            {
                // With no target, each main gun turns 10% of the way back toward the resting aim
                // point each frame, so it eases back over several frames.
                carProps.gunner.mainGuns[i].transform.localRotation = Quaternion.Slerp(carProps.gunner.mainGuns[i].transform.localRotation, Quaternion.LookRotation(aimTarget.localPosition - carProps.gunner.mainGuns[i].transform.localPosition), 0.1f);
            }
        }
    }

    private void CheckHotKey()
    {
        // J fires the special gun, K and L the two weapon items, E the grenade and Q the support
        // skill.
        if (Input.GetKeyDown(KeyCode.J))
        {
            FireSpecialGun();
        }
        if (Input.GetKeyDown(KeyCode.K))
        {
            FireWeaponItem(0);
        }
        if (Input.GetKeyDown(KeyCode.L))
        {
            FireWeaponItem(1);
        }
        if (Input.GetKeyDown(KeyCode.E))
        {
            FireWeaponItem(2);
        }
        if (Input.GetKeyDown(KeyCode.Q))
        {
            UseActiveSkill();
        }
    }

    #endregion

    #region Weapons and skills

    public override void FireMainGun()
    {
        if (carTargeted == null)
        {
            return;
        }
        CarProperties targetProps = carTargeted.GetComponent<CarProperties>();
        for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
        {
            // Each main gun is pointed at the centre of the target's collider bounds before the
            // gunner fires.
            carProps.gunner.mainGuns[i].transform.rotation = Quaternion.LookRotation(targetProps.refColliders.bounds.center - carProps.gunner.mainGuns[i].transform.position);
        }
        carProps.gunner.FireMainGun(carTargeted, carProps.listIgnoreCol);
    }

    public override void CancelFireMainGun()
    {
        carProps.gunner.CancelFireMainGun();
    }

    public override void FireSpecialGun()
    {
        if (carProps.IsDie)
        {
            return;
        }

        if (carProps.gunner == null || carProps.gunner.specialSkill == null)
        {
            Debug.LogError("Special gun not found! Pls recheck in car prefab");
            return;
        }

        if (!carProps.gunner.specialSkill.isCanUse())
        {
            return;
        }

        // The critical roll is a draw in [0,1] compared with criticalRate, so a rate of 0.25 crits
        // about one shot in four.
        bool isCritical = Random.Range(0.0f, 1.0f) <= carProps.criticalRate;
        bool isUsed;
        if (carTargeted != null)
        {
            Quaternion q = Quaternion.LookRotation(carTargeted.GetComponent<CarProperties>().com.position - carProps.gunner.specialSkill.transform.position);
            // With a target, the shot is aimed at its centre of mass and its root transform is
            // passed along. Without a target, the gunner is called without one.
            isUsed = carProps.gunner.UseSpecialSkill(carTargeted.root, q, carProps.listIgnoreCol, isCritical);
        }
        else
        {
            isUsed = carProps.gunner.UseSpecialSkill(carProps.listIgnoreCol, isCritical);
        }

        // The voice plays only when the gunner reports the skill was actually used.
        if (isUsed && skillVoice != null && CustomMusicController.instance != null)
        {
            CustomMusicController.instance.Play3DSFX(skillVoice, trans.position, 0f, true, CustomMusicController.VOLUME_SFX);
        }
    }

    /// <summary>
    /// Fires weapon item slot idxWeaponItem (0-1 weapons, 2 grenade) at the target. Returns whether
    /// it fired.
    /// </summary>
    public override bool FireWeaponItem(int idxWeaponItem)
    {
        if (carProps.IsDie)
        {
            return false;
        }

        BaseGun gun = GetWeaponItem(idxWeaponItem);
        if (gun == null || gun.CurrentAmmo <= 0)
        {
            return false;
        }

        bool isCritical = false;
        Transform target = null;
        if (idxWeaponItem < 2)
        {
            // Only slots 0 and 1 can crit, using the sum of the two rates; a grenade never does.
            isCritical = Random.Range(0.0f, 1.0f) <= carProps.criticalRate + carProps.criticalRateMissile;
        }
        if (carTargeted != null)
        {
            target = carTargeted.GetComponent<CarProperties>().com;
        }

        // The item spawns 0.5 units in front of itemWeaponTrans and takes the car's rotation.
        Vector3 pos = carProps.itemWeaponTrans.position + carProps.itemWeaponTrans.forward * 0.5f;
        bool isFired = gun.Fire(pos, trans.rotation, target, carProps.listIgnoreCol, isCritical);
        // The slot is refreshed whether or not the shot went off.
        RefreshSlotUI(idxWeaponItem);
        return isFired;
    }

    private BaseGun GetWeaponItem(int idxWeaponItem)
    {
        if (idxWeaponItem < 2)
        {
            // Slots 0 and 1 take the entry at that position in the gunner's ListGuns; a position
            // past the end gives null.
            return idxWeaponItem < carProps.gunner.ListGuns.Count ? carProps.gunner.ListGuns.ElementAt(idxWeaponItem).Value : null;
        }
        // Index 2 maps to grenade entry 0.
        int idxGrenade = idxWeaponItem - 2;
        return idxGrenade < carProps.gunner.ListGrenadeItem.Count ? carProps.gunner.ListGrenadeItem.ElementAt(idxGrenade).Value : null;
    }

    /// <summary>
    /// Shows the ammo left in a weapon item slot, or empties the slot when none is left.
    /// </summary>
    private void RefreshSlotUI(int idxWeaponItem)
    {
        BaseGun gun = GetWeaponItem(idxWeaponItem);
        // Item indices 0 and 1 map to the item slots, and index 2 maps to grenade slot 0.
        List<Image> slots = idxWeaponItem < 2 ? listSlotItemUI : listSlotGrenadeUI;
        int idxSlot = idxWeaponItem < 2 ? idxWeaponItem : idxWeaponItem - 2;
        if (gun == null || idxSlot >= slots.Count)
        {
            return;
        }

        TextMeshProUGUI lbAmount = slots[idxSlot].transform.FindChild("amount_Extra").GetComponent<TextMeshProUGUI>();
        // An empty gun clears its slot and has its cooldown restored.
        if (gun.CurrentAmmo == 0)
        {
            slots[idxSlot].sprite = null;
            slots[idxSlot].color = new Color(1f, 1f, 1f, 0f);
            lbAmount.text = string.Empty;
            gun.RestoreCooldown();
        }
        else
        {
            lbAmount.text = gun.CurrentAmmo.ToString();
        }
    }

    public void UseActiveSkill()
    {
        if (carProps.IsDie || activeSkill == null)
        {
            return;
        }

        bool isSuccesSkill = false;
        // A Self skill needs no target. A CurrentTarget skill needs carTargeted; without one, or
        // with any other targeting, nothing happens.
        if (activeSkill.skillTarget == SkillTargeting.Self)
        {
            isSuccesSkill = activeSkill.Active(null);
        }
        else if (activeSkill.skillTarget == SkillTargeting.CurrentTarget && carTargeted != null)
        {
            isSuccesSkill = activeSkill.Active(carTargeted.gameObject);
        }

        if (isSuccesSkill)
        {
            // The skill's effect runs only after Active reports success.
            activeSkill.DoActiveSupportSkill();
        }
    }

    /// <summary>
    /// Test button of the practice HUD (MainUI.OnChangeSkill): switches to the next support skill.
    /// </summary>
    public void TestChangeSupportSkill()
    {
        int countSkills = System.Enum.GetValues(typeof(Skills)).Length;
        // The next id wraps around the Skills enum. With 5 values and active id 4, the next id is
        // 0.
        int nextId = activeSkill == null ? 0 : (activeSkill.id + 1) % countSkills;
        // This is checked before adding, to know whether the skill is newly added.
        bool isNew = carProps.skillManager.supportSkills.Find(r => r.id == nextId) == null;
        carProps.skillManager.AddSupportSkillByID(nextId, gameObject);
        carProps.skillManager.SetSupportSkillByID(nextId, gameObject);
        // Apply runs only for a newly added skill, and only if activeSkill now has the new id.
        if (isNew && activeSkill != null && activeSkill.id == nextId)
        {
            activeSkill.Apply();
        }
    }

    /// <summary>
    /// Regenerates carProps.autoRegenHP every intervalRegen seconds (player skill), from 5 s on.
    /// </summary>
    public void AutoRegenHP(float intervalRegen)
    {
        // Any earlier schedule is cancelled first, so repeated calls do not stack timers. With
        // intervalRegen 2, healing starts at 5 s and repeats every 2 s.
        CancelInvoke("InvokeAutoRegenHP");
        InvokeRepeating("InvokeAutoRegenHP", 5.0f, intervalRegen);
    }

    private void InvokeAutoRegenHP()
    {
        if (!carProps.IsDie)
        {
            // Healing goes through the setter, so it never exceeds maxHP.
            CurrentHP = (short)(currentHP + carProps.autoRegenHP);
        }
    }

    #endregion

    #region Event

    public override void OnCarDamageByBullet(BaseProjectile projectile, bool isAOEDamage = false)
    {
        short dmgTaken = 0;
        if (projectile.kineticDamage > 0)
        {
            // Each damage part gains burning, sneak and item-buff shares. Kinetic 100 with burning
            // rate 0.2 and item rate 0.1 gives 100+20+0+10 = 130. Casts to short cut off
            // fractions.
            short burningReal = carProps.isBurning ? (short)(projectile.kineticDamage * projectile.rateBurningDamage) : (short)0;
            short sneakReal = projectile.isSneakDamage ? (short)(projectile.kineticDamage * projectile.rateSneakDamage) : (short)0;
            short itemReal = (short)(projectile.kineticDamage * projectile.rateItemBuffDamage);
            short missileReal = 0;
            if (projectile is MachineProjectile)
            {
                // A MachineProjectile also deals percentDamage of this car's maxHP: 0.05 of 1000
                // adds 50.
                missileReal = (short)(maxHP * ((MachineProjectile)projectile).percentDamage);
            }
            dmgTaken += (short)(projectile.kineticDamage + burningReal + sneakReal + itemReal + missileReal);
        }
        if (projectile.explosiveDamage > 0)
        {
            short burningReal = carProps.isBurning ? (short)(projectile.explosiveDamage * projectile.rateBurningDamage) : (short)0;
            short sneakReal = projectile.isSneakDamage ? (short)(projectile.explosiveDamage * projectile.rateSneakDamage) : (short)0;
            short itemReal = (short)(projectile.explosiveDamage * projectile.rateItemBuffDamage);
            dmgTaken += (short)(projectile.explosiveDamage + burningReal + sneakReal + itemReal);

            // Only explosive damage pushes the car and shakes the camera, and the shake is skipped
            // when immuneShock is set.
            OnTakeForceImpact(projectile);
            if (!carProps.immuneShock && Camera.main != null && Camera.main.GetComponent<CameraShake>() != null)
            {
                Camera.main.GetComponent<CameraShake>().Shake();
            }
        }

        dmgTaken += projectile.totalExtraDamage;
        // Extra damage is added, then the total is held to 0..9999 before HP is reduced.
        dmgTaken = (short)Mathf.Clamp(dmgTaken, 0, 9999);
        CurrentHP -= dmgTaken;

        if (!(projectile is MachineProjectile))
        {
            // MachineProjectile hits show no floating damage number.
            ManualSingletonMono<SGHUDTextManager>.Instance.AddText(dmgTaken.ToString(), carProps.refColliders.transform, Color.red);
        }
    }

    public override void OnShieldDamageByBullet(BaseProjectile projectile)
    {
        short dmgTaken = 0;
        if (projectile.kineticDamage > 0)
        {
            short burningReal = carProps.isBurning ? (short)(projectile.kineticDamage * projectile.rateBurningDamage) : (short)0;
            short sneakReal = projectile.isSneakDamage ? (short)(projectile.kineticDamage * projectile.rateSneakDamage) : (short)0;
            short itemReal = (short)(projectile.kineticDamage * projectile.rateItemBuffDamage);
            // The guard takes the same shares as HP, but without the machine percentage, the extra
            // damage, the push or the shake.
            dmgTaken += (short)(projectile.kineticDamage + burningReal + sneakReal + itemReal);
        }
        if (projectile.explosiveDamage > 0)
        {
            short burningReal = carProps.isBurning ? (short)(projectile.explosiveDamage * projectile.rateBurningDamage) : (short)0;
            short sneakReal = projectile.isSneakDamage ? (short)(projectile.explosiveDamage * projectile.rateSneakDamage) : (short)0;
            short itemReal = (short)(projectile.explosiveDamage * projectile.rateItemBuffDamage);
            dmgTaken += (short)(projectile.explosiveDamage + burningReal + sneakReal + itemReal);
        }
        dmgTaken = (short)Mathf.Clamp(dmgTaken, 0, 9999);
        Guard -= dmgTaken;
    }

    public override void OnTakeForceImpact(short damage, float powerImpact, float radiusImpact, float upwardsModifier, uint ownerId)
    {
        base.OnTakeForceImpact(damage, powerImpact, radiusImpact, upwardsModifier, ownerId);
        // Force-impact damage goes straight to HP through the setter and shows as red floating
        // text.
        CurrentHP -= damage;
        ManualSingletonMono<SGHUDTextManager>.Instance.AddText(damage.ToString(), carProps.refColliders.transform, Color.red);
    }

    protected override void OnLockedTarget(bool isLock, Transform targetObj)
    {
        if (targetObj == null)
        {
            return;
        }

        BaseController target = targetObj.GetComponent<BaseController>();
        if (isLock)
        {
            // Locking adds a living car once and shows its health bar. Unlocking removes it and
            // hides the bar.
            if (!carProps.listRadarTarget.Contains(targetObj) && target != null && !target.carProps.IsDie)
            {
                carProps.listRadarTarget.Add(targetObj);
                if (target.carProps.healthBarTrans != null)
                {
                    target.carProps.healthBarTrans.GetComponent<Image>().enabled = true;
                    target.carProps.healthBarImage.enabled = true;
                }
            }
        }
        else if (carProps.listRadarTarget.Contains(targetObj))
        {
            carProps.listRadarTarget.Remove(targetObj);
            if (target != null && target.carProps.healthBarTrans != null)
            {
                target.carProps.healthBarTrans.GetComponent<Image>().enabled = false;
                target.carProps.healthBarImage.enabled = false;
            }
        }
    }

    protected override void OnGetItem(BaseItem item)
    {
        if (carProps.IsDie || item == null)
        {
            return;
        }

        bool isCatched = false;
        switch (item.itemType)
        {
            case ItemType.Weapon:
                // AddGunItemPrefab returns the slot index, or -1 when the weapon was not added; in
                // that case the item stays in the world.
                int idxAdded = AddGunItemPrefab(item.itemNamePrefab, id, item.amount);
                if (idxAdded != -1)
                {
                    RefreshSlotUI(idxAdded);
                    isCatched = true;
                }
                break;
            case ItemType.Support:
                if (item.recoverHP_Percent > 0)
                {
                    // recoverHP_Percent and moreSupport are added to HP as they are, then clamped.
                    // With HP 400, 100 and 20, HP becomes 520, capped at maxHP.
                    CurrentHP = (short)(currentHP + item.recoverHP_Percent + carProps.moreSupport);
                }
                if (item.highDamage > 0)
                {
                    BuffDamageByItem(item.highDamage, item.duration);
                }
                // A support item is always taken; any other item type is ignored and stays.
                isCatched = true;
                break;
        }

        if (isCatched)
        {
            ManualSingletonMono<SpawnManager>.Instance.DestroyItem(item.gameObject);
            if (getItemSound != null && CustomMusicController.instance != null)
            {
                CustomMusicController.instance.Play3DSFX(getItemSound, trans.position, 0f, true, CustomMusicController.VOLUME_SFX);
            }
            if (item.collideFx != null)
            {
                // The pickup effect comes from the pool and is parented 2 units above the car.
                Transform effect = PoolManager.Pools[DefinedPoolName.GET_ITEM_FX].Spawn(item.collideFx);
                effect.SetParent(trans);
                effect.localPosition = new Vector3(0, 2, 0);
            }
        }
    }

    #endregion

    #region Die

    /// <summary>
    /// The run is over: the car is wrecked and, 2 s later, the practice result shows the kills.
    /// </summary>
    protected override void OnDie()
    {
        // IsDie is set first, so any later CurrentHP assignment is forced to 0 and Update stops
        // acting.
        carProps.IsDie = true;
        CancelInvoke("InvokeAutoRegenHP");
        // The pending regen and shield timers are cancelled. The result screen opens 2 s later.
        CancelInvoke("InvokeHideShield");
        Invoke("InvokeShowResult", 2f);
        // The field is written directly, so the setter's HP event is not raised here; only the HUD
        // is updated.
        currentHP = 0;
        if (playerMeInfoUI != null)
        {
            playerMeInfoUI.SetHP(currentHP, maxHP);
        }

        CarUserControl userControl = GetComponent<CarUserControl>();
        if (userControl != null)
        {
            userControl.enabled = false;
        }
        carController.enabled = false;
        CancelFireMainGun();
        carProps.gunner.gameObject.SetActive(false);
        carProps.refColliders.enabled = false;
        carProps.refWheelHubs.SetActive(false);
        carProps.shield.SetActive(false);
        carProps.particleSpeed.SetActive(false);
        carProps.radarCol.enabled = false;
        aimTarget.gameObject.SetActive(false);

        ManualSingletonMono<EffectIcon>.Instance.dictEffectIcons.Clear();
        SGGameObjectUtils.ClearAllChild(ManualSingletonMono<EffectIcon>.Instance.content);

        // The body is stopped and made kinematic so it stays where it died.
        carController.rigid.velocity = Vector3.zero;
        carController.antiRoll = 0.0f;
        carController.rigid.isKinematic = true;

        if (explosionSound != null && CustomMusicController.instance != null)
        {
            CustomMusicController.instance.Play3DSFX(explosionSound, trans.position, 0f, true, CustomMusicController.VOLUME_SFX);
        }
        Transform explo = PoolManager.Pools[DefinedPoolName.COLLIDE_HIT].Spawn("CW_carExplosion");
        explo.position = trans.position;

        carProps.particleBurning.SetActive(true);
        if (carProps.refBody != null)
        {
            carProps.particleBurning.transform.SetParent(carProps.refBody.transform);
            carProps.particleBurning.transform.position = carProps.refBody.transform.position;
        }
        carProps.particleBurning.transform.localScale = Vector3.one;

        if (carProps.carMeshes != null)
        {
            for (int i = 0; i < carProps.carMeshes.Length; ++i)
            {
                if (carProps.carMeshes[i] != null)
                {
                    Rigidbody rigid = carProps.carMeshes[i].gameObject.GetComponent<Rigidbody>();
                    if (rigid == null)
                    {
                        // Each mesh gets a Rigidbody (or keeps its own), a slightly smaller box
                        // collider and an explosion push of 400, radius 5 and upward 3, so the
                        // wreck falls apart.
                        rigid = carProps.carMeshes[i].gameObject.AddComponent<Rigidbody>();
                        rigid.interpolation = RigidbodyInterpolation.Interpolate;
                    }
                    rigid.mass = 10.0f;
                    rigid.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                    BoxCollider box = carProps.carMeshes[i].gameObject.AddComponent<BoxCollider>();
                    box.size /= 1.2f;
                    rigid.AddExplosionForce(400, trans.position, 5.0f, 3.0f, ForceMode.Acceleration);
                }
            }
        }

        // The shadow components are turned off, but only when both refBody and swiftShadowComp are
        // set.
        if (carProps.refBody != null && carProps.swiftShadowComp != null)
        {
            if (carProps.checkRenderSwiftComp != null)
            {
                carProps.checkRenderSwiftComp.enabled = false;
            }
            carProps.swiftShadowComp.enabled = false;
        }
    }

    private void InvokeShowResult()
    {
        // The HUD is hidden before the result screen opens with this run's kill count.
        ManualSingletonMono<MainUI>.Instance.hudMainGame.SetActive(false);
        ManualSingletonMono<PracticeUI>.Instance.ShowResult(countKilled);
    }

    #endregion
}
