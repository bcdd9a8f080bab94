/*
 * Shows reward amounts as "+ value"; Tabs and TextValues are parallel arrays indexed by the same
 * tab number.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardUI : MonoBehaviour
{
	public GameObject[] Tabs;

	public Text[] TextValues;

	public void SetTabValue(int tab, int rewardValue)
	{
		TextValues[tab].text = "+ " + rewardValue;
		Tabs[tab].SetActive(true);
	}

	public void HideTabs()
	{
		for (int i = 0; i < Tabs.Length; i++)
		{
			Tabs[i].SetActive(false);
		}
	}
}
