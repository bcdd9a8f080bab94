/*
 * Base of the dialog panels that UIDialogManager shows and hides by UIDialogName (ExpUI is one).
 * Showing activates the panel, so the dialog's own OnEnable fills it; hiding deactivates it.
 * state tells whether the dialog is on screen.
 */
using UnityEngine;

public class UIDialog : MonoBehaviour
{
    /// <summary>
    /// Name the manager registers the dialog under; when left None the object's name is used
    /// (e.g. an object named "ExpUI").
    /// </summary>
    public UIDialogName dialogName = UIDialogName.None;

    [HideInInspector]
    public DialogState state = DialogState.None;

    /// <summary>Parameter and message kind given to the last ShowDialog call.</summary>
    [HideInInspector]
    public object param;
    [HideInInspector]
    public UIMessageDialogName messageName = UIMessageDialogName.None;

    public virtual void Show(object ps, UIMessageDialogName msgName)
    {
        param = ps;
        messageName = msgName;
        state = DialogState.Showing;
        // Later siblings draw on top.
        transform.SetAsLastSibling();
        gameObject.SetActive(true);
        state = DialogState.Shown;
    }

    public virtual void Hide()
    {
        state = DialogState.Hiding;
        gameObject.SetActive(false);
        state = DialogState.Hidden;
    }
}
