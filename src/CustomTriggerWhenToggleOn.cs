/*
 * Mirrors a toggle onto an animator trigger. Turning the toggle on sets the named trigger, and
 * turning it off resets it so a pending trigger does not fire later.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomTriggerWhenToggleOn : MonoBehaviour
{

	public string triggerName;
	public Animator animator;
	public Toggle toggle;

	void Start()
	{
		toggle.onValueChanged.RemoveListener(OnToggleOn);
		toggle.onValueChanged.AddListener(OnToggleOn);
	}

	public void OnToggleOn(bool isOn)
	{
		if (isOn)
		{
			animator.SetTrigger(triggerName);
		}
		else
		{
			animator.ResetTrigger(triggerName);
		}
	}
}
