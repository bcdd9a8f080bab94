/*
 * Runs a thrown spider mine through its life: it is launched with an optional sideways spread,
 * settles on the ground, searches for the nearest enemy car after a delay, chases a locked target
 * with forces, and bursts on contact or when its lifetime runs out. The flags isLockTarget,
 * isDestroyed and isTakenDamage and the search countdown are shared by the update, collision and
 * coroutine paths and are reset in DoAfterFire, which must run each time the pooled mine is fired.
 * Offline, the mine sets its own target and bursts itself; online, only the owner's local copy
 * searches, and lock and burst go out as commands through PlayerSkillCommands.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MovementEffects; // https://code.google.com/p/movementeffects/wiki/Features
using PathologicalGames;

public class SpiderMine : BaseProjectile {
    [SerializeField]
    GameObject mesh;

    [SerializeField]
    string awakenSound;

    /// <summary>
    /// Loaded once in Awake from the Humvee audio folder by the awakenSound name; it is null when
    /// no clip of that name exists.
    /// </summary>
    AudioClip awakenClip;

    [SerializeField]
    public Animation anim;

    [HideInInspector]
    public bool isDestroyed;

    /// <summary>
    /// Chooses the update path: the command-based search when set, the local search that sets the
    /// target when not.
    /// </summary>
    [HideInInspector]
    public bool isOnline;
    /* Mine is fixed pos & rot when be thrown and then lock target */
    [HideInInspector]
    public bool isLockTarget;

    /// <summary>
    /// Radius of the target sphere cast and also the largest hit distance accepted when choosing a
    /// target.
    /// </summary>
    [SerializeField]
    float targetRange = 10.0f;

    /* Used by network */
    [HideInInspector]
    public int idxGrenade = 0;
    /// <summary>
    /// Identifies this mine, together with the owner id, in the network commands sent from this
    /// class.
    /// </summary>
    [HideInInspector]
    public int idxId = 0;

    /* Random search */
    [SerializeField]
    float radian = 15.0f;

    /// <summary>
    /// Seconds left before searching starts: 10 after firing, cut to 0.5 when the mine lands before
    /// a lock.
    /// </summary>
    float timeStartFindTarget = 0.0f;

    /// <summary>
    /// Set on the first damaging contact so later contacts neither send a command nor burst again.
    /// </summary>
    bool isTakenDamage = false;

    [SerializeField]
    float force = 300.0f;

    /// <summary>
    /// Buffer shared by both search paths, so one cast reports at most six cars.
    /// </summary>
    RaycastHit[] hit = new RaycastHit[6];

    /// <summary>
    /// Handle of the lifetime coroutine, killed by BurstSpiderMine so an early burst is not
    /// followed by a second despawn.
    /// </summary>
    IEnumerator<float> destroyCoroutine;

    protected override void Awake(){
        base.Awake ();
        // Resources.Load returns null for a missing path, and the cast then leaves awakenClip
        // null.
        awakenClip = Resources.Load("Audio/CarSFX/Humvee/" + awakenSound, typeof(AudioClip)) as AudioClip;
    }

    public override void DoAfterFire() {
        base.DoAfterFire ();
        rigid.isKinematic = false;

        Vector3 direction = new Vector3 ();

        direction += trans.rotation * Vector3.forward;

        // The launch direction is forward plus a sideways offset of radian / 100: idxGrenade 0
        // veers left, 2 veers right, any other value goes straight; with radian 15 the offset is
        // 0.15 along local X.
        if (idxGrenade == 0) {
            direction += trans.rotation * new Vector3 (-radian / 100.0f, 0.0f, 0.0f);
        } else if (idxGrenade == 2) {
            direction += trans.rotation * new Vector3 (radian / 100.0f, 0.0f, 0.0f);
        }

        // The summed vector is not normalized, so a spread shot gets about 1% more force than a
        // straight one (300 × 1.011 against 300).
        rigid.AddForce (direction * this.force);

        // The mine is pooled, so the flags are cleared here in case they still hold values from
        // its last life.
        isDestroyed = false;
        isLockTarget = false;
        isTakenDamage = false;

        trans.GetChild (0).gameObject.SetActive (true);
        anim.gameObject.SetActive (true);
        anim ["awake"].time = -100.0f;
        anim.Play ("awake");

        // Searching waits 10 seconds unless landing on the ground shortens the delay first.
        timeStartFindTarget = 10.0f;
        destroyCoroutine = Timing.RunCoroutine (OnDestroy_Coroutine ());
    }

    protected override void DoBulletUpdate() {
        base.DoBulletUpdate ();
        if (isOnline) {

            /* only local player check */
            if (isPlayerMeProjectile ()) {
                
                // Counts the search delay down by frame time; no search runs until it reaches
                // zero.
                if (timeStartFindTarget > 0.0f) {
                    timeStartFindTarget -= Time.deltaTime;
                } else {
                    if (this.isLockTarget == false && this.isDestroyed == false) {

                        float minTargetDist = targetRange;
                        Transform targetTransform = null;
                        // Sweeps a sphere of radius targetRange from the mine along its up axis
                        // for 100 units, against the car collision layer only.
                        int count = Physics.SphereCastNonAlloc (this.trans.position, targetRange, trans.up, hit, 100.0f, 1 << GameLayer.CarCollision);
                        for (int i = 0; i < count; i++) {
                            if (hit [i].transform == null) {
                                continue;
                            }

                            RaycastHit h = hit [i];
				
                            // Keeps the nearest hit below the current best distance whose root is
                            // tagged Enemy; dead or invisible network players are skipped.
                            if (h.distance < minTargetDist && h.transform.root.CompareTag("Enemy")) {
                                /* Check whether or not it is a opponent */
                                if (h.transform.root.GetComponent<PlayerControllerNetwork> () != null
                                    && (h.transform.root.GetComponent<PlayerControllerNetwork> ().CurrentHP <= 0
                                        || h.transform.root.GetComponent<CarProperties> ().isInvisible)) {
                                    continue;
                                }
					
                                minTargetDist = h.distance;
                                targetTransform = h.transform.root;
                            }
                        }

                        // Only the lock request is sent on this path; target is not set here, and
                        // isLockTarget stops any further search.
                        if (targetTransform != null) {
                            if (targetTransform.GetComponent<PlayerControllerNetwork> () != null) {
                                PlayerControllerNetwork.playerMeObject.
                                    GetComponent<PlayerSkillCommands> ().CallCmdMineTarget (idxId, ownerId, targetTransform.GetComponent<PlayerControllerNetwork> ().unetId);
                            }
                            this.isLockTarget = true;

                            rigid.isKinematic = false;
                        }
                    }
                }
            }
        } else {
            if (timeStartFindTarget > 0.0f) {
                timeStartFindTarget -= Time.deltaTime;
            } else {
                if (this.isLockTarget == false && this.isDestroyed == false) {
                    /* Offline & host, detect taget continuasly */

                    float minTargetDist = targetRange;
                    Transform targetTransform = null;
                    // Same sweep as the online path, over the same six-slot buffer.
                    int count = Physics.SphereCastNonAlloc (this.trans.position, targetRange, trans.up, hit, 100.0f, 1 << GameLayer.CarCollision);
                    for (int i = 0; i < count; i++) {
                        if (hit [i].transform == null) {
                            continue;
                        }

                        RaycastHit h = hit [i];

                        // Offline, any car whose controller is not the owner's is a candidate
                        // regardless of tag; dead or invisible cars are skipped.
                        if (h.distance < minTargetDist && h.transform.root.GetComponent<BaseController>() != null
                            && h.transform.root.GetComponent<BaseController>().id != ownerId) {
                            /* Check whether or not it is a opponent */
                            if (h.transform.root.GetComponent<BaseController>() != null
                                && (h.transform.root.GetComponent<BaseController>().GetCurrentHP <= 0
                                || h.transform.root.GetComponent<CarProperties>().isInvisible)) {
                                continue;
                            }

                            minTargetDist = h.distance;
                            targetTransform = h.transform.root;
                        }
                    }

                    // The chase aims at the chosen car's center-of-mass point rather than its
                    // root.
                    if ((targetTransform != null)
                        && targetTransform.GetComponent<BaseController>() != null) {
                        /* Offline & host, move to target position */
                        this.target = targetTransform.GetComponent<BaseController>().carProps.com;

                        if (anim != null) {
                            // Restarts the awake clip and cross-fades into the forward walk, whose
                            // playback rate follows speed: speed 10 plays it at 8.
                            anim.Play ("awake");
                            anim ["awake"].time = 0.0f;
                            anim.Blend ("awake", 0.0f, 0.5f);
                            anim.Blend ("forward", 1.0f, 0.3f);
                            anim ["forward"].speed = this.speed * 0.8f;

                            // The awaken sound plays only when an animation is assigned, since it
                            // sits inside that check.
                            CustomMusicController.instance.Play3DSFX(awakenClip, transform.position, 0f, false, CustomMusicController.VOLUME_SFX);
                        }

                        this.isLockTarget = true;

                        rigid.isKinematic = false;
                    }
                }
            }
        }
    }

    protected override void DoBulletFixedUpdate() {
        base.DoBulletFixedUpdate ();
        // Runs each physics step, but only while a target is held and the mine has not burst.
        if (target != null && this.isDestroyed == false) {

            // The mine is turned to face the target every step, so the forward push below always
            // heads toward it.
            Vector3 dir = target.position - this.trans.position;
            this.trans.rotation = Quaternion.LookRotation (dir);

            // Adds a gravity force scaled by mass on top of the push, pulling the mine down while
            // it chases.
            rigid.AddForce ((base.transform.forward * speed)
                + (Physics.gravity * rigid.mass));

            Vector3 vel = rigid.velocity;
            // Each axis is clamped on its own: a velocity of (30, -40, 5) becomes (20, -25, 5).
            float x = Mathf.Clamp (vel.x, -15.0f, 20.0f);
            float y = Mathf.Clamp (vel.y, -25.0f, 10.0f);
            float z = Mathf.Clamp (vel.z, -15.0f, 20.0f);		

            rigid.velocity = new Vector3 (x, y, z);

            /* when host call BurstSpiderMine() */
            if (target.GetComponent<PlayerControllerNetwork> () != null
                && target.GetComponent<PlayerControllerNetwork> ().CurrentHP <= 0
                && PlayerControllerNetwork.playerMeObject != null
                && this.isPlayerMeProjectile ()) {
                // When the chased network player is already dead, the owner's local copy asks for
                // the mine to be destroyed.
                PlayerControllerNetwork.playerMeObject.
                        GetComponent<PlayerSkillCommands> ().CallCmdDestroySpiderMine (idxGrenade, ownerId);
            }
        }
    }

    private IEnumerator<float> OnDestroy_Coroutine() {
        yield return Timing.WaitForSeconds (timeDestroy);
        // Marking the mine destroyed first stops the chase and any contact burst while the despawn
        // completes.
        isDestroyed = true;

        if (hitSound != null && this.GetComponent<AudioSource> () != null) {
            this.GetComponent<AudioSource> ().mute = CustomMusicController.MuteSFX;
            this.GetComponent<AudioSource> ().PlayOneShot (hitSound, CustomMusicController.VOLUME_SFX);
        }

        SpawnPool collideSP = PoolManager.Pools [DefinedPoolName.COLLIDE_HIT];

        Transform ts = collideSP.Spawn (collideBulletFx.name);

        ts.position = trans.position;

        // The effect instances of the spawned elemental get the owner's id, so their effects count
        // as the owner's.
        if (ts.GetComponent<BaseElemental> () != null) {
            BaseElemental elemental = ts.GetComponent<BaseElemental> ();
            for (int i = 0; i < elemental.listEffectInstance.Count; i++) {
                elemental.listEffectInstance [i].ownerID = ownerId;
            }
        }

        // Child 0 is hidden before despawn and shown again by DoAfterFire on the next launch.
        trans.GetChild (0).gameObject.SetActive (false);

        SpawnPool sp = PoolManager.Pools [DefinedPoolName.PROJECTILES];
        sp.Despawn (transform);
    }

    protected override void OnDoCollisionEnter(Collision other) {

        if (other.transform.CompareTag("Ground")) {

            // Before a lock, landing stops the mine, freezes it as kinematic and shortens the
            // search delay to half a second; after a lock, ground contact is ignored.
            if (this.isLockTarget == false) {
                /* SpiderMine is behave as a trigger */
                rigid.velocity = Vector3.zero;
                timeStartFindTarget = 0.5f;
                rigid.isKinematic = true;
            }
        } else if (this.isDestroyed == false
            && this.isTakenDamage == false) {
            // The offline check comes first: a non-owner car with a BaseController bursts the mine
            // locally, while a non-owner network player only starts the command path.
            if (other.transform.root.GetComponent<BaseController> () != null
                && other.transform.root.GetComponent<BaseController> ().id != this.ownerId) {
                /* Offline */
                DoBurstGrenade (other, true);
            } else if (other.transform.root.GetComponent<PlayerControllerNetwork> () != null
                && other.transform.root.GetComponent<PlayerControllerNetwork> ().unetId != this.ownerId) {
                /* Online (other player all are treated "other") */
                DoBurstGrenade (other);
            }
        }
    }

    void DoBurstGrenade(Collision other, bool isOffline = false) {

        if (this.isTakenDamage == false) {
			
            // Runs only when the struck collider itself is a Player-tagged network player and this
            // mine is not the local player's: the hit player records the owner as last hitter and
            // asks, through its own commands, for this mine to be destroyed.
            if (other.transform.GetComponent<PlayerControllerNetwork>() != null
                && other.transform.CompareTag("Player")
                && this.isPlayerMeProjectile () == false) {
                other.transform.GetComponent<PlayerControllerNetwork>().LastHitNetId = this.ownerId;

                /**
				 * Check MyPlayer ID & relay broadcast to all other players 
				 **/
                
                other.transform.GetComponent<PlayerSkillCommands> ().CallCmdDestroySpiderMine (idxId, ownerId);
            }
            // Set whichever branch ran, so the damage step happens at most once per launch.
            this.isTakenDamage = true;
        }

        // Offline bursts right away; online the mine stays until the destroy command is handled.
        if (isOffline == true) {

            BurstSpiderMine();

        }
    }

    public void BurstSpiderMine() {
        // Marks the mine destroyed first so the chase and the collision handler stop acting on it.
        this.isDestroyed = true;

        Transform ts = PoolManager.Pools [DefinedPoolName.COLLIDE_HIT].Spawn (collideBulletFx.name);

        ts.position = trans.position;

        if (ts.GetComponent<BaseElemental> () != null) {
            BaseElemental elemental = ts.GetComponent<BaseElemental> ();
            for (int i = 0; i < elemental.listEffectInstance.Count; i++) {
                elemental.listEffectInstance [i].ownerID = ownerId;
            }
        }

        trans.GetChild (0).gameObject.SetActive (false);
        anim.gameObject.SetActive (false);

        // Cancels the lifetime coroutine so it cannot despawn this instance a second time.
        Timing.KillCoroutine (destroyCoroutine);

        SpawnPool sp = PoolManager.Pools [DefinedPoolName.PROJECTILES];
        sp.Despawn (transform);
    }
}
