/*
 * Drives one networked car through its RCCCarControllerV2. For the local player, Update applies
 * turning on the spot and jump spin from MainUI input. FixedUpdate then feeds that input to the
 * car controller, predicts the pose one physics step ahead, and each send interval sends pose and
 * input either to the server through CmdSendSyncResult or, on the host, straight into syncResults.
 * Each change to syncResults reaches clients through RecieveResults. There it queues snapshots for
 * other players' cars, or makes a local car without authority take the server pose and replay its
 * stored inputs. Remote cars are driven in FixedUpdate by the newest queued input while being
 * eased toward its pose.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Networking;

[RequireComponent(typeof (RCCCarControllerV2))]
[NetworkSettings(channel = 1, sendInterval = 0.05f)]
public class CarUserControlNetwork : NetworkBehaviour {
    RCCCarControllerV2 m_Car; // the car controller we want to use
    private PlayerControllerNetwork player;
    private Transform trans;
    private Rigidbody rigid;
    /// <summary>
    /// Latest input of the local player; Update fills it through GetInputs and FixedUpdate consumes
    /// it, stamping it with Time.time.
    /// </summary>
    private Inputs _inputs = new Inputs();
    /// <summary>
    /// Input history replayed in RecieveResults; the search there stops at the first entry newer
    /// than the server's snapshot, so entries are expected in ascending timestamp order.
    /// </summary>
    public List<Inputs> _inputsList = new List<Inputs>();

    /// <summary>
    /// Replicated snapshot; on clients each change runs RecieveResults, which unpacks it into a
    /// Results.
    /// </summary>
    [SyncVar(hook = "RecieveResults")]
    public SyncResults syncResults;
    /// <summary>
    /// Current pose: the predicted next pose on the local car, the target pose on a remote copy.
    /// </summary>
    public Results _results = new Results();
    public List<Results> _resultsList = new List<Results>();
    /// <summary>
    /// Local car: seconds since the last send check passed. Remote copy: fraction of a send
    /// interval since the oldest snapshot was dropped.
    /// </summary>
    private float _dataStep;
    /// <summary>
    /// Sender timestamp of the newest accepted snapshot; equal or older ones are ignored.
    /// </summary>
    private float _lastTimeStamp;
    /// <summary>
    /// Send intervals per second, e.g. 20 for the 0.05 s interval set in NetworkSettings.
    /// </summary>
    private float _step;

    private bool isJumping;

    private float timeSinceJump;

    /// <summary>
    /// Seeds the pose that the first FixedUpdate compares against when deciding whether the car
    /// moved.
    /// </summary>
    public void SetStartPosition(Vector3 position)
	{
        _results.position = position;
	}

	public void SetStartRotation(Quaternion rotation)
	{
        _results.rotation = rotation;
	}
	
	/// <summary>
	/// Setting true starts a 2 s countdown that Update runs down before clearing the flag; setting
	/// false leaves the countdown as it is.
	/// </summary>
	public bool IsJumping{ 
		get{ 
			return isJumping; 
		} 
		set{
			isJumping = value;
			if (isJumping == true) {
				timeSinceJump = 2.0f;
			}
		}
	}

    private void Awake() {
        m_Car = GetComponent<RCCCarControllerV2>();
        rigid = GetComponent<Rigidbody>();
        player = GetComponent<PlayerControllerNetwork>();
    }

    // Use this for initialization
    private void Start() {
        trans = transform;
        if (isLocalPlayer) {
            // Only the owning client points the main camera's SmoothFollow at this car.
            Camera.main.GetComponent<SmoothFollow>().Target = trans;
        }
    }

    private void Update() {
        if (isLocalPlayer == true) {
            GetInputs(ref _inputs);
            // h and v are local copies, so the autoMove override below changes only the turning
            // checks here, not _inputs.
            float h = _inputs.sides;
            float v = _inputs.forward;

			if (ManualSingletonMono<MainUI>.Instance.autoMove == true) {
				v = 1;
			}

			// While jumping, steering sets the yaw rate to 3*h rad/s; otherwise steering with no
			// throttle turns the car on the spot at 60*h degrees per second, but only below speed
			// 3 and when not flipped.
			if (isJumping == true && h != 0f) {
				m_Car.rigid.angularVelocity = new Vector3 (m_Car.rigid.angularVelocity.x, 3.0f * h, m_Car.rigid.angularVelocity.z);
			} else if (h != 0 && v == 0f) {
				if (m_Car.rigid.velocity.magnitude <= 3f && isFlipped() == false) {
					trans.RotateAround (trans.position, Vector3.up, 60 * Time.deltaTime * h);
				}
			} 

			// At zero or below the countdown ends the jump.
			if (isJumping == true) {
				timeSinceJump -= Time.deltaTime;
				if (timeSinceJump <= 0f) {
					isJumping = false;
				}
			}		
        }
    }

    private void FixedUpdate() {
        if (isLocalPlayer == true) {
            _inputs.timeStamp = Time.time;

            Vector3 curPos = _results.position;
            Quaternion curRot = _results.rotation;

			// autoMove forces full throttle for both the controller and the values that get sent.
			if (ManualSingletonMono<MainUI>.Instance.autoMove == true) {
				_inputs.forward = 1;
			}

            m_Car.MoveFixedUpdate(_inputs.forward);
            // footBrake is the size of the reverse input: forward -0.6 gives 0.6, and any forward
            // of 0 or more gives 0.
            float footBrake = -1 * Mathf.Clamp (_inputs.forward, -1f, 0.0f);
            // isDrifting also scales m_Car.speed by 0.95 on every call; while it returns true the
            // normal Move and brake assist are skipped.
            bool isDrift = isDrifting(_inputs.sides, footBrake);
            if (isDrift == false) {
                m_Car.Move(_inputs.sides, _inputs.forward);

                Vector3 relativeVelocity = trans.InverseTransformDirection (m_Car.rigid.velocity);
                bool isMovingBackwards = relativeVelocity.z < 0f;
                // Braking while rolling forward with both front wheels grounded pulls velocity
                // 7.5% of the way to zero each physics step.
                if (footBrake > 0 && !isMovingBackwards && m_Car.FrontLeftWheelCollider.isGrounded && m_Car.FrontRightWheelCollider.isGrounded) {
                    m_Car.rigid.velocity = Vector3.Lerp (m_Car.rigid.velocity, Vector3.zero, .075f);
                }
            }

			// new movement part
			_results.position = (trans.position + rigid.velocity * Time.fixedDeltaTime );
			// Together with the line above, the pose becomes the position one physics step ahead
			// at current velocity plus the current rotation, and is compared below with the
			// previous pose.
			_results.rotation = rigid.rotation;

            if(hasAuthority) {
                // With fixedDeltaTime 0.02 and a 0.05 interval, the counter reads 0.02, 0.04 and
                // then 0.06 at the checks after a send, so every third physics step sends.
                if(_dataStep >= GetNetworkSendInterval()) {
                    // Nothing is sent when the predicted pose is exactly unchanged, e.g. a car at
                    // rest.
                    if(Vector3.Distance(_results.position, curPos) > 0f ||
                        Quaternion.Angle(_results.rotation, curRot) > 0f) {
                        _results.timeStamp = _inputs.timeStamp;

                        // Rotation is packed by DataCompression; inputs are scaled by 127 and
                        // truncated to sbyte, so 0.5 becomes 63 and decodes to about 0.496.
                        CompressedRotation compressedRotation = DataCompression.WriteCompressedRotation(_results.rotation);
                        // A pure client sends through the command, and the server then updates
                        // syncResults from it.
                        if(!isServer && NetworkClient.active) {
                            CmdSendSyncResult(_results.position, compressedRotation, _results.timeStamp, (sbyte)(_inputs.forward * 127), (sbyte)(_inputs.sides * 127));
                        }
                        else if(isServer) {
                            // The host drives its own car: it sets the results that the clients follow.
                            syncResults = new SyncResults { position = _results.position, compressedRotation = compressedRotation,
                                forward = (sbyte)(_inputs.forward * 127), sides = (sbyte)(_inputs.sides * 127), timeStamp = _results.timeStamp };
                        }
                    }
                    // The counter resets even when nothing was sent, so a car that starts moving
                    // after standing still can wait up to one interval for its first send.
                    _dataStep = 0f;
                }
                _dataStep += Time.fixedDeltaTime;
            }
        }
        else {
			// A remote copy does nothing until at least one snapshot is queued.
			if (_resultsList.Count >= 1) {
				_step = 1.0f / GetNetworkSendInterval ();

				// The newest snapshot sets the target, while the oldest is the one dropped below,
				// so the queue shrinks by one per interval.
				_results.rotation = _resultsList [_resultsList.Count - 1].rotation;
				_results.position = _resultsList [_resultsList.Count - 1].position;

				Results r = _resultsList [_resultsList.Count - 1];

				// Decodes the packed input back to -1..1; the clamp bounds -128, which would
				// otherwise give about -1.008.
				float forward = Mathf.Clamp (r.forward / 127f, -1.0f, 1.0f);
				float sides = Mathf.Clamp (_resultsList [_resultsList.Count - 1].sides / 127f, -1.0f, 1.0f);

				// Runs the owner's input through the controller with the same brake assist as the
				// local car, but without the drift check.
				m_Car.MoveFixedUpdate (forward);
				m_Car.Move (sides, forward);

				float footBrake = -1 * Mathf.Clamp (forward, -1f, 0.0f);
				Vector3 relativeVelocity = trans.InverseTransformDirection (m_Car.rigid.velocity);
				bool isMovingBackwards = relativeVelocity.z < 0f;
				if (footBrake > 0 && !isMovingBackwards && m_Car.FrontLeftWheelCollider.isGrounded && m_Car.FrontRightWheelCollider.isGrounded) {
					m_Car.rigid.velocity = Vector3.Lerp (m_Car.rigid.velocity, Vector3.zero, .075f);
				}

				// new movement part
				_results.position = (_results.position + rigid.velocity * Time.fixedDeltaTime);

				// With 20 intervals per second and 0.02 s steps this adds 0.4, so the oldest
				// snapshot drops on the third step (0.4, 0.8, 1.2).
				_dataStep += _step * Time.fixedDeltaTime;
				if (_dataStep >= 1f) {
					_dataStep = 0f;
					_resultsList.RemoveAt (0);
				} 

				// The rigidbody is eased toward the pose each physics step rather than set to it.
				UpdateRotation (_results.rotation);
				UpdatePosition (_results.position);
            }
        }
    }

    /// <summary>
    /// At game end it returns without writing, so the inputs keep their last values; otherwise
    /// steering comes from MainUI.h and throttle from MainUI.v.
    /// </summary>
    public virtual void GetInputs(ref Inputs inputs) {
		if (MainGameObserver.Instance.isEndGame == true) {
			return;
		}
        if (ManualSingletonMono<MainUI>.Instance.joystick != null && ManualSingletonMono<MainUI>.Instance.joystick.gameObject.activeSelf == true) {
            inputs.sides = MainUI.h;
            inputs.forward = MainUI.v;
        } else {
            inputs.sides = MainUI.h;
            inputs.forward = MainUI.v;
        }
    }

	public virtual void UpdatePosition(Vector3 newPosition) {
		// A gap of 30 or more snaps, 15 to 30 moves halfway, and less moves 10% per call; e.g. 20
		// units off moves 10, and 5 units off moves 0.5.
		if (Vector3.Distance (trans.position, newPosition) >= 30f) {
			rigid.position = newPosition;
		} else if (Vector3.Distance (trans.position, newPosition) >= 15f) {
			rigid.position = Vector3.Lerp (trans.position, newPosition, 0.5f);
		} else {
			rigid.position = Vector3.Lerp (trans.position, newPosition, .1f);
		}
	}

	public virtual void UpdateRotation(Quaternion newRotation) {
		// Each call turns 10% of the remaining angle.
		rigid.rotation = Quaternion.Slerp (trans.rotation, newRotation, .1f);
	}

    /// <summary>
    /// ClientCallback keeps this from running on a server that is not also a client.
    /// </summary>
    [ClientCallback]
    void RecieveResults(SyncResults syncResults) {
        if(!NetworkClient.active)
            return;

        Results newResults;
        newResults.position = syncResults.position;
        newResults.rotation = DataCompression.ReadCompressedRotation(syncResults.compressedRotation);
        newResults.forward = syncResults.forward;
        newResults.sides = syncResults.sides;
        newResults.timeStamp = syncResults.timeStamp;

        // Compares sender Time.time values, so duplicate or out-of-order snapshots are dropped.
        if(newResults.timeStamp <= _lastTimeStamp)
            return;
        _lastTimeStamp = newResults.timeStamp;

        // Another player's car: the snapshot is re-stamped with local Time.time and queued for
        // FixedUpdate.
        if (isLocalPlayer == false && hasAuthority == false)
        {

            newResults.timeStamp = Time.time;

            _resultsList.Add(newResults);
        }

        // Local car without authority: take the server pose, then replay the inputs it has not yet
        // reflected.
        if (isLocalPlayer == true && hasAuthority == false)
        {
            _results.rotation = newResults.rotation;
            _results.position = newResults.position;

            // Finds the first stored input strictly newer than the server snapshot.
            int inputIndex = -1;
            for(int i = 0; i < _inputsList.Count; i++) {
                Inputs input = _inputsList[i];
                if(input.timeStamp > newResults.timeStamp) {
                    inputIndex = i;
                    break;
                }
            }

            // With no newer input the server pose stands and the whole history is cleared.
            if(inputIndex == -1) {
                while(_inputsList.Count != 0)
                    _inputsList.RemoveAt(0);

                return;
            }

            // Each pending input goes through the controller in order, and the predicted pose is
            // recomputed after each one.
            for(int i = inputIndex; i < _inputsList.Count; i++) {
				m_Car.MoveFixedUpdate(_inputsList[i].forward);
				m_Car.Move(_inputsList[i].sides, _inputsList[i].forward);

				float footBrake = -1 * Mathf.Clamp (_inputsList[i].forward, -1f, 0.0f);
				Vector3 relativeVelocity = trans.InverseTransformDirection (m_Car.rigid.velocity);
				bool isMovingBackwards = relativeVelocity.z < 0f;
				if (footBrake > 0 && !isMovingBackwards && m_Car.FrontLeftWheelCollider.isGrounded && m_Car.FrontRightWheelCollider.isGrounded) {
					m_Car.rigid.velocity = Vector3.Lerp (m_Car.rigid.velocity, Vector3.zero, .075f);
				}

                _results.position = (trans.position + rigid.velocity * Time.fixedDeltaTime);
                _results.rotation = rigid.rotation;
            }

            // removeCount is the number of entries kept: with 5 inputs and inputIndex 2, the loop
            // drops the first 2 and keeps the 3 replayed ones.
            int removeCount = _inputsList.Count - inputIndex;
            while(_inputsList.Count > removeCount)
                _inputsList.RemoveAt(0);
        }
    }

    /// <summary>
    /// Runs on the server for the owning client: it sets the server copy's transform and pose from
    /// the sent values, and assigning syncResults then replicates them, inputs included, to
    /// clients.
    /// </summary>
    [Command]
	void CmdSendSyncResult(Vector3 _pos, CompressedRotation _compressedRotation, float _timeStamp, sbyte _forward, sbyte _sides)
	{
		trans.position = _pos;
		trans.rotation = DataCompression.ReadCompressedRotation(_compressedRotation);

		_results.position = _pos;
		_results.rotation = DataCompression.ReadCompressedRotation(_compressedRotation);
		_results.timeStamp = _timeStamp;

		SyncResults syncResults;
		syncResults.position = _pos;
		syncResults.compressedRotation = _compressedRotation;
		syncResults.forward = _forward;
		syncResults.sides = _sides;
		syncResults.timeStamp = _timeStamp;
		
		this.syncResults = syncResults;
	}


	// Check flipped

	private bool isFlipped(){
		// Euler angles run from 0 to 360, so a value between 60 and 300 means roll or pitch beyond
		// 60 degrees either way; z 90 counts as flipped, z 350 (that is -10) does not.
		if (trans.eulerAngles.z < 300 && trans.eulerAngles.z > 60 || trans.eulerAngles.x < 300 && trans.eulerAngles.x > 60) {
			return true;
		}
		return false;

	}

	// Slip like drifting, show skidtrail

	private bool isDrifting(float steering, float footbrake){
		// A drift needs a backward speed under 10, reverse input, steering and a grounded
		// front-left wheel; it then sets the yaw rate to 4*steering rad/s and plays the drift
		// sound for a living local car.
		Vector3 oldVelo = m_Car.rigid.velocity;
		m_Car.speed *= 0.95f;

		Vector3 relativeVelocity = trans.InverseTransformDirection (oldVelo);

		if (relativeVelocity.z > -10 && footbrake > 0 && steering != 0 && m_Car.FrontLeftWheelCollider.isGrounded) {
			m_Car.rigid.angularVelocity = new Vector3 (m_Car.rigid.angularVelocity.x, 4 * steering, m_Car.rigid.angularVelocity.z);
			m_Car.WheelAlign ();

            if (isLocalPlayer && !player.carProps.IsDie)
            {
                m_Car.DriftSound(0);
            }
            
            return true;
        } else {
			// Outside a drift the skid sound fades by 1.5 volume units per second.
			if (m_Car.skidSound != null) {
				m_Car.skidSound.volume -= Time.deltaTime * 1.5f;
			}
        }
        return false;
    }


    /// <summary>
    /// One input sample: axes from -1 to 1 plus the Time.time at which FixedUpdate used it.
    /// </summary>
    public struct Inputs
	{
		public float forward;
		public float sides;
		public float timeStamp;
	}

    /// <summary>
    /// Decoded pose plus the owner's packed axes, as queued for remote copies.
    /// </summary>
    public struct Results
	{
		public Quaternion rotation;
		public Vector3 position;
		public sbyte forward;
		public sbyte sides;
		public float timeStamp;
	}

	/// <summary>
	/// Wire form of a result: rotation stays compressed and axes stay packed as sbyte.
	/// </summary>
	public struct SyncResults
	{
        public Vector3 position;
        public CompressedRotation compressedRotation;
        public sbyte forward;
        public sbyte sides;
        public float timeStamp;
	}
}
