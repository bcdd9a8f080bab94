/*
 * Shows a loading screen while loading the scene named in the static sceneLoad field. Awake sets
 * the screen's image and title from that name, hides the loading overlay, the message box control
 * and any shown dialogs, and shows a random tip. Start then loads the scene in the background and
 * switches to it once loading is nearly done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class LoadingSceneController : MonoBehaviour
{
    public UnityEngine.UI.Image imgLoading;
    public UnityEngine.UI.Text lbTip;
    public TextMeshProUGUI lbSceneName;

    public Sprite imgLoadingGarage;
    public Sprite imgLoadingArena;
    public Sprite imgLoadingCity;
    public Sprite imgLoadingDesert;

    //Load game
    public static string sceneLoad = "none";

    private void Awake() {

        // Awake runs before Start, so the image and title are set before loading begins; an
        // unlisted scene name keeps whatever sprite and text were already assigned.
        ChangeLoadingImage(sceneLoad);

        UIManager.HideLoading();
        if (UIManager.messageBox != null) {
            UIManager.messageBox.guiControlLocation.SetActive(false);
        }
        if (UISingleton<UIManager>.Instance != null) {
            foreach (var item in UISingleton<UIManager>.Instance.uiDialogManager.DialogState) {
                if (item.Value.state == DialogState.Shown)
                {
                    UIManager.HideDialog(item.Key);
                }
            }
        }
        // Tips
        ConfigTipRecord tipRecord = SGConfigManager.configTip.GetRandomTip();
        // When no tip record comes back, lbTip keeps its existing text.
        if (tipRecord != null)
        {
            lbTip.text = tipRecord.tip;
        }
    }

    IEnumerator Start()
    {
        // "none" is the field's initial value, so reaching this means no scene name was set and
        // nothing is loaded.
        if (sceneLoad == "none")
        {
            Debug.LogError("Error Load Scene");
            yield break;
        }

        AsyncOperation _async = SceneManager.LoadSceneAsync(sceneLoad);
        // While activation is held back, Unity's progress stops at 0.9, which is why the loop
        // below waits for 0.9 rather than 1.0.
        _async.allowSceneActivation = false;

        while (_async.progress < 0.9f)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // for effect
        yield return new WaitForSeconds(0.1f);

        _async.allowSceneActivation = true;
    }

    private void ChangeLoadingImage(string sceneLoad) {
        switch (sceneLoad) {
            case "scene_garage":
                imgLoading.sprite = imgLoadingGarage;
                lbSceneName.text = "GARAGE";
                break;

            // Practice and online variants of a map share one image and title.
            case "scene_colosseum_practice":
            case "scene_colosseum_online":
                imgLoading.sprite = imgLoadingArena;
                lbSceneName.text = "ZEN GARDEN";
                break;

            case "scene_city_practice":
            case "scene_city_online":
                imgLoading.sprite = imgLoadingCity;
                lbSceneName.text = "CITY";
                break;

            case "scene_desert_practice":
            case "scene_desert_online":
                imgLoading.sprite = imgLoadingDesert;
                lbSceneName.text = "DESERT";
                break;

            default:
                break;
        }
    }
}
