using UnityEngine;

/// <summary>
/// Support skill Nitro (Ability/SupportSkill): for duration seconds the car may go speedBoost faster
/// than its top speed, with the speed-boost particles on (CarProperties.IsUsingNitro); then its top
/// speed comes back.
/// </summary>
public class Nitro : BaseSkill
{
    [Tooltip("Share of the top speed added while the nitro burns")]
    public float speedBoost = 0.5f;

    public override void DoActiveSupportSkill()
    {
        base.DoActiveSupportSkill();
        SetNitro(true);
    }

    protected override void EndSupportSkill()
    {
        base.EndSupportSkill();
        SetNitro(false);
    }

    private void SetNitro(bool isOn)
    {
        carProps.IsUsingNitro = isOn;
        carProps.particleSpeed.SetActive(isOn);
        RCCCarControllerV2 car = caster.GetComponent<RCCCarControllerV2>();
        car.maxspeed = isOn ? car.originSpeed * (1f + speedBoost) : car.originSpeed;
    }
}
