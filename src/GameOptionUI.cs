/*
 * In-match options menu. It toggles the menu panel and flips both music and effects mute. On quit
 * it either loads the garage directly or first leaves the match's network sessions.
 */
using UnityEngine;
using UnityEngine.Networking;

public class GameOptionUI : MonoBehaviour
{
    public GameObject menuObject;

    public void ShowOption() {
        if (menuObject.activeSelf)
            menuObject.SetActive(false);
        else
            menuObject.SetActive(true);
    }

    public void OnClickedSound() {
        // The two are flipped separately, so if one is already muted and the other is not,
        // clicking swaps them rather than muting both.
        CustomMusicController.instance.ToggleMuteMusic();
        CustomMusicController.instance.ToggleMuteSFX();
    }

    public void OnClickedQuit()
    {
        // Practice matches, or having no local player, skip the network teardown.
        if (MainGameObserver.gameMode == GameMode.Practice ||
            Singleton<SGPlayersManager>.Instance.PlayerMe == null)
        {
            SGSceneManager.LoadLevel("scene_garage");
        }
        else
        {
            // Leaves the SmartFox room, stops the UNET host, clears the UNET player list and
            // resets reconnect data before changing scene.
            OverloadSFS.Instance.LeaveLastJoinedRoom();
            
            NetworkManager.singleton.StopHost();
            Singleton<SGPlayersManager>.Instance.unetPlayers.Clear();
            Singleton<SGPlayersManager>.Instance.reConnectData = new PlayerReconnectData();

            SGSceneManager.LoadLevel("scene_garage");
        }
    }
}
