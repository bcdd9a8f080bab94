/// <summary>
/// Ids of the HUD effect icons that are not raised by a StatusEffect asset (EffectIcon.AddEffectIcon /
/// RemoveEffectIcon). Each value is the id of a record in the configEffect table; ids 1-7 belong to the
/// status effects (StatusEffectsID), so the skill icons come after them.
/// </summary>
public enum EFFECT_ICON_ENUM
{
    STEALTH_SKILL = 8
}
