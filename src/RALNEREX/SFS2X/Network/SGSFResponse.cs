/*
 * The untyped reply: it keeps the "$D" body array as it came.
 */
using Sfs2X.Entities.Data;

namespace RALNEREX.SFS2X.Network
{
    public class SGSFResponse : SGSFBaseResponse
    {
        public SGSFResponse(int type, string id, int errorCode) : base(type, id, errorCode) { }

        public ISFSArray Body
        {
            get;
            private set;
        }

        public override void Read(ISFSArray body)
        {
            Body = body;
        }
    }
}
