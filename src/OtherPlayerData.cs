/*
 * Groups identifier strings, a nickname and a network player controller reference.
 */
using UnityEngine;

public class OtherPlayerData
{
    public string fbId;
    public string nickName;
    public string userId;
    public PlayerControllerNetwork player;
}
