/*
 * A request that expects a reply: its payload, and the id and type that the reply is matched by.
 */
using Sfs2X.Entities.Data;

namespace RALNEREX.SFS2X.Network
{
    public interface ISGSFRequest
    {
        ISFSObject GetRequestData();

        string GetRequestId();

        SGSFRequestType GetRequestType();
    }
}
