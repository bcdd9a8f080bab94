// The stand-in server's operator, reached by typed commands: `call ServerOperator.Kick <uid> <reason>` drops
// that user's connection with the reason (kick, idle), `call ServerOperator.AdminMessage <text>` tells every
// user the text.
using UnityEngine;

namespace Example
{
	public class ServerOperator : MonoBehaviour
	{
		static StandInServer.SfsServer Server { get { return StandInServer.SfsServer.Find(9933); } }

		public void Kick(string uid, string reason) { Server.Kick(uid, reason); }

		public void AdminMessage(string text) { Server.AdminMessage(text); }
	}
}
