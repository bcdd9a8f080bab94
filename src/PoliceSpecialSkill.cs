/*
 * Police special skill that applies a GuiltyEffect to a target car. InitSpecialSkill loads one
 * GuiltyEffect instance, extends its duration from the props and records that as the base
 * duration. OnUse needs a target with a clear line of sight. It then adds the effect with a scaled
 * duration, turns on the police light, sound and a repeating laser particle, and schedules
 * InvokeEndSkill to turn them off after that duration.
 */
using UnityEngine;
using System.Collections;

public class PoliceSpecialSkill : BaseSpecialSkill
{
	public float extraDuration { get; set; }
	float extraBuffItem = 0f;
	[SerializeField] private GameObject	lightPolice;
	GameObject laserFx;
	GuiltyEffect guiltyEffect;
	AudioClip voice;

	float originDurationFx;

	public override void InitSpecialSkill(SpecialSkillProperties? props)
	{
		base.InitSpecialSkill (props);

		guiltyEffect = Instantiate(Resources.Load("Ability/StatusEffect/Guilty")) as GuiltyEffect;
		guiltyEffect.ownerID = ownerId;
		if(props != null) guiltyEffect.duration += props.Value.durationEffect;

		// Base duration that extraDuration scales on each use.
		originDurationFx = guiltyEffect.duration;
	}

	public override void BuffDamageSpecialSkill (float _buffPercent)
	{
		base.BuffDamageSpecialSkill (_buffPercent);
		extraBuffItem = _buffPercent;
	}
		
	public override void Start ()
	{
		base.Start ();
		audioSource.clip = Resources.Load<AudioClip> ("Audio/CarSFX/Police/" + activeSoundName);
	}
		
	public override void OnUpdate ()
	{
		base.OnUpdate ();
	}

	public override bool OnUse (Vector3 position, Quaternion dir, Transform target, System.Collections.Generic.List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
	{
		if (target == null) {
			return false;
		}

		RaycastHit hit = new RaycastHit ();

		// Line check against car-collision and map layers, from this car to the target's centre of
		// mass.
		if (Physics.Linecast (trans.position, target.GetComponent<CarProperties> ().com.position, out hit, (1 << GameLayer.CarCollision) | (1 << GameLayer.Map))) {
			var _carProperties = hit.transform.GetComponent<CarProperties> ();
			// The skill fails if the first hit has no CarProperties, such as map geometry, or if
			// the player's line hits an ally. When nothing is hit, the check passes.
			if (_carProperties == null || trans.CompareTag ("Player") && hit.transform.CompareTag ("Ally")) {
				return false;
			}
		}

		if(base.OnUse(position, dir, target, listIgnoreCols, isCriticalDamage))
		{
			if(target != null)
			{
				// Duration scaling: a base of 4 with extraDuration 0.25 gives 5 seconds, which is
				// used for both the effect and the visuals.
				var _duration = originDurationFx * (1 + extraDuration);
				guiltyEffect.extraBuffItem = extraBuffItem;
				guiltyEffect.duration = _duration;
				// The same GuiltyEffect instance is passed on every use, after its fields are
				// updated.
				target.GetComponent<CarProperties>().statusEffectManager.AddEffect(guiltyEffect, target.gameObject);

				lightPolice.SetActive(true);

				if(laserFx == null)
				{
					// Created once and reused on later uses.
					laserFx = Instantiate(Resources.Load("Prefabs/Effects/Police_laser_cast")) as GameObject;
				}
				if(audioSource.clip != null)
				{
					audioSource.mute = CustomMusicController.MuteSFX;
					audioSource.volume = CustomMusicController.VOLUME_SFX;
					audioSource.Play();
				}
				// Started by name so that InvokeEndSkill can stop it by name.
				StartCoroutine("GuiltyEffect_Coroutine");
				Invoke("InvokeEndSkill", _duration);
			}
			else
			{
				return false;
			}

			return true;
		}

		return false;
	}

	IEnumerator GuiltyEffect_Coroutine()
	{
		laserFx.gameObject.SetActive(true);
		WaitForSeconds delay = new WaitForSeconds(0.5f);
		// Runs until stopped, replaying the particle at the car's position every half second.
		while(true)
		{
			laserFx.transform.position = trans.position;
			laserFx.GetComponent<ParticleSystem>().Play();
			yield return delay;
		}
	}

	void InvokeEndSkill()
	{
		StopCoroutine("GuiltyEffect_Coroutine");
		lightPolice.SetActive(false);
		laserFx.GetComponent<ParticleSystem>().Stop();
		laserFx.gameObject.SetActive(false);
		if(audioSource.clip != null)
		{
			audioSource.Stop();
		}
	}
}
