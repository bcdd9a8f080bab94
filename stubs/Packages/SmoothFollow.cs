// Stand-in for the asset-store SmoothFollow camera script (not available here): it keeps the
// transform it should follow (field target, property Target); the camera is not moved, as
// rendering is inert.
using UnityEngine;

public class SmoothFollow : MonoBehaviour
{
	public Transform target;

	public Transform Target { get { return target; } set { target = value; } }
}
