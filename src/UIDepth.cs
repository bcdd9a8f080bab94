/*
 * Marks the root object of a dialog: UIDraggableDialog finds the nearest UIDepth above it and
 * moves that object when the dialog is dragged.
 */
using UnityEngine;

public class UIDepth : MonoBehaviour
{
}
