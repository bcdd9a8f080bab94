using System.Collections;
using UnityEngine;

/// <summary>
/// Support skill Repair (Ability/SupportSkill): gives the car hpPerInterval HP every intervalTime
/// seconds while it lasts (duration). Online the owner's client asks the match server, which heals
/// the car and tells every client (PlayerSkillCommands.CmdRepairSkill).
/// </summary>
public class Repair : BaseSkill
{
    [Tooltip("HP restored at each interval")]
    public short hpPerInterval = 60;
    [Tooltip("Seconds between two repairs")]
    public float intervalTime = 1f;

    public override void DoActiveSupportSkill()
    {
        base.DoActiveSupportSkill();
        PlayerControllerNetwork pNet = caster.GetComponent<PlayerControllerNetwork>();
        if (pNet != null)
        {
            if (pNet.isLocalPlayer)
            {
                pNet.GetComponent<PlayerSkillCommands>().CallCmdRepairSkill(duration, intervalTime, hpPerInterval);
            }
        }
        else if (caster.GetComponent<BaseController>() != null)
        {
            caster.GetComponent<BaseController>().StartCoroutine(Repair_Coroutine(caster.GetComponent<BaseController>()));
        }
    }

    private IEnumerator Repair_Coroutine(BaseController car)
    {
        WaitForSeconds delay = new WaitForSeconds(intervalTime);
        for (float t = 0f; t < duration && !carProps.IsDie; t += intervalTime)
        {
            if (car is PlayerController)
            {
                (car as PlayerController).CurrentHP += hpPerInterval;
            }
            else if (car is AIController)
            {
                (car as AIController).CurrentHP += hpPerInterval;
            }
            yield return delay;
        }
    }
}
