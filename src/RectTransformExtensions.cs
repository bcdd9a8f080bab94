/*
 * Layout helpers on RectTransform used by UINotification, UIWrapScrollRect and SGUIGrid.
 */
using UnityEngine;

public static class RectTransformExtensions
{
    /// <summary>The Transform as a RectTransform, or null when it is a plain Transform.</summary>
    public static RectTransform AsRectTransform(this Transform trans)
    {
        return trans as RectTransform;
    }

    public static float GetWidth(this RectTransform trans)
    {
        return trans.rect.width;
    }

    /// <summary>
    /// Resizes the rect to the given width around its pivot, whatever its anchors: the left and
    /// right edges move apart by the change, split by the pivot's x.
    /// </summary>
    public static void SetWidth(this RectTransform trans, float width)
    {
        float delta = width - trans.rect.width;
        trans.offsetMin = trans.offsetMin - new Vector2(delta * trans.pivot.x, 0f);
        trans.offsetMax = trans.offsetMax + new Vector2(delta * (1f - trans.pivot.x), 0f);
    }

    /// <summary>
    /// Places the pivot at the given point of the parent's space (the local position); z is
    /// kept.
    /// </summary>
    public static void SetPositionOfPivot(this RectTransform trans, Vector2 position)
    {
        trans.localPosition = new Vector3(position.x, position.y, trans.localPosition.z);
    }
}
