// Stand-in for the Swift Shadows package (not available here): SwiftShadow is the blob-shadow
// component; nothing is drawn, it only has Behaviour.enabled.
using UnityEngine;

namespace LostPolygon.SwiftShadows
{
	public class SwiftShadow : MonoBehaviour { }
}
