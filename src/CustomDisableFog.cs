/*
 * On the camera it sits on, turns global fog off for that camera's render and restores the
 * previous setting afterwards.
 */
using UnityEngine;

public class CustomDisableFog : MonoBehaviour {

	private bool revertFogState;

	void OnPreRender() {
		revertFogState = RenderSettings.fog;
		RenderSettings.fog = false;
	}
	void OnPostRender() {
		RenderSettings.fog = revertFogState;
	}
}
