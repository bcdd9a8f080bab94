/*
 * Types of the game's message box (UIMessageBox): the buttons a message offers, the result a
 * button reports, the callback that receives it and the queued message itself.
 */
namespace MessageBox
{
    /// <summary>Result reported by a message-box button.</summary>
    public enum DialogResult
    {
        None,
        Ok,
        Cancel,
        Abort,
        Retry,
        Ignore,
        Yes,
        No
    }

    /// <summary>Button set of a message; UIMessageBox.SetupDisplayButtons lays each one out.</summary>
    public enum Buttons
    {
        OK,
        OKCancel,
        AbortRetryIgnore,
        YesNoCancel,
        YesNo,
        RetryCancel,
        RetryOffline
    }

    /// <summary>Which button is the default one; stored with the message.</summary>
    public enum DefaultButton
    {
        Button1,
        Button2,
        Button3
    }

    /// <summary>
    /// Receives the clicked button's result; returning true closes the message, false keeps it
    /// on screen.
    /// </summary>
    public delegate bool Callback(DialogResult result);

    /// <summary>One queued message of UIMessageBox.</summary>
    public class MessageItem
    {
        public string caption;
        public string message;
        public Buttons buttons;
        public DefaultButton defaultButton;
        public Callback callback;
    }
}
