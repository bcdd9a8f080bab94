// The host's scene tables: what each Unity scene of the game holds. Unity builds these from its
// scene files; here each table names the objects and components, and wires by hand only what the
// jobs need to be shared or specific. Every other serialized reference gets a blank object when
// the scene is built (see stubs/UnityEngine Host).
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The guest uid the login scene's TestNetwork logs in with (an inspector value).</summary>
        public static string Uid = "00000000-0000-0000-0000-000000000000";
        /// <summary>-offline: the login scene connects nothing (no TestNetwork).</summary>
        public static bool Offline;

        public static void Register()
        {
            Host.RegisterScene(SceneName.Login, BuildLogin);
            Host.RegisterScene(SceneName.Loading, BuildLoading);
            Host.RegisterScene(SceneName.Garage, BuildGarage);
            RegisterPracticeScenes();
            RegisterOnlineScenes();
            RegisterServerScene();
            Prefabs.Register();
            OnlinePrefabs.Register();
        }

        // The practice, online-map and match-server scenes (Scenes.Practice.cs, Scenes.Online.cs, Scenes.Server.cs).
        static partial void RegisterPracticeScenes();
        static partial void RegisterOnlineScenes();
        static partial void RegisterServerScene();

        public static GameObject Obj(string name, Transform parent = null)
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        static void BuildLogin()
        {
            // GlobalData keeps the SmartFox client alive across scenes (DontDestroyOnLoad by name).
            GameObject global = Obj("GlobalData");
            global.AddComponent<GlobalData>();
            global.AddComponent<OverloadSFS>();
            Obj("Music").AddComponent<CustomMusicController>();

            // The lobby's root canvas with the shared message box, dialogs and notifications.
            GameObject ui = Obj("UIManager");
            ui.AddComponent<Canvas>();
            ui.AddComponent<CanvasScaler>();
            UIManager uiManager = ui.AddComponent<UIManager>();
            BuildMessageBox(ui.transform);
            Obj("Loading", ui.transform);
            uiManager.uiDialogManager = Obj("UIDialogManager", ui.transform).AddComponent<UIDialogManager>();
            BuildExpUI(uiManager.uiDialogManager.transform);
            uiManager.uiNotificationManager = Obj("UINotification", ui.transform).AddComponent<UINotification>();

            if (!Offline) Obj("Login").AddComponent<TestNetwork>().uid = Uid;
            // The stand-in server's operator (call ServerOperator.Kick <uid> <reason>, ...), kept across scenes.
            if (Object.FindObjectOfType<ServerOperator>() == null) Object.DontDestroyOnLoad(Obj("ServerOperator").AddComponent<ServerOperator>());
        }

        /// <summary>The message box panel: Buttons/Btn01..Btn03, each a Button (clicked, it answers the box) with its label first.</summary>
        static void BuildMessageBox(Transform parent)
        {
            UIMessageBox box = Obj("UIMessageBox", parent).AddComponent<UIMessageBox>();
            box.guiControlLocation = Obj("Panel", box.transform);
            Transform buttons = Obj("Buttons", box.guiControlLocation.transform).transform;
            for (int i = 1; i <= 3; i++)
            {
                GameObject btn = Obj("Btn0" + i, buttons);
                btn.AddComponent<Button>().onClick.AddListener(() => box.OnClickedByName(btn.name));
                Obj("Label", btn.transform).AddComponent<Text>();
            }
        }

        static void BuildLoading()
        {
            Obj("LoadingScene").AddComponent<LoadingSceneController>();
        }
    }
}
