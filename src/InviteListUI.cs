/*
 * Lists pending room invitations and joins invited rooms that need a password. OnEnable builds one
 * InviteItem per entry of GarageSceneController.dictInvitations, and OnDisable destroys the rows,
 * so the list is rebuilt from the dictionary each time it opens. OnClickedJoinRoomPass combines
 * roomIdSelected, which InviteItem sets when OK is clicked, with the typed password.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

public class InviteListUI : MonoBehaviour {

    public GameObject inviteItemPrefab;

    public GameObject inviteContent;

    public InputField inputPass;

    /// <summary>
    /// Room id of the invitation whose OK was clicked; -1 blocks the password join.
    /// </summary>
    public static int roomIdSelected;

    void OnEnable()
    {
        foreach (var inviteItem in ManualSingletonMono<GarageSceneController>.Instance.dictInvitations)
        {
            GameObject go = SGGameObjectUtils.LoadGameObject(inviteContent.transform, inviteItemPrefab);

            if (go.GetComponent<InviteItem>() != null)
            {
                string mode = string.Empty;
                if (inviteItem.Value.invitation.Params.ContainsKey("mode"))
                {
                    mode = inviteItem.Value.invitation.Params.GetUtfString("mode");
                }

                string map = string.Empty;
                if (inviteItem.Value.invitation.Params.ContainsKey("map"))
                {
                    map = inviteItem.Value.invitation.Params.GetUtfString("map");
                }

                InviteItem newInviteItem = go.GetComponent<InviteItem>();
                // Shows the inviter's NICK_NAME user variable with the mode and map from the
                // invitation params; a missing key shows as empty.
                newInviteItem.lbRoomDescription.text = "<color=#71A002>" + inviteItem.Value.invitation.Inviter.GetVariable("NICK_NAME").GetStringValue() + "</color>" +
                    "\n<color=#0998B5>Mode:</color> " + mode + "\n<color=#0998B5>Map:</color> " + map;

                // Remaining time is SecondsForAnswer minus whole seconds since receipt: 20
                // seconds, received 7.6 s ago, gives 20 - 7 = 13.
                float deltaTime = Time.time - inviteItem.Value.timeReceive;
                newInviteItem.invitation = inviteItem.Value.invitation;
                newInviteItem.time = inviteItem.Value.invitation.SecondsForAnswer - (int)deltaTime;

                // Activated only after time and invitation are set, because InviteItem.OnEnable
                // reads time to start or skip the countdown.
                go.SetActive(true);
            }
        }
    }

    void OnDisable()
    {
        SGGameObjectUtils.ClearAllChild(inviteContent);
    }

    public void OnClickedJoinRoomPass()
    {
        string passInput = inputPass.text;

        // An empty password sends nothing; the field is cleared either way.
        if (passInput != string.Empty)
        {
            if (roomIdSelected == -1)
            {
                return;
            }

            ISFSObject parameters = new SFSObject();
            parameters.PutInt("RoomID", roomIdSelected);
            parameters.PutInt("car_chosen", CarListComp.selectedIdxCar);
            parameters.PutInt("support_skill", SkillListComp.idSkillChosen);
            parameters.PutUtfString("Pass", passInput);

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

        inputPass.text = string.Empty;
    }

    public void OnClickedExit()
    {
        this.gameObject.SetActive(false);
    }
}
