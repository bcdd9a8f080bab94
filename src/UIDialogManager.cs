/*
 * Holds the dialogs of the UI (the UIDialog components below it, active or not) and shows or hides
 * them by name for UIManager.ShowDialog/HideDialog. DialogState maps each registered name to its
 * dialog, whose state says whether it is on screen; LoadingSceneController walks it to hide every
 * shown dialog before a scene change.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIDialogManager : MonoBehaviour
{
    Dictionary<UIDialogName, UIDialog> dialogs;

    public Dictionary<UIDialogName, UIDialog> DialogState
    {
        get
        {
            if (dialogs == null)
            {
                RegisterDialogs();
            }
            return dialogs;
        }
    }

    void Awake()
    {
        RegisterDialogs();
    }

    /// <summary>
    /// Registers every UIDialog under this object; a dialog whose name is unknown is skipped and
    /// a later dialog with the same name replaces the earlier one.
    /// </summary>
    void RegisterDialogs()
    {
        dialogs = new Dictionary<UIDialogName, UIDialog>();
        UIDialog[] found = GetComponentsInChildren<UIDialog>(true);
        for (int i = 0; i < found.Length; i++)
        {
            UIDialog dialog = found[i];
            UIDialogName key = dialog.dialogName != UIDialogName.None ? dialog.dialogName : Utils.ToEnum(dialog.name, UIDialogName.None);
            if (key == UIDialogName.None)
            {
                Debug.LogWarning("UIDialogManager: dialog without a name: " + dialog.name);
                continue;
            }
            if (dialog.state == global::DialogState.None)
            {
                dialog.state = dialog.gameObject.activeSelf ? global::DialogState.Shown : global::DialogState.Hidden;
            }
            dialogs[key] = dialog;
        }
    }

    public void ShowDialog(UIDialogName dlgName, object ps, UIMessageDialogName msgName)
    {
        UIDialog dialog;
        if (!DialogState.TryGetValue(dlgName, out dialog) || dialog == null)
        {
            Debug.LogWarning("UIDialogManager: no dialog " + dlgName);
            return;
        }
        dialog.Show(ps, msgName);
    }

    public void HideDialog(UIDialogName dlgName, UIMessageDialogName msgName)
    {
        UIDialog dialog;
        if (!DialogState.TryGetValue(dlgName, out dialog) || dialog == null)
        {
            Debug.LogWarning("UIDialogManager: no dialog " + dlgName);
            return;
        }
        dialog.Hide();
    }
}
