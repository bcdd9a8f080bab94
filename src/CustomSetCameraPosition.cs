/*
 * Moves the garage camera to a preset pose for the selected character, pulled back along the
 * pose's forward axis by a distance chosen from the screen aspect ratio. While enabled it follows
 * CarItemComp.OnCarSelected.
 */
using System;
using System.Globalization;
using UnityEngine;

public class CustomSetCameraPosition : MonoBehaviour
{
    public Transform Camera;
    public Transform[] ListPositions;
    public float Distance43 = 4;
    public float Distance32 = 4;
    public float Distance1610 = 0.5f;
    void OnEnable()
    {
        CarItemComp.OnCarSelected -= OnCharacterSelect;
        CarItemComp.OnCarSelected += OnCharacterSelect;
        OnCharacterSelect(CarListComp.selectedIdxCar);
    }
    void OnDisable()
    {
        CarItemComp.OnCarSelected -= OnCharacterSelect;
    }
    public void OnCharacterSelect(int carID)
    {
        Transform refTrans = ListPositions[carID];
        Vector3 offset = Vector3.zero;
        // The aspect is matched by substring: 1024x768 gives "1.3333334" and Distance43, 2560x1600
        // gives "1.6" and Distance1610, and 1920x1080 gives "1.7777778", which matches none and
        // leaves the camera on the pose itself.
        string SSR = (1f * Screen.width / Screen.height).ToString(CultureInfo.InvariantCulture);
        if (SSR.Contains("1.3"))
        {
            offset = refTrans.forward * Distance43;
        }
        if (SSR.Contains("1.5"))
        {
            offset = refTrans.forward * Distance32;
        }
        if (SSR.Contains("1.6"))
        {
            offset = refTrans.forward * Distance1610;
        }
        Camera.position = refTrans.position - offset;
        Camera.rotation = refTrans.rotation;
    }
}
