// Stand-in-only plumbing for UNet (UnityEngine.Networking; Unity is not available here): ties the
// in-process server and clients to the Host frame loop (messages are read once per frame, before
// Update, never inside the call that sent them) and clears their state on Host.Reset.
using UnityEngine;

namespace UnityEngine.Networking
{
	internal static class NetworkLoop
	{
		static bool s_Hooked;

		internal static void Ensure()
		{
			if (s_Hooked) return;
			s_Hooked = true;
			Host.OnFrame += Tick;
			Host.OnReset += ResetAll;
		}

		static void Tick()
		{
			NetworkServer.Update();
			NetworkClient.UpdateAll();
			NetworkServer.SendDirtyVars();
		}

		static void ResetAll()
		{
			NetworkClient.ShutdownAll();
			NetworkClient.OnNoServer = null;
			NetworkServer.ResetAll();
			ClientScene.ResetAll();
			NetworkManager.ResetAll();
		}
	}
}
