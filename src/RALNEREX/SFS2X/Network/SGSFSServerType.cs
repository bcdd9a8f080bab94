/*
 * Kind of server that an SGSFBaseExtensionManager talks to.
 */
namespace RALNEREX.SFS2X.Network
{
    public enum SGSFSServerType
    {
        SmartFox2X = 0
    }
}
