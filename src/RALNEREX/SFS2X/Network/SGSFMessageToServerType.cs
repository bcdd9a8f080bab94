/*
 * Types of the one-way messages sent to the server.
 */
namespace RALNEREX.SFS2X.Network
{
    public enum SGSFMessageToServerType
    {
        REWARD_MATCH = 1
    }
}
