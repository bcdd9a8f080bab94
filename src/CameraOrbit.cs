/*
 * Lets the player turn the camera around its target by dragging (mouse X/Y axes). The camera keeps
 * its distance to the target; the pitch stays between yMinLimit and yMaxLimit. Nothing moves while
 * the player drags a UI list (isDragingUI, set by CarListComp) or while there is no drag input, so
 * positions set by other scripts stay as they are.
 */
using UnityEngine;

public class CameraOrbit : MonoBehaviour
{
    public Transform target;
    public float xSpeed = 120f;
    public float ySpeed = 120f;
    public float yMinLimit = -20f;
    public float yMaxLimit = 80f;

    [HideInInspector]
    public bool isDragingUI = false;

    void LateUpdate()
    {
        if (target == null || isDragingUI)
        {
            return;
        }
        float dx = Input.GetAxis("Mouse X");
        float dy = Input.GetAxis("Mouse Y");
        if (dx == 0f && dy == 0f)
        {
            return;
        }
        float distance = Vector3.Distance(transform.position, target.position);
        Vector3 angles = transform.eulerAngles;
        float yaw = angles.y + dx * xSpeed * Time.deltaTime;
        float pitch = ClampAngle(angles.x - dy * ySpeed * Time.deltaTime, yMinLimit, yMaxLimit);
        Quaternion rotation = Quaternion.Euler(pitch, yaw, 0f);
        transform.rotation = rotation;
        transform.position = target.position + rotation * new Vector3(0f, 0f, -distance);
    }

    /// <summary>Clamps an angle given in 0..360 or -180..180 degrees to [min, max].</summary>
    static float ClampAngle(float angle, float min, float max)
    {
        if (angle > 180f)
        {
            angle -= 360f;
        }
        return Mathf.Clamp(angle, min, max);
    }
}
