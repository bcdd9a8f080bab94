/*
 * Tracks charges and cooldowns for a car's special skill and drives the local player's skill
 * button. A use spends one charge. While charges remain, it starts the use cooldown; when the last
 * charge is spent, the time to the next charge grows by the use cooldown, capped at the full
 * recharge time. OnUpdate is not a Unity message, so the owner must call it each frame. It counts
 * down the use cooldown, and once that is over with charges below maxStack, it counts down the
 * recharge timer and adds a charge whenever that timer reaches zero. UI work runs only when
 * isPlayer is set, which AssignSpecSkID or AssignSpecSkID_Offline decides, and never on a headless
 * server.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseSpecialSkill : MonoBehaviour
{
    protected Transform trans;
    protected Transform rootTrans;
    protected CarProperties rootCarProps;
    protected CarEventHandler rootCarEvent;
    protected RCCCarControllerV2 rootCarController;

    public string iconName;
    public string projectileName;

    #region sfx
    [SerializeField]
    protected string activeSoundName;
    [SerializeField]
    protected string hitSoundName;
    protected AudioClip activeSound;
    protected AudioClip hitSound;
    #endregion

    #region cooldown
    //total in seconds.		
    protected float timeUseCoolDown = 26f;	
    protected float timeStackCoolDown = 30f;    // it time for a recovery(stack) while still have some left

    /// <summary>
    /// total in seconds.
    /// </summary>
    public float TimeUseCoolDown {
        // Base time reduced by both fractional bonuses. For example, 26 seconds with bonuses of
        // 0.1 and 0.2 gives 26 * 0.7 = 18.2.
        get {
            return timeUseCoolDown * (1f - extraTimeUseCooldown - commonExtraUseCooldown);
        }
        set {
            timeUseCoolDown = value;
        }
    }
    public float extraTimeUseCooldown {
        get; set;
    }
    public float TimeStackCoolDown {
        // For example, 30 seconds with a 0.25 bonus gives 22.5.
        get {
            return timeStackCoolDown * (1f - extraTimeStackCooldown);
        }
        set {
            timeStackCoolDown = value;
        }
    }
    public float extraTimeStackCooldown {
        get; set;
    }

    /// <summary>
    /// Remaining use cooldown. OnUpdate subtracts from it every frame, so it keeps going negative
    /// while idle, and OnUse requires it to be below zero.
    /// </summary>
    protected float m_timeUseCoolDown;
    protected float m_timeStackCoolDown; // it time for a recovery(stack) while still have some left
    public float currentTimeUseCoolDown { get { return m_timeUseCoolDown; } set { m_timeUseCoolDown = value; } }
    public float currentTimeStackCoolDown { get { return m_timeStackCoolDown; } set { m_timeStackCoolDown = value; } }
    
    /// <summary>
    /// Both values start at the byte maximum until InitSpecialSkill supplies real ones.
    /// </summary>
    public byte maxStack = 255;

    protected byte currentStack = 255;
    public byte CurrentStack {
        get {
            return currentStack;
        }
        // Besides storing the count, the setter refreshes the player's stack label and hides the
        // disabled and cooldown overlays. OnUpdate shows them again when needed.
        set {
            currentStack = value;
            if (isPlayer && !OverloadSFS.isServerHeadless)
            {
                ManualSingletonMono<MainUI>.Instance.lbCurrentStackSpecialSkill.text = currentStack.ToString();
                if (ManualSingletonMono<MainUI>.Instance.imgDisableSpecialSkill.gameObject.activeSelf)
                    ManualSingletonMono<MainUI>.Instance.imgDisableSpecialSkill.gameObject.SetActive(false);
                if (ManualSingletonMono<MainUI>.Instance.imgCooldownStackSpecialSkill.gameObject.activeSelf)
                    ManualSingletonMono<MainUI>.Instance.imgCooldownStackSpecialSkill.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Fraction of the use cooldown still left, from 1 just after a use down toward 0. It drives
    /// the radial fill and the tick rotation (fraction * 359 degrees).
    /// </summary>
    public float GetUseCoolDown {
        get {
            return m_timeUseCoolDown / TimeUseCoolDown;
        }
    }
    public float GetStackCoolDown {
        get {
            return m_timeStackCoolDown / TimeStackCoolDown;
        }
    }

    public float commonExtraDamage
    {
        get; set;
    }
    public float commonExtraUseCooldown
    {
        get; set;
    }

    #endregion

    #region ID

    protected uint ownerId;
    private bool isPlayer;


    public uint OwnerId {
        get {
            return ownerId;
        }

        set {
            ownerId = value;
        }
    }
#endregion

    protected AudioSource audioSource;

    protected BaseController controller;
    protected PlayerControllerNetwork pNet;

    Color cooldownColor = new Color(1f, 200f / 255, 0f, 225f / 255);
    Color readyColor = new Color(0.2f, 0.2f, 0.2f, 0.5f);

    /// <summary>
    /// Caches the root components. A BaseController takes priority, and pNet is looked up only when
    /// there is no BaseController.
    /// </summary>
    protected virtual void Awake()
    {
        trans = transform;
        rootTrans = trans.root;
        rootCarProps  = rootTrans.GetComponent<CarProperties>();
        rootCarEvent = rootTrans.GetComponent<CarEventHandler>();
        rootCarController = rootTrans.GetComponent<RCCCarControllerV2>();
        audioSource = GetComponent<AudioSource>();
        if (trans.root.GetComponent<BaseController>() != null)
        {
            controller = trans.root.GetComponent<BaseController>();
        }
        else if (trans.root.GetComponent<PlayerControllerNetwork>() != null)
        {
            pNet = trans.root.GetComponent<PlayerControllerNetwork>();
        }
    }

    /// <summary>
    /// Applying properties also refills charges to the new maximum through the CurrentStack setter,
    /// which updates the UI.
    /// </summary>
    public virtual void InitSpecialSkill(SpecialSkillProperties? props) {
        if (props != null)
        {
            maxStack = ((SpecialSkillProperties)props).maxStack;
            CurrentStack = ((SpecialSkillProperties)props).maxStack;
            timeUseCoolDown = ((SpecialSkillProperties)props).timeUseCoolDown;
            timeStackCoolDown = ((SpecialSkillProperties)props).timeStackCoolDown;
        }
    }

    public virtual void BuffDamageSpecialSkill(float _buffPercent)
    {

    }

    /// <summary>
    /// On a first spawn, charges are refilled. Otherwise, the recharge timer and charge count kept
    /// in MainUI are restored.
    /// </summary>
    public virtual void Start()
    {
        if (OverloadSFS.isServerHeadless)
        {
            return;
        }
        if (ManualSingletonMono<MainUI>.Instance.isFirstPlayerSpawn)
        {
            RefillFullAmount();
        }
        else
        {
            m_timeStackCoolDown = ManualSingletonMono<MainUI>.Instance.playerCurTimeCooldown;
            CurrentStack = ManualSingletonMono<MainUI>.Instance.playerCurStack;
        }
    }

    /// <summary>
    /// isPlayer changes only when a local player exists. Otherwise it keeps its previous value.
    /// </summary>
    public void AssignSpecSkID(uint _id)
    {
        ownerId = _id;        
        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
        {
            if (Singleton<SGPlayersManager>.Instance.PlayerMe.UnetId == _id)
            {
                isPlayer = true;
            }
            else
            {
                isPlayer = false;
            }
        }
    }
    /// <summary>
    /// Offline, the player's own skill is recognised by the root's Player tag.
    /// </summary>
    public void AssignSpecSkID_Offline(uint _id)
    {
        ownerId = _id;
        if (trans == null)
        {
            trans = transform;
        }
        if (trans.root.CompareTag("Player"))
        {
            isPlayer = true;
        }
        else
        {
            isPlayer = false;
        }
    }

    public virtual void OnUpdate()
    {
        m_timeUseCoolDown -= Time.deltaTime;
        if (isPlayer && !OverloadSFS.isServerHeadless)
        {
            // The button shows as disabled while the use cooldown runs or no charges remain. The
            // label shows whole seconds rounded up (1.2 shows 2), counting the use cooldown if
            // charges remain and the recharge timer if not.
            if (m_timeUseCoolDown > 0 || currentStack <= 0)
            {
                if (!ManualSingletonMono<MainUI>.Instance.imgDisableSpecialSkill.gameObject.activeSelf)
                    ManualSingletonMono<MainUI>.Instance.imgDisableSpecialSkill.gameObject.SetActive(true);
                ManualSingletonMono<MainUI>.Instance.imgCooldownStackSpecialSkill.color = cooldownColor;

                if (currentStack > 0)
                {
                    ManualSingletonMono<MainUI>.Instance.lbCooldownSpecialSkill.text = Mathf.CeilToInt(m_timeUseCoolDown).ToString();
                }
                else
                {
                    ManualSingletonMono<MainUI>.Instance.lbCooldownSpecialSkill.text = Mathf.CeilToInt(m_timeStackCoolDown).ToString();
                }
                
                if (currentStack > 0)
                {
                    ManualSingletonMono<MainUI>.Instance.imgCooldownStackSpecialSkill.fillAmount = GetUseCoolDown;
                    ManualSingletonMono<MainUI>.Instance.tickCooldownStackSpecialSkill.transform.rotation = Quaternion.Euler(new Vector3(0, 0, GetUseCoolDown * 359));
                }
                else
                {
                    ManualSingletonMono<MainUI>.Instance.imgCooldownStackSpecialSkill.fillAmount = GetStackCoolDown;
                    ManualSingletonMono<MainUI>.Instance.tickCooldownStackSpecialSkill.transform.rotation = Quaternion.Euler(new Vector3(0, 0, GetStackCoolDown * 359));
                }

                
            }
            else
            {
                if (ManualSingletonMono<MainUI>.Instance.imgDisableSpecialSkill.gameObject.activeSelf)
                    ManualSingletonMono<MainUI>.Instance.imgDisableSpecialSkill.gameObject.SetActive(false);
                ManualSingletonMono<MainUI>.Instance.lbCooldownSpecialSkill.text = string.Empty;
                ManualSingletonMono<MainUI>.Instance.imgCooldownStackSpecialSkill.fillAmount = GetStackCoolDown;
                ManualSingletonMono<MainUI>.Instance.tickCooldownStackSpecialSkill.transform.rotation = Quaternion.Euler(new Vector3(0, 0, GetStackCoolDown * 359));
                ManualSingletonMono<MainUI>.Instance.imgCooldownStackSpecialSkill.color = readyColor;
            }
            // The recharge overlay stays visible whenever charges are below the maximum.
            if (currentStack < maxStack && !ManualSingletonMono<MainUI>.Instance.imgCooldownStackSpecialSkill.gameObject.activeSelf)
                ManualSingletonMono<MainUI>.Instance.imgCooldownStackSpecialSkill.gameObject.SetActive(true);
        }

        // The recharge timer only ticks after the use cooldown is over. Each time it reaches zero,
        // it restarts at the full recharge time and one charge is added.
        if (m_timeUseCoolDown <= 0 && currentStack < maxStack)
        {
            m_timeStackCoolDown -= Time.deltaTime;
            if (m_timeStackCoolDown <= 0)
            {
                m_timeStackCoolDown = TimeStackCoolDown;
                currentStack++;
                if (isPlayer && !OverloadSFS.isServerHeadless)
                {
                    ManualSingletonMono<MainUI>.Instance.lbCurrentStackSpecialSkill.text = currentStack.ToString();
                    if (currentStack == maxStack && ManualSingletonMono<MainUI>.Instance.imgCooldownStackSpecialSkill.gameObject.activeSelf)
                    {
                        ManualSingletonMono<MainUI>.Instance.imgCooldownStackSpecialSkill.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Example with a 26-second use cooldown and 30-second recharge time: spending the last charge
    /// while the recharge timer reads 10 gives 10 + 26 = 36, which is clamped to 30. Spending a
    /// charge while others remain starts the use cooldown instead.
    /// </summary>
    public virtual bool OnUse(Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
    {
        if (currentStack > 0 && m_timeUseCoolDown < 0)
        {
            currentStack--;			
			// A recharge timer already at zero or below is restarted, so it counts a full period
			// for the charge just spent.
			if (m_timeStackCoolDown <= 0)
				m_timeStackCoolDown = TimeStackCoolDown;
            if (currentStack <= 0)
            {
                m_timeStackCoolDown += TimeUseCoolDown;
                m_timeStackCoolDown = Mathf.Clamp(m_timeStackCoolDown, 0, TimeStackCoolDown);
            }
            else
            {
                m_timeUseCoolDown = TimeUseCoolDown;
            }

            if (isPlayer && !OverloadSFS.isServerHeadless)
            {
                if (currentStack > 0)
                {
                    ManualSingletonMono<MainUI>.Instance.lbCurrentStackSpecialSkill.text = this.currentStack.ToString();
                } else
                {
                    ManualSingletonMono<MainUI>.Instance.lbCurrentStackSpecialSkill.text = string.Empty;
                }
            }

           
            return true;
        }
        return false;
    }

    /// <summary>
    /// True when a charge exists and the use cooldown has run out.
    /// </summary>
    public virtual bool isCanUse()
    {
        return (currentStack > 0 && m_timeUseCoolDown <= 0);
    }

    public void RefillFullAmount()
    {
        CurrentStack = maxStack;
    }
    /// <summary>
    /// The sum is computed as an int and clamped to maxStack before narrowing, so 250 + 10 with a
    /// maximum of 255 gives 255 rather than wrapping.
    /// </summary>
    public void RefillAmount(byte addValue)
    {
        CurrentStack = (byte)(Mathf.Clamp(currentStack + addValue, 0, maxStack));
    }

    /// <summary>
    /// check xem skill cua ai
    /// </summary>
    public bool isAllySpecialSkill()
    {
        // Online, this is true only when the owner is a known networked player whose controller is
        // tagged Ally. Offline, it is true only when ownerId is 0.
        if(Singleton<SGPlayersManager>.Instance.PlayerMe!=null)
        {
            if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(ownerId) && Singleton<SGPlayersManager>.Instance.unetPlayers[ownerId].pNet != null)
            {
                if (Singleton<SGPlayersManager>.Instance.unetPlayers[ownerId].pNet.CompareTag("Ally"))
                    return true;
                else return false;
            }
        }
        else
        {
            if(ownerId==0u)
                return true;
        }
        return false;
    }
}
