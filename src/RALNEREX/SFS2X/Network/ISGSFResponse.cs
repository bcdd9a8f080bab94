/*
 * A typed reply to a request; Read takes the "$D" body array of the reply.
 */
using Sfs2X.Entities.Data;

namespace RALNEREX.SFS2X.Network
{
    public interface ISGSFResponse
    {
        void Read(ISFSArray body);
    }
}
