/*
 * Listens for SmartFox invitations and their replies once the shared connection is up, and removes
 * those listeners when the component is destroyed. Each incoming invitation is wrapped with its
 * arrival time and passed to subscribers of OnNewInvitation, unless the last joined room belongs
 * to the "customsolo" group. Accepted replies are told apart by a key in their data. A friend
 * request adds the invitee as a buddy, and a custom-room request drops the invitee from the custom
 * room UI's invitee list.
 */
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Requests.Buddylist;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs a server invitation with the Time.time value at which it arrived, and copies its Id into
/// its own field.
/// </summary>
public class CWInvitation
{
    public int id;
    public float timeReceive;
    public Sfs2X.Entities.Invitation.Invitation invitation;

    public CWInvitation(float _timeReceive, Sfs2X.Entities.Invitation.Invitation _invitation)
    {
        timeReceive = _timeReceive;
        invitation = _invitation;
        id = _invitation.Id;
    }
}

public class InvitationController : MonoBehaviour
{
    SmartFox sfs;
    public delegate void DelegateNewInvitation(CWInvitation invitation);
    public event DelegateNewInvitation OnNewInvitation;

    IEnumerator Start()
    {
        // Without the singleton the coroutine ends at once, and this component never listens for
        // invitations.
        if (OverloadSFS.Instance == null)
            yield break;

        while (!OverloadSFS.Instance.SFS.IsConnected)
            yield return null;

        sfs = OverloadSFS.Instance.SFS;

        sfs.AddEventListener(SFSEvent.INVITATION, OnInvitationReceived);
        sfs.AddEventListener(SFSEvent.INVITATION_REPLY, OnInvitationReply);
        sfs.AddEventListener(SFSEvent.INVITATION_REPLY_ERROR, OnInvitationReplyError);

        yield return null;
    }

    void OnDestroy()
    {
        // sfs is only set just before Start registers the listeners, so a null value means there
        // is nothing to remove.
        if (sfs != null)
        {
            sfs.RemoveEventListener(SFSEvent.INVITATION, OnInvitationReceived);
            sfs.RemoveEventListener(SFSEvent.INVITATION_REPLY, OnInvitationReply);
            sfs.RemoveEventListener(SFSEvent.INVITATION_REPLY_ERROR, OnInvitationReplyError);
        }
    }

    void OnInvitationReceived(BaseEvent evt)
    {
        // While the user is in a room of the customsolo group, incoming invitations are dropped
        // and subscribers never see them.
        if (sfs.LastJoinedRoom.GroupId == "customsolo")
        {
            return;
        }

        Sfs2X.Entities.Invitation.Invitation invitation = (Sfs2X.Entities.Invitation.Invitation)evt.Params["invitation"];
        CWInvitation ivt = new CWInvitation(Time.time, invitation);
        // With no subscribers, the wrapped invitation is discarded.
        if (OnNewInvitation != null) OnNewInvitation(ivt);
    }

    void OnInvitationReply(BaseEvent evt)
    {
        Debug.Log("Reply invitation ne");
        Sfs2X.Entities.Invitation.InvitationReply reply = (Sfs2X.Entities.Invitation.InvitationReply)evt.Params["reply"];
        Sfs2X.Entities.User invitee = (Sfs2X.Entities.User)evt.Params["invitee"];
        Sfs2X.Entities.Data.SFSObject data = (Sfs2X.Entities.Data.SFSObject)evt.Params["data"];

        // The data keys alone decide the action. An accepted reply with no data, or with neither
        // key, is ignored, and IsAddFriend wins if both keys are present.
        if (reply == Sfs2X.Entities.Invitation.InvitationReply.ACCEPT)
        {
            if (data != null && data.ContainsKey("IsAddFriend"))
            {
                Debug.Log(invitee.Name + " accepted add friend");
                // The buddy is added only after the invitee accepts, so a friend request goes
                // through the invitation flow.
                sfs.Send(new AddBuddyRequest(invitee.Name));
            }
            else if (data != null && data.ContainsKey("JoinCustomRoom"))
            {
                Debug.Log(invitee.Name + " accepted join your custom room");

                GarageSceneController.Instance.customRoomUI.RemoveUserFromInviteeList(invitee);
            }
        }
        else if (reply == Sfs2X.Entities.Invitation.InvitationReply.REFUSE)
        {
            Debug.Log(invitee.Name + " refused your invitation");
        }
    }

    void OnInvitationReplyError(BaseEvent evt)
    {
        // Raised when the user's own reply to an invitation fails; the error is only logged.
        Debug.LogError("Failed to reply to invitation due to the following problem: " + (string)evt.Params["errorMessage"]);
    }
}
