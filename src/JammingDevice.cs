using UnityEngine;

/// <summary>
/// Support skill JammingDevice (Ability/SupportSkill): while it lasts (duration) the car jams the
/// radars of the match: the others drop it as their target and their main guns hold their fire at
/// it (PlayerControllerNetwork.isJamming, set on every client).
/// </summary>
public class JammingDevice : BaseSkill
{
    public override void DoActiveSupportSkill()
    {
        base.DoActiveSupportSkill();
        SetJamming(true);
    }

    protected override void EndSupportSkill()
    {
        base.EndSupportSkill();
        SetJamming(false);
    }

    private void SetJamming(bool isOn)
    {
        PlayerControllerNetwork pNet = caster.GetComponent<PlayerControllerNetwork>();
        if (pNet != null)
        {
            pNet.isJamming = isOn;
        }
    }
}
