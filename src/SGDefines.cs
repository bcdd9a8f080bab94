using UnityEngine;
using UnityEngine.Networking;
using Pathfinding;

public enum GameMode {
	None = -1,
	SoloDeathMatch = 0,
	DeathMatch = SoloDeathMatch,
	TeamDeathMatch = 1,
	CaptureThePoint = 2,
	Practice = 10
};

public enum Team {
	None = -1,
	TeamA = 0,
	TeamB = 1,
	A = TeamA,
	B = TeamB
}

public enum UIDialogName {
	None 	= 0,
	SampleFade = -2,
	Sample = -1,
	ConfirmBuy = 1,
	ExpUI = 2
};

public enum UIMessageDialogName {
	None = 0,
	General = 1, 
	Credit = 2,
	GameVersion = 3,
	ConfirmDialog = 4,
	Infomation = 5,
	Warning = 6,
	Error = 7
}

public enum Language {
	English = 1, // save 1 not 0. Default is English
	VN = 2
}

public enum ItemType {
	Weapon,
	Support
}

public enum SFX_General{
	Crash,
	Drift,
	Explode
}

// Weapon 
public struct GunProperties{
	public string name, iconName, gunPrefab, bulletPrefab;
	public ushort maxAmmo;
	public float timeBulletCooldown, timeMuzzleCooldown, speed; 
	public short kineticDamage, burningDamage, explosiveDamage;
	public int powerImpact;
	public float radiusImpact, upwardsModifier;
	public bool followTarget, isGrenadeType;
}

public struct ItemProperties{
	public short id;
	public short hpRestore, armorGuard;
	public float highDamage;
	public byte amount; // resource;
	public float duration;
}

public struct ForceData{
	public float powerImpact, radiusImpact, upwardsModifier;
	public uint ownerId;
}

// Skill
public enum Skills{
	Shield,
	Nitro,
	Repair,
	JammingDevice
}

public struct SpecialSkillProperties{
	public string name;
	public float speed, cooldown, timeUseCoolDown, timeStackCoolDown;
	public byte maxStack;
	// Damage
	public short kineticDamage, burningDamage, explosiveDamage;
	// ForcePhysic
	public int powerImpact;
	public float radiusImpact, upwardsModifier;
	// Effect
	public float durationEffect, slowPercent; //Duration effect like burning, slow;
	public float timeDestroy; // Duration of skill
}

public struct PlayerSkillProperties{
	public string name;
	public int id, maxPoint, requireUpgradedPoint, skillType;
	public string describe, value;
}

public enum PassiveSkills{
	NonePassiveSkill = 0,
	VanPassiveSkill = 1,
	FerrariPassiveSkill = 2,
	HummerPassiveSkill = 3,
	BigfootPassiveSkill = 4,
	TeslaPassiveSkill = 5,
	AssassinPassiveSkill = 6,
	PolicePassiveSkill = 7,
	AmbulancePassiveSkill = 8,
	MotorPassiveSkill = 9,
	IceCreamPassiveSkill = 10
}

// Car
public struct StatProperties {
	public int id;
	public short maxHP;
	public ushort maxSpeed;
	public float maxSteerAngle, maxSteerAngleAtHighestSpeed, steerAngleAtHighestSpeed, engineTorque, antiRollForce, jumpForce;
}


// Status Effects
public enum StatusEffectsID{
	Slow = 1,
	Stun,
	Burning,
	Guilty,
	Disable,
	Frost,
	Virus
}

// Map
public enum MapName{
	City = 0,
	Desert,
	Colosseum
}

public enum MusicTheme{
	Normal,
	Battle,
}

public enum ConnectionType {
	Connection, // open teleport
	ModifyNode
}

// Dialog
public enum DialogState{
	None = 0,
	Showing,
	Shown,
	Hiding,
	Hidden
}

public enum FadeInOutStatus{
	In = 0,
	Out, 
	InOut, 
	In_OutAfterCollision,
	InAfterCollision,
	OutAfterCollision,
	InOutAfterCollision
}

// Server
public enum StatusServer{
	OK = 0,
	NO_MATCH_VERSION,
	MAINTENENCE
}

// Lag Compent
public struct CompressedRotation{
	public byte maxIndex;
	public short a, b, c;
}

// NavMesh and AStar
public enum Direction{
	NONE = 0,
	Left,
	Right,
	Up,
	Down
}

public enum SkillCondition{
	None = 0,
	OnTakeDamage,
	OnKilledEnemy
}

public enum SkillTargeting{
	Self = 0,
	CurrentTarget
}

// Character customization setting
public enum SkillTreeType{
	Offense = 0,
	Defense,
	Ability
}

public enum RandomMoveCoordinates {
	None = 0,
	XY,
	XZ,
	YZ,
	XYZ
}

public delegate void OnDataIntChangedDelegate (int oldval, int newval);

// PUN
// Player prefabs contains all components that player need
public struct PlayerPrefabProperties{
	public short prefabIndex; // prefab of character
	public byte team; // player can request team, use with GameMode.TeamDeathMatch
	public byte slotId; // room save slot id
	public uint unetId;
	public string nickname;
	public string uid;
	public int skinId;
	public ushort countKilled, countDead, countAssist, idSkillSupport, maxKillStreak, timeStart;
	public string playerSkill, playerChip;
	public CarChipPlayerPrefab[] arrCarChip;
}

// Chip
public struct CarChipPlayerPrefab{
	public int chipID;
	public int chipLevel;
}

public struct PlayerReconnectData{
	public ushort countKilled, countDead, countAssist, timeStart;
	public short currentHP, maxHP;
	public Vector3 pos, rot;
}

// Bullet
public interface IDamageable{
	void isHit(bool hit);
	void hitDamage(float damageAmount);
}

public interface IDamageableByExplosion{
	void isHitByExplosion(bool hit);
	void explosionDamageAmount(float damageAmount);
}

public interface IDamageableByElemental { // weapon that can cast a power (Ice, Virus, etc...)
	void OnHitByElemental(GameObject go);
}

public interface IDamageableByBullet
{
	short kineticDamage { get; set; }
	short explosiveDamage { get; set; }
	short totalExtraDamage { get; set; }
	float rateBurningDamage { get; set; }
	float rateSneakDamage { get; set; }
	float rateItemBuffDamage { get; set; }
}

// Data Table
public interface ISGConfigDataTable{
	void LoadFromAssetPath(string path);
	void Clear();
}

// Force
public interface IForceImpact{
	ushort powerImpact { get; set; }
	float radiusImpact { get; set; }
	float upwardsModifier { get; set; }
}

// Trap data
public struct SyncTrapData{
	public SyncListInt direction; // int is active, int is direction
	public SyncListBool active;
}

public struct SyncListWeaponsItem{
	public int idxWeapon; // index of weapon
	public int amount; // amount of weapon
	public string weaponName; // name weapon for track
}

// UnityNET
public struct ConfigUnet{
	public ushort fragmentSize, packetSize, maxSentMessageQueueSize;
	public uint ackDelay, allCostTimeout, disconnectTimeout, ReducedPingTimeout;
	public bool isAcksLong;
	public byte networkDropThreshold, overflowDropThreshold;
}

// Use with bl_GameJoystick
public enum bl_Guidance{
	Up, Down, Left, Right, LeftUp, RightUp, LeftDown, RightDown
}

#region Pathfinding
/** Defines what path logs to show in runtime.
  * The option to disable logging completely is also here. */
public enum PathLog {
	None, //!< Do not show any logs in runtime
	Normal, //!< Show logs from completed paths
	Heavy,  //!< Show logs from all points in the pipeline
	InGame, //!< Only used by InGameDebugPath
	OnlyErrors //!< Only shows potential errors
}

/** Determines how threads will be allocated A* Pathfinding Project */
public enum ThreadCount {
    //! Determine thread count automagically. This is heavily platform dependent.
    AutomaticLowLoad = -1,
    //! Determine thread count automagically with more things in mind. This is heavily platform dependent.
    AutomaticHighLoad = -2,
    //! Does not run any multithreading at all. Everything is calculated as a coroutine during Unity's Update call.
    None = 0,
    //! Run pathfinding in one extra thread. This can often be a bit slower than running directly as a coroutine (<see cref="None"/>), but gives benefits for large graphs or heavy usage.
    One = 1,
    //! Run pathfinding using two threads. Deprecated. Either use <see cref="None"/> or any of the other options.
    Two = 2,
    //! Run pathfinding using three threads. Deprecated. Either use <see cref="None"/> or any of the other options.
    Three = 3,
    //! Run pathfinding using four threads. Deprecated. Either use <see cref="None"/> or any of the other options.
    Four = 4,
    //! Run pathfinding using five threads. Deprecated. Either use <see cref="None"/> or any of the other options.
    Five = 5,
    Six = 6,
    Seven = 7,
    Eight = 8
}

/** Called when a path has completed */
public delegate void OnPathDelegate (Path p);

/** Called when a graph has been updated */
public delegate void OnScanDelegate (AstarPath script);

/** Called when a node has been found.
  * \deprecated Not used anywhere
 */
public delegate void NodeDelegate (GraphNode node);

/** Called when the graphs are scanned (at game start) */
public delegate void OnGraphDelegate (NavGraph graph);
public delegate void OnScanStatus (Progress progress);


//Heuristic Mode,
//Heuristic Optimization Mode
public enum Heuristic {
	Manhattan,
	DiagonalManhattan,
	Euclidean,
	None
}


//Path State used by AstarPath
public enum PathState {

	Created,

	PathQueue,

	Processing,

	ReturnQueue,

	Returned
}

//! Result state of path
public enum PathCompleteState {
	//! The path has not completed yet.
	NotCalculated,
	//! An error occurred while calculating the path.
	Error,
	//! The path was successfully calculated.
	Complete,
	//! The path was calculated. But it was not the requested path.
	/** For example, it might have not been possible to find a target node since all nodes were too far away from the start point.
	 * This result type is not used by any in-built path types 2014-03-22 but is a potential return value * for more advanced custom path types.
	 */
	Partial
}

public delegate Vector3[] GetNextTargetDelegate (Path p, Vector3 currentPosition);

//! Selects graph debug mode
public enum GraphDebugMode {
	Areas,
	G,
	H,
	F,
	Penalty,
	Connections,
	Tags
}

public enum GraphUpdateThreading {
	UnityThread,
	SeparateThread,
	SeparateAndUnityInit
}
#endregion
