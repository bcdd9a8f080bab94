/*
 * Keeps a dictionary of custom rooms keyed by room id and builds the room list UI from it.
 * OnExtensionResponse fills the dictionary from server extension replies: a full list, single
 * additions and removals. After each change the whole list of items is rebuilt. The selection is
 * held in static fields, which OnEnable clears. Joining sends a joinCustomRoom extension request
 * with the room id, the chosen car and the support skill. For a password-protected room, the
 * password panel opens first and its submit handler adds the password to the request.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Requests;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;
using Sfs2X.Util;

public class ListCustomRoomUI : MonoBehaviour {

    public GameObject btnBackRoomList;

    public GameObject roomItemPrefab;
    public GameObject roomContent;

    public GameObject roomPassUI;
    public InputField inputSearchHost;
    public InputField inputEnterRoomPass;

    /// <summary>
    /// These statics are shared with other components: roomIdSelected of -1 means no room is
    /// chosen, and roomPassProtected decides whether joining goes through the password panel.
    /// </summary>
    public static bool roomPassProtected = false;
    public static int roomIdSelected;
    public static string titlePassRoom;

    /// <summary>
    /// This is an instance field, so its entries survive the panel being disabled and enabled
    /// again; OnEnable only rebuilds the items from what is already stored.
    /// </summary>
    public Dictionary<int, CWCustomRoom> listCustomRooms = new Dictionary<int, CWCustomRoom>();


    void OnEnable()
    {
        roomIdSelected = -1;
        roomPassProtected = false;
        titlePassRoom = string.Empty;
        LoadRoomObject();
        // The garage character list is hidden while the room list is shown; OnClickedBack turns
        // the garage model and menu button back on.
        ManualSingletonMono<GarageSceneController>.Instance.characterList.SetActive(false);
        btnBackRoomList.SetActive(true);
    }

    void OnDisable()
    {
        btnBackRoomList.SetActive(false);
        roomPassUI.SetActive(false);
    }

    void LoadRoomObject()
    {
        // The list is rebuilt from scratch: every child is removed, then one item is created per
        // dictionary entry, so the item order follows the dictionary's order.
        SGGameObjectUtils.ClearAllChild(roomContent);
        int childCount = 0;
        CustomRoomItem item = null;
        foreach (KeyValuePair<int, CWCustomRoom> room in listCustomRooms)
        {
            item = null;
            var obj = SGGameObjectUtils.LoadGameObject(roomContent.transform, roomItemPrefab);
            // Each item is named by its room id, for example "12", so the removal handler can find
            // and destroy it with FindChild.
            obj.name = room.Key + "";
            if (obj.GetComponent<CustomRoomItem>() != null)
            {
                item = obj.GetComponent<CustomRoomItem>();
            }
            if (item != null)
            {
                item.roomId = room.Key;
                item.lbHostId.text = room.Key + "";
                item.lbPlayers.text = room.Value.countUserInRoom + "/" + room.Value.maxUserInRoom;
                // The room's groupId picks which of the first three children of modeParentObj is
                // visible; any other groupId leaves those children as the prefab set them.
                if (room.Value.groupId == "customsolo")
                {
                    item.modeParentObj.transform.GetChild(0).gameObject.SetActive(true);
                    item.modeParentObj.transform.GetChild(1).gameObject.SetActive(false);
                    item.modeParentObj.transform.GetChild(2).gameObject.SetActive(false);
                }
                else if (room.Value.groupId == "customteam")
                {
                    item.modeParentObj.transform.GetChild(0).gameObject.SetActive(false);
                    item.modeParentObj.transform.GetChild(1).gameObject.SetActive(true);
                    item.modeParentObj.transform.GetChild(2).gameObject.SetActive(false);
                }
                else if (room.Value.groupId == "customteamcapture")
                {
                    item.modeParentObj.transform.GetChild(0).gameObject.SetActive(false);
                    item.modeParentObj.transform.GetChild(1).gameObject.SetActive(false);
                    item.modeParentObj.transform.GetChild(2).gameObject.SetActive(true);
                }
                if (room.Value.isPassProtected)
                {
                    item.lockIcon.SetActive(true);
                }
                else
                {
                    item.lockIcon.SetActive(false);
                }
            }
            ConfigMapRecord map = SGConfigManager.configMaps.GetMapByID(room.Value.mapId);
            if (map != null)
            {
                item.imgMap.sprite = SpriteRepository.GetMapSprite(map.iconName);
            }
            item.gameObject.SetActive(true);
            childCount++;
        }
    }

    public void OnExtensionResponse(BaseEvent evt)
    {
        string cmd = (string)evt.Params["cmd"];
        ISFSObject dataObj = (SFSObject)evt.Params["params"];
        switch (cmd)
        {
            case "getCustomRooms":
                if (dataObj.ContainsKey("arrRooms"))
                {
                    ISFSArray arrRooms = dataObj.GetSFSArray("arrRooms");
                    // Each array element is one room: unknown ids create a new entry, and known
                    // ids have their map, mode, player counts, map name and lock state updated in
                    // place.
                    for (int i = 0; i < arrRooms.Size(); i++)
                    {
                        SFSObject room = (SFSObject)arrRooms.GetElementAt(i);
                        int roomId = room.GetInt("roomId");
                        int mapId = room.GetInt("mapId");
                        int countUserInRoom = room.GetInt("countUserInRoom");
                        int maxUsers = room.GetInt("maxUsers");
                        bool passProtected = room.GetBool("passProtected");
                        string groupId = room.GetUtfString("groupId");
                        string roomTitle = room.GetUtfString("roomTitle");
                        string mapName = string.Empty;
                        ConfigMapRecord map = SGConfigManager.configMaps.GetMapByID(mapId);
                        if (map != null)
                        {
                            mapName = map.titleName;
                        }
                        if (!listCustomRooms.ContainsKey(roomId))
                        {
                            CWCustomRoom customRooms = new CWCustomRoom(roomId, mapId, countUserInRoom, maxUsers, mapName, roomTitle, groupId, passProtected);
                            listCustomRooms[roomId] = customRooms;
                        }
                        else
                        {
                            listCustomRooms[roomId].mapId = mapId;
                            listCustomRooms[roomId].groupId = groupId;
                            listCustomRooms[roomId].maxUserInRoom = maxUsers;
                            listCustomRooms[roomId].countUserInRoom = countUserInRoom;
                            listCustomRooms[roomId].maxUserInRoom = maxUsers;
                            listCustomRooms[roomId].mapName = mapName;
                            listCustomRooms[roomId].isPassProtected = passProtected;
                        }
                    }
                    // The UI is rebuilt once after the whole array is processed; rooms stored
                    // earlier but missing from this reply stay in the dictionary.
                    LoadRoomObject();
                }
                break;
            case "customRoomAdded":
                Debug.LogWarning("Custom Room Added");
                if (dataObj.ContainsKey("roomId"))
                {
                    int roomId = dataObj.GetInt("roomId");
                    // An id that is already stored only logs an error, and the stored entry is
                    // left unchanged.
                    if (listCustomRooms.ContainsKey(roomId))
                    {
                        Debug.LogError("WTF!!! Room moi tao ma` da co san trong list???");
                    }
                    else
                    {
                        int mapId = dataObj.GetInt("mapId");
                        int countUserInRoom = dataObj.GetInt("countUserInRoom");
                        int maxUsers = dataObj.GetInt("maxUsers");
                        bool passProtected = dataObj.GetBool("passProtected");
                        string groupId = dataObj.GetUtfString("groupId");
                        string roomTitle = dataObj.GetUtfString("roomTitle");
                        string mapName = string.Empty;
                        ConfigMapRecord map = SGConfigManager.configMaps.GetMapByID(mapId);
                        if (map != null)
                        {
                            mapName = map.titleName;
                        }
                        CWCustomRoom r = new CWCustomRoom(roomId, mapId,  countUserInRoom, maxUsers, mapName, roomTitle, groupId, passProtected);
                        listCustomRooms[roomId] = r;
                        LoadRoomObject();
                    }
                }
                break;
            case "customRoomRemoved":
                Debug.LogWarning("Custom Room Removed");
                if (dataObj.ContainsKey("roomId"))
                {
                    // The entry and its item, found by the room-id name, are both removed.
                    listCustomRooms.Remove(dataObj.GetInt("roomId"));
                    Transform child = roomContent.transform.FindChild(dataObj.GetInt("roomId") + "");
                    if (child != null)
                    {
                        Destroy(child.gameObject);
                    }
                }
                // This runs even when the reply has no roomId, so the list is always rebuilt for
                // this command.
                LoadRoomObject();
                break;
            default:
                break;
        }
    }

    public void OnClickedJoinRoom()
    {
        // The -1 set in OnEnable means nothing is selected yet, so the click does nothing.
        if (roomIdSelected == -1)
            return;
        if (!roomPassProtected)
        {
            ISFSObject data = new SFSObject();
            data.PutInt("RoomID", roomIdSelected);
            data.PutInt("car_chosen", CarListComp.selectedIdxCar);
            data.PutInt("support_skill", SkillListComp.idSkillChosen);
            ExtensionRequest er = new ExtensionRequest("joinCustomRoom", data);
            // Without a SmartFox instance the request is not sent, and a network error is shown
            // instead.
            if (OverloadSFS.Instance.SFS != null)
            {
                OverloadSFS.Instance.SFS.Send(er);
            }
            else
            {
                OverloadSFS.Instance.ShowNetworkError(string.Empty);
            }
        }
        else
        {
            // Protected rooms only open the password panel here; the request is sent from
            // OnClickedJoinRoomPass.
            roomPassUI.SetActive(true);
        }
    }

    public void OnClickedBack()
    {
        ManualSingletonMono<GarageSceneController>.Instance.SetActiveGarageModel(true);
        ManualSingletonMono<GarageSceneController>.Instance.btnMenu.SetActive(true);
        gameObject.SetActive(false);
    }

    public void OnSubmitSearchHost()
    {
        if (inputSearchHost.text != string.Empty)
        {
        }
    }

    public void OnExitRoomPass()
    {
        roomPassUI.SetActive(false);
    }

    public void OnClickedJoinRoomPass()
    {
        string pass = inputEnterRoomPass.text;
        // An empty password sends nothing, and the input is cleared on the line at the end. The
        // early return for an unselected room skips that clearing.
        if (pass != string.Empty)
        {
            if (roomIdSelected == -1)
                return;
            ISFSObject data = new SFSObject();
            data.PutInt("RoomID", roomIdSelected);
            data.PutInt("car_chosen", CarListComp.selectedIdxCar);
            data.PutInt("support_skill", SkillListComp.idSkillChosen);
            // This matches the unprotected join request, with the typed password added under
            // "Pass".
            data.PutUtfString("Pass", pass);
            ExtensionRequest er = new ExtensionRequest("joinCustomRoom", data);
            if (OverloadSFS.Instance.SFS != null)
            {
                OverloadSFS.Instance.SFS.Send(er);
            }
            else
            {
                OverloadSFS.Instance.ShowNetworkError(string.Empty);
            }
        }
        inputEnterRoomPass.text = string.Empty;
    }
}
