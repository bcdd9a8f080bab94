/*
 * Looks up the car's named child objects once in Awake and keeps references to their transforms,
 * renderers, colliders and effect objects so other components can reach them directly. It also
 * builds the list of the car's own colliders, collects one renderer slot per child of "Mesh", and
 * gives each car its own skill and status-effect manager, plus a chip manager when a player
 * controller is attached. The remaining fields hold per-car stats and flags. CarEventHandler reads
 * the damage reductions, the shield object and the two managers when a projectile hits.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LostPolygon.SwiftShadows;

public class CarProperties : MonoBehaviour {

	[HideInInspector]
	public GameObject refWheelHubs;
    [HideInInspector]
    public MeshRenderer[] carMeshes;
	[HideInInspector]
	public MeshRenderer refBody;
    [HideInInspector]
    public SwiftShadow swiftShadowComp;
    [HideInInspector]
    public CheckRenderSwiftShadow checkRenderSwiftComp;
    [HideInInspector]
    public Transform particlesContainer;
    [HideInInspector]
	public Camera camTarget;
	[HideInInspector]
	public Transform refMeshTransform;
    [HideInInspector]
    public Transform healthBarTrans;
    [HideInInspector]
    public Transform nicknameTrans;
    [HideInInspector]
    public Transform itemWeaponTrans;
    [HideInInspector]
    public Transform com;

    [HideInInspector]
    public GameObject particleBurning;
    [HideInInspector]
    public GameObject particleSpeed;
    [HideInInspector]
    public GameObject shield;
    [HideInInspector]
    public GameObject meshParticle;
    [HideInInspector]
    public GameObject highDamage;
    [HideInInspector]
    public GameObject repair;
    [HideInInspector]
    public GameObject jamming;
    [HideInInspector]
    public GameObject virusGameObj;
    [HideInInspector]
    public GameObject cameraCanvas;
    [HideInInspector]
    public Collider radarCol;
	[HideInInspector]
	public Collider refColliders;
	[HideInInspector]
	public List<Collider> listIgnoreCol;
    [HideInInspector]
    public Image healthBarImage;

    [HideInInspector]
    public SkillManager skillManager;
	[HideInInspector]
	public StatusEffectManager statusEffectManager;
	[HideInInspector]
	public PlayerChipManager chipManager;
	[HideInInspector]
	public GunnerController gunner;
    
    public PassiveSkills typePassiveSkill;

    /// <summary>
    /// Default strength of the jump force, 10, unless set in the Inspector.
    /// </summary>
    public float jumpForce = 10;

    [HideInInspector]
    public List<Transform> listRadarTarget;

	private bool isDie = false; //Property: Kiểm tra có bị hạ gục hay không
	/// <summary>
	/// CarEventHandler sets this to true once HP reaches zero and checks it first, so the die event
	/// is raised only once per death.
	/// </summary>
	public bool IsDie
	{
		get { return isDie; }
		set { isDie = value; }
	}

	[HideInInspector]
	public Texture skinTexture;
	[HideInInspector]
	public string nickname;
	[HideInInspector]
	public byte decreaseRespawnTime;
	[HideInInspector]
	public short totalDamageIce;	
	[HideInInspector]
	public bool isBurning;
	[HideInInspector]
	public bool isInvisible;
	[HideInInspector]
	public bool immuneShock;
	[HideInInspector]
	public bool immuneFrost;
	[HideInInspector]
	public float healHpPercent;
	[HideInInspector]
	public float criticalRate;
	[HideInInspector]
	public float criticalRateMissile;
	[HideInInspector]
	public float statusDuration;
	/// <summary>
	/// Fraction taken off machine-gun kinetic damage: CarEventHandler multiplies damage by (1 -
	/// value), so 0.25 turns 40 into 30.
	/// </summary>
	[HideInInspector]
	public float machineDmgReduction;
	/// <summary>
	/// Same rule for rocket explosive damage, e.g. 0.5 turns 60 into 30.
	/// </summary>
	[HideInInspector]
	public float powerDmgReduction;
	[HideInInspector]
	public short moreSupport;
	[HideInInspector]
	public short autoRegenHP;

	private bool isUsingNitro;
	public bool IsUsingNitro
	{
		get { return isUsingNitro; }
		set { isUsingNitro = value; }
	}

    void Awake () {
        // Each lookup below expects the named child to exist; if one is absent, the chained
        // .gameObject or GetComponent call throws.
        particlesContainer = transform.FindChild("Particles");

        //Load particles
        particleBurning = particlesContainer.FindChild("ParticleBurning").gameObject;
        particleSpeed = particlesContainer.FindChild("SpeedBoost").gameObject;
        // CarEventHandler sends a hit to shield damage instead of car damage when this object is
        // active.
        shield = particlesContainer.FindChild("Shield").gameObject;
		meshParticle = particlesContainer.FindChild("MeshParticle").gameObject;

		gunner = transform.FindChild ("Gunner").GetComponent<GunnerController> ();
		refColliders = transform.FindChild ("Colliders").GetComponent<Collider> ();
		refWheelHubs = transform.FindChild ("WheelsHubs").gameObject;
        radarCol = transform.FindChild("Radar").GetComponent<Collider>();

		refMeshTransform = transform.FindChild ("Mesh");
		//Load mesh Body
		refBody = refMeshTransform.FindChild("body").GetComponent<MeshRenderer>();
        swiftShadowComp = refBody.GetComponent<SwiftShadow>();
        checkRenderSwiftComp = refBody.GetComponent<CheckRenderSwiftShadow>();

        com = transform.FindChild ("COM");
        itemWeaponTrans = transform.FindChild ("ItemGunAttachPoint");

        listRadarTarget = new List<Transform> ();
        cameraCanvas = GameObject.FindGameObjectWithTag("CameraCanvas");

        GameObject camTargetObj = GameObject.FindGameObjectWithTag("CamTarget");
        // camTarget stays null when no object carries the CamTarget tag.
        if (camTargetObj != null)
        {
            camTarget = camTargetObj.GetComponent<Camera>();
        }
        
		//Add ignore colliders
		listIgnoreCol = new List<Collider> ();
		// The list starts with exactly two colliders, the car body's and the shield's.
		listIgnoreCol.Add(refColliders);
		listIgnoreCol.Add(shield.GetComponent<Collider>());

		//Add Mesh Skins
		if (refMeshTransform != null)
		{
			// The array is sized to the child count and a child without a MeshRenderer leaves its
			// slot null, so indexes match child order: three children with the middle one bare
			// give [r0, null, r2].
			carMeshes = new MeshRenderer[refMeshTransform.childCount]; //Get all child-Mesh in refMeshTransform
			for (int i = 0; i < carMeshes.Length; i++)
			{
				MeshRenderer mesh = refMeshTransform.GetChild(i).GetComponent<MeshRenderer>();
				if (mesh != null)
					carMeshes[i] = mesh;
			}
		}

		//Skills manager
		skillManager = ScriptableObject.CreateInstance<SkillManager>();
		// CreateInstance gives every car separate manager objects, so skills and effects never
		// leak between cars.
		statusEffectManager = ScriptableObject.CreateInstance<StatusEffectManager>();

		// The local controller is checked before the network one. A car with neither, such as an
		// AI car, keeps chipManager null.
		if (GetComponent<PlayerController> () != null)
			chipManager = new PlayerChipManager (GetComponent<PlayerController> ());
		else if (GetComponent<PlayerControllerNetwork>() != null)
			chipManager = new PlayerChipManager (GetComponent<PlayerControllerNetwork> ());
    }
}
