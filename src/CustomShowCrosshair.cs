/*
 * Tints the crosshair sprite white or clear, following the saved crosshair setting.
 */
using UnityEngine;

public class CustomShowCrosshair : MonoBehaviour {
	void Awake ()
	{
		gameObject.GetComponent<SpriteRenderer>().color = CustomSetting.LoadShowCrosshair() ? Color.white : Color.clear;
	}
}
