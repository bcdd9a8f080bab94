using UnityEngine;
using UnityEngine.EventSystems;


[ExecuteInEditMode]
[AddComponentMenu("Event/Alpha Check")]
public class AlphaCheck : MonoBehaviour {
		/// <summary>
		/// Below that value of alpha this component won't react to raycast.
		/// </summary>
	[UnityEngine.Range(0f, 1f)]
	[UnityEngine.Tooltip("Below that value of alpha this component won't react to raycast.")]
	public float AlphaThreshold = 0.9f;

		/// <summary>
		/// Include material tint color when checking alpha.
		/// </summary>
	[UnityEngine.Tooltip("Include material tint color when checking alpha.")]
	public bool IncludeMaterialAlpha = false;


	void OnEnable () {
		if (FindObjectOfType<AlphaRaycaster>()) return;

		// If no alpha raycaster add it to Canvas
		var canvas = FindObjectOfType<Canvas>();
		if (!canvas) return;

		// Add raycaster to canvas
		var raycaster = canvas.gameObject.AddComponent<AlphaRaycaster>();
		raycaster.SelectiveMode = true;
		return;
	}
}
