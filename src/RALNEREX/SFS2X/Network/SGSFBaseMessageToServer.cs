/*
 * Builds the payload for a one-way message to the server. The payload is an SFSObject whose "$H"
 * array holds false (not bidirectional) and the message type as an int, and whose "$D" array is
 * filled by the subclass's Write. Unlike requests, no id is added to the header.
 */
using System;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace RALNEREX.SFS2X.Network
{
    // Base Message
    public abstract class SGSFBaseMessageToServer : ISGSFMessageToServer
    {
        public SGSFBaseMessageToServer(SGSFMessageToServerType type)
        {
            this.MessageType = type;
        }

        public SGSFMessageToServerType MessageType { get; protected set; }

        public ISFSObject GetRequestData()
        {
            ISFSObject fRequestObject = new SFSObject();
            ISFSArray fRequestHeaderArray = new SFSArray();
            //Bidirectional or Not
            fRequestHeaderArray.AddBool(false);
            //Request Operation Type
            fRequestHeaderArray.AddInt(MessageType.GetHashCode());
            ISFSArray fRequestDataArray = new SFSArray();
            // Write runs on every GetRequestData call, so each call builds a fresh object from the
            // subclass's current state.
            Write(fRequestDataArray);
            fRequestObject.PutSFSArray("$H", fRequestHeaderArray);
            fRequestObject.PutSFSArray("$D", fRequestDataArray);

            return fRequestObject;
        }

        public abstract void Write(ISFSArray body);
    }
}
