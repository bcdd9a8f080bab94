/*
 * One invitable user in the room invite list. OnSendInvite sends a SmartFox invitation to that
 * user for the last joined room, then hides the row. The invitation carries the mode, map and
 * password flag that InviteListUI and InviteItem read on the receiving side.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;
using Sfs2X.Requests.Game;
using System.Collections.Generic;

public class InviteCustomRoomItem : MonoBehaviour {

    public Text lbUsername;

    public Button btnInvite;

    private string userId;

    [HideInInspector]
    public string mapName;

    [HideInInspector]
    public bool isPasswordProtected;

    public string UserId
    {
        get
        {
            return userId;
        }
        set
        {
            userId = value;
        }
    }

    public void OnSendInvite()
    {
        // Nothing is sent while disconnected.
        if (OverloadSFS.Instance.SFS.IsConnected == false)
        {
            return;
        }

        SmartFox sfs = OverloadSFS.Instance.SFS;
        Debug.Log("OnSendInvite " + userId);
        User userInvited = sfs.UserManager.GetUserByName(userId);
        List<object> list = new List<object>();
        list.Add(userInvited);

        ISFSObject parameters = new SFSObject();

        // The mode text is sent as written and shown as is to the invitee; other game modes send
        // no mode key, so the invitee sees an empty mode.
        if (ManualSingletonMono<GarageSceneController>.Instance.currentGameMode == GameMode.SoloDeathMatch)
        {
            parameters.PutUtfString("mode", "Deatchmatch");
        }
        else if (ManualSingletonMono<GarageSceneController>.Instance.currentGameMode == GameMode.TeamDeathMatch)
        {
            parameters.PutUtfString("mode", "Team Deatchmatch");
        }
        else if (ManualSingletonMono<GarageSceneController>.Instance.currentGameMode == GameMode.CaptureThePoint)
        {
            parameters.PutUtfString("mode", "Capture The Flag");
        }

        parameters.PutUtfString("map", mapName);
        parameters.PutInt("roomId", sfs.LastJoinedRoom.Id);
        parameters.PutBool("passProtected", isPasswordProtected);

        // 20 is the number of seconds the invitee has to answer; InviteListUI works out the
        // remaining countdown from it.
        sfs.Send(new InviteUsersRequest(list, 20, parameters));

        // Hiding the row stops the same user from being invited again from it.
        this.gameObject.SetActive(false);
    }
}
