// Stand-in for UNet's NetworkCRC (UnityEngine.Networking; Unity is not available here): the table of
// networked script names and their channels that UNet compared between client and server. Here it
// is only recorded (client and server run the same code in one process).
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public class NetworkCRC
	{
		static readonly Dictionary<string, int> s_Scripts = new Dictionary<string, int>();

		public static Dictionary<string, int> scripts { get { return s_Scripts; } }

		public static void RegisterBehaviour(string name, int channel) { s_Scripts[name] = channel; }
	}
}
