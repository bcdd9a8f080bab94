/*
 * Whenever the garage view is enabled, the car info tab is selected and the chip info tab is
 * cleared.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainGarageUI : MonoBehaviour
{
	public Toggle ButtonCarInfo;
	public Toggle ButtonChipInfo;

	private void OnEnable()
	{
		ButtonCarInfo.isOn = true;
		ButtonChipInfo.isOn = false;
	}
}
