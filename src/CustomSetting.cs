/*
 * Stores the crosshair on/off preference in PlayerPrefs as 1 or 0. If no value is stored yet, the
 * first load writes 1 and returns true.
 */
using UnityEngine;

public class CustomSetting {

	private const string SHOW_CROSSHAIR = "Crosshair";

	public static bool LoadShowCrosshair() {
		if (PlayerPrefs.HasKey(SHOW_CROSSHAIR)) {
			return PlayerPrefs.GetInt (SHOW_CROSSHAIR) == 1;
		} else {
			PlayerPrefs.SetInt (SHOW_CROSSHAIR, 1);
			PlayerPrefs.Save ();
			return true;
		}
	}

	public static void SaveShowCrosshair(bool isShow) {
		PlayerPrefs.SetInt (SHOW_CROSSHAIR, isShow ? 1 : 0);
		PlayerPrefs.Save ();
	}
}
