using UnityEngine;

/// <summary>
/// Drives an enemy car of the practice mode (with its AIController, which aims and fires the main guns
/// at the cars in its radar). The car follows the waypoints under the "WayPoint" object, starting at
/// currentWaypoint, until it has a target - the player, when the radar finds it or when the player hits
/// it - which it chases while the target lives. With canDrift it drifts through sharp turns; with
/// canUseSpecialSkill it uses its special skill through UpdateAISpecialSkill, which the AIs of single
/// cars (AmbulanceAI, AssassinAI, BigFootAI, BusAI) extend with their own rules.
/// </summary>
public class CarAI : MonoBehaviour
{
    [HideInInspector]
    public bool canDrift;
    [HideInInspector]
    public bool canUseSpecialSkill;
    [HideInInspector]
    public int currentWaypoint;

    [Tooltip("Distance at which a waypoint counts as reached")]
    public float waypointReachedDistance = 8f;
    [Tooltip("Distance the car keeps from the target it chases")]
    public float stopDistance = 10f;
    [Tooltip("Angle to the destination that gives full steering")]
    public float fullSteerAngle = 35f;
    [Tooltip("Angle to the destination above which the car drifts (when canDrift)")]
    public float driftAngle = 60f;

    protected Transform target;
    protected GunnerController gun;
    protected AIController aiController;
    [SerializeField]
    protected float rangeActiveSpecSkill = 20f;

    private Transform trans;
    private RCCCarControllerV2 carController;
    private Transform waypointsContainer;

    void Awake()
    {
        trans = transform;
        aiController = GetComponent<AIController>();
        carController = GetComponent<RCCCarControllerV2>();
    }

    void Start()
    {
        InitAI();
    }

    protected virtual void InitAI()
    {
        gun = aiController.carProps.gunner;
        GameObject waypoints = GameObject.FindGameObjectWithTag("WayPoint");
        if (waypoints != null)
        {
            waypointsContainer = waypoints.transform;
        }
    }

    void Update()
    {
        if (aiController.carProps.IsDie)
        {
            return;
        }

        if (target != null && !IsAlive(target))
        {
            target = null;
        }

        if (canUseSpecialSkill && gun != null && gun.specialSkill != null && !aiController.isStunned && !aiController.isDisableSkill)
        {
            UpdateAISpecialSkill();
        }
    }

    /// <summary>
    /// Called each frame while the car may use its special skill. A car with no AI of its own uses it
    /// whenever it is ready and the target is in its radar; the AIs of single cars add their own rules.
    /// </summary>
    protected virtual void UpdateAISpecialSkill()
    {
        if (GetType() == typeof(CarAI) && target != null && gun.specialSkill.isCanUse()
            && aiController.carProps.listRadarTarget.Contains(target))
        {
            aiController.FireSpecialGun();
        }
    }

    void FixedUpdate()
    {
        if (aiController.carProps.IsDie || aiController.isStunned)
        {
            return;
        }

        Vector3 destination;
        bool isChasing = target != null;
        if (isChasing)
        {
            destination = target.position;
        }
        else if (waypointsContainer != null && waypointsContainer.childCount > 0)
        {
            if (currentWaypoint < 0 || currentWaypoint >= waypointsContainer.childCount)
            {
                currentWaypoint = 0;
            }
            destination = waypointsContainer.GetChild(currentWaypoint).position;
            if (Vector3.Distance(trans.position, destination) <= waypointReachedDistance)
            {
                currentWaypoint = (currentWaypoint + 1) % waypointsContainer.childCount;
                destination = waypointsContainer.GetChild(currentWaypoint).position;
            }
        }
        else
        {
            return;
        }

        Vector3 localDirection = trans.InverseTransformDirection(destination - trans.position);
        localDirection.y = 0;
        float angle = Vector3.Angle(Vector3.forward, localDirection) * Mathf.Sign(localDirection.x);
        float steer = Mathf.Clamp(angle / fullSteerAngle, -1f, 1f);
        float throttle = (isChasing && localDirection.magnitude <= stopDistance) ? 0f : 1f;

        carController.MoveFixedUpdate(throttle);
        if (canDrift && throttle > 0f && Mathf.Abs(angle) >= driftAngle && carController.FrontLeftWheelCollider.isGrounded)
        {
            Vector3 angularVelocity = carController.rigid.angularVelocity;
            carController.rigid.angularVelocity = new Vector3(angularVelocity.x, 4f * Mathf.Sign(angle), angularVelocity.z);
            carController.WheelAlign();
            carController.DriftSound(0);
        }
        else
        {
            carController.Move(steer, throttle);
        }
    }

    /// <summary>
    /// The radar found a car. Only the player is chased; force (the player has just hit this car)
    /// makes it the target even when the car already chases another one.
    /// </summary>
    public void DetectedTarget(Transform t)
    {
        DetectedTarget(t, false);
    }

    public void DetectedTarget(Transform t, bool force)
    {
        if (t == null || !t.CompareTag("Player") || !IsAlive(t))
        {
            return;
        }
        if (target == null || force)
        {
            target = t;
        }
    }

    /// <summary>
    /// The car left the radar: stop chasing it and go back to the waypoints.
    /// </summary>
    public void ExitTarget(Transform t)
    {
        if (target == t)
        {
            target = null;
        }
    }

    private bool IsAlive(Transform t)
    {
        CarProperties props = t.GetComponent<CarProperties>();
        return props != null && !props.IsDie;
    }
}
