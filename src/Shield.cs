using UnityEngine;

/// <summary>
/// Support skill Shield (Ability/SupportSkill, configSupportSkill.classNameActive): raises the car's
/// guard for duration seconds, so that the hits wear the shield down before the HP; what is left of
/// it drops when the time is over. Online only the owner's client sets its guard (the guard's setter
/// shows the shield to the others).
/// </summary>
public class Shield : BaseSkill
{
    [Tooltip("Guard points the shield gives")]
    public short guardPoints = 500;

    public override void DoActiveSupportSkill()
    {
        base.DoActiveSupportSkill();
        SetGuard(guardPoints);
    }

    protected override void EndSupportSkill()
    {
        base.EndSupportSkill();
        SetGuard(0);
    }

    private void SetGuard(short value)
    {
        PlayerControllerNetwork pNet = caster.GetComponent<PlayerControllerNetwork>();
        if (pNet != null)
        {
            if (pNet.isLocalPlayer)
            {
                pNet.Guard = value;
            }
        }
        else if (caster.GetComponent<PlayerController>() != null)
        {
            caster.GetComponent<PlayerController>().Guard = value;
        }
        else if (caster.GetComponent<AIController>() != null)
        {
            caster.GetComponent<AIController>().Guard = value;
        }
    }
}
