// Stand-in for the Thinksquirrel camera-shake utility (not available here): Shake moves no camera
// here (rendering is inert).
using UnityEngine;

namespace Thinksquirrel.Utilities
{
	public class CameraShake : MonoBehaviour
	{
		public void Shake() { }
	}
}
