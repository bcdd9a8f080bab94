// The garage scene's room panels: the game-mode chooser, quick play's waiting panel, room creation,
// the custom room list (with its item template and password box), the custom room itself (solo
// and team seats, invite list with its item template, chat), the pre-match screen (team slots) and
// the invitation list (item template, password box, the invitation counter badge). Each panel
// starts hidden, as in the scene; templates are hidden objects outside the lists they fill.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        static partial void WireRooms(GarageSceneController garage)
        {
            Transform root = garage.transform;
            int seats = StandInServer.SfsServer.GameRoomMaxUsers;

            T Hidden<T>(string name, Transform parent) where T : Component
            {
                GameObject go = Obj(name, parent);
                go.SetActive(false);
                return go.AddComponent<T>();
            }

            // Choose a mode, wait for quick play.
            garage.gameModeUI = Hidden<PlayModeUI>("GameModeUI", root).gameObject;
            garage.quickPlayUI = Hidden<QuickPlayUI>("QuickPlayUI", root);

            // The custom room list: rooms are cloned from the item template into the content.
            ListCustomRoomUI list = garage.listCustomRoomUI = Hidden<ListCustomRoomUI>("ListCustomRoomUI", root);
            list.roomContent = Obj("RoomContent", list.transform);
            list.roomPassUI = Obj("RoomPassUI", list.transform);
            list.roomPassUI.SetActive(false);
            list.inputEnterRoomPass = Obj("InputEnterRoomPass", list.roomPassUI.transform).AddComponent<InputField>();
            CustomRoomItem roomItem = Hidden<CustomRoomItem>("CustomRoomItem", list.transform);
            roomItem.modeParentObj = Obj("Modes", roomItem.transform);
            for (int i = 0; i < 3; i++) Obj("Mode" + i, roomItem.modeParentObj.transform);
            roomItem.inputPassEnterRoomUI = list.roomPassUI;
            list.roomItemPrefab = roomItem.gameObject;
            // The room creation form sits on the list screen (it goes with it when a room is joined); the
            // list's create button opens it.
            CreateRoomUI create = garage.createRoomUI = Hidden<CreateRoomUI>("CreateRoomUI", list.transform);
            create.gameModes = Obj("GameModes", create.transform);
            for (int i = 0; i < 3; i++) Obj("Mode" + i, create.gameModes.transform).AddComponent<Image>();
            Obj("BtnCreateRoom", list.transform).AddComponent<Button>().onClick.AddListener(() => create.gameObject.SetActive(true));

            // The custom room: solo seats, team A (even slots) and team B (odd slots), the invite list.
            CustomLobbyHandler lobby = garage.customRoomUI = Hidden<CustomLobbyHandler>("CustomRoomUI", root);
            lobby.nonGroupTeam = Obj("SoloSeats", lobby.transform);
            lobby.groupTeam = Obj("TeamSeats", lobby.transform);
            lobby.listSoloPlayers = new List<SlotActivePlayer>();
            for (int i = 0; i < seats; i++)
            {
                lobby.listSoloPlayers.Add(Obj("Solo" + i, lobby.nonGroupTeam.transform).AddComponent<SlotActivePlayer>());
                (i % 2 == 0 ? lobby.teamA : lobby.teamB).Add(Obj("Team" + (i % 2 == 0 ? "A" : "B") + i / 2, lobby.groupTeam.transform).AddComponent<SlotActivePlayer>());
            }
            lobby.contentInvitee = Obj("ContentInvitee", lobby.transform);
            lobby.prefabInviteItem = Hidden<InviteCustomRoomItem>("InviteCustomRoomItem", lobby.transform).gameObject;
            root.GetComponent<BuddyController>().refCustomLobby = lobby;

            // The pre-match screen: one slot per team mate, the first is the player's own.
            PrepareBattleUI prepare = garage.prepareBattleUI = Hidden<PrepareBattleUI>("PrepareBattleUI", root);
            prepare.teamSlots = new TeamSlotPrepareUI[seats / 2];
            for (int i = 0; i < prepare.teamSlots.Length; i++)
                prepare.teamSlots[i] = Obj("TeamSlot" + i, prepare.transform).AddComponent<TeamSlotPrepareUI>();
            prepare.carListComp = garage.carListComp;
            // The skill-page chooser is the skill part's (the support skill chooser and the car and skin
            // pickers are linked to this screen by the menus part).
            prepare.chooseSkillPageUI = SkillPageChooser.gameObject;
            prepare.selectedSkillPage = SkillPageChooser.selectedPage;

            // Invitations received: the list, its item template and password box, the counter badge.
            InviteListUI invites = Hidden<InviteListUI>("InviteListUI", root);
            garage.inviteListUI = invites.gameObject;
            invites.inviteContent = Obj("InviteContent", invites.transform);
            GameObject invitePass = Obj("InvitePassUI", invites.transform);
            invitePass.SetActive(false);
            invites.inputPass = Obj("InputPass", invitePass.transform).AddComponent<InputField>();
            InviteItem inviteItem = Hidden<InviteItem>("InviteItem", invites.transform);
            inviteItem.inputPassEnterRoomUI = invitePass;
            invites.inviteItemPrefab = inviteItem.gameObject;
            garage.lbNumInvitation = Obj("lbNumInvitation", Obj("InvitationBadge", root).transform).AddComponent<Text>();

            // A second player for the typed session (call GuestClient.Login <uid>, ...): a plain SmartFox
            // client on the same stand-in server, kept across scenes.
            if (Object.FindObjectOfType<GuestClient>() == null)
                Object.DontDestroyOnLoad(Obj("GuestClient").AddComponent<GuestClient>());
        }
    }
}
