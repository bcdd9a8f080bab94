/*
 * Each frame, enables the SwiftShadow only while the renderer is visible from the main camera
 * within 40 units, else disables it.
 */
using UnityEngine;
using LostPolygon.SwiftShadows;

[RequireComponent(typeof(SwiftShadow))]
public class CheckRenderSwiftShadow : MonoBehaviour {

	private SwiftShadow ss;
	private Camera mainCam;
	private MeshRenderer meshRenderer;
	private Renderer renderer;
	private Transform trans;

	// Use this for initialization
	void Start () {
		trans = transform;
		ss = GetComponent<SwiftShadow> ();
		meshRenderer = GetComponent<MeshRenderer> ();
		renderer = GetComponent<Renderer> ();
		// Cached once; if null here, LateUpdate never touches the shadow.
		mainCam = Camera.main;
		
	}

	void LateUpdate(){
		if (mainCam != null && meshRenderer != null) {
			if(renderer.IsVisibleFrom (mainCam)){
				// Strict: exactly 40 units disables.
				if(Vector3.Distance(mainCam.transform.position, trans.position) < 40){
					ss.enabled = true;
				}else{
					ss.enabled = false;
				}
			}else{
				ss.enabled = false;
			}
		}
	}

}
