// Stand-in for UNet's attributes (UnityEngine.Networking; Unity is not available here): markers
// only. UNet's weaver turned them into code, and that weaver-style code is already in the game.
using System;

namespace UnityEngine.Networking
{
	[AttributeUsage(AttributeTargets.Method)]
	public class CommandAttribute : Attribute
	{
		public int channel = 0;
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class ClientRpcAttribute : Attribute
	{
		public int channel = 0;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SyncVarAttribute : Attribute
	{
		public string hook;
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class ServerAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public class ServerCallbackAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public class ClientAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public class ClientCallbackAttribute : Attribute { }

	// channel and sendInterval of a NetworkBehaviour; NetworkBehaviour.GetNetworkSendInterval reads
	// sendInterval (UNet's weaver generated that override from this attribute).
	[AttributeUsage(AttributeTargets.Class)]
	public class NetworkSettingsAttribute : Attribute
	{
		public int channel = 0;
		public float sendInterval = 0.1f;
	}
}
