/*
 * Serves as the base for typed server replies and the factory that builds them. GetResponseData
 * parses the "$H" header, creates T through its (int type, string id, int errorCode) constructor,
 * then lets T.Read consume the "$D" array. A header failure yields default(T). A data failure is
 * logged, but the object built from the header is still returned.
 */
using System;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace RALNEREX.SFS2X.Network
{
    public abstract class SGSFBaseResponse : ISGSFResponse
    {
        public SGSFBaseResponse(int type, string id, int errorCode)
        {
            Type = (SGSFResponseType)type;
            Id = id;
            ErrorCode = (SGSFErrorCode)errorCode;
        }

        public SGSFResponseType Type
        {
            get;
            protected set;
        }

        public string Id
        {
            get;
            private set;
        }

        public SGSFErrorCode ErrorCode
        {
            get;
            private set;
        }

        public static T GetResponseData<T>(ISFSObject response) where T : ISGSFResponse
        {
            bool isSuccess = false;
            T fResponse = default(T);
            SGSFResponseHeader fResponseHeader = null;
            //Response Header
            try
            {
                fResponseHeader = SGSFResponseHeader.ParseResponse(response);
                if (fResponseHeader.Type != SGSFResponseHeader.HeaderType.RequestResponse) throw new Exception("The response must be bidirectional but it appear in un-bidirectional type!");

                // Activator picks the public constructor taking (int, string, int); if T lacks
                // one, the exception is caught below and default(T) is returned. GetHashCode turns
                // the enums back into ints to match that signature.
                fResponse = (T)Activator.CreateInstance(typeof(T), fResponseHeader.ResponseType.GetHashCode(), fResponseHeader.ResponseId, fResponseHeader.ErrorCode.GetHashCode());
                isSuccess = true;
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Invalid header: {0}", e.StackTrace);
                Debug.LogException(e);
            }

            // default(T) is null when T is a class, so callers must check for it.
            if (!isSuccess) return fResponse;

            try
            {
                //Response Data
                ISFSArray fResponseDataArray = response.GetSFSArray("$D");
                fResponse.Read(fResponseDataArray);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Could not read the data of requestType={0}, id={1}, class={2}, reason={3}", fResponseHeader.ResponseType, fResponseHeader.ResponseId, typeof(T), e.StackTrace);
            }

            return fResponse;
        }

        public abstract void Read(ISFSArray body);
    }
}
