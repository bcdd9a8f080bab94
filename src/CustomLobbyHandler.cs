/*
 * Drives the custom-room panel of a SmartFox client: host-only start and map controls, the
 * selected map, player slots in a solo or two-team layout, chat, and an invite list of lobby users
 * who are not in the room. InitRoom must run first, since the public event handlers rely on the
 * room and host name it stores. Room variables such as creator, mapId, listPlayerInRoom,
 * roomInstanced, prepareBattle and timeCountdown update the UI and trigger the scene load. User
 * actions go out as extension requests (startGameCustomRoom, changeTeam, changeMap) or public
 * messages, and the server's replies come back through OnExtensionResponse and room variable
 * updates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Requests;
using Sfs2X.Entities.Data;

public class CustomLobbyHandler : MonoBehaviour {

	public GameObject chatUI;
	public GameObject inviteUI;
	public GameObject prefabInviteItem;
	public GameObject btnBackCustomRoom;
	public GameObject selectMapObject;
	public GameObject nonGroupTeam;
	public List<SlotActivePlayer> listSoloPlayers;

	public GameObject contentInvitee;
	public GameObject groupTeam;

    public List<SlotActivePlayer> teamA = new List<SlotActivePlayer>();
    public List<SlotActivePlayer> teamB = new List<SlotActivePlayer>();

	public Button btnStartGame;
	public InputField inputChat;
	public Text lbMsg;
	public Text lbMapName;
	public Scrollbar bar;
	public Image imgMap;

	/// <summary>
	/// Set by InitRoom and read by most handlers; the invite list is not built while it is null.
	/// </summary>
	Room currentRoom;
    /// <summary>
    /// The map id on display; OnClickedSelectMap steps from it and ChangeMap resets it from the
    /// room variable.
    /// </summary>
    int curSelectedIndexMap;
	public Room RoomData{
		get {return currentRoom;}
		set {currentRoom = value;}
	}

	/// <summary>
	/// True when the room's creator variable names the local user; gates OnClickStartGame and the
	/// unbalanced-team prompt.
	/// </summary>
	bool isMeHoster = false;
	string hosterName = string.Empty;
	SmartFox sfs;

	/// <summary>
	/// Start and map controls stay hidden until InitRoom or a creator update shows that the local
	/// user is the host.
	/// </summary>
	void Awake(){
		sfs = OverloadSFS.Instance.SFS;
		btnStartGame.interactable = false;
		btnStartGame.gameObject.SetActive (false);
		selectMapObject.gameObject.SetActive (false);
    }

	/// <summary>
	/// Resets the controls, works out host status from the creator variable, shows the map from
	/// mapId if present, and picks the solo or team layout from the room's group id.
	/// </summary>
	public void InitRoom(User u, Room r){
        Debug.Log("Init Custom Room " + r.Name + " for "+ u.GetVariable("NICK_NAME").GetStringValue());

		btnStartGame.interactable = false;
		btnStartGame.gameObject.SetActive (false);
		selectMapObject.gameObject.SetActive (false);
        // Resets the chat label position that OnPublicMessage moves as the text grows.
        lbMsg.rectTransform.anchoredPosition = new Vector3(0, -50, 0);

		currentRoom = r;

        hosterName = r.GetVariable("creator").GetStringValue();
        isMeHoster = false;
        var userHost = r.GetUserByName(hosterName);
        if (userHost != null) {
            if (userHost.IsItMe) {
                isMeHoster = true;
                btnStartGame.interactable = true;
                btnStartGame.gameObject.SetActive(true);
                selectMapObject.gameObject.SetActive(true);
            }
        }
        

		if(currentRoom.ContainsVariable("mapId")){
            int mapId = curSelectedIndexMap = currentRoom.GetVariable("mapId").GetIntValue();
			var map = SGConfigManager.configMaps.GetMapByID(mapId);
			if(map != null){
				lbMapName.text = map.titleName;
				imgMap.sprite = SpriteRepository.GetMapSprite(map.iconName);
				imgMap.gameObject.SetActive (true);
			}
		}
			
		// An unrecognised group id leaves both layouts as they were and sets no mode label.
		if(r.GroupId == "customsolo"){
			nonGroupTeam.SetActive (true);
			groupTeam.SetActive (false);
			SortListPlayerInSolo ();
			ManualSingletonMono<GarageSceneController>.Instance.lbGameMode.text = "DEATHMATCH";
		}
		else if(r.GroupId == "customteam"){
			nonGroupTeam.SetActive (false);
			groupTeam.SetActive (true);
			SortListPlayerInTeam (r);
			ManualSingletonMono<GarageSceneController>.Instance.lbGameMode.text = "TEAM DEATHMATCH";
		}
		else if(r.GroupId == "customteamcapture"){
			nonGroupTeam.SetActive (false);
			groupTeam.SetActive (true);
			SortListPlayerInTeam (r);
			ManualSingletonMono<GarageSceneController>.Instance.lbGameMode.text = "CAPTURE THE FLAG";
		}
		CreateInviteListContent ();
	}

	/// <summary>
	/// Hides the garage menu, the top toggles and the camera orbit while the panel is open;
	/// OnCloseCustomGame turns the toggles back on.
	/// </summary>
	private void OnEnable() {
		ManualSingletonMono<GarageSceneController>.Instance.btnMenu.SetActive(false);
		ManualSingletonMono<GarageSceneController>.Instance.lbGameMode.gameObject.SetActive (true);
		ManualSingletonMono<GarageSceneController>.Instance.cameraOrbit.enabled = false;
		for (int i = 0; i < ManualSingletonMono<GarageSceneController>.Instance.listTopToggle.Length; i++) {
			ManualSingletonMono<GarageSceneController> .Instance.listTopToggle [i].SetActive (false);
		}
		btnBackCustomRoom.SetActive (true);
		imgMap.gameObject.SetActive (true);
    }

    private void OnDisable() {
		// Clears the chat so the next room starts with an empty log.
		lbMsg.text = string.Empty;
        bar.value = 0;
		btnBackCustomRoom.SetActive (false);
    }


    public void OnCloseCustomGame() {
		// Asks the server to leave, then restores the garage toggles and hides the panel without
		// waiting for a reply.
		sfs.Send(new Sfs2X.Requests.LeaveRoomRequest (currentRoom));
		for (int i = 0; i < ManualSingletonMono<GarageSceneController>.Instance.listTopToggle.Length; i++) {
			ManualSingletonMono<GarageSceneController> .Instance.listTopToggle [i].SetActive (true);
		}
		this.gameObject.SetActive (false);
		imgMap.gameObject.SetActive (false);
    }

    public void OnSendChat() {
        // Sending the Public Message...
        if (inputChat.text.Trim() != string.Empty)
        {
            sfs.Send(new PublicMessageRequest(inputChat.text));
            inputChat.text = string.Empty;
        }
    }

    public void OnExtensionResponse(BaseEvent evt)
    {
        // Acts only on the reply codes tested below; any other code is ignored.
        ISFSObject responseParams = (SFSObject)evt.Params["params"];
        int code = responseParams.GetInt("code");

        if (code == (int)GameResponseCode.RESPONSE_SOMETHING_WRONG_POPUP)
        {
            UIManager.ShowMessage("Something went wrong, pls try again!", "ERROR");
            return;
        }

        if (code == (int)GameResponseCode.RESPONSE_NOT_ENOUGH_PLAYER)
        {
            UIManager.ShowMessage("Not enough players", "ERROR");
            return;
        }

        if (code == (int)GameResponseCode.RESPONSE_TWO_TEAM_ISNT_BALANCE)
        {
            // Only the host sees this message; other players get nothing.
            if (sfs.MySelf.Name == hosterName)
            {
                UIManager.ShowMessage("Please wait for other team to join", "ERROR");
            }
            return;        
        }

        if (code == (int)GameResponseCode.RESPONSE_USER_HAS_ALREADY_SIT)
        {
            UIManager.ShowMessage("USER HAS ALREADY SIT", "ERROR");
            return;
        }

        if (code == (int)GameResponseCode.RESPONSE_TWO_TEAM_ISNT_SAME_SIZE)
        {
            // The host may go ahead anyway: answering Yes sends startGameCustomRoom again with
            // teamNoBalance set to true.
            if (isMeHoster == true)
            {
                UIManager.ShowMessage("Two teams are not balance, all players can't get EXP and Coin. Continue?",
                    "WARNING", MessageBox.Buttons.YesNo,
                    delegate (MessageBox.DialogResult call)
                    {
                        if (call == MessageBox.DialogResult.Yes)
                        {
                            ISFSObject data = new SFSObject();
                            data.PutBool("teamNoBalance", true);

                            ExtensionRequest request = new ExtensionRequest("startGameCustomRoom", data);
                            sfs.Send(request);
                        }
                        return true;
                    }
                );
            }
            return;
        }
    }

	public void OnRoomVarUpdate(BaseEvent evt){
		ArrayList changedVars = (ArrayList)evt.Params ["changedVars"];
		Room r = (Room)evt.Params ["room"];

		// Host status is granted only here, when the new creator is the local user.
		if(changedVars.Contains("creator")){
			hosterName = r.GetVariable ("creator").GetStringValue();
            User u = r.GetUserByName(hosterName);
            if (u != null) {
                if (u.IsItMe) {
                    isMeHoster = true;
                    btnStartGame.interactable = true;
                    btnStartGame.gameObject.SetActive(true);
                    selectMapObject.gameObject.SetActive(true);
                }
            }    
        }

		if (changedVars.Contains ("listPlayerInRoom")) {
			SortListPlayerInTeam (r);
		}
            

		if (changedVars.Contains ("mapId")) {
            ChangeMap(r.GetVariable("mapId").GetIntValue());
		}

		// An instanced room either shows the prepare-battle UI, if prepareBattle is set, or loads
		// the map's online scene at once.
		if(changedVars.Contains("roomInstanced")){
			var isInstanced = r.GetVariable ("roomInstanced").GetBoolValue ();
            if (isInstanced) {
                var prepareBattle = r.GetVariable("prepareBattle").GetBoolValue();
                if (prepareBattle) {
                    ManualSingletonMono<GarageSceneController>.Instance.prepareBattleUI.gameObject.SetActive(true);
                }
                else {
                    Debug.LogWarning("Game started roi ne");
                    int mapId = r.GetVariable("mapId").GetIntValue();
                    var map = SGConfigManager.configMaps.GetMapByID(mapId);
                    if (map != null) {
                        OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.START_GAME.ToString(),
                                OverloadAnalytics.Param.StartGame.PLAY_MODE.ToString(), "CUSTOM");
                        SGSceneManager.LoadLevel(map.sceneNameOnline);
                    }
                    else {
                        // A map id with no config record cannot be loaded, and closing the message
                        // quits the application.
                        UIManager.ShowMessage("Error Load Map", "Error", delegate (MessageBox.DialogResult call) {
                            Application.Quit();
                            return true;
                        }
                        );
                    }
                }
            }
                
		}

		if (changedVars.Contains ("timeCountdown")) {
            var time = r.GetVariable("timeCountdown").GetIntValue();
            // Passes the remaining countdown to the prepare-battle UI.
            ManualSingletonMono<GarageSceneController>.Instance.prepareBattleUI.OnTimeCountdown(time);
        }

		if (changedVars.Contains ("prepareBattle")) {
            // prepareBattle turning false ends the preparation phase, so the same scene load runs.
            var prepareBattle = r.GetVariable("prepareBattle").GetBoolValue();
            if (!prepareBattle) {
                int mapId = r.GetVariable("mapId").GetIntValue();
                var map = SGConfigManager.configMaps.GetMapByID(mapId);
                if (map != null) {
                    OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.START_GAME.ToString(),
                            OverloadAnalytics.Param.StartGame.PLAY_MODE.ToString(), "CUSTOM");
                    SGSceneManager.LoadLevel(map.sceneNameOnline);
                }
                else {
                    UIManager.ShowMessage("Error Load Map", "Error", delegate (MessageBox.DialogResult call) {
                        Application.Quit();
                        return true;
                    }
                    );
                }
            }
        }
	}

	//	Invitee List
	public void OnUserEnterLobby(BaseEvent evt) {
		User u = (User)evt.Params ["user"];
		AddUserToInviteeList (u);
	}
	public void OnUserExitLobby(BaseEvent evt){
		User u = (User)evt.Params ["user"];
		RemoveUserFromInviteeList (u);
	}

	//	Player List
	public void OnUserEnterRoom(BaseEvent evt) {
        // Team slots are redrawn from listPlayerInRoom in OnRoomVarUpdate instead; the invite list
        // is rebuilt either way, so the new member drops out of it.
        Room r = (Room)evt.Params ["room"];
		if (r.GroupId == "customsolo") {
			SortListPlayerInSolo ();
		}
		CreateInviteListContent ();
	}

	public void OnUserExitRoom(BaseEvent evt){
        User user = (User)evt.Params["user"];

        // The local user's own exit is ignored; another player who leaves goes back into the
        // invite list if the client still knows them.
        if (!user.IsItMe)
        {
            Room room = (Room)evt.Params["room"];

            if (room.GroupId == "customsolo")
            {
                SortListPlayerInSolo();
            }
            else if (room.GroupId == "customteam" || room.GroupId == "customteamcapture")
            {
                SortListPlayerInTeam(room);
            }
            if (sfs.UserManager.ContainsUser(user))
            {
                AddUserToInviteeList(user);
            }
        }
	}

	//	MESSAGE HANDLER
	public void OnPublicMessage(BaseEvent evt, bool isAdmin) {
		string message = (string)evt.Params ["message"];

		// Admin messages show in red with no sender; other messages show the sender's NICK_NAME in
		// green.
		if (isAdmin == true) {
			lbMsg.text += "<color=#FF1A00>Admin: "+message + "</color>\n";
		} else {
			User sender = (User)evt.Params ["sender"];
			lbMsg.text += string.Format ("<color=#00FF00>{0}:</color> {1}\n", sender.GetVariable ("NICK_NAME").GetStringValue (), message);
		}
		// Moves the label up as it grows so the recent lines stay in view: a preferred height of
		// 200 puts its centre at y = 130.
		lbMsg.rectTransform.anchoredPosition = new Vector3 (0, +lbMsg.preferredHeight / 2f + 30f, 0);
    }

	//	Invitee List
	public void CreateInviteListContent(){
		Debug.Log ("CreateInviteListContent");
		if(sfs == null){
			return;
		}
		// Needs a room named The Lobby in the room manager; each of its users who is not in
		// currentRoom gets an invite entry.
		Room lobby = sfs.RoomManager.GetRoomByName ("The Lobby");

        // Clearing first drops entries for users who have left.
        SGGameObjectUtils.ClearAllChild(contentInvitee);

		for (int i = 0; i < lobby.UserList.Count; i++) {
			User u = lobby.UserList [i];
			if (currentRoom != null) {
				if (u != null) {
					if (u.IsJoinedInRoom (currentRoom))
						continue;
                    AddUserToInviteeList(u);
				}
			}
		}
	}
	public void AddUserToInviteeList(User u){
		// The child's name is the user name and works as its key, so a listed user is not added
		// twice, and RemoveUserFromInviteeList finds entries the same way.
		Transform subject = contentInvitee.transform.FindChild (u.Name);
		if (subject == null) {
			
			InviteCustomRoomItem inviteItem = SGGameObjectUtils.LoadGameObject(prefabInviteItem.gameObject).GetComponent<InviteCustomRoomItem>();

            inviteItem.UserId = u.Name;
			inviteItem.name = u.Name;
			if (u.Name == hosterName) {
			}
            // The map name and password flag are copied when the entry is made and are not
            // refreshed when the map changes.
            inviteItem.mapName = lbMapName.text;
            inviteItem.isPasswordProtected = currentRoom.IsPasswordProtected;
            inviteItem.lbUsername.text = u.GetVariable ("NICK_NAME").GetStringValue ();
			inviteItem.transform.SetParent (contentInvitee.transform);
			inviteItem.transform.localScale = Vector3.one;
			inviteItem.gameObject.SetActive (true);
		}
	}
	public void RemoveUserFromInviteeList(User u){
		Transform subject = contentInvitee.transform.FindChild (u.Name);
		if (subject != null) {
            Destroy(subject.gameObject);
		}
    }

	private void SortListPlayerInSolo(){
		if (currentRoom != null) {
			// Empties every slot up to the room's capacity, then fills from the front in
			// PlayerList order, so listSoloPlayers needs at least MaxUsers entries.
			for (int i = 0; i < currentRoom.MaxUsers; i++) {
				listSoloPlayers [i].SetEmptyObj ();
			}
			for (int i = 0; i < currentRoom.PlayerList.Count; i++) {
				var c = listSoloPlayers [i];
				var u = currentRoom.PlayerList [i];
				if (c != null) {
					c.lbName.text = u.GetVariable ("NICK_NAME").GetStringValue ();
					c.lbLevel.text = u.GetVariable ("LEVEL").GetIntValue ().ToString ();
					c.SetActiveObj ();
					if (u.Name == hosterName) {
						c.hostKey.SetActive (true);
					}
				}
			}
		}
	}

	private void SortListPlayerInTeam(Room r){
		for(int i = 0; i < teamA.Count; i++){
			teamA [i].SetEmptyObj ();
		}
		for(int i = 0; i < teamB.Count; i++){
			teamB [i].SetEmptyObj ();
		}
		// Without listPlayerInRoom, both teams stay empty.
		if (r.ContainsVariable ("listPlayerInRoom")) {
			ISFSArray playerInRooms = r.GetVariable ("listPlayerInRoom").GetSFSArrayValue ();
			for (int i = 0; i < playerInRooms.Size (); i++) {
				ISFSObject playerInRoom = playerInRooms.GetSFSObject (i);

				int slot = playerInRoom.GetByte ("slot");
				int level = playerInRoom.GetInt ("level");
				string nickname = playerInRoom.GetUtfString ("nickname");
				string uid = playerInRoom.GetUtfString ("uid");

				// Server slots alternate teams: even slots go to team A and odd slots to team B,
				// each at slot / 2. Slot 5, for example, fills teamB[2].
				if (slot % 2 == 0) {
                    slot = slot / 2;
					teamA [slot].lbName.text = nickname;
					teamA [slot].lbLevel.text = level.ToString ();
					teamA [slot].SetActiveObj ();
					// The host key shows when the entry's uid matches the creator name.
					if(uid == hosterName ){
						teamA[slot].hostKey.SetActive (true);
					}
				} else {
                    slot = slot / 2;
					teamB [slot].lbName.text = nickname;
					teamB [slot].lbLevel.text = level.ToString ();
					teamB [slot].SetActiveObj ();
					if (uid == hosterName) {
						teamB[slot].hostKey.SetActive (true);
					}
				}
			}
		}
	}

	public void OnClickStartGame(){
		if (!isMeHoster)
			return;
		
		// Checked locally before asking the server, which can still refuse through
		// OnExtensionResponse.
		if (currentRoom.UserCount<2) {
			UIManager.ShowMessage ("Require at least 2 users to start game", "Error");
			return;
		}

		ISFSObject dataToSend = new SFSObject ();
		ExtensionRequest request = new ExtensionRequest ("startGameCustomRoom", dataToSend);
		sfs.Send (request);
    }

    public void OnClickedInviteTab(){
		inviteUI.SetActive (true);
		chatUI.SetActive (false);
	}

	public void OnClickedChatTab(){
		inviteUI.SetActive (false);
		chatUI.SetActive (true);
	}

    public void OnClickedSeat(int slotId) {
        // Seat ids outside 0 to 6 are ignored.
        if(slotId < 0 || slotId > 6) {
            return;
        }
        if (sfs != null && (sfs.LastJoinedRoom.GroupId == "customteam" || sfs.LastJoinedRoom.GroupId == "customteamcapture")) {
            var playerInRooms = sfs.LastJoinedRoom.GetVariable("listPlayerInRoom").GetSFSArrayValue();
            for (int i = 0; i < playerInRooms.Size(); i++) {
                var playerInRoom = playerInRooms.GetSFSObject(i);
                if (playerInRoom.GetUtfString("uid") == sfs.MySelf.Name) {
                    var slot = playerInRoom.GetByte("slot");
                    // A request is sent only when the clicked seat's parity differs from the
                    // user's current slot, meaning the seat is on the other team. From slot 2,
                    // seat 3 sends changeTeam and seat 4 does nothing.
                    if (slot%2 != slotId%2) {
                        ISFSObject dataToSend = new SFSObject();
                        dataToSend.PutInt("slotId", slotId);
                        ExtensionRequest request = new ExtensionRequest("changeTeam", dataToSend);
                        sfs.Send(request);
                    }
                }
            }
        }
        else {
            // Reached for solo rooms and when there is no client; either way a network error is
            // shown.
            OverloadSFS.Instance.ShowNetworkError("");
        }
    }

    public void OnClickedSelectMap(int step) {
        // Steps through record positions and wraps at both ends: with 5 records, +1 from 4 gives 0
        // and -1 from 0 gives 4.
        curSelectedIndexMap += step;
        if (curSelectedIndexMap >= SGConfigManager.configMaps.Records.Count) {
            curSelectedIndexMap = 0;
        }
        else if (curSelectedIndexMap < 0) {
            curSelectedIndexMap = SGConfigManager.configMaps.Records.Count - 1;
        }
        // Sends this index as mapId; the display changes only once the server updates the room's
        // mapId variable and OnRoomVarUpdate calls ChangeMap.
        ISFSObject dataToSend = new SFSObject();
        dataToSend.PutInt("mapId", curSelectedIndexMap);
        ExtensionRequest request = new ExtensionRequest("changeMap", dataToSend);
        sfs.Send(request);
    }

    private void ChangeMap(int _mapId) {
        // Records the id even when no config record matches; the image and name update only for a
        // known map.
        curSelectedIndexMap = _mapId;
        ConfigMapRecord map = SGConfigManager.configMaps.GetMapByID(_mapId);
        if (map != null) {
            imgMap.sprite = SpriteRepository.GetMapSprite(map.iconName);
            imgMap.gameObject.SetActive(true);
            lbMapName.text = map.titleName;
        }
    }
}
