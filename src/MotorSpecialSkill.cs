/*
 * Laser-beam special skill. InitSpecialSkill sets the beam's damage and lifetime, scales damage
 * for AI owners and records the result as the base damage. It also detaches the beam and destroys
 * it when the owner dies. OnUse starts FireLaser, which plays the sound, applies critical and buff
 * multipliers, optionally shows a charge effect and then fires. Offline it fires directly; online
 * the local player sends a command. ActiveLaserBeam places and fires the beam from a given
 * position and rotation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;

public class MotorSpecialSkill : BaseSpecialSkill
{
	public float extraDuration { get; set; }
	[SerializeField] private GameObject chargeFx;
	[SerializeField] private float	timeCharge;
	[SerializeField] private LaserBeam bullet;
	AudioClip voice;
	short originLaserDamage;
	float extraBuffItem;

	public override void InitSpecialSkill(SpecialSkillProperties? props)
	{
		base.InitSpecialSkill (props);

		if (props != null) 
		{
			originLaserDamage = props.Value.kineticDamage;

			bullet.kineticDamage 	= originLaserDamage;
			// Lifetime is scaled by the extra duration. For example, 2 seconds with extraDuration
			// 0.5 gives 3.
			bullet.timeDestroy 		= props.Value.timeDestroy * (1 + extraDuration);
		}
		if (transform.root.GetComponent<AIController> () != null) {
			bullet.kineticDamage = (short)(bullet.kineticDamage * transform.root.GetComponent<AIController> ().damagePercent);
		}
		// The base is captured after AI scaling, so buffs and critical hits multiply the scaled
		// value.
		originLaserDamage = bullet.kineticDamage;
		// Once detached, the beam no longer follows the car's transform, so it is destroyed
		// separately when the owner dies.
		bullet.transform.SetParent (null);
		rootCarEvent.OnDieEvent += () => { 
			if(bullet != null)
			{
				Destroy(bullet.gameObject);
			}
		};
	}
	public override void BuffDamageSpecialSkill(float _buffPercent)
	{
		base.BuffDamageSpecialSkill (_buffPercent);
		extraBuffItem = _buffPercent;
		bullet.kineticDamage = (short)(originLaserDamage + originLaserDamage * _buffPercent);
	}
	public override void Start ()
	{
		base.Start ();
		activeSound = Resources.Load<AudioClip> ("Audio/CarSFX/Motor/" + activeSoundName);
	}

	public override bool OnUse (Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
	{
		if(base.OnUse(position, dir, target, listIgnoreCols))
		{
			StartCoroutine(FireLaser(position, dir, target, listIgnoreCols, isCriticalDamage));
			return true;
		}

		return false;
	}

	IEnumerator FireLaser (Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
	{
		CustomMusicController.instance.Play3DSFX (activeSound, transform.position);
		bullet.OwnerId = ownerId;
		var _criDmg = isCriticalDamage ? bullet.CriticalDamage : 0;
		// Critical and buff bonuses add together. A base of 100 with a 0.5 critical bonus and a
		// 0.2 buff gives 170.
		bullet.kineticDamage = (short)(originLaserDamage * (1 + _criDmg + extraBuffItem));
		if(listIgnoreCols != null)
		{
			bullet.GetComponent<Collider>().enabled = true;
			for(int i = 0; i < listIgnoreCols.Count; i++)
			{
				// Disabled or inactive colliders are skipped.
				if(!listIgnoreCols[i].enabled || !listIgnoreCols[i].gameObject.activeSelf) continue;
				Physics.IgnoreCollision(bullet.GetComponent<Collider>(), listIgnoreCols[i]);
			}
		}

		if(chargeFx != null)
		{
			// The beam is hidden while the charge effect plays for timeCharge seconds.
			bullet.gameObject.SetActive(false);
			chargeFx.SetActive(true);
			yield return new WaitForSeconds(timeCharge);
			chargeFx.SetActive(false);
		}

		if(controller != null)
		{
			bullet.transform.position = trans.position;
			// Only the car's yaw is used, so the beam stays level.
			bullet.transform.rotation = Quaternion.Euler(0, rootTrans.rotation.eulerAngles.y, 0);
			bullet.gameObject.SetActive(true);
			bullet.ActiveLaser();
		}
		else if(pNet != null)
		{
			if(pNet.isLocalPlayer)
			{
				pNet.GetComponent<PlayerSkillCommands>().CallCmdFireLaserBeam();
			}
		}

		yield return null;
	}

	public void ActiveLaserBeam(Vector3 pos, Vector3 rot)
	{
		if(bullet != null)
		{
			// A dead networked owner does not fire.
			if (pNet != null && pNet.carProps.IsDie) {
				return;
			}

			bullet.transform.position = pos;
			bullet.transform.rotation = Quaternion.Euler(rot);
			bullet.gameObject.SetActive(true);
			bullet.ActiveLaser();
		}
		else
		{
			Debug.LogError("Laser reference null or inactive???");
		}
	}
}
