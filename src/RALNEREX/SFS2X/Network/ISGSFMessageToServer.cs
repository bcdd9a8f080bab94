/*
 * A one-way message to the server; GetRequestData builds its payload.
 */
using Sfs2X.Entities.Data;

namespace RALNEREX.SFS2X.Network
{
    public interface ISGSFMessageToServer
    {
        ISFSObject GetRequestData();
    }
}
