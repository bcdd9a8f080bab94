/*
 * Base for timed effects stored as ScriptableObjects. Setting Target caches the car's offline
 * controller, online controller and properties. ApplyEffect starts the timer, and Update, called
 * each frame by its holder, counts it down and calls EndEffect. EndEffect raises OnEndEffect,
 * passing the effect to listeners.
 */
using UnityEngine;

public class StatusEffect : ScriptableObject
{
    public delegate void EndEffectEvent(StatusEffect effect);
    public event EndEffectEvent OnEndEffect;

    [HideInInspector]
    public uint ownerID;
    public int id;  
    public int effectId;
    public float duration;
    public bool endDestroy;
    public bool onPlaying = false;
    
    protected BaseController pOffline;
    protected PlayerControllerNetwork pOnline;
    protected CarProperties carPropTarget;
    protected GameObject target;
    /// <summary>
    /// Must be set before ApplyEffect, because ApplyEffect reads carPropTarget. Setting null keeps
    /// the previously cached components.
    /// </summary>
    public GameObject Target
    {
        get { return target;  }
        set
        {
            target = value;
            if (target != null)
            {
                pOffline = target.GetComponent<BaseController>();
                pOnline = target.GetComponent<PlayerControllerNetwork>();
                carPropTarget = target.GetComponent<CarProperties>();
            }
        }
    }

    protected float timeRemaining;

    public virtual void ApplyEffect() {

        timeRemaining = duration;
        // The target's statusDuration extends every effect on it; for example, 3 + 1 gives 4
        // seconds.
        timeRemaining += carPropTarget.statusDuration;        
    }

    public virtual void EndEffect()
    {
        if (OnEndEffect != null)
        {
            OnEndEffect(this);
        }
    }

    public virtual void ReapplyEffect(StatusEffect effect) { }

    public virtual void Update() {

        // Counts only while positive, so EndEffect fires once per apply. Setting timeRemaining to
        // 0 beforehand stops the countdown without a second end.
        if (timeRemaining > 0)
        {
            timeRemaining -= Time.deltaTime;

            if (timeRemaining <= 0)
            {
                EndEffect();
            }
        }

    }
}
