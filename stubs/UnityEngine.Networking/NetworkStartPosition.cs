// Stand-in for UNet's NetworkStartPosition (UnityEngine.Networking; Unity is not available here): a
// marker a map puts on its spawn points. While it lives, its transform is one of the NetworkManager's
// start positions (GetStartPosition picks among them).
using UnityEngine;

namespace UnityEngine.Networking
{
	public class NetworkStartPosition : MonoBehaviour
	{
		void Awake() { NetworkManager.RegisterStartPosition(transform); }

		void OnDestroy() { NetworkManager.UnRegisterStartPosition(transform); }
	}
}
