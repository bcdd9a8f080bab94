/*
 * Holds the lobby's root canvas and is the static entry point for its UI. Start fills unassigned
 * references from its own components and children, orders the dialog, view and overlay layers, and
 * finds the shared message box and loading object by child name. The static helpers reach the
 * dialog manager, overlay and canvas scaler through Instance, while the message box and loading
 * calls use static fields. The notification helpers are instance methods that forward to
 * UINotification.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lớp xử lý tất cả giao diện
/// </summary>
public class UIManager : UISingleton<UIManager>
{
    /** UI Canvas component. */
    [HideInInspector]
    public Canvas canvas;

    /** UI Canvas scaler. */
    [HideInInspector]
    public CanvasScaler canvasScaler;

    /** Dialog manager. */
    public UIDialogManager uiDialogManager;
    public UINotification uiNotificationManager;

    /** Overlay rectangle. */
    public RectTransform rtOverlay;

    /** Scene view rectangle. */
    public RectTransform rtViewRect;

    /** The loading. */
    public static GameObject loading;

    /** The message box component. */
    public static UIMessageBox messageBox;

	/** Calculates and returns scale ratio. */
	public static float ScaleRatio
	{
		get
		{
			// Example: a screen 1080 pixels high with a reference height of 720 gives 1.5; with no
			// instance or scaler the ratio is 1.
			if (Instance && Instance.canvasScaler)
			{
				return Screen.height / Instance.canvasScaler.referenceResolution.y;
			}

			return 1f;
		}
	}

	/** Gets or sets a value indicating whether the loading status is shown. */
	public static bool IsLoadingModelVisible
	{
		set
		{
			// Setting is ignored when there is no instance or overlay, so callers need no checks
			// of their own.
			if (!Instance || !Instance.rtOverlay)
			{
				return;
			}

			Instance.rtOverlay.gameObject.SetActive(value);
		}

		get
		{
			return Instance && Instance.rtOverlay && Instance.rtOverlay.gameObject.activeSelf;
		}
	}

	/** Helper method to get canvas reference resolution. */
	public static Vector2 ReferenceResolution
	{
		get
		{
			if (Instance == null || Instance.canvasScaler == null)
			{
				// UINotification's width calculations then work with a reference width of zero.
				return Vector2.zero;
			}

			return Instance.canvasScaler.referenceResolution;
		}
	}

    #region Unity Methods

    /// <summary>
    /// Later siblings draw on top, so Start puts the dialog manager first and the view rect before
    /// the overlay. messageBox and loading are static and are looked up only while still null, so
    /// the first instance to start fills them.
    /// </summary>
    void Start()
    {
        // Canvas component
        if (!canvas)
        {
            canvas = GetComponent<Canvas>();
        }

        // Canvas scaler component
        if (!canvasScaler)
        {
            canvasScaler = GetComponent<CanvasScaler>();
        }

        // Dialog manager component
        if (!uiDialogManager)
        {
            uiDialogManager = GetComponentInChildren<UIDialogManager>();
        }
        // Notification manager
        if (!uiNotificationManager)
            uiNotificationManager = GetComponentInChildren<UINotification>();

        // Dialog manager
        if (uiDialogManager) uiDialogManager.transform.SetSiblingIndex(0);

        // Overlay
        if (rtOverlay) rtOverlay.SetSiblingIndex(2);

        // Scene view
        if (rtViewRect) rtViewRect.SetSiblingIndex(1);

        // MessageBox
        if (messageBox == null)
        {
            // Looked up by child name; a missing child only logs an error and leaves the field
            // null.
            Transform uiMessageBoxTransform = transform.FindChild("UIMessageBox");

            if (uiMessageBoxTransform != null)
            {
                messageBox = uiMessageBoxTransform.GetComponent<UIMessageBox>();
            }
            else
            {
                Debug.LogError("Can't find UIMessageBox");
            }
        }

        // Loading object
        if (loading == null)
        {
            Transform uiLoading = transform.FindChild("Loading");

            if (uiLoading != null)
            {
                loading = uiLoading.gameObject;
            }
            else
            {
                Debug.LogError("Can't find UIMessageBox");
            }
        }

        // The overlay always starts hidden, whatever its state in the scene.
        IsLoadingModelVisible = false;
    }

    #endregion

    /// <summary>
    /// Shows the dialog.
    /// </summary>
    /// <param name="dlgName">Dialog name.</param>
	/// <param name="ps">Dialog parameters.</param>
	public static void ShowDialog(UIDialogName dlgName, object ps = null)
	{
        if (!Instance || !Instance.uiDialogManager) return;
        // Returns quietly without an instance or dialog manager, and passes
        // UIMessageDialogName.None as the last argument.
        Instance.uiDialogManager.ShowDialog(dlgName, ps, UIMessageDialogName.None);
	}

    /// <summary>
    /// Hides the dialog.
    /// </summary>
    /// <param name="dlgName">Dialog name.</param>
    public static void HideDialog(UIDialogName dlgName)
    {
        if (!Instance || !Instance.uiDialogManager) return;
        Instance.uiDialogManager.HideDialog(dlgName, UIMessageDialogName.None);
    }

    public void AddNotifyMessage(string msg, UINotification.NotificationType type)
    {
        // Messages are dropped when no UINotification was assigned or found.
        if (uiNotificationManager)
            uiNotificationManager.AddMessage(msg, type);
    }

    public void HideNotifyMessage()
    {
        if (uiNotificationManager) uiNotificationManager.HideAllAlert();
    }

    /// <summary>
    /// Shows the messagebox.
    /// </summary>
    /// <param name="message"> message </param>
	public static void ShowMessage(string message)
	{
		// Every ShowMessage overload expects messageBox to have been found by Start and uses
		// Button1 as the default button; only the last overload lets the caller choose buttons,
		// the others show OK.
		messageBox.Show(null, message, string.Empty, MessageBox.Buttons.OK, MessageBox.DefaultButton.Button1);
	}

    public static void ShowMessage(string message, string caption)
    {
        messageBox.Show(null, message, caption, MessageBox.Buttons.OK, MessageBox.DefaultButton.Button1);
    }

	public static void ShowMessage(string message, MessageBox.Callback callback)
	{
		messageBox.Show(callback, message, string.Empty, MessageBox.Buttons.OK, MessageBox.DefaultButton.Button1);
	}

    

	public static void ShowMessage(string message, string caption, MessageBox.Callback callback)
	{
		messageBox.Show(callback, message, caption, MessageBox.Buttons.OK, MessageBox.DefaultButton.Button1);
	}

    public static void ShowMessage(string message, string caption, MessageBox.Buttons buttons, MessageBox.Callback callback)
    {
        messageBox.Show(callback, message, caption, buttons, MessageBox.DefaultButton.Button1);
    }

	/// <summary>
	/// Shows the loading.
	/// </summary>
	public static void ShowLoading()
	{
		// With no loading object found in Start, ShowLoading and HideLoading do nothing.
		if (loading != null)
		{
			loading.SetActive(true);
		}
	}

	/// <summary>
	/// Hides the loading.
	/// </summary>
	public static void HideLoading()
	{
		if (loading != null)
		{
			loading.SetActive(false);
		}
	}
}
