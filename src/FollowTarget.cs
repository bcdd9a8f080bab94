/*
 * Each frame, copies the pose of the camera that was main at Start, after that camera has moved in
 * Update.
 */
using UnityEngine;

public class FollowTarget : MonoBehaviour
{

    Camera mainCam;

    // Use this for initialization
    void Start()
    {
        mainCam = Camera.main;
    }

    void LateUpdate()
    {
        transform.position = mainCam.transform.position;
        transform.rotation = mainCam.transform.rotation;
    }
}
