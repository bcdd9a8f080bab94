/*
 * Gives the car's bullets a burning-damage bonus rate. Apply sets it on every main gun that exists
 * then, and the gunner's weapon-added event sets it on each weapon added afterwards.
 */
using UnityEngine;

public class FerrariPassiveSkill : BaseSkill
{
	[SerializeField]
	[Tooltip("Increase damage rate value if attacking cars which have burning effect")]
	private float extraDamageRate = 0.15f;

	public FerrariPassiveSkill()
        : base()
    {
    }

    public override void Apply()
    {
        base.Apply();
    	skillTarget = SkillTargeting.Self;

    	if(carProps != null)
    	{
    		for (int i = 0; i < carProps.gunner.mainGuns.Count; i++)
    		{
    			carProps.gunner.mainGuns[i].bullet.rateBurningDamage = extraDamageRate;
    		}
    		
    		// The subscription covers weapons picked up after Apply; guns already held were set by
    		// the loop above.
    		carProps.gunner.OnAddedWeaponItem += HandleOnAddedWeaponItem;
    	}
    }

    private void HandleOnAddedWeaponItem( BaseGun gun )
    {
    	gun.bullet.rateBurningDamage = extraDamageRate;
    }
}
