/*
 * Keeps at most one active status effect per effect id for an owner. A new id is bound, applied
 * and stored, while a repeated id is reapplied onto the stored instance. Each effect removes
 * itself through its end event.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class StatusEffectManager : ScriptableObject
{
    public Dictionary<int, StatusEffect> dictEffects = new Dictionary<int, StatusEffect>();

    public void AddEffect(StatusEffect _effect, GameObject owner)
    {
        if (_effect == null)
        {
            return;
        }
        if (!dictEffects.ContainsKey(_effect.id))
        {
            _effect.Target = owner;
            _effect.OnEndEffect += this.RemoveEffect;
            _effect.ApplyEffect();
            dictEffects.Add(_effect.id, _effect);
            if (_effect.effectId != 0 && owner.CompareTag("Player"))
                ManualSingletonMono<EffectIcon>.Instance.AddEffectIcon(_effect.effectId);
            _effect.onPlaying = true;
            return;
        }
        // The incoming effect is neither stored nor bound to the owner; it is only handed to the
        // stored effect's ReapplyEffect.
        dictEffects[_effect.id].ReapplyEffect(_effect);
        if (_effect.effectId != 0 && owner.CompareTag("Player"))
            ManualSingletonMono<EffectIcon>.Instance.ReapplyEffectIcon(_effect.effectId);
    }

    public void Update()
    {
        // Runs backward by index because an effect that ends during its Update removes itself from
        // the dictionary through RemoveEffect.
        for (int i = dictEffects.Count - 1; i >= 0; i--)
        {
            dictEffects.ElementAt(i).Value.Update();
        }
    }

    private void RemoveEffect(StatusEffect _effect)
    {
        dictEffects.Remove(_effect.id);
        _effect.OnEndEffect -= this.RemoveEffect;
        _effect.onPlaying = false;
        if (_effect.endDestroy)
        {
            Destroy(_effect);
        }
    }
}
