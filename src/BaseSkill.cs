using UnityEngine;

/// <summary>
/// A passive or support skill asset (Resources/Ability/PassiveSkill, Ability/SupportSkill), copied per
/// car by SkillManager, which sets Caster and then calls Apply and, every frame, _Update.
/// A passive skill fires when DoActivePassiveSkill is called with its skillCondition and its cooldown
/// is over. A support skill is used through Active (on the using client: checks and starts the
/// cooldown) and DoActiveSupportSkill (on every client: runs it for duration seconds).
/// </summary>
public class BaseSkill : ScriptableObject
{
    public int id;
    public string iconName;
    [Tooltip("Seconds a support skill lasts once used")]
    public float duration;
    [Tooltip("Seconds before the skill can fire again")]
    public float timeCooldown;
    [HideInInspector]
    public float m_currentTimeCooldown;
    public SkillTargeting skillTarget;
    [Tooltip("The event that fires a passive skill")]
    public SkillCondition skillCondition;

    [SerializeField]
    protected byte effectIconId;

    protected GameObject caster;
    protected CarProperties carProps;
    protected GameObject target;

    protected bool isActivating;
    protected float currentDuration;

    public BaseSkill()
    {
    }

    public GameObject Caster
    {
        get { return caster; }
        set { caster = value; }
    }

    /// <summary>
    /// The part of the cooldown still to run, from 1 (just used) to 0 (ready).
    /// </summary>
    public float GetSkillCoolDown
    {
        get
        {
            if (timeCooldown <= 0f)
            {
                return 0f;
            }
            return Mathf.Clamp01(m_currentTimeCooldown / timeCooldown);
        }
    }

    public virtual void Apply()
    {
        if (caster != null)
        {
            carProps = caster.GetComponent<CarProperties>();
        }
    }

    public virtual void _Update()
    {
        if (m_currentTimeCooldown > 0f)
        {
            m_currentTimeCooldown = Mathf.Max(0f, m_currentTimeCooldown - Time.deltaTime);
        }

        if (isActivating)
        {
            currentDuration -= Time.deltaTime;
            if (currentDuration <= 0f)
            {
                EndSupportSkill();
            }
        }
    }

    public virtual bool DoActivePassiveSkill(SkillCondition _skillCondition)
    {
        if (_skillCondition != skillCondition || m_currentTimeCooldown > 0f)
        {
            return false;
        }
        m_currentTimeCooldown = timeCooldown;
        return true;
    }

    public virtual bool DoActivePassiveSkill(SkillCondition _skillCondition, System.Object param)
    {
        return DoActivePassiveSkill(_skillCondition);
    }

    /// <summary>
    /// Tries to use the support skill on target (null when it targets its own car). Returns false
    /// while the cooldown runs or when a targeted skill has no target.
    /// </summary>
    public virtual bool Active(GameObject _target)
    {
        if (caster == null || m_currentTimeCooldown > 0f)
        {
            return false;
        }
        if (skillTarget == SkillTargeting.CurrentTarget && _target == null)
        {
            return false;
        }
        target = skillTarget == SkillTargeting.Self ? caster : _target;
        m_currentTimeCooldown = timeCooldown;
        return true;
    }

    public virtual void DoActiveSupportSkill()
    {
        isActivating = true;
        currentDuration = duration;
        if (effectIconId != 0 && caster != null && caster.CompareTag("Player"))
        {
            ManualSingletonMono<EffectIcon>.Instance.AddEffectIcon(effectIconId);
        }
    }

    protected virtual void EndSupportSkill()
    {
        isActivating = false;
        currentDuration = 0f;
        if (effectIconId != 0 && caster != null && caster.CompareTag("Player"))
        {
            ManualSingletonMono<EffectIcon>.Instance.RemoveEffectIcon(effectIconId);
        }
    }
}
