/*
 * When OpenCube is called, it raises the static OnCubeOpened event if anything subscribed;
 * OpenCubeUI binds ShowItem to it.
 */
using System;
using UnityEngine;

public class OpenCubeEvents : MonoBehaviour
{
    public GameObject GiftItems;
    public static Action OnCubeOpened;
    public void OpenCube()
    {
        if (OnCubeOpened != null)
            OnCubeOpened();
    }
}
