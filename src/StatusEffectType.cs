/// <summary>
/// Keys of StatusEffectManager.dictEffects (StatusEffect.id). The values are those of StatusEffectsID
/// in SGDefines, so an effect asset's id means the same thing under either name.
/// </summary>
public enum StatusEffectType
{
    Slow = StatusEffectsID.Slow,
    Stun = StatusEffectsID.Stun,
    Burning = StatusEffectsID.Burning,
    Guilty = StatusEffectsID.Guilty,
    Disable = StatusEffectsID.Disable,
    Frost = StatusEffectsID.Frost,
    Virus = StatusEffectsID.Virus
}
