/*
 * Copies the target's world position onto this object every frame while a target is set.
 */
using UnityEngine;

public class CustomFollowPosition : MonoBehaviour
{
    public Transform target;
    void Update()
    {
        if (target)
        {
            transform.position = target.position;
        }        
    }
}
