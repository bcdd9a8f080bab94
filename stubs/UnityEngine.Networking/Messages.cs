// Stand-in for UNet's message types (UnityEngine.Networking; Unity is not available here):
// MessageBase (a message that writes and reads itself), NetworkMessage (a received message handed
// to a handler), the handler delegates and the MsgType numbers (system ids; games add their own
// ids above MsgType.Highest).
using UnityEngine;

namespace UnityEngine.Networking
{
	public abstract class MessageBase
	{
		public virtual void Deserialize(NetworkReader reader) { }

		public virtual void Serialize(NetworkWriter writer) { }
	}

	public class NetworkMessage
	{
		public short msgType;
		public NetworkConnection conn;
		public NetworkReader reader;
		public int channelId;

		public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
		{
			TMsg msg = new TMsg();
			msg.Deserialize(reader);
			return msg;
		}
	}

	public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

	public delegate GameObject SpawnDelegate(Vector3 position, NetworkHash128 assetId);

	public delegate void UnSpawnDelegate(GameObject spawned);

	public class MsgType
	{
		public const short ObjectDestroy = 1;
		public const short Rpc = 2;
		public const short ObjectSpawn = 3;
		public const short Owner = 4;
		public const short Command = 5;
		public const short UpdateVars = 8;
		public const short SyncList = 9;
		public const short Connect = 32;
		public const short Disconnect = 33;
		public const short Ready = 35;
		public const short AddPlayer = 37;
		public const short Highest = 47;
	}
}
