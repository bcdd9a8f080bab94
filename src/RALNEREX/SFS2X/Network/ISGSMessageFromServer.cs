/*
 * A message pushed by the server: Read takes the "$D" body array, and Process acts on what was read.
 */
using Sfs2X.Entities.Data;

namespace RALNEREX.SFS2X.Network
{
    public interface ISGSMessageFromServer
    {
        void Read(ISFSArray body);

        void Process();
    }
}
