/*
 * Waits for the shared SmartFox connection, subscribes to buddy-list events and asks the server
 * for the buddy list once per login. When the list arrives it marks the user online. List changes
 * rebuild the custom lobby's invite list, but only while the user is in a non-game room whose name
 * contains "Custom". Buddy messages, errors and additions are logged.
 */
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Sfs2X.Requests.Buddylist;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuddyController : MonoBehaviour
{
    SmartFox sfs;

    public CustomLobbyHandler refCustomLobby;

    /// <summary>
    /// Runs as a coroutine that polls once per frame until the connection is up, so sfs stays null
    /// and no handler is registered before then.
    /// </summary>
    IEnumerator Start()
    {
        while (!OverloadSFS.Instance.SFS.IsConnected)
            yield return null;

        sfs = OverloadSFS.Instance.SFS;

        sfs.AddEventListener(SFSBuddyEvent.BUDDY_LIST_INIT, OnBuddyListInit);
        sfs.AddEventListener(SFSBuddyEvent.BUDDY_ERROR, OnBuddyError);
        sfs.AddEventListener(SFSBuddyEvent.BUDDY_ONLINE_STATE_UPDATE, OnBuddyListUpdate);
        sfs.AddEventListener(SFSBuddyEvent.BUDDY_VARIABLES_UPDATE, OnBuddyListUpdate);
        sfs.AddEventListener(SFSBuddyEvent.BUDDY_ADD, OnBuddyAdded);
        sfs.AddEventListener(SFSBuddyEvent.BUDDY_REMOVE, OnBuddyListUpdate);
        sfs.AddEventListener(SFSBuddyEvent.BUDDY_BLOCK, OnBuddyListUpdate);
        sfs.AddEventListener(SFSBuddyEvent.BUDDY_MESSAGE, OnBuddyMessage);
        // A variables update reaches both OnBuddyListUpdate and OnBuddyVarUpdate, since each is
        // registered for that event.
        sfs.AddEventListener(SFSBuddyEvent.BUDDY_VARIABLES_UPDATE, OnBuddyVarUpdate);

        // Once a login: the buddy list comes with BUDDY_LIST_INIT.
        if (!sfs.BuddyManager.Inited)
            sfs.Send(new InitBuddyListRequest());
    }

    void OnBuddyError(BaseEvent evt)
    {
        Debug.LogError("BuddyError: " + (string)evt.Params["errorMessage"]);
    }

    /// <summary>
    /// Runs once the server has sent the list. It announces the user as online, then refreshes the
    /// invite list with the same room checks as any other update.
    /// </summary>
    void OnBuddyListInit(BaseEvent evt)
    {
        sfs.Send(new GoOnlineRequest(true));

        OnBuddyListUpdate(evt);

        Debug.Log("Nickname " + (sfs.BuddyManager.MyNickName == null ? string.Empty : sfs.BuddyManager.MyNickName));
        Debug.Log("My Online State: " + sfs.BuddyManager.MyOnlineState);
    }

    void OnBuddyAdded(BaseEvent evt)
    {
        Buddy addedBuddy = (Buddy)evt.Params["buddy"];
        Debug.Log("New Buddy Added: " + addedBuddy.Name);
        // Sends the online state again after each addition, as on list init.
        sfs.Send(new GoOnlineRequest(true));
    }

    /// <summary>
    /// Example: a non-game room named "CustomLobby" passes all three checks and rebuilds the list.
    /// A game room, a room named "Lobby", or having joined no room returns early.
    /// </summary>
    void OnBuddyListUpdate(BaseEvent evt)
    {
        if (sfs.LastJoinedRoom == null) return;
        if (sfs.LastJoinedRoom.IsGame) return;

        if (!sfs.LastJoinedRoom.Name.Contains("Custom")) return;

        refCustomLobby.CreateInviteListContent();
    }

    void OnBuddyVarUpdate(BaseEvent evt)
    {
        if (sfs.LastJoinedRoom == null) return;

        if (sfs.LastJoinedRoom.Name.Contains("Custom") && sfs.LastJoinedRoom.IsGame == false) {
            Buddy buddy = (Buddy)evt.Params["buddy"];
            bool isItMe = (bool)evt.Params["isItMe"];
            ArrayList changedVars = (ArrayList)evt.Params["changedVars"];

            // Only changes made by another user that touch the BuddyLastJoinRoomName variable are
            // read; the user's own updates are skipped.
            if (!isItMe && changedVars.Contains("BuddyLastJoinRoomName")) {
                var roomName = (string)buddy.GetVariable("BuddyLastJoinRoomName").Value;
            }
        }
    }

    void OnBuddyMessage(BaseEvent evt)
    {
        bool isItMe = (bool)evt.Params["isItMe"];
        Buddy sender = (Buddy)evt.Params["buddy"];
        string message = (string)evt.Params["message"];

        Buddy buddy;

        // When isItMe is set, the event echoes the user's own message, so the buddy to show is the
        // recipient named in the attached data rather than the sender.
        if (isItMe)
        {
            // Get reference to the message recipient
            string recipient = (evt.Params["data"] as ISFSObject).GetUtfString("recipient");
            buddy = sfs.BuddyManager.GetBuddyByName(recipient);
        }
        else
            buddy = sender;

        // A recipient who is not in the buddy list yields null, and then the message is not
        // logged.
        if (buddy != null)
        {
            Debug.Log("<color=#00ff00><b>" + (isItMe ? "You" : buddy.Name) + ":</b></color> " + message);
        }
    }
}
