/*
 * Decodes the "$H" array of a server reply into a header object. Index 0 says whether the reply
 * answers a request, and index 1 is always the error code. A request reply then carries the id at
 * index 2 and the response type at index 3. A one-way message carries its message type at index 2.
 */
using System;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

namespace RALNEREX.SFS2X.Network
{
    public class SGSFResponseHeader
    {
        public enum HeaderType
        {
            None                    = 0x00,
            RequestResponse         = 0x01,
            Message                 = 0x02
        }

        /// <summary>
        /// The constructor is private, so headers only come from ParseResponse.
        /// </summary>
        private SGSFResponseHeader()
        {
        }

        /// <summary>
        /// Type of the response.
        /// </summary>
        public HeaderType Type
        {
            get;
            private set;
        }

        public SGSFResponseType ResponseType
        {
            get;
            private set;
        }

        public string ResponseId
        {
            get;
            private set;
        }

        /// <summary>
        /// This is set only for Message headers, while ResponseId and ResponseType are set only for
        /// RequestResponse headers; the unused ones keep their defaults.
        /// </summary>
        public SGSFMessageFromServerType MessageResponseType
        {
            get;
            private set;
        }

        public SGSFErrorCode ErrorCode
        {
            get;
            private set;
        }

        public static SGSFResponseHeader ParseResponse(ISFSObject response)
        {
            SGSFResponseHeader fResponseHeader = new SGSFResponseHeader();
            try
            {
                ISFSArray fHeader = response.GetSFSArray("$H");
                bool isRequestResponse = fHeader.GetBool(0);
                fResponseHeader.ErrorCode = (SGSFErrorCode)fHeader.GetInt(1);
                if (isRequestResponse)
                {
                    fResponseHeader.ResponseId = fHeader.GetUtfString(2);
                    fResponseHeader.ResponseType = (SGSFResponseType)fHeader.GetInt(3);
                    fResponseHeader.Type = HeaderType.RequestResponse;
                }
                else
                {
                    fResponseHeader.MessageResponseType = (SGSFMessageFromServerType)fHeader.GetInt(2);
                    fResponseHeader.Type = HeaderType.Message;
                }
            }
            catch (Exception e)
            {
                // Any failure reading the array is passed on to the caller; GetResponseData
                // catches it and returns default(T).
                throw e;
            }

            return fResponseHeader;
        }
    }
}
