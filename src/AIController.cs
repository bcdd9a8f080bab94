/*
 * Drives a computer-controlled car. Awake builds its skill and status-effect managers and a hidden
 * health bar. Start loads config stats and scales HP and main-gun damage. Update then picks the
 * nearest live player-tagged car from the radar list to aim at and fire on. Hits reach it through
 * the base class's events: it adds up the damage with its bonuses, takes it from HP or Guard and
 * shows a floating number. OnLockedTarget fills the radar list and Update prunes it, while
 * carTargeted is shared between Update and the fire methods.
 */
using UnityEngine;
using PathologicalGames;
using System.Collections.Generic;
using UnityEngine.UI;

public class AIController : BaseController
{
    /// <summary>
    /// While true, Update cancels main-gun fire instead of shooting, even when a target is found.
    /// </summary>
    [HideInInspector]
	public bool isStunned = false;
    /// <summary>
    /// While true, Update fires no item weapons and FireSpecialGun returns at once; main guns still
    /// fire.
    /// </summary>
    [HideInInspector]
    public bool isDisableSkill = false;
    /// <summary>
    /// Cached in Awake, told about targets entering and leaving the radar, and disabled on death.
    /// </summary>
    private CarAI carAI;
    /// <summary>
    /// Multiplier applied once in Start to main-gun kinetic damage, and later to each added weapon
    /// item's kinetic and explosive damage; 1.2 turns 50 into 60.
    /// </summary>
    [HideInInspector]
    public float damagePercent = 1;
    /// <summary>
    /// Multiplier applied to the configured maxHP in Start; with maxHP 500 and 1.5 the car starts
    /// at 750 HP.
    /// </summary>
    [HideInInspector]
    public float hpPercent = 1;
    /// <summary>
    /// When false the car keeps its target but neither fires nor cancels fire.
    /// </summary>
    public bool canFire = true;

    protected override void Awake()
    {
        base.Awake();
        carAI = GetComponent<CarAI>();
        // Own id is fixed to 1 here, after base.Awake; guns from weapon items picked up in
        // OnGetItem get this as owner id.
        id = 1;

        // Each AI car gets its own manager instances, which Update ticks only while the car is
        // alive.
        carProps.skillManager = ScriptableObject.CreateInstance<SkillManager>();
        carProps.statusEffectManager = ScriptableObject.CreateInstance<StatusEffectManager>();

        carProps.cameraCanvas = GameObject.FindGameObjectWithTag("CameraCanvas");
        // Without a CameraCanvas no health bar is made, and every later health-bar step is skipped
        // by its null check.
        if (carProps.cameraCanvas != null)
        {
            carProps.healthBarTrans = SGGameObjectUtils.LoadGameObject("Prefabs/GameStuffs/HealthBar").transform;
            carProps.healthBarTrans.SetParent(carProps.cameraCanvas.transform);
            carProps.healthBarTrans.position = carProps.com.transform.position;
            carProps.healthBarTrans.localScale = Vector3.one;
            carProps.healthBarTrans.gameObject.SetActive(true);
            // Both the bar background and its fill image start disabled; this class never enables
            // them, and only sets the fill amount and colour.
            carProps.healthBarTrans.GetComponent<Image>().enabled = false;

            carProps.healthBarImage = carProps.healthBarTrans.GetChild(0).GetComponent<Image>();
            carProps.healthBarImage.enabled = false;
            carProps.nicknameTrans = carProps.healthBarTrans.FindChild("TextNickname");
        }


        // The passive skill is picked by the car's configured passive type and applied once.
        carProps.skillManager.AddPassiveSkillByID((int)carProps.typePassiveSkill, gameObject);
        carProps.skillManager.Apply();
        // Weapons added to the gunner later get damagePercent through HandleOnAddedWeaponItem.
        carProps.gunner.OnAddedWeaponItem += HandleOnAddedWeaponItem;
    }

    public short CurrentHP
    {
        get { return currentHP; }
        set
        {
            // The check compares the raw value, before clamping to 0..maxHP; with maxHP 200,
            // setting 250 stores 200 and fills the bar to 1.0.
            if (currentHP != value)
            {
                currentHP = value;
                currentHP = (short)Mathf.Clamp(currentHP, 0, maxHP);             

                float hpRatio = (float)currentHP / (float)maxHP;
                if (carProps.healthBarTrans != null)
                {
                    carProps.healthBarImage.fillAmount = hpRatio;
                }
            }
        }
    }

    public short Guard
    {
        get { return guard; }
        set
        {
            guard = value;
            // The shield object shows only while guard is positive; damage can push guard below
            // zero, which hides it.
            if (guard <= 0)
            {
                carProps.shield.SetActive(false);
            }
            else
            {
                carProps.shield.SetActive(true);
            }
        }
    }

    void Start()
    {
        // Must run before the scaling below, because it overwrites maxHP from config and hpPercent
        // then multiplies that value.
        AssignConfigs();

        for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
        {
            // Only main-gun kinetic damage is scaled here, and the cast truncates, so 33 at 1.5
            // gives 49.
            carProps.gunner.mainGuns[i].bullet.kineticDamage = (short)(carProps.gunner.mainGuns[i].bullet.kineticDamage * damagePercent);
        }

        // The tag decides the bar colour and the nickname shown above the car.
        if (CompareTag("Ally"))
        {
            if (carProps.healthBarTrans != null)
            {
                carProps.healthBarImage.color = Color.green;
            }
            if (carProps.nicknameTrans != null)
            {
                carProps.nicknameTrans.GetComponent<Text>().text = "ALLY";
            }
            carProps.nickname = "ALLY";
        }
        else if(CompareTag("Enemy"))
        {
            if (carProps.healthBarTrans != null)
            {
                carProps.healthBarImage.color = Color.red;
            }
            if (carProps.nicknameTrans != null)
            {
                carProps.nicknameTrans.GetComponent<Text>().text = "ENEMY";
                carProps.nicknameTrans.GetComponent<Text>().color = new Color(1f, 26f / 255f, 0f, 1f);
            }
            carProps.nickname = "ENEMY";
        }

        maxHP = (short)(maxHP * hpPercent);
        // Assigned through the property so the bar fill is refreshed along with HP.
        CurrentHP = maxHP;
    }

    void Update()
    {
        // A dead car stops ticking skills and effects and stops targeting.
        if (carProps.IsDie)
            return;

        carProps.skillManager.Update();
        carProps.statusEffectManager.Update();
        if (carProps.healthBarTrans != null)
        {
            // The bar follows the centre of mass, 1.5 units higher.
            carProps.healthBarTrans.position = carProps.com.transform.position + new Vector3(0, 1.5f, 0);
        }
        if (carProps.listRadarTarget.Count > 0)//See nearest target
        {
            // Starts very far away so that the first valid target is always nearer.
            Vector3 nearestTargetPos = new Vector3(1000000, 0, 0);

            bool hasTarget = false;
            for (int i = 0; i < carProps.listRadarTarget.Count; i++)
            {
                // Destroyed entries read as null. Only those and player-tagged cars are examined;
                // other entries stay in the list and are never chosen.
                BaseController car = carProps.listRadarTarget[i] == null ? null : carProps.listRadarTarget[i].GetComponent<BaseController>();
                if (car == null || car.CompareTag ("Player")) {
                    // Dead players and ones outside the radar collider's bounds are dropped;
                    // RemoveAt(i--) steps back so the entry that slides into index i is not
                    // skipped.
                    if (car == null || car.GetCurrentHP <= 0 || carProps.radarCol.bounds.Contains(car.transform.position) == false)
                    {
                        carProps.listRadarTarget.RemoveAt(i--);
                        continue;
                    }
                    // Distance is measured to each car's transform, but the point remembered is
                    // its collider centre, so later candidates are compared against that centre.
                    if (carProps.gunner != null && Vector3.Distance(carProps.gunner.transform.position, car.transform.position) < Vector3.Distance(carProps.gunner.transform.position, nearestTargetPos)) //and in range max of weapon
                    {
                        nearestTargetPos = car.carProps.refColliders.bounds.center;
                        // The target's centre of mass becomes the shared carTargeted read by
                        // FireMainGun and FireSpecialGun.
                        carTargeted = car.carProps.com;
                        hasTarget = true;
                    }
                }
            }
            if (hasTarget) //Found nearest target
            {
                // A stunned car cancels fire; with canFire false nothing is fired or cancelled
                // this frame.
                if (!isStunned && carTargeted != null) {
                    if (canFire) {
                        // Main guns are fired on every frame that has a target; item guns only
                        // fire when isCanFire reports them ready.
                        FireMainGun ();
                        if (!isDisableSkill) {
                            GameObject target = carTargeted == null ? null : carTargeted.gameObject;
                            Transform targetTrans = target == null ? null : target.transform;
                            // Item weapons fire along the car's own rotation from itemWeaponTrans,
                            // with the target transform passed along.
                            Quaternion directionFire = trans.rotation;
                            foreach (var gun in carProps.gunner.ListGuns) {
                                if (gun.Value.isCanFire())
                                    gun.Value.Fire (carProps.itemWeaponTrans.position, directionFire, targetTrans, carProps.listIgnoreCol);
                            }
                        }
                    }
                } else {
                    CancelFireMainGun ();
                }
            }
            else//Deleted all target in Radar // return enemy Transform = null
            {
                // Every radar entry was removed or skipped this frame, so the target is cleared
                // and main-gun fire stops.
                carTargeted = null;
                CancelFireMainGun();
            }
        }
        else
        {
            // An empty radar list clears the target and turns each main gun to LookRotation of the
            // car's forward vector.
            carTargeted = null;
            //Reset gun rotation
            for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
                carProps.gunner.mainGuns[i].transform.localRotation = Quaternion.LookRotation(trans.forward);
        }
    }

    /// <summary>
    /// Points each main gun at the collider centre from the CarProperties on the target's root,
    /// then fires them through the gunner; carTargeted must be set, which Update checks before
    /// calling.
    /// </summary>
    public override void FireMainGun()
    {
        base.FireMainGun();
        for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
        {
            carProps.gunner.mainGuns[i].transform.LookAt(carTargeted.root.GetComponent<CarProperties>().refColliders.bounds.center);
        }

        carProps.gunner.FireMainGun(carTargeted, carProps.listIgnoreCol);
    }

    /// <summary>
    /// Stops every main gun; Update calls this when stunned or when no target remains.
    /// </summary>
    public override void CancelFireMainGun()
    {
        base.CancelFireMainGun();
        for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
        {
            carProps.gunner.mainGuns[i].CancelFire();
        }
    }

    /// <summary>
    /// With a target, the special skill is aimed from its own position toward the target and given
    /// the target's root; without one, the untargeted overload is used.
    /// </summary>
    public override void FireSpecialGun()
    {
        if (isDisableSkill)
            return;
        base.FireSpecialGun();
        GameObject target = carTargeted == null ? null : carTargeted.gameObject;
        Transform targetTrans = target == null ? null : target.transform;

        if (targetTrans != null)
        {
            Quaternion direction = Quaternion.LookRotation((targetTrans.position - carProps.gunner.specialSkill.transform.position));
            carProps.gunner.UseSpecialSkill(targetTrans.root, direction, carProps.listIgnoreCol);
        }
        else
        {
            carProps.gunner.UseSpecialSkill(carProps.listIgnoreCol);
        }
    }

    /// <summary>
    /// Called by name through Invoke three seconds after an enemy dies, passing this car to the
    /// spawn manager's DestroyEnemy.
    /// </summary>
    void InvokeRespawn()
    {
        ManualSingletonMono<SpawnManager>.Instance.DestroyEnemy(this);
    }

    /// <summary>
    /// A weapon item is removed only when the gunner accepts it (result other than -1); a support
    /// item is always removed; other item types are ignored and left in place.
    /// </summary>
    protected override void OnGetItem(BaseItem item)
    {
        string itemName = item.itemNamePrefab;
        int result = 0;
        ItemType typeItem = item.itemType;
        switch (typeItem)
        {
            case ItemType.Weapon:
                result = AddGunItemPrefab(itemName, id, item.amount);
                if (result != -1)
                {
                    ManualSingletonMono<SpawnManager>.Instance.DestroyItem(item.gameObject);
                }
                break;
            case ItemType.Support:
                if (item.recoverHP_Percent > 0)
                {
                    // recoverHP_Percent is added to currentHP as given and clamped: currentHP 80,
                    // value 30 and maxHP 100 give 100.
                    CurrentHP = (short)Mathf.Clamp(currentHP + item.recoverHP_Percent, 0, maxHP);
                }

                if (item.highDamage > 0)
                {
                    // The damage buff and its effect last for duration seconds.
                    BuffDamageByItem(item.highDamage, item.duration);
                }
                ManualSingletonMono<SpawnManager>.Instance.DestroyItem(item.gameObject);
                break;
        }
    }

    /// <summary>
    /// Builds the hit's damage from its kinetic and explosive parts plus bonuses and subtracts it
    /// from HP. For owner id 0 it also replays the player's lock-target animation and may heal the
    /// player.
    /// </summary>
    public override void OnCarDamageByBullet(BaseProjectile projectile, bool isAOEDamage = false)
    {
        short damage = 0;
        bool isMerciless = false;
        if (projectile.mercilessSkill != null)
        {
            // Merciless applies when the HP fraction is at or below the skill's threshold: 200 of
            // 1000 HP is 0.2, which meets a 0.25 condition.
            if ((float)currentHP / (float)maxHP <= projectile.mercilessSkill.Value.belowHPCondition)
            {
                isMerciless = true;
            }
        }
        // Any active status effect turns on the opportunist bonus.
        bool isOpportunist = carProps.statusEffectManager.dictEffects.Count > 0;


        if (projectile.kineticDamage > 0)
        {
            // Each bonus is a fraction of the base part, cast to short on its own so fractions
            // drop: kinetic 40 with burning rate 0.25 and sneak rate 0.5 gives 40 + 10 + 20 = 70.
            damage += (short)((projectile.kineticDamage)
            + (short)(carProps.isBurning ? projectile.kineticDamage * projectile.rateBurningDamage : 0)
            + (short)(projectile.isSneakDamage ? projectile.kineticDamage * projectile.rateSneakDamage : 0)
            + (short)(isMerciless ? projectile.kineticDamage * projectile.mercilessSkill.Value.value : 0)
            + (short)(isOpportunist ? projectile.kineticDamage * projectile.opportunistDamage : 0));
            if (projectile is MachineProjectile) {
                // Machine projectiles add a share of this car's maxHP: 0.02 of 1000 adds 20.
                damage += (short)(maxHP * (projectile as MachineProjectile).percentDamage);            
            }
        }

        if (projectile.explosiveDamage > 0)
        {
            damage += (short)((projectile.explosiveDamage)
                       + (short)(carProps.isBurning ? projectile.explosiveDamage * projectile.rateBurningDamage : 0)
                       + (short)(projectile.isSneakDamage ? projectile.explosiveDamage * projectile.rateSneakDamage : 0)
                       + (short)(isMerciless ? projectile.explosiveDamage * projectile.mercilessSkill.Value.value : 0)
                       + (short)(isOpportunist ? projectile.explosiveDamage * projectile.opportunistDamage : 0));

            // Only hits with explosive damage push the car, and the base method skips the push
            // when the car is immune to shock.
            OnTakeForceImpact(projectile);
        }

        damage += projectile.totalExtraDamage;
        // The total is kept within 0..9999 before it is subtracted; the HP setter then stops HP at
        // zero.
        damage = (short)Mathf.Clamp(damage, 0, 9999);
        CurrentHP -= damage;
        // Machine-projectile hits show no floating number.
        if (!(projectile is MachineProjectile)) {
            ManualSingletonMono<SGHUDTextManager>.Instance.AddText (damage.ToString (), carProps.refColliders.transform);
        }
        // Hits whose owner id is 0 enable and restart the spawn manager player's lock-target
        // animation.
        if (projectile.OwnerId == 0 && ManualSingletonMono<SpawnManager>.Instance != null)
        {
            if (!ManualSingletonMono<SpawnManager>.Instance.player.lockTarget.enabled)
            {
                ManualSingletonMono<SpawnManager>.Instance.player.lockTarget.enabled = true;
            }
            ManualSingletonMono<SpawnManager>.Instance.player.lockTarget.Play("target_anim", -1, 0);

            // Only direct missile hits heal the player, never area hits: 70 damage with hpAbsorb
            // 0.2 gives the player 14 HP.
            if (projectile.isMissileType() && !isAOEDamage 
                && ManualSingletonMono<SpawnManager>.Instance.player.carProps.typePassiveSkill == PassiveSkills.AmbulancePassiveSkill)
            {
                AmbulancePassiveSkill pSkill = (AmbulancePassiveSkill)ManualSingletonMono<SpawnManager>.Instance.player.carProps.skillManager.passiveSkill;
                float hpAbsorb = pSkill.hpAbsorb;
                if (hpAbsorb > 0)
                {
                    ManualSingletonMono<SpawnManager>.Instance.player.CurrentHP += (short)(damage * hpAbsorb);
                }
            }
        }
    }

    /// <summary>
    /// Uses the same damage formula as a body hit, but without the machine-projectile bonus or the
    /// push, takes it from Guard instead of HP and shows no number.
    /// </summary>
    public override void OnShieldDamageByBullet(BaseProjectile projectile)
    {
        short damage = 0;
        bool isMerciless = false;
        if (projectile.mercilessSkill != null)
        {
            if ((float)currentHP / (float)maxHP <= projectile.mercilessSkill.Value.belowHPCondition)
            {
                isMerciless = true;
            }
        }
        bool isOpportunist = carProps.statusEffectManager.dictEffects.Count > 0;


        if (projectile.kineticDamage > 0)
        {
            damage += (short)((projectile.kineticDamage)
                + (short)(carProps.isBurning ? projectile.kineticDamage * projectile.rateBurningDamage : 0)
                + (short)(projectile.isSneakDamage ? projectile.kineticDamage * projectile.rateSneakDamage : 0)
                + (short)(isMerciless ? projectile.kineticDamage * projectile.mercilessSkill.Value.value : 0)
                + (short)(isOpportunist ? projectile.kineticDamage * projectile.opportunistDamage : 0));
        }

        if (projectile.explosiveDamage > 0)
        {
            damage += (short)((projectile.explosiveDamage)
                       + (short)(carProps.isBurning ? projectile.explosiveDamage * projectile.rateBurningDamage : 0)
                       + (short)(projectile.isSneakDamage ? projectile.explosiveDamage * projectile.rateSneakDamage : 0)
                       + (short)(isMerciless ? projectile.explosiveDamage * projectile.mercilessSkill.Value.value : 0)
                       + (short)(isOpportunist ? projectile.explosiveDamage * projectile.opportunistDamage : 0));
        }

        damage += projectile.totalExtraDamage;
        damage = (short)Mathf.Clamp(damage, 0, 9999);
        Guard -= damage;
        if (projectile.OwnerId == 0)
        {
            ManualSingletonMono<SpawnManager>.Instance.player.lockTarget.enabled = true;
            ManualSingletonMono<SpawnManager>.Instance.player.lockTarget.Play("target_anim", -1, 0);
        }
    }

    /// <summary>
    /// HP drops even when the car is immune to shock, while the base method then skips both the
    /// push and the force-damage event.
    /// </summary>
    public override void OnTakeForceImpact(short damage, float powerImpact, float radiusImpact, float upwardsModifier, uint ownerId)
    {
        base.OnTakeForceImpact(damage, powerImpact, radiusImpact, upwardsModifier, ownerId);
        CurrentHP -= damage;
        ManualSingletonMono<SGHUDTextManager>.Instance.AddText(damage.ToString(), carProps.refColliders.transform);
    }

    /// <summary>
    /// Turns the car into a wreck: driving, AI, weapons, colliders, wheels, shield and radar stop,
    /// the body pieces are blown apart as loose rigidbodies, and enemies are removed after three
    /// seconds.
    /// </summary>
    protected override void OnDie()
    {
        PlayerController mainPlayer = ManualSingletonMono<SpawnManager>.Instance.player;


        if (mainPlayer != null)
        {
            mainPlayer.CountKilled += 1;
            if (voice == null)
            {
                // The clip is loaded once and kept in voice; the third entry of the player's car
                // voice list is used.
                voice = Resources.Load<AudioClip>(SFXPath.Paths[SFXPath.GetVoicePathList(mainPlayer.idCar)[2]]);
            }
            CustomMusicController.instance.Play3DSFX(voice, mainPlayer.transform.position, 0, true, CustomMusicController.VOLUME_SFX);
        }
        if (explosionSound != null)
        {
            GetComponent<AudioSource>().mute = CustomMusicController.MuteSFX;
            GetComponent<AudioSource>().PlayOneShot(explosionSound, CustomMusicController.VOLUME_SFX);
        }
        carController.enabled = false;
        carProps.gunner.gameObject.SetActive(false);
        if (carAI != null)
        {
            carAI.enabled = false;
        }
        carProps.refColliders.enabled = false;
        carProps.refWheelHubs.SetActive(false);
        carProps.shield.SetActive(false);
        carProps.radarCol.enabled = false;
        carController.rigid.velocity = Vector3.zero;
        carController.antiRoll = 0;
        // A kinematic rigidbody no longer reacts to forces or gravity, so the wreck stays where it
        // stopped.
        carController.rigid.isKinematic = true;
        var explosion = PoolManager.Pools[DefinedPoolName.COLLIDE_HIT].Spawn("CW_carExplosion");
        explosion.position = trans.position;
        if (carProps.healthBarTrans != null)
        {
            Destroy(carProps.healthBarTrans.gameObject);
        }
        if (carProps.nicknameTrans != null)
        {
            Destroy(carProps.nicknameTrans.gameObject);
        }

        carProps.particleBurning.SetActive(true);
        if (carProps.refBody != null)
        {
            // The fire effect is moved onto the body so that it stays with it.
            carProps.particleBurning.transform.SetParent(carProps.refBody.transform);
            carProps.particleBurning.transform.position = carProps.refBody.transform.position;
        }
        carProps.particleBurning.transform.localScale = Vector3.one;

        if (carProps.carMeshes != null && carProps.carMeshes.Length > 0)
        {
            for (int i = 0; i < carProps.carMeshes.Length; i++)
            {
                if (carProps.carMeshes[i] != null)
                {
                    Rigidbody rd = carProps.carMeshes[i].GetComponent<Rigidbody>();
                    if (rd == null)
                    {
                        // Meshes without a Rigidbody get one. Each also gets a BoxCollider shrunk
                        // by 1.2 and a push of 400 within radius 5, lifted by 3, from the car's
                        // position.
                        rd = carProps.carMeshes[i].gameObject.AddComponent<Rigidbody>();
                        rd.interpolation = RigidbodyInterpolation.Interpolate;
                    }
                    rd.mass = 1;
                    rd.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                    carProps.carMeshes[i].gameObject.AddComponent<BoxCollider>().size /= 1.2f;
                    rd.AddExplosionForce(400f, trans.position, 5f, 3.0F, ForceMode.Acceleration);
                }
            }
        }

        if (carProps.refBody != null && carProps.swiftShadowComp != null)
        {
            if (carProps.checkRenderSwiftComp != null)
            {
                carProps.checkRenderSwiftComp.enabled = false;
            }
            carProps.swiftShadowComp.enabled = false;
        }
        if (CompareTag("Enemy"))
        {
            // Allies are not removed this way and remain as wrecks.
            Invoke("InvokeRespawn", 3f);
        }
    }

    /// <summary>
    /// Radar callback: a locked target is added once and only while alive, and CarAI is told. A
    /// lost target is removed and reported to CarAI only if it was in the list.
    /// </summary>
    protected override void OnLockedTarget(bool isLock, Transform targetObj)
    {
        if (isLock)
        {
            if (!carProps.listRadarTarget.Contains(targetObj) && targetObj.GetComponent<BaseController>().GetCurrentHP > 0)
            {
                carProps.listRadarTarget.Add(targetObj);
            }
            if (targetObj != null)
            {
                carAI.DetectedTarget(targetObj);
            }
        }
        else
        {
            if (carProps.listRadarTarget.Contains(targetObj))
            {
                carProps.listRadarTarget.Remove(targetObj);
                carAI.ExitTarget(targetObj);
            }
        }
    }

    /// <summary>
    /// Scales a newly added gun's kinetic and explosive damage by damagePercent, truncating: 50 at
    /// 1.2 becomes 60.
    /// </summary>
    void HandleOnAddedWeaponItem(BaseGun gun)
    {
        gun.bullet.kineticDamage = (short)(gun.bullet.kineticDamage * damagePercent);
        gun.bullet.explosiveDamage = (short)(gun.bullet.explosiveDamage * damagePercent);
    }
}
