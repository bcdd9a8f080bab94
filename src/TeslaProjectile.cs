/*
 * Fires a pooled electric projectile that stuns the car it hits and, when it is a primary shot
 * striking a car, chains to nearby cars by spawning child projectiles from the same pool.
 * DoAfterFire aims and launches the shot and, offline, attaches a stun status effect. The
 * collision handler spawns the hit effect, has a struck local player send its own stun command
 * online, then sweeps radiusImpact for other targets. Each child is flagged isChildProjectile, so
 * it never chains again, and every shot despawns at its first collision.
 */
using UnityEngine;
using PathologicalGames;

public class TeslaProjectile : BaseProjectile {

    [SerializeField]
    TrailRenderer trailRenderer;

    [SerializeField]
    ParticleSystem trail;

    /// <summary>
    /// Pool name used to spawn chained children, so they are the same kind of projectile as their
    /// parent.
    /// </summary>
    [HideInInspector]
    public string projectileName;

    /* A flag that tells if this projectile is fired for other car, not fired
     * from a user */
    public bool isChildProjectile = false;
    /// <summary>
    /// Stun length in seconds, used for the offline stun effect and for the online stun command.
    /// </summary>
    [HideInInspector]
    public float stunDuration = 3.0f;

    /// <summary>
    /// Buffer for the chain sweep, so one hit can reach at most six cars.
    /// </summary>
    RaycastHit[] hit = new RaycastHit[6];

    protected override void Awake() {
        base.Awake ();
        // Both clips are loaded by name from the Tesla audio folder and are null when no clip of
        // that name exists.
        hitSound = Resources.Load<AudioClip>("Audio/CarSFX/Tesla/" + hitSoundName);
        fireSound = Resources.Load<AudioClip>("Audio/CarSFX/Tesla/" + fireSoundName);
    }

    public override void DoAfterFire() {
        base.DoAfterFire();

        // Aims at the center of the target's reference collider bounds rather than at its pivot.
        if (target != null) {
            trans.LookAt(target.GetComponent<CarProperties>().refColliders.bounds.center);
        }

        rigid.AddForce(trans.rotation * Vector3.forward * speed);

        // Offline only, when no local network player exists, and only for a primary shot; the stun
        // is added only when the list is empty, so a refired instance whose list is already filled
        // gets no second one.
        if (isChildProjectile == false
            && PlayerControllerNetwork.playerMeObject == null
            && statusEffect.Count <= 0) {
            StunEffect se = Instantiate(Resources.Load("Ability/StatusEffect/StunTesla")) as StunEffect;
            se.duration = stunDuration;
            statusEffect.Add(se);
        }
    }

    protected override void DoBulletUpdate() {
        base.DoBulletUpdate();
    }

    protected override void OnDoCollisionEnter(Collision other) {
        base.OnDoCollisionEnter (other);

        /* Spawn OnHitEffect */
        SpawnPool poolCol = PoolManager.Pools[DefinedPoolName.COLLIDE_HIT];

        Transform ts = poolCol.Spawn(collideBulletFx.name);

        // Ground and map hits show the effect where the projectile is; car hits show it at the
        // car's root.
        if (other.transform.root.CompareTag ("Ground") || other.transform.root.CompareTag ("Map")) {
            ts.position = base.transform.position;
        } else {
            ts.position = other.transform.root.position;
        }

        if (other.transform.root.GetComponent<PlayerControllerNetwork>() != null) {
            PlayerControllerNetwork player = other.transform.root.GetComponent<PlayerControllerNetwork>();
            // Online, only the struck local player sends its own stun, and only when the shot is
            // not allied and the player's shield is off.
            if (player.isLocalPlayer && !this.isAllyProjectile() && !player.carProps.shield.activeSelf) {
                player.GetComponent <PlayerSkillCommands> ().CallCmdStun(player.unetId, this.stunDuration);
            }
        }

        // Chaining runs only for primary shots that hit a car; children never chain, so a chain is
        // one level deep.
        if (other.transform.root.GetComponent<RCCCarControllerV2>() != null && isChildProjectile == false) {
            GameObject playerMe = null;

            // playerMe's car colliders are later excluded from each child's collisions.
            if (PlayerControllerNetwork.playerMeObject != null) {
                playerMe = PlayerControllerNetwork.playerMeObject.gameObject;
            } else {
                playerMe = GameObject.FindGameObjectWithTag ("Player");
            }

            // Sweeps a sphere of radius radiusImpact along the projectile's up axis for 100 units,
            // against car colliders only.
            int count = Physics.SphereCastNonAlloc (base.transform.position, radiusImpact, base.transform.up, hit, 100.0f, 1 << GameLayer.CarCollision);

            for (int i = 0; i < count; i++) {
                if (hit [i].transform == null) {
                    continue;
                }

                RaycastHit h = hit [i];

                if (h.transform.CompareTag ("Ally")) {
                    continue;
                }

                // Offline cars: the owner's car is skipped, and only Enemy-tagged colliders other
                // than the one just struck get a child.
                if (h.transform.root.GetComponent<BaseController> () != null) {
                    /* if projectile hit same target with a parent projectile dont generate child projectile */
                    if (h.transform.root.GetComponent<BaseController> ().id == ownerId) {
                        continue;
                    }
					
                    if (h.transform.CompareTag ("Enemy")
                        && h.transform.gameObject != other.transform.gameObject) {
                        SpawnPool poolProj = PoolManager.Pools[DefinedPoolName.PROJECTILES];

                        Transform tsProj = poolProj.Spawn(projectileName);
                        TeslaProjectile tslProj = tsProj.GetComponent<TeslaProjectile>();

                        // The child copies owner and lifetime and starts at this hit point, aimed
                        // at its new car's bounds center.
                        tslProj.OwnerId = ownerId;
                        tslProj.timeDestroy = timeDestroy;
                        tslProj.transform.position = base.transform.position;
                        tslProj.transform.LookAt(h.transform.root.GetComponent<BaseController>().carProps.refColliders.bounds.center);
                        tslProj.isChildProjectile = true;

                        if (tslProj.statusEffect.Count <= 0) {
                            StunEffect se = Instantiate(Resources.Load("Ability/StatusEffect/StunTesla")) as StunEffect;
                            se.duration = stunDuration;
                            tslProj.statusEffect.Add(se);
                        }

                        // The child ignores the struck car's enabled, active colliders, so it does
                        // not at once collide with the car it leaves.
                        if (other.transform.root.GetComponent<BaseController>() != null
                            && other.transform.root.GetComponent<BaseController>().carProps.listIgnoreCol != null) {
                            BaseController parentProjOwner = other.transform.root.GetComponent<BaseController>();
                            tslProj.GetComponent<Collider>().enabled = true;
                            for (int j = 0; j < parentProjOwner.carProps.listIgnoreCol.Count; j++) {
                                if (parentProjOwner.carProps.listIgnoreCol [j].enabled == false
                                    || parentProjOwner.carProps.listIgnoreCol[j].gameObject.activeSelf == false) {
                                    continue;
                                }

                                Physics.IgnoreCollision(tslProj.GetComponent<Collider>(), parentProjOwner.carProps.listIgnoreCol [j]);
                            }
                        }

                        // The same exclusion for the player's own car, so a child cannot strike
                        // it.
                        if (playerMe && playerMe.transform.root.GetComponent<BaseController>() != null
                            && playerMe.transform.root.GetComponent<BaseController>().carProps.listIgnoreCol != null) {
                            BaseController playerOwner = playerMe.transform.root.GetComponent<BaseController>();
                            tslProj.GetComponent<Collider>().enabled = true;
                            for (int j = 0; j < playerOwner.carProps.listIgnoreCol.Count; j++) {
                                if (playerOwner.carProps.listIgnoreCol [j].enabled == false
                                    || playerOwner.carProps.listIgnoreCol [j].gameObject.activeSelf == false) {
                                    continue;
                                }

                                Physics.IgnoreCollision(tslProj.GetComponent<Collider>(), playerOwner.carProps.listIgnoreCol [j]);
                            }
                        }

                        // Cleared so the child's DoAfterFire keeps the aim set above instead of
                        // turning toward an old target.
                        tslProj.Target = null;

                        // isChildProjectile is already set, so DoAfterFire adds no stun of its own
                        // and the child will not chain further.
                        tslProj.DoAfterFire();
                    }
                } else if (h.transform.root.GetComponent<PlayerControllerNetwork> () != null) { /* other online player */
                    // Network players: the struck car and the owner are skipped; no lifetime and
                    // no stun effect are copied, since online stuns go through the command.
                    PlayerControllerNetwork player = h.transform.root.GetComponent<PlayerControllerNetwork> ();
                    /* if projectile hit same target with a parent projectile dont generate child projectile */
                    if (h.transform.root == other.transform.root
                        || this.ownerId == player.unetId) {
                        continue;
                    }

                    SpawnPool poolProj = PoolManager.Pools[DefinedPoolName.PROJECTILES];

                    Transform tsProj = poolProj.Spawn(projectileName);
                    TeslaProjectile tslProj = tsProj.GetComponent<TeslaProjectile>();

                    tslProj.OwnerId = ownerId;
                    tslProj.transform.position = base.transform.position;
                    tslProj.transform.LookAt(player.carProps.refColliders.bounds.center);
                    tslProj.isChildProjectile = true;

                    PlayerControllerNetwork parentProjOwner = other.transform.root.GetComponent<PlayerControllerNetwork> ();

                    // Every listed collider is ignored here, with no filter on enabled or active
                    // state.
                    if (parentProjOwner != null && parentProjOwner.carProps.listIgnoreCol != null) {
                        for (int j = 0; j < parentProjOwner.carProps.listIgnoreCol.Count; j++) {
                            tslProj.GetComponent<Collider>().enabled = true;
                            Physics.IgnoreCollision(tslProj.GetComponent<Collider>(), parentProjOwner.carProps.listIgnoreCol [j]);
                        }
                    }

                    tslProj.Target = null;

                    tslProj.DoAfterFire();
                }
            }
        }

        // The collider is disabled and the trails hidden and stopped before the instance goes back
        // to the pool.
        coll.enabled = false;

        /* when pooling object is despawned */
        trailRenderer.gameObject.SetActive(false);
        trail.Stop();
        SpawnPool pool = PoolManager.Pools [DefinedPoolName.PROJECTILES];
        pool.Despawn (base.transform);
        // Cleared after despawn so the instance fires as a primary shot next time unless the chain
        // code sets it again.
        isChildProjectile = false;
    }
}
