/// <summary>
/// Lists the kinds of upgrade a car chip can grant: a None default, then HP, damage reduction, and
/// bonuses to weapon damage, skill stacks and effect durations.
/// </summary>
public enum ChipAttribute
{
    None,
    MaxHP,
    ReduceMachineDamage,
    ReducePowerDamage,
    ReduceBadEffect,
    AddHomingDamage,
    AddMachineDamage,
    AddGrenadeDamage,
    AddPowerSpeed,
    AddStackSpecialSkill,
    AddDamageSpecialSkill,
    AddCooldownTimeSpecialSkill,
    AddAOEShockWave,
    AddFlamethrowerDuration,
    AddSpeedSpiderMine,
    AddBusMissileDamage,
    AddTeslaStunDuration,
    AddInvisibleDuration,
    AddGuiltyDuration,
    AddFreezeIceSphereDuration,
    AddHPAbsorb,
    AddDeathRayDuration
}
