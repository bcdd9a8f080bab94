/*
 * Raises OnLockedTargetEvent with true when a collider's root enters this trigger and false when
 * it leaves. Start decides once which roots count, by checking whether this object's root has an
 * AIController. Player-driven radars react to Enemy or Ally tags, AI radars only to Player.
 */
using UnityEngine;

public class RadarDetect : MonoBehaviour
{
    public delegate void OnLockTargetDelegate(bool isLock, Transform targetObj);

    public event OnLockTargetDelegate OnLockedTargetEvent;
    private bool isAIControl;

    void Start()
    {
        if (transform.root.GetComponent<AIController>() != null)
        {
            isAIControl = true;
        }
        else
        {
            isAIControl = false;
        }
    }

    void OnTriggerEnter(Collider col)
    {
        if (isAIControl == false)
        {
            // Tags are read from the collider's root, so each collider of a car reports that car's
            // root, and a car with several colliders may raise the event more than once.
            if (col.transform.root.CompareTag("Enemy") || col.transform.root.CompareTag("Ally"))
            {
                if (OnLockedTargetEvent != null)
                {
                    OnLockedTargetEvent(true, col.transform.root);
                }
            }
        }
        else
        {
            if (col.transform.root.CompareTag("Player"))
            {
                if (OnLockedTargetEvent != null)
                {
                    OnLockedTargetEvent(true, col.transform.root);
                }
            }
        }
    }
    
	void OnTriggerExit(Collider col)
	{
	    if (isAIControl == false)
	    {
			if (col.transform.root.CompareTag("Enemy") || col.transform.root.CompareTag("Ally"))
			{
				if (OnLockedTargetEvent != null)
				{
					OnLockedTargetEvent(false, col.transform.root);
				}
			}
		}
	    else
	    {
			if (col.transform.root.CompareTag("Player"))
			{
				if (OnLockedTargetEvent != null)
				{
					OnLockedTargetEvent (false, col.transform.root);
				}
			}
	    }
	}
}
