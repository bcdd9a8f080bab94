using UnityEngine.Networking;

/// <summary>
/// The custom UNet messages of the match handshake (OverloadUnet): the server asks a new client for
/// its car (Prefab, carrying only controllerID) and the client answers with the same message filled in.
/// </summary>
public class MsgTypes
{
    public enum customMsgType
    {
        // A game's message ids lie above UNet's own.
        Prefab = MsgType.Highest + 1
    }

    /// <summary>
    /// The error codes UNet hands to OnServerError/OnClientError (the values of its NetworkError).
    /// </summary>
    public enum ErrorMsgCode
    {
        Okie = 0,
        WrongConnection = 2,
        NoResources = 4
    }

    public class PlayerPrefabMsg : MessageBase
    {
        public short controllerID;
        public PlayerPrefabProperties playerProps;
        public PlayerReconnectData playerReconnectData;

        public override void Serialize(NetworkWriter writer)
        {
            writer.WritePackedUInt32((uint)this.controllerID);
            Unity.GeneratedNetworkCode._WritePlayerPrefabProperties_None(writer, this.playerProps);
            Unity.GeneratedNetworkCode._WritePlayerReconnectData_None(writer, this.playerReconnectData);
        }

        public override void Deserialize(NetworkReader reader)
        {
            this.controllerID = (short)reader.ReadPackedUInt32();
            this.playerProps = Unity.GeneratedNetworkCode._ReadPlayerPrefabProperties_None(reader);
            this.playerReconnectData = Unity.GeneratedNetworkCode._ReadPlayerReconnectData_None(reader);
        }
    }
}
