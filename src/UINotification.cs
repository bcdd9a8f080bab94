/*
 * Runs two message channels from Update. System messages scroll one at a time across a horizontal
 * banner. Alerts appear in a vertical panel that slides down, shows each queued alert for
 * alertTimeShow seconds, then slides back. AddMessage puts text on either queue and starts a
 * channel when it was empty; HideAllAlert empties the alerts, and OnAlertClick runs the action of
 * the alert on show. Start must run before AddMessage, because it creates both queues and records
 * the panel's hidden position.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UINotification : MonoBehaviour
{
    public enum NotificationType
    {
        Alerts,
        System
    }

    #region variables
    public RectTransform horizontalRectPanel;
    public RectTransform verticalRectPanel;
    public Text lblMessageHorizontal;
    public Text lblMessageVertical;
    public float alertHeight = 80.0f;
    public float alertTimeShow = 1.0f;

    public float systemMoveSpeed = 0.0f;

    private float _alertTimeShow;
    private Vector3 _verticalRectPanelHiddenPos;
    #endregion

    #region properties
    /// <summary>
    /// Tin nhắn hệ thống
    /// </summary>
    public Queue<String> SystemMessages
    {
        get;
        private set;
    }
    /// <summary>
    /// Tin nhắn thông báo
    /// </summary>
    public Queue<KeyValuePair<String, Action>> AlertMessages
    {
        get;
        private set;
    }
    /// <summary>
    /// Lấy giá trị chênh lệch giữa hai màn hình
    /// khác nhau
    /// </summary>
    public float WidthOffset
    {
        get
        {
            // Half the gap between reference width and banner width; for example, 1920 and 1600
            // give 160.
            return Mathf.Abs(UIManager.ReferenceResolution.x - 
                             horizontalRectPanel.GetWidth()) * 0.5f;
        }
    }

    /// <summary>
    /// Lấy giá trị đường biên sẽ di chuyển tới
    /// </summary>
    public float EndOfLinePosition
    {
        get
        {
            // With those numbers and a label 500 wide, the message is dequeued once its x passes
            // -(1920 + 320 + 500) = -2740.
            return -(UIManager.ReferenceResolution.x + WidthOffset * 2.0f + lblMessageHorizontal.rectTransform.GetWidth());
        }
    }
    #endregion

    #region Unity methods
    void Start()
    {
        SystemMessages = new Queue<string>();
        AlertMessages = new Queue<KeyValuePair<string, Action>>();
        _verticalRectPanelHiddenPos = verticalRectPanel.transform.localPosition;

        // default
        horizontalRectPanel.gameObject.SetActive(false);
    }

    void Update()
    {
        ShowingAlertMessage();
        ShowingSystemMessage();
    }
    #endregion

    #region Methods
    /// <summary>
    /// Hiển thị tin nhắn có chuông
    /// </summary>
    private void ShowingAlertMessage()
    {
        bool haveAlert = AlertMessages.Count > 0;

        if (!haveAlert)
        {
            // An empty queue with a negative timer means the last alert just expired or
            // HideAllAlert ran; the panel slides back once, and the reset to 0 stops the tween
            // from restarting every frame.
            if (_alertTimeShow < 0.0f)
            {
                verticalRectPanel.transform.
                    DOLocalMove(_verticalRectPanelHiddenPos, 1.0f, true)
                    .SetEase(Ease.OutExpo);
                _alertTimeShow = 0.0f;
            }
            return;
        }
        // đếm ngược thời gian 
        _alertTimeShow -= Time.deltaTime;

        lblMessageVertical.text = AlertMessages.Peek().Key;

        // neu het tgian show se dequeue
        if (_alertTimeShow < 0.0f)
        {
            AlertMessages.Dequeue();
            // The timer restarts only when another alert waits; otherwise it stays negative, so
            // the next frame takes the hide branch.
            if(AlertMessages.Count > 0) _alertTimeShow = alertTimeShow;
        }
    }
    /// <summary>
    /// Hiển thị tin nhắn thường
    /// </summary>
    private void ShowingSystemMessage()
    {
        bool haveMessage = SystemMessages.Count > 0;
        // The banner is active exactly while system messages are queued, and is toggled only when
        // that changes.
        if (horizontalRectPanel.gameObject.activeSelf != haveMessage)
        {
            horizontalRectPanel.gameObject.SetActive(haveMessage);
        }

        if (!lblMessageHorizontal || !haveMessage)
        {
            return;
        }
        
        lblMessageHorizontal.text = SystemMessages.Peek();

        // move
        var rtrans = lblMessageHorizontal.rectTransform;
        // The speed is in local units per second, independent of frame rate.
        rtrans.localPosition += Vector3.left * systemMoveSpeed * Time.deltaTime;

        if (lblMessageHorizontal.rectTransform.localPosition.x < EndOfLinePosition)
        {
            SystemMessages.Dequeue();
            SetStartPosition();
        }
    }

    /// <summary>
    /// Thiết lập vị trí bắt đầu cho tin nhắn di chuyển
    /// </summary>
    public void SetStartPosition()
    {
        var rt = lblMessageHorizontal.rectTransform;
        rt.SetPositionOfPivot(Vector2.zero);
    }

    public void AddMessage(object msg, NotificationType type, Action action = null)
    {
        if (type == NotificationType.System)
        {
            // The start position is reset only when the queue was empty, so a message already
            // scrolling is not moved back.
            if (SystemMessages.Count == 0) SetStartPosition();
            SystemMessages.Enqueue(msg.ToString());
        }
        else if (type == NotificationType.Alerts)
        {
            if (AlertMessages.Count == 0)
            {
                // The first alert starts the timer and slides the panel down by alertHeight over
                // half a second; later alerts only queue.
                _alertTimeShow = alertTimeShow;
                verticalRectPanel.gameObject.SetActive(true);

                verticalRectPanel.transform.DOLocalMove(
                    _verticalRectPanelHiddenPos - Vector3.up * alertHeight, 0.5f, true)
                    .SetEase(Ease.Linear);
            }
            AlertMessages.Enqueue(new KeyValuePair<string, Action>(msg.ToString(), action));
        }
    }

    public void HideAllAlert()
    {
        AlertMessages.Clear();
        // Forcing the timer negative makes the next Update slide the panel back.
        _alertTimeShow = -1.0f;
    }

    public void OnAlertClick()
    {
        Debug.Log("Alert clicked!");

        if (AlertMessages.Count > 0)
        {
            var item = AlertMessages.Peek();
            // Runs the action of the alert currently shown without dequeuing it.
            if (item.Value != null) item.Value();
        }
    }

    #endregion
}
