/*
 * Base of the messages that the server pushes. SGSFBaseExtensionManager creates them through the
 * (int type, int errorCode) constructor from the header, then calls Read and Process.
 */
using Sfs2X.Entities.Data;

namespace RALNEREX.SFS2X.Network
{
    public abstract class SGSFBaseMessageFromServer : ISGSMessageFromServer
    {
        public SGSFBaseMessageFromServer(int type, int errorCode)
        {
            Type = (SGSFMessageFromServerType)type;
            ErrorCode = (SGSFErrorCode)errorCode;
        }

        public SGSFMessageFromServerType Type
        {
            get;
            protected set;
        }

        public SGSFErrorCode ErrorCode
        {
            get;
            private set;
        }

        public abstract void Read(ISFSArray body);

        public abstract void Process();
    }
}
