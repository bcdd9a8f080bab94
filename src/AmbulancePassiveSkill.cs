using UnityEngine;

/// <summary>
/// Ambulance passive: the car's missiles heal it by a share of the damage they deal to enemies
/// (hpAbsorb; chips raise it) and heal the allies they hit by a share of their damage (healHpPercent).
/// The healing itself is done where the damage is taken (AIController, PlayerControllerNetwork,
/// VirusEffect), which read these values.
/// </summary>
public class AmbulancePassiveSkill : BaseSkill
{
    [Tooltip("Share of the damage dealt by the car's missiles that heals the car")]
    public float hpAbsorb = 0.1f;

    [Tooltip("Share of a missile's damage that heals the ally it hits")]
    public float healHpPercent = 0.5f;

    public AmbulancePassiveSkill()
        : base()
    {
    }

    public override void Apply()
    {
        base.Apply();
        skillTarget = SkillTargeting.Self;
    }
}
