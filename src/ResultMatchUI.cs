/*
 * Result-screen buttons either return to the garage scene or reload the active scene by its name
 * to start another match.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ResultMatchUI : MonoBehaviour {

    public Text lbNumKill;
    public Text lbNumBest;

    public void OnClickedGarage()
    {
        SGSceneManager.LoadLevel("scene_garage");
    }

    public void OnClickedNextGame()
    {
        Scene currentScene = SceneManager.GetActiveScene();
        string sceneName = currentScene.name;
        SceneManager.LoadScene(sceneName);
    }
}
