/*
 * One pending request, keyed by the request's id. It stays Requesting until the reply arrives
 * (OnCompleted) or until Requesting has aged it past its timeout (State.Timeout). OnTimeout then
 * tells the callback, with no reply data, and marks the unit as timed out so that it is dropped.
 */
using System;
using Sfs2X.Entities.Data;

namespace RALNEREX.SFS2X.Network
{
    public class SGSFRequestUnit
    {
        public enum State
        {
            Requesting,
            Completed,
            Timeout
        }

        private Action<ISFSObject, SGSFRequestUnit> onCompleted;
        private float timeout;
        private float elapsed;

        public SGSFRequestUnit(ISGSFRequest request, Action<ISFSObject, SGSFRequestUnit> onCompleted, int timeout)
        {
            Id = request.GetRequestId();
            this.onCompleted = onCompleted;
            this.timeout = timeout;
            StateStatus = State.Requesting;
        }

        public string Id
        {
            get;
            private set;
        }

        public State StateStatus
        {
            get;
            private set;
        }

        /// <summary>
        /// True once OnTimeout has told the callback, so the unit is only dropped afterwards.
        /// </summary>
        public bool IsTimeOut
        {
            get;
            private set;
        }

        public void Requesting(float delta)
        {
            if (StateStatus != State.Requesting) return;

            elapsed += delta;
            if (elapsed >= timeout)
                StateStatus = State.Timeout;
        }

        public void OnCompleted(ISFSObject data)
        {
            StateStatus = State.Completed;
            if (onCompleted != null)
                onCompleted(data, this);
        }

        public void OnTimeout()
        {
            StateStatus = State.Timeout;
            IsTimeOut = true;
            if (onCompleted != null)
                onCompleted(null, this);
        }
    }
}
