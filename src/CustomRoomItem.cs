/*
 * One row of the custom room list; clicking it records the room id and either opens the password
 * dialog or sends joinCustomRoom with the selected car and support skill.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

public class CustomRoomItem : MonoBehaviour {

    public int roomId;
    public Text lbHostId;
    public Text lbRoomTitle;
    public Text lbPlayers;
    public Image imgMap;

    public GameObject modeParentObj;

    public GameObject lockIcon;

    public GameObject inputPassEnterRoomUI;

    /// <summary>
    /// The visible lock icon marks the room as password protected; roomIdSelected and
    /// roomPassProtected let the password dialog send the join later.
    /// </summary>
    public void OnClickedItem()
    {
        ListCustomRoomUI.roomIdSelected = roomId;

        if (lockIcon.activeSelf)
        {
            ListCustomRoomUI.roomPassProtected = true;
 
            inputPassEnterRoomUI.SetActive(true);
        }
        else
        {
            ListCustomRoomUI.roomPassProtected = false;

            ISFSObject param = new SFSObject();
            param.PutInt("RoomID", roomId);
            param.PutInt("car_chosen", CarListComp.selectedIdxCar);
            param.PutInt("support_skill", SkillListComp.idSkillChosen);

            ExtensionRequest request = new ExtensionRequest("joinCustomRoom", param);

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
}
