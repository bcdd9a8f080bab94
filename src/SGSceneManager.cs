/*
 * LoadLevel stores the target scene name on LoadingSceneController, then opens the loading scene.
 * The name is therefore set before the loading scene starts.
 */
using UnityEngine.SceneManagement;

public class SGSceneManager : Singleton<SGSceneManager>
{
    

    public static void LoadLevel(string scene)
    {
        LoadingSceneController.sceneLoad = scene;
        SceneManager.LoadScene(SceneName.Loading);
    }

   
}

/// <summary>
/// Scene names used with LoadLevel and SceneManager.
/// </summary>
public class SceneName
{
    public const string None = "none";
    public const string Login = "scene_login";
    public const string Loading = "scene_loading";
    public const string Garage = "scene_garage";
	public const string Desert_Online = "scene_desert_online";
	public const string City_Online = "scene_city_online";
    public const string Arena_Online = "scene_colosseum_online";
}
