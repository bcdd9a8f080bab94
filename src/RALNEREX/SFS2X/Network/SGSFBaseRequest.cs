/*
 * Builds the payload for a request that expects a reply. The "$H" array holds true, the request
 * type as an int and the request id, and "$D" holds whatever the subclass appends in Write. The id
 * is fixed at construction, so every call to GetRequestData sends the same id, and a reply's Id
 * can be compared with it.
 */
using System;
using Sfs2X.Entities.Data;

namespace RALNEREX.SFS2X.Network
{
    public abstract class SGSFBaseRequest : ISGSFRequest
    {

        public SGSFBaseRequest(SGSFRequestType type)
        {
            RequestType = type;
            // The id is read once here, and its setter is private, so it never changes afterwards.
            RequestId = SFSUtils.MessageIdentifier;
        }

        public SGSFRequestType RequestType
        {
            get;
            protected set;
        }

        public string RequestId
        {
            get;
            private set;
        }

        public ISFSObject GetRequestData()
        {
            ISFSObject fRequestObject = new SFSObject();
            ISFSArray fRequestHeaderArray = new SFSArray();
            //Bidirectional or Not
            fRequestHeaderArray.AddBool(true);
            //Request Operation Type
            fRequestHeaderArray.AddInt(RequestType.GetHashCode());
            //Request ID
            fRequestHeaderArray.AddUtfString(RequestId);

            ISFSArray fRequestDataArray = new SFSArray();
            Write(fRequestDataArray);
            fRequestObject.PutSFSArray("$H", fRequestHeaderArray);
            fRequestObject.PutSFSArray("$D", fRequestDataArray);

            return fRequestObject;
        }

        public string GetRequestId()
        {
            return RequestId;
        }

        public SGSFRequestType GetRequestType()
        {
            return RequestType;
        }

        public abstract void Write(ISFSArray body);
    }
}
