/*
 * Shows one received room invitation with a per-second countdown and lets the player accept or
 * decline it. InviteListUI sets invitation and time before activating the row. Each way of closing
 * the row (expiry, declining or a direct accept) removes the invitation from
 * GarageSceneController.dictInvitations and updates the invite count; closing the list before
 * expiry keeps it. Accepting sends joinCustomRoom, or opens the password dialog for protected
 * rooms.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Invitation;
using Sfs2X.Requests.Game;
using Sfs2X.Requests;
using Sfs2X.Entities.Data;

public class InviteItem : MonoBehaviour {

    public Text lbRoomDescription;

    public Button btnOK;

    [HideInInspector]
    public Sfs2X.Entities.Invitation.Invitation invitation;

    [HideInInspector]
    public int time = 20;

    public GameObject inputPassEnterRoomUI;

    void OnEnable()
    {
        if (time > 0)
        {
            // The first tick runs at once, so time 20 reaches 0 after 19 seconds; a row enabled
            // with no time left just has OK disabled.
            InvokeRepeating("TimeCountdown", 0, 1);
        }
        else
        {
            btnOK.interactable = false;
        }
    }

    void OnDisable()
    {
        // A row closed after expiry removes its invitation here; an unexpired one stays in the
        // dictionary and is rebuilt the next time the list opens.
        if (time <= 0)
        {
            ManualSingletonMono<GarageSceneController>.Instance.dictInvitations.Remove(invitation.Id);
            ManualSingletonMono<GarageSceneController>.Instance.UpdateNumInviteList(false);
        }

        CancelInvoke("TimeCountdown");
    }

    void TimeCountdown()
    {
        time--;
        if (time <= 0)
        {
            btnOK.interactable = false;
            ManualSingletonMono<GarageSceneController>.Instance.dictInvitations.Remove(invitation.Id);
            ManualSingletonMono<GarageSceneController>.Instance.UpdateNumInviteList(false);
            CancelInvoke("TimeCountdown");
            Destroy(gameObject);
        }
    }

    public void OnClickedOK()
    {
        if (invitation.Id == -1)
        {
            Debug.LogError("WTF???");
            return;
        }

        // roomId stays -1 when the invitation names no room, and then accepting sends nothing.
        int roomId = -1;
        if (invitation.Params.ContainsKey("roomId"))
        {
            roomId = invitation.Params.GetInt("roomId");
            // Stored for InviteListUI.OnClickedJoinRoomPass, which sends the join once a password
            // is typed.
            InviteListUI.roomIdSelected = roomId;
        }

        bool isPassProtected = false;
        if (invitation.Params.ContainsKey("passProtected"))
        {
            isPassProtected = invitation.Params.GetBool("passProtected");
        }

        if (isPassProtected)
        {
            inputPassEnterRoomUI.SetActive(true);
            return;
        }

        // An invitation to the room the player is already in is neither answered nor joined.
        if (OverloadSFS.Instance.SFS.LastJoinedRoom.Id != roomId && roomId != -1)
        {
            ISFSObject param = new SFSObject();

            param.PutBool("JoinCustomRoom", true);

            OverloadSFS.Instance.SFS.Send(new InvitationReplyRequest(invitation, Sfs2X.Entities.Invitation.InvitationReply.ACCEPT, param));

            ManualSingletonMono<GarageSceneController>.Instance.UpdateNumInviteList(false);
            // Destroy takes effect at the end of the frame, so the rest of this method still runs.
            Destroy(gameObject);
            ManualSingletonMono<GarageSceneController>.Instance.dictInvitations.Remove(invitation.Id);

            ISFSObject parameters = new SFSObject();
            parameters.PutInt("RoomID", roomId);
            parameters.PutInt("car_chosen", CarListComp.selectedIdxCar);
            parameters.PutInt("support_skill", SkillListComp.idSkillChosen);

            ExtensionRequest request = new ExtensionRequest("joinCustomRoom", parameters);

            if (OverloadSFS.Instance.SFS != null)
            {
                OverloadSFS.Instance.SFS.Send(request);
            }
            else
            {
                OverloadSFS.Instance.ShowNetworkError(string.Empty);
            }
        }
    }

    public void OnClickedDecline()
    {
        if (invitation == null)
        {
            Debug.LogError("WTF???");
            return;
        }

        // A REFUSE reply is sent only while OK is still enabled, that is, before the invitation
        // expired.
        if (btnOK.interactable)
        {
            OverloadSFS.Instance.SFS.Send(new InvitationReplyRequest(invitation, Sfs2X.Entities.Invitation.InvitationReply.REFUSE));
        }

        ManualSingletonMono<GarageSceneController>.Instance.dictInvitations.Remove(invitation.Id);
        ManualSingletonMono<GarageSceneController>.Instance.UpdateNumInviteList(false);

        Destroy(gameObject);
    }
}
