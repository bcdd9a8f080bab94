/*
 * Visibility test on renderers (CheckRenderSwiftShadow, MainUI indicators, SGHUDTextManager).
 */
using UnityEngine;

public static class RendererExtensions
{
    /// <summary>
    /// True when a corner of the renderer's bounds lies in front of the camera and inside its
    /// viewport.
    /// </summary>
    public static bool IsVisibleFrom(this Renderer renderer, Camera camera)
    {
        if (camera == null)
        {
            return false;
        }
        Bounds bounds = renderer.bounds;
        Vector3 e = bounds.extents;
        for (int i = 0; i < 8; i++)
        {
            Vector3 corner = bounds.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
            Vector3 view = camera.WorldToViewportPoint(corner);
            if (view.z > 0f && view.x >= 0f && view.x <= 1f && view.y >= 0f && view.y <= 1f)
            {
                return true;
            }
        }
        return false;
    }
}
