/*
 * Turns the shared steering and throttle values from MainUI into car motion. Both Update and
 * FixedUpdate read them, and autoMove forces full throttle. Update spins the car during a jump and
 * turns it in place when it is nearly stopped. FixedUpdate drives the physics controller, switches
 * to a drift when braking while steering, and otherwise slows the car on light braking.
 */
using UnityEngine;

[RequireComponent(typeof (RCCCarControllerV2))]
public class CarUserControl : MonoBehaviour
{
	private RCCCarControllerV2 m_Car; // the car controller we want to use
	private Transform trans;
	private BaseController controller;

	//Skill
	//Jump bool
	private bool isJumping;
	/// <summary>
	/// Setting true restarts a 2-second timer that Update counts down and then clears the flag.
	/// </summary>
	public bool IsJumping 
	{
		get { return isJumping; }
		set { 
			isJumping = value;
			if (isJumping) {
				timeSinceJump = 2f;
			}
		}
	}

	//Nitro bool
	private bool isUsingNitro;
	public bool IsUsingNitro
	{
		get { return isUsingNitro; }
		set { isUsingNitro = value; }
	}
    //Timer Jump
    private float timeSinceJump;

	private void Awake()
	{
		// get the car controller
		m_Car = GetComponent<RCCCarControllerV2>();
		controller = GetComponent<BaseController>();
        trans = transform;
	}
	
	private void Update()
	{
		float h = 0;
        float v = 0;

        //Lấy input từ Joystick
        if (MainUI.Instance.joystick != null && MainUI.Instance.joystick.gameObject.activeSelf)
        {
            h = MainUI.h;
            v = MainUI.v;
        }
        else
        {
            h = MainUI.h;
            v = MainUI.v;
        }

        if (MainUI.Instance.autoMove == true) v = 1;

        //Jump action
        if (isJumping && h != 0)
        {
            // While jumping, steering sets the yaw rate directly to 3·h and keeps the x and z
            // spin.
            m_Car.rigid.angularVelocity = new Vector3(m_Car.rigid.angularVelocity.x, 3 * h, m_Car.rigid.angularVelocity.z);
        }
        //Xoay khi quay đầu
        else if (h != 0 && v == 0)
        {
            // Turns in place at 60·h degrees per second, so h=0.5 gives 30°/s, only below speed 3
            // and when upright.
            if (m_Car.rigid.velocity.magnitude <= 3 && !isFlipped())
                transform.RotateAround(trans.position, Vector3.up, 60 * Time.deltaTime * h);
        }

        //Update timer Jump
        if (isJumping)
        {
            timeSinceJump -= Time.deltaTime;
            if (timeSinceJump <= 0) isJumping = false;
        }
	}

	private void FixedUpdate()
	{
        float h = 0;
        float v = 0;

        //Lấy input từ Joystick
        if (MainUI.Instance.joystick != null && MainUI.Instance.joystick.gameObject.activeSelf)
        {
            h = MainUI.h;
            v = MainUI.v;
        }
        else
        {
            h = MainUI.h;
            v = MainUI.v;
        }

        if (MainUI.Instance.autoMove == true) v = 1;

        //FootBreak them slowdown
        m_Car.MoveFixedUpdate (v);

		// Only reverse input counts as brake: v=-0.6 gives 0.6, and v=0.4 gives 0.
		float footBreak = -1 * Mathf.Clamp(v, -1, 0);

		bool isDrifting = getDriftStatus(h, footBreak);

		if (!isDrifting) {
			m_Car.Move (h, v);

			//Break stopForce when light-break
			bool carMovingBackward = trans.InverseTransformDirection (m_Car.rigid.velocity).z < 0;
			// Applies only when moving forward with both front wheels grounded, and cuts velocity
			// 7.5% toward zero each fixed step.
			if (v != 0 && footBreak > 0 && !carMovingBackward && m_Car.FrontLeftWheelCollider.isGrounded && m_Car.FrontRightWheelCollider.isGrounded) {
				m_Car.rigid.velocity = Vector3.Lerp (m_Car.rigid.velocity, new Vector3 (0, 0, 0), 0.075f);
			}
		}
	}

	private bool getDriftStatus(float steering, float footbrake) {
		Vector3 correctedVelocity = m_Car.rigid.velocity;
		// This runs every fixed step, drifting or not.
		m_Car.speed *= 0.95f;

		Vector3 localVelocity = trans.InverseTransformDirection (correctedVelocity);
		// Drift needs local forward velocity above -7.5, braking, steering and a grounded
		// front-left wheel. The yaw rate becomes 4·steering.
		if (localVelocity.z > -7.5f && footbrake > 0 && steering != 0 && m_Car.FrontLeftWheelCollider.isGrounded) {

			m_Car.rigid.angularVelocity = new Vector3 (m_Car.rigid.angularVelocity.x, 4f * steering, m_Car.rigid.angularVelocity.z);	

			m_Car.WheelAlign (); //Quay bánh xe khi drift

			if (controller.GetCurrentHP > 0)
			{
				m_Car.DriftSound(0);
			}

			return true;
		}

		if (m_Car.skidSound != null) //Decrease Drift sound
		{
			// Fades the skid sound by 1.5 volume per second while not drifting.
			m_Car.skidSound.volume -= Time.deltaTime * 1.5f;
		}

		return false;
	}

	public bool isFlipped()
	{
		// Flipped means roll or pitch strictly between 60 and 300 degrees. A roll of 90 is
		// flipped, while 350 (a tilt of -10) is not.
		if (trans.eulerAngles.z < 300 && trans.eulerAngles.z > 60 || trans.eulerAngles.x < 300 && trans.eulerAngles.x > 60)
			return true;

		return false;
	}
}
