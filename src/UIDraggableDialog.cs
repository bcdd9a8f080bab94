/*
 * Moves a dialog by pointer drag: Start finds the UIDepth to move, OnBeginDrag records the pointer
 * position and selects the dialog in the EventSystem, each OnDrag shifts the dialog by the
 * pointer's movement since the previous event, and OnEndDrag clears that selection.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIDraggableDialog : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    #region Variables

    public UIDepth dialogHandler;
    public RectTransform dialogContent;

    private RectTransform _rectTransform;

    private Vector3 _beginDragPosition;
    private Vector3 _dragPosition;

    private Vector3 _lastTouchOrMousePosition;
    #endregion

    #region Unity methods
    void Start()
    {
        if (!dialogHandler)
        {
            // Searched only when nothing was assigned in the Inspector; the nearest UIDepth on
            // this object or a parent is the one that moves.
            dialogHandler = GetComponentInParent<UIDepth>(); 
        }
        if (!_rectTransform)
        {
            _rectTransform = transform as RectTransform;          
        }
    }
    #endregion

    #region IBeginDragHandler implementation

    public void OnBeginDrag(PointerEventData eventData)
    {
        _beginDragPosition = dialogHandler.transform.localPosition;
        _dragPosition = _beginDragPosition;

        // Seeds the delta baseline, so the first OnDrag moves by the movement since the drag began
        // and not from a stale position.
        _lastTouchOrMousePosition = Input.mousePosition;
        if (dialogHandler)
        {
            EventSystem.current.SetSelectedGameObject(dialogHandler.gameObject);
        }
    }

    #endregion

    #region IDragHandler implementation

    public void OnDrag(PointerEventData eventData)
    {
        Vector3 delta = Input.mousePosition - _lastTouchOrMousePosition;
        _lastTouchOrMousePosition = Input.mousePosition;

        if (dialogHandler && dialogContent)
        {
            // The raw screen-pixel delta from Input.mousePosition is added to localPosition
            // unscaled; nothing moves unless dialogContent is also assigned.
            dialogHandler.transform.localPosition += delta;
        }
    }

    #endregion

    #region IEndDragHandler implementation

    public void OnEndDrag(PointerEventData eventData)
    {
        // Selection is cleared only while the dialog is still selected, so a selection made
        // elsewhere during the drag is kept.
        if (dialogHandler && EventSystem.current.currentSelectedGameObject == dialogHandler.gameObject)
        {
            EventSystem.current.SetSelectedGameObject(null);
        }
    }

    #endregion
}
