// Stand-in for the asset-store car controller RCCCarControllerV2 (not available here): it holds
// the tuning values, wheel colliders and wheel models that the game sets and reads, and its
// object's Rigidbody (rigid, added when missing). There is no vehicle physics: Move and
// MoveFixedUpdate keep the last inputs, WheelAlign and DriftSound do nothing.
using UnityEngine;

public class RCCCarControllerV2 : MonoBehaviour
{
	public WheelCollider FrontLeftWheelCollider;
	public WheelCollider FrontRightWheelCollider;
	public AudioSource skidSound;

	// The wheel models (each a mesh; Awake gives a MeshRenderer to one that has none).
	public Transform FrontLeftWheelTransform;
	public Transform FrontRightWheelTransform;
	public Transform RearLeftWheelTransform;
	public Transform RearRightWheelTransform;
	public Transform[] ExtraRearWheelsTransform;
	public Transform[] ExtraRotateTransformByWheel;

	public float maxspeed;
	public float originSpeed;
	public float speed;
	public float steerAngle;
	public float highspeedsteerAngle;
	public float highspeedsteerAngleAtspeed;
	public float engineTorque;
	public float antiRoll;

	// Last inputs given to Move / MoveFixedUpdate.
	public float steerInput;
	public float gasInput;

	private Rigidbody m_Rigid;

	public Rigidbody rigid
	{
		get
		{
			if (m_Rigid == null) m_Rigid = GetComponent<Rigidbody>();
			if (m_Rigid == null) m_Rigid = gameObject.AddComponent<Rigidbody>();
			return m_Rigid;
		}
	}

	void Awake()
	{
		Transform[] wheels = { FrontLeftWheelTransform, FrontRightWheelTransform, RearLeftWheelTransform, RearRightWheelTransform };
		foreach (Transform w in wheels)
			if (w != null && w.GetComponent<MeshRenderer>() == null) w.gameObject.AddComponent<MeshRenderer>();
	}

	public void Move(float steering, float accel)
	{
		steerInput = steering;
		gasInput = accel;
	}

	public void MoveFixedUpdate(float v)
	{
		gasInput = v;
	}

	public void WheelAlign() { }

	public void DriftSound(int i) { }
}
