using UnityEngine;

/// <summary>
/// The explosion of a car that dies infected by the Ambulance virus (spawned from the EFFECTS pool by
/// VirusEffect, which hands its caster, damage and duration to the VirusEffect in listEffectInstance).
/// It passes the virus on to the cars around that do not carry it yet.
/// </summary>
public class VirusEffectElemental : BaseElemental
{
    protected override bool CanAffect(GameObject car)
    {
        CarProperties carProps = car.GetComponent<CarProperties>();
        if (carProps.statusEffectManager != null && carProps.statusEffectManager.dictEffects.ContainsKey((int)StatusEffectType.Virus))
        {
            return false;
        }
        return base.CanAffect(car);
    }
}
