/*
 * Holds the string keys shared with the server: extension command names, room group names, the
 * lobby room name, and the room and user variable names. Only the text is sent, so each key must
 * match the server's spelling exactly.
 */
using UnityEngine;

public class LobbyConstants
{
    #region COMMAND
    /// <summary>
    /// Command names are sent as the command of an extension request; the ping-pong command is sent
    /// this way by the spawn manager's periodic ping.
    /// </summary>
    public const string CMD_START_CUSTOM_GAME = "startGameCustomRoom";
    public const string CMD_CREATE_CUSTOM_ROOM = "createCustomRoom";
    public const string CMD_JOIN_CUSTOM_ROOM = "joinCustomRoom";
    public const string CMD_CHANGE_TEAM = "changeTeam";
    public const string CMD_CHANGE_MAP = "changeMap";
    public const string CMD_REJOIN_ROOM = "rejoinRoom";
    public const string CMD_CUSTOM_PINGPONG = "customPingPong";
    public const string CMD_GET_CONFIG = "getConfigs";
    public const string CMD_GET_CUSTOM_ROOMS = "getCustomRooms";
    public const string CMD_CUSTOM_ROOM_ADDED = "customRoomAdded";
    public const string CMD_CUSTOM_ROOM_REMOVED = "customRoomRemoved";
    public const string CMD_QUICK_PLAY = "quickPlay";
    #endregion

    #region ROOM GROUP
    public const string QUICK_ROOM_GROUP_NAME = "quicksolo";
    public const string CUSTOM_SOLO_ROOM_GROUP_NAME = "customsolo";
    public const string CUSTOM_TEAM_ROOM_GROUP_NAME = "customteam";
    public const string CUSTOM_TEAM_CAPTURE_ROOM_GROUP_NAME = "customteamcapture";
    public const string LOBBY_ROOM_GROUP_NAME = "lobby";
    #endregion

    #region ROOM NAME
    public const string LOBBY_ROOM_NAME = "The Lobby";
    #endregion

    #region ROOM PROPERTY NAME
    /// <summary>
    /// Room and user variable keys are plain strings, so a typo here does not cause a compile
    /// error; the lookup simply finds no variable.
    /// </summary>
    public const string ROOM_VAR_SLOT_ROOM = "listPlayerInRoom";
    public const string ROOM_VAR_MAP_ID = "mapId";
    public const string ROOM_VAR_TEAM_NO_BALANCE = "teamNoBalance";
    #endregion

    #region USER PROPERTY NAME
    public const string USER_VAR_TEAM = "team";
    public const string USER_VAR_CAR_CHOSEN = "car_chosen";
    public const string USER_VAR_SUPPORT_SKILL = "support_skill";
    #endregion
}
