/*
 * Displays one effect icon that can remove itself after a set time. Assigning a nonzero Duration
 * starts a countdown that Update runs down. When it ends, the icon's id is removed from
 * EffectIcon's dictEffectIcons and the object is destroyed. A duration of 0 keeps the icon until
 * other code removes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemEffectIcon : MonoBehaviour {

    public Image imageIcon;

    public Image border;

    [HideInInspector]
    public int id;

    public float duration = 0;
    private float curTimeCountdown = 0;

    /// <summary>
    /// Only this setter starts the countdown; setting the public field directly leaves
    /// curTimeCountdown at 0, so the icon never expires on a timer.
    /// </summary>
    public float Duration
    {
        get
        {
            return duration;
        }
        set
        {
            duration = value;

            if (duration != 0)
            {
                curTimeCountdown = duration;
            }
        }
    }

    void Update()
    {
        if (duration != 0)   
        {
            if (curTimeCountdown > 0)
            {
                curTimeCountdown -= Time.deltaTime;

                if (curTimeCountdown <= 0)
                {
                    if (ManualSingletonMono<EffectIcon>.Instance.dictEffectIcons.ContainsKey(id))
                    {
                        ManualSingletonMono<EffectIcon>.Instance.dictEffectIcons.Remove(id);
                    }

                    Destroy(gameObject);
                }
            }
        }
    }
}
