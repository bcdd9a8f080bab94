using UnityEngine;

// Use to convert value from inspector to code
public enum Effects {
	StunTesla = 1,
	Flamethrower,
	LastBreath,
	SpiderLord,
	NapalmBurning,
	SpiderBurning,
	Guilty,
	Disable,
	NapalmBomb,
	RepairSkill,
	Invisible,
	JammingSkill,
	ShieldSkill,
	NitroSkill
}
