/*
 * Shows modal message dialogs from a shared queue of pending messages and always displays the
 * newest one. Show adds a message, keeping at most three, and draws it. SetupDisplayButtons fills
 * up to three button slots with labels, positions and the result each reports. A click hands that
 * result to the message's callback; if the callback returns true, the message is dropped and the
 * next one is shown or the panel hides. Start must have built the button slots before any Show
 * call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MessageBox;

public class UIMessageBox : MonoBehaviour
{
    /// <summary>
    /// Wraps one of the three button slots: its transform, its label and the DialogResult it
    /// reports when clicked.
    /// </summary>
    public class DialogBtnControl
    {
        public Transform tranformBtn;
        public Text text;
        public DialogResult result;
        public DialogBtnControl(Transform _tran, Text _labelText)
        {
            tranformBtn = _tran;
            text = _labelText;
        }

        public void Reset()
        {
            result = DialogResult.None;
            text.text = string.Empty;
            tranformBtn.gameObject.SetActive(false);
        }

        /// <summary>
        /// This overload shows the button with its result and position but leaves the label as
        /// Reset cleared it; the id is not used.
        /// </summary>
        public void SetInfomation(DialogResult _result, int _textId, Vector3 _location)
        {
            tranformBtn.gameObject.SetActive(true);
            result = _result;

            tranformBtn.localPosition = _location;
        }

        public void SetInfomation(DialogResult _result, string _text, Vector3 _location)
        {
            tranformBtn.gameObject.SetActive(true);
            result = _result;
            text.text = _text;

            tranformBtn.localPosition = _location;
        }
    }

    public GameObject guiControlLocation;
    public Text contentMessage;
    public Text captionText;
    public Vector3 location1Btn;
    public Vector3 location2Btn;
    public Vector3 location3Btn;

    /// <summary>
    /// Static, so every UIMessageBox shares one list; the last entry is the message on screen.
    /// </summary>
    static List<MessageItem> items = new List<MessageItem>();

    DialogBtnControl[] btnDialog = new DialogBtnControl[3];

    void Start()
    {
        transform.localPosition = new Vector3(0, 0);
        guiControlLocation.SetActive(false);
        for (int i = 0; i < 3; i++)
        {
            // Slots are found by the child names Buttons/Btn01 to Btn03, each with its Text as
            // first child, and the panel starts hidden.
            Transform tran = guiControlLocation.transform.FindChild("Buttons").Find("Btn0" + (i + 1));
            Text label = tran.GetChild(0).GetComponent<Text>();
            btnDialog[i] = new DialogBtnControl(tran, label);
            btnDialog[i].Reset();
        }
    }
    
    /// <summary>
    /// Maps a slot's object name to its index; any other name is ignored.
    /// </summary>
    public void OnClickedByName(string name)
    {
        switch (name)
        {
            case "Btn01":
                {
                    OnBtnClick(0);
                }
                break;

            case "Btn02":
                {
                    OnBtnClick(1);
                }
                break;

            case "Btn03":
                {
                    OnBtnClick(2);
                }
                break;
        }
    }  

    public void OnBtnClick(int i)
    {
        bool result = true;
        MessageItem answered = items[items.Count - 1];
        // A callback result of true closes the answered message, while false leaves it on screen
        // unchanged. A message with no callback closes on any click.
        if (answered.callback != null)
        {
            result = answered.callback(btnDialog[i].result);
        }
        if (!result)
        {
            return;
        }
        items.Remove(answered);
        // After removal, the next older pending message is shown if there is one; otherwise the
        // panel hides.
        if (result && !CheckShowMessageDialog())
        {
            Hide();
        }
    }

    public bool CheckShowMessageDialog()
    {
        if (items.Count > 0)
        {
            var curMessage = items[items.Count - 1];
            Show(curMessage);
            return true;
        }
        return false;
    }

    void ResetMessageState()
    {
        for (int i = 0; i < 3; i++)
        {
            btnDialog[i].Reset();
        }
    }

    void SetupDisplayButtons(MessageItem item)
    {
        // All slots are cleared first so buttons left from a larger set do not stay visible.
        ResetMessageState();
        switch (item.buttons)
        {
            case Buttons.OK:
                btnDialog[0].SetInfomation(DialogResult.Ok, "OK", location1Btn);
                break;
            case Buttons.OKCancel:
                btnDialog[0].SetInfomation(DialogResult.Ok, "OK", location2Btn);
                btnDialog[1].SetInfomation(DialogResult.Cancel, "Cancel", location3Btn);
               
                break;
            case Buttons.AbortRetryIgnore:
                btnDialog[0].SetInfomation(DialogResult.Abort, "Abort", location1Btn);
                btnDialog[1].SetInfomation(DialogResult.Retry, "Retry", location2Btn);
                btnDialog[2].SetInfomation(DialogResult.Ignore, "Ignore", location3Btn);
                break;
            case Buttons.YesNoCancel:
                btnDialog[0].SetInfomation(DialogResult.Yes, "Yes", location2Btn);
                btnDialog[1].SetInfomation(DialogResult.No, "No", location1Btn);
                btnDialog[2].SetInfomation(DialogResult.Cancel, "Cancel", location3Btn);
                break;
            case Buttons.YesNo:
                btnDialog[0].SetInfomation(DialogResult.Yes, "Yes", location2Btn);
                btnDialog[1].SetInfomation(DialogResult.No, "No", location3Btn);
                break;
            case Buttons.RetryCancel:
                btnDialog[0].SetInfomation(DialogResult.Retry, "Retry", location2Btn);
                btnDialog[1].SetInfomation(DialogResult.Cancel, "Cancel", location3Btn);
                break;
            case Buttons.RetryOffline:
                btnDialog[0].SetInfomation(DialogResult.Retry, "Retry", location2Btn);
                // The Offline button reports DialogResult.Cancel.
                btnDialog[1].SetInfomation(DialogResult.Cancel, "Offline", location3Btn);
                break;
            default:
                btnDialog[0].SetInfomation(DialogResult.None, 37, location1Btn);
                break;
        }
    }

    public void Show(Callback callback,
    string message,
    string caption,
    Buttons buttons,
    DefaultButton defaultButton)
    {
        UnityEngine.Debug.Log("Message box:" + caption + "-" + message);
        MessageItem item = new MessageItem { caption = caption, buttons = buttons, defaultButton = defaultButton, callback = callback };
        item.message = message;
        // Caps the queue at three: with three pending, the oldest is dropped before the new one is
        // added, so it is never shown.
        if (items.Count > 2)
        {
            items.RemoveAt(0);
        }
        items.Add(item);
        Show(item);
    }

    void Show(MessageItem item)
    {
        if(item == null)
        {

            return;
        }
        guiControlLocation.SetActive(true);
        SetupDisplayButtons(item);

        contentMessage.text = item.message;
        captionText.text = item.caption;

        guiControlLocation.transform.localPosition = new Vector3(0f, 0f, 0f);
        // Selects Btn01 so the event system's focus starts on the first slot whatever button set
        // is shown.
        Transform target = guiControlLocation.transform.FindChild("Buttons").FindChild("Btn01");
        target.GetComponent<Button>().Select();
    }

    /// <summary>
    /// Only hides the panel; the shared queue is left as it is.
    /// </summary>
    void Hide()
    {
        guiControlLocation.SetActive(false);
        
    }
}
