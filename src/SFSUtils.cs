/*
 * Builds unique, timestamp-based message identifiers and wraps common SmartFoxServer client
 * requests: login and logout, room joining and subscription, ping and messages. Each wrapper
 * builds one request object and sends it through the shared connection at
 * OverloadSFS.Instance.SFS. Identifiers are made in batches under a lock on a static queue, so
 * each read of MessageIdentifier normally just dequeues a ready id.
 */
using System;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Requests;
using Sfs2X.Entities.Data;
using System.Collections;
using Sfs2X.Entities;
using System.Collections.Generic;

public sealed class SFSUtils
{
    #region fields

    /// <summary>
    /// A refill tops the queue back up to this many ids.
    /// </summary>
    const int GENERATE_ID_QUEUE_SIZE = 100;

    const float GENERATE_ID_THRESHOLD = 0.3f;

    /// <summary>
    /// A refill starts only when fewer than this many ids remain.
    /// </summary>
    const int GENERATE_ID_MIN_SIZE = 30;

    static Queue<String> _cacheGeneratedId;

    static long _lastGeneratedTicks;

    #endregion

    /// <summary>
    /// Mỗi gói tin gửi cần có 1 id. Biên dịch giữa tần suất gửi và tạo id chọn giá trị trung bình
    /// </summary>
    public static String MessageIdentifier
    {
        get
        {
            if (_cacheGeneratedId == null)
            {
                _cacheGeneratedId = new Queue<string>();
            }

            String result = String.Empty;
            lock (_cacheGeneratedId)
            {
                if (_cacheGeneratedId.Count < GENERATE_ID_MIN_SIZE)
                {
                    // Adds enough ids to reach the full queue size; for example, with 29 left, 71
                    // are added.
                    for (int i = GENERATE_ID_QUEUE_SIZE - _cacheGeneratedId.Count; i > 0; i--)
                    {
                        // Ticks are forced above the last issued value, so ids made within one
                        // clock tick still differ; if Now and the last value are both 500, this id
                        // uses 501.
                        long ticks = Math.Max(DateTime.Now.Ticks, _lastGeneratedTicks + 1);
                        _lastGeneratedTicks = ticks;
                        // The 8 tick bytes become URL-safe Base64, with '+' and '/' swapped for
                        // '-' and '_' and the single '=' pad dropped, giving 11 characters.
                        _cacheGeneratedId.Enqueue(Convert.ToBase64String(BitConverter.GetBytes(ticks)).Replace("+", "-").Replace("/", "_").TrimEnd('='));
                    }
                }

                result = _cacheGeneratedId.Dequeue();
            }

            return result;
        }
    }

    #region WRAPPER

    /// <summary>
    /// The extra parameter object is passed only when one is given.
    /// </summary>
    public static void Login(string user, string pwd, string zone, ISFSObject param = null)
    {
        if (param == null)
        {
            OverloadSFS.Instance.SFS.Send(new LoginRequest(user, pwd, zone));
        }
        else
        {
            OverloadSFS.Instance.SFS.Send(new LoginRequest(user, pwd, zone, param));
        }
    }

    public static void Logout()
    {
        OverloadSFS.Instance.SFS.Send(new LogoutRequest());
    }

    public static void JoinRoom(object id, bool asSpectator = true, string pwd = "", bool leaveLastJoinRoom = true)
    {
        // Holds the last joined room's id only when leaving is requested and such a room exists;
        // otherwise null is sent.
        int? lastRoomId = null;
        if (leaveLastJoinRoom && OverloadSFS.Instance.SFS.LastJoinedRoom != null)
        {
            lastRoomId = OverloadSFS.Instance.SFS.LastJoinedRoom.Id;
        }

        OverloadSFS.Instance.SFS.Send(new JoinRoomRequest(id, pwd, lastRoomId, asSpectator));
    }

    public static void LeaveRoom(Room room = null)
    {
        OverloadSFS.Instance.SFS.Send(new LeaveRoomRequest(room));
    }

    public static void SubscribeRoom(string groupId)
    {
        OverloadSFS.Instance.SFS.Send(new SubscribeRoomGroupRequest(groupId));
    }

    public static void UnSubscribeRoom(string groupId)
    {
        OverloadSFS.Instance.SFS.Send(new UnsubscribeRoomGroupRequest(groupId));
    }

    public static void PingPong()
    {
        OverloadSFS.Instance.SFS.Send(new PingPongRequest());
    }

    public static void PublicMessage(string msg, ISFSObject parameters = null, Room targetRoom = null)
    {
        OverloadSFS.Instance.SFS.Send(new PublicMessageRequest(msg, parameters, targetRoom));
    }

    public static void PrivateMessage(string msg, int recipientId, ISFSObject parameters = null)
    {
        OverloadSFS.Instance.SFS.Send(new PrivateMessageRequest(msg, recipientId, parameters));
    }

    #endregion
}
