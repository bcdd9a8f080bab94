/*
 * Wraps the SmartFox connection as one scene-wide manager. The first instance claims the static
 * Instance and subscribes to connection-lost and admin-message events; later instances do neither.
 * It detects a headless server from the null graphics device and registers the reward reply only
 * on clients. On network errors it returns the user to the login scene, either through a dialog or
 * by a direct call.
 */
using UnityEngine;
using RALNEREX.SFS2X.Network;
using System.Collections.Generic;
using Sfs2X;
using System;
using Sfs2X.Entities;
using Sfs2X.Requests;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

public class OverloadSFS : SGSFBaseExtensionManager
{
    #region MAIN PROPERTY

    public static OverloadSFS Instance { get; private set; }
    /// <summary>
    /// Returns null when there is no manager or no client, so callers can test it without checking
    /// Instance first.
    /// </summary>
    public static User MySelf { get { return Instance && Instance.SFS != null ? Instance.SFS.MySelf : null; } }

    public static bool isServerHeadless = false;
    public static bool isRelogin = false;
    public static bool isResponseDisconnected = false;

    public static int uServerPort = 7777;
    public static string uServerHost = "localhost";
    #endregion

    public static short playerPrefabIndex = 0;

    public override void Awake()
    {
        // A null graphics device means nothing renders, so this flag marks a headless server. It
        // is set before the singleton check, so every instance updates it.
        isServerHeadless = (SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Null);

        if (Instance == null)
        {
            Instance = this;

            base.Awake();

            Instance.OnConnectionLostListener += OnConnectionError;
            Instance.OnAdminMessageListener += OnAdminMessage;
        }
    }

    public override void OnDestroy()
    {
        // Only the instance that subscribed in Awake unsubscribes, so destroying a duplicate
        // leaves the live handlers in place.
        if (this == Instance)
        {
            base.OnDestroy();
            Instance.OnConnectionLostListener -= OnConnectionError;
            Instance.OnAdminMessageListener -= OnAdminMessage;
        }
    }

    #region INITIALIZE

    /// <summary>
    /// Init all message receive from server.
    /// Update this when create new request to server
    /// </summary>
    /// <param name="messageFromServer"></param>
    protected override void InitEventHandlers(Dictionary<SGSFMessageFromServerType, Type> messageFromServer)
    {
        // Headless servers register no reply types, so on a server a REWARD_MATCH reply has no
        // type mapped here.
        if (!isServerHeadless)
        {
            messageFromServer.Add(SGSFMessageFromServerType.REWARD_MATCH, typeof(MessageResponseRewardMatch));
        }
    }
    #endregion

    #region Utility Func

    public void LeaveLastJoinedRoom()
    {
        if (SFS != null && SFS.LastJoinedRoom != null)
        {
            SFS.Send(new LeaveRoomRequest(SFS.LastJoinedRoom));
        }
    }

    public void ResetSubcriber()
    {
        if (SFS != null)
        {
            SFS.RemoveAllEventListeners();
        }
    }

    public void ForceBackToLogin()
    {
        if (SFS != null && SFS.IsConnected)
            Disconnect();

        if (Singleton<SGPlayersManager>.Instance != null)
            Singleton<SGPlayersManager>.Instance.ClearPlayerMe();

        SGSceneManager.LoadLevel("scene_login");
    }

    public void ShowNetworkError(string msg = "")
    {
        // The dialog appears only when there is no connection; with a live connection this call
        // does nothing.
        if (SFS == null || !SFS.IsConnected)
        {
            if (msg == string.Empty)
                msg = "NETWORK ERROR!\nPlease try again.";
            UIManager.ShowMessage(msg, "Error", (MessageBox.DialogResult call) =>
            {
                ForceBackToLogin();
                return true;
            });
        }
    }

    private void OnConnectionError(string error)
    {
        Debug.LogError("Lost connection to server: " + error);

        // This branch runs only when no Unity networking manager exists; otherwise the method only
        // logs the error.
        if (NetworkManager.singleton == null)
        {
            if (error != "manual")// no dialog for manual lost
            {
                isRelogin = true;// the next garage rejoins the last room
                string err = "Oops! Network error";
                if (error == "idle") err = "You're idle for too long!\nPlease login again";
                UIManager.ShowMessage(err, "Error", (MessageBox.DialogResult call) =>
                {
                    Instance.ForceBackToLogin();
                    return true;
                });
            }
        }
    }

    private void OnAdminMessage(string msg)
    {
        UISingleton<UIManager>.Instance.AddNotifyMessage(msg, UINotification.NotificationType.System);
    }

    #endregion
}
