/*
 * A component that only stores two serialized points and has no behaviour.
 */
using UnityEngine;

public class Line : MonoBehaviour {

    public Vector3 p0;
    public Vector3 p1;
}
