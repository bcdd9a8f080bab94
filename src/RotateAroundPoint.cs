/*
 * Orbits the object around pointRotate about world up at 60 degrees per second, one circle every 6
 * seconds, turning its orientation too.
 */
using UnityEngine;

public class RotateAroundPoint : MonoBehaviour
{
    public Transform pointRotate;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        transform.RotateAround(pointRotate.position, Vector3.up, 60f * Time.deltaTime);
    }
}
