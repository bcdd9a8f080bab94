/*
 * Gives a car a jump-and-slam special skill. Using it launches the car upward and forces it back
 * down after half a second. When the front-left wheel touches ground, it spawns a pooled impact
 * effect, plays the slam sound and damages cars around it. InitSpecialSkill and
 * BuffDamageSpecialSkill set the damage, force, radius and buff values that the coroutine reads
 * when the slam lands. Start must run first so the owning car object and its COM child are found.
 * Offline cars are hit through their controllers, and networked players through a server command.
 */
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

public class BigFootSpecialSkill : BaseSpecialSkill
{
	private Transform _com;

	private float extraBuffItem;

	[SerializeField]
	private float jumpForce = 2.5f;

	[SerializeField]
	private float radiusImpact = 5f;

	[SerializeField]
	private int forceImpact = 2500;

	[SerializeField]
	private short damageImpact = 100;

    [SerializeField]
	private AudioClip slamSound;

	/// <summary>
	/// Fixed buffer for the sphere cast, so at most six cars are hit per slam; entries past the
	/// returned count are left over from earlier casts and are not read.
	/// </summary>
	private RaycastHit[] hit = new RaycastHit[6];

	private AudioClip voice;

	public float RadiusImpact
	{
		get
		{
			return radiusImpact;
		}
	}

    private GameObject playerObj;

	public float extraRangeAOEPercent { get; set; }

	public override void InitSpecialSkill(SpecialSkillProperties? props)
	{
		base.InitSpecialSkill(props);
		if (props.HasValue)
		{
			damageImpact = props.Value.explosiveDamage;
			forceImpact = props.Value.powerImpact;
			radiusImpact = props.Value.radiusImpact;
		}
		// AI-owned skills scale impact damage by the AI damage percent, e.g. 100 at 0.8 becomes
		// 80; this runs after the props, so it scales the configured value.
		if (transform.root.GetComponent<AIController>() != null)
		{
			damageImpact = (short)((float)damageImpact * transform.root.GetComponent<AIController>().damagePercent);
		}
	}

	public override void BuffDamageSpecialSkill(float _buffPercent)
	{
		base.BuffDamageSpecialSkill(_buffPercent);
		extraBuffItem = _buffPercent;
	}

	public override void Start()
	{
		base.Start();

        // The owner object comes from whichever controller the root has; the slam coroutine needs
        // playerObj and _com to be set by this step.
        if (transform.root.GetComponent<BaseController>() != null)
        {
            playerObj = trans.root.GetComponent<BaseController>().gameObject;
        }
        else
        {
            if (transform.root.GetComponent<PlayerControllerNetwork>() != null)
            {
                playerObj = trans.root.GetComponent<PlayerControllerNetwork>().gameObject;
            }
        }
		

        if (playerObj != null)
        {
            _com = playerObj.transform.FindChild("COM");
        }

        activeSound = Resources.Load<AudioClip>("Audio/CarSFX/Bigfoot/" + activeSoundName);

        hitSound = Resources.Load<AudioClip>("Audio/CarSFX/Bigfoot/" + hitSoundName);
	}

	public override bool OnUse(Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
	{
		// The skill only starts while both front wheels are grounded, so it cannot be triggered
		// mid-air.
		if (rootCarController != null && (!rootCarController.FrontLeftWheelCollider.isGrounded || !rootCarController.FrontRightWheelCollider.isGrounded))
		{
			return false;
		}
		if (base.OnUse(position, dir, target, listIgnoreCols, isCriticalDamage))
		{
			StartCoroutine(ActiveSkill_Coroutine());
			return true;
		}
		return false;
	}

	private IEnumerator ActiveSkill_Coroutine()
	{
		// Launch speed for a peak height of jumpForce*2, from v^2 = 2gh: with gravity -9.81 and
		// jumpForce 2.5, sqrt(2*9.81*5) is about 9.9.
		float jumpSpeed = Mathf.Sqrt(-2f * Physics.gravity.y * jumpForce * 2f);
		// audio

        if (playerObj.GetComponent<AudioSource>() != null)
        {
            playerObj.GetComponent<AudioSource>().mute = CustomMusicController.MuteSFX;
            if (activeSound != null)
            {
                playerObj.GetComponent<AudioSource>().PlayOneShot(activeSound);
            }
        }

		rootCarController.rigid.velocity += new Vector3(0f, jumpSpeed, 0f);
		// After this line the vertical speed is exactly jumpSpeed, while horizontal speed is
		// halved so the jump goes mostly straight up.
		rootCarController.rigid.velocity = new Vector3(rootCarController.rigid.velocity.x / 2f, jumpSpeed, rootCarController.rigid.velocity.z / 2f);
		yield return new WaitForSeconds(0.5f);
		// Levels the car to its yaw only, then drives it down with a large impulse along the
		// skill's down direction.
		rootCarController.transform.rotation = Quaternion.Euler(0f, rootCarController.transform.rotation.eulerAngles.y, 0f);
		rootCarController.rigid.AddForce(-base.transform.up * 2000f, ForceMode.Impulse);
		// Waits frame by frame until the front-left wheel lands, so the hit is resolved at
		// touchdown rather than at a fixed time.
		while (!rootCarController.FrontLeftWheelCollider.isGrounded)
		{
			yield return null;
		}
		Transform tsFx = PoolManager.Pools[DefinedPoolName.PROJECTILES].Spawn(projectileName);
		if (tsFx != null)
		{
			Vector3 posFx = new Vector3(_com.position.x, rootCarController.FrontLeftWheelCollider.transform.position.y, _com.position.z);
			tsFx.position = posFx;
		}

        if (playerObj.GetComponent<AudioSource>() != null)
        {
            playerObj.GetComponent<AudioSource>().mute = CustomMusicController.MuteSFX;
            if (hitSound != null)
            {
                playerObj.GetComponent<AudioSource>().PlayOneShot(hitSound);
            }

        }

		// get list components of enemies/players
		short damage = (short)((float)damageImpact + (float)damageImpact * extraBuffItem);
		// Buff and range bonuses are fractions: damage 100 with buff 0.2 gives 120, and radius 5
		// with range bonus 0.5 gives 7.5; the force calls below pass radiusImpact, not this scaled
		// radius.
		float _rad = radiusImpact + radiusImpact * extraRangeAOEPercent;
		int count = Physics.SphereCastNonAlloc(base.transform.position, _rad, base.transform.up, hit, 100f, 1 << GameLayer.CarCollision);
		for (int i = 0; i < count; i++)
		{
			if (hit[i].transform == null)
			{
				continue;
			}
			RaycastHit hitInfo = hit[i];
            if (hitInfo.transform.GetComponent<BaseController>() != null)
			{
				if (hitInfo.transform.CompareTag("Enemy"))
				{
                    // Comparing controller ids skips the caster's own car.
                    if (hitInfo.transform.GetComponent<BaseController>().id != playerObj.GetComponent<BaseController>().id)
					{
						hitInfo.transform.GetComponent<AIController>().OnTakeForceImpact(damage, forceImpact, radiusImpact, 1f, ownerId);
					}
				}
                else if (hitInfo.transform.CompareTag("Player") && hitInfo.transform.GetComponent<BaseController>().id != playerObj.GetComponent<BaseController>().id)
				{
                    hitInfo.transform.GetComponent<PlayerController>().OnTakeForceImpact(damage, forceImpact, radiusImpact, 1f, ownerId);
				}
			}
			else
			{
				PlayerControllerNetwork _pNet = hitInfo.transform.GetComponent<PlayerControllerNetwork>();
				// Only the hit player's local instance issues the command, and the caster's own id
				// is excluded.
				if (_pNet != null && _pNet.isLocalPlayer && ownerId != _pNet.unetId)
				{
					// Allied casts still send the force command but with damage set to zero; other
					// casts first record the caster as the last hitter.
					if (!isAllySpecialSkill())
					{
						_pNet.LastHitNetId = ownerId;
					}
					else
					{
						damage = 0;
					}
					_pNet.CallCmdTakeForceImpact(damage, forceImpact, radiusImpact, ownerId);
				}
			}
		}
	}
}
