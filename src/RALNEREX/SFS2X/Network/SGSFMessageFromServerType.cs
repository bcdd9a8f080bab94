/*
 * Types of the messages that the server pushes.
 */
namespace RALNEREX.SFS2X.Network
{
    public enum SGSFMessageFromServerType
    {
        REWARD_MATCH = 1
    }
}
