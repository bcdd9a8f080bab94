/// <summary>
/// Message data of a match-listing (master) server: a hosted room as Unity/GeneratedNetworkCode.cs
/// writes and reads it.
/// </summary>
public class MasterMsgTypes
{
    public struct Room
    {
        public string name;
        public string comment;
        public bool passwordProtected;
        public int playerLimit;
        public string hostIp;
        public int hostPort;
        public int connectionId;
    }
}
