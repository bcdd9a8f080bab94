/*
 * Lets this car infect a target with a virus status effect. InitSpecialSkill loads one VirusEffect
 * template. When properties are given, it copies their kinetic damage and effect duration into
 * that template. OnUse checks line of sight to the target's centre and lets the base class decide
 * whether the use succeeds. On success it clones the template onto the target and plays the active
 * sound at the target's position.
 */
using UnityEngine;
using System.Collections.Generic;

public class AmbulanceSpecialSkill : BaseSpecialSkill
{
	private VirusEffect virusEffect;
	private AudioClip voice;

	public AmbulanceSpecialSkill()
        : base()
    {
    }

    public override void InitSpecialSkill(SpecialSkillProperties? props)
    {
    	base.InitSpecialSkill(props);

    	// The loaded prefab is kept as a template that OnUse clones on each successful use, so
    	// each target gets its own copy.
    	virusEffect = Instantiate(Resources.Load("Ability/StatusEffect/Virus")) as VirusEffect;
    	virusEffect.ownerID = ownerId;
    	
    	// Without properties, the template keeps the damage and duration saved in the prefab.
    	if(props.HasValue)
    	{
	    	virusEffect.totalDamageVirus = props.Value.kineticDamage;
	    	virusEffect.duration = props.Value.durationEffect;
    	}
    }

    public override void Start()
    {
    	base.Start();
    	activeSound = Resources.Load<AudioClip>("Audio/CarSFX/Ambulance/" + activeSoundName);
    }

    public override void OnUpdate ()
    {
        base.OnUpdate();
    }

	public override bool OnUse (Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
	{
		if(target == null)
		{
			return false;
		}

		RaycastHit hit = new RaycastHit();
		// Only the car collision and map layers are tested; if nothing is hit, the use goes ahead.
		if(Physics.Linecast(transform.position, target.GetComponent<CarProperties>().com.position, out hit, (1 << GameLayer.CarCollision) | (1 << GameLayer.Map)))
		{
			// A hit on anything without CarProperties, such as map geometry, blocks the use. So
			// does an ally in the way when this car is the player. Any other car in the path does
			// not block it.
			if(hit.transform.GetComponent<CarProperties>() == null || (transform.CompareTag("Player") && hit.transform.CompareTag("Ally")))
			{
				return false;
			}
		}

		// The base class decides whether the skill can fire now; the effect and sound are applied
		// only when it returns true.
		if(base.OnUse(position, dir, target, listIgnoreCols, isCriticalDamage))
		{
			if(target != null)
			{
                VirusEffect modelEffect = Instantiate(virusEffect);
				target.GetComponent<CarProperties>().statusEffectManager.AddEffect(modelEffect, target.gameObject);
                CustomMusicController.instance.Play3DSFX(activeSound, target.position, 0f, false, CustomMusicController.VOLUME_SFX);
            }
			else
            {
				return false;
            }

			return true;
		}

		return false;
	}
}
