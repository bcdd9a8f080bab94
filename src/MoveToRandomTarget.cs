/*
 * Moves the object back and forth along x and bobs it up and down on a sine wave around a moving
 * centre. Start also tints the object's own material instance red.
 */
using UnityEngine;

public class MoveToRandomTarget : MonoBehaviour
{

    [SerializeField] float m_speed = 1f;
    [SerializeField] float m_amplitude = 1f;
    [SerializeField] float m_period = 1f;
    [SerializeField] float timeChangeDirection = 5f;


    Vector3 m_centerPosition;
    float m_degrees;
    float m_timeChangeDir = 0f;
    int dir = 1;

    // Use this for initialization
    void Start()
    {
        m_centerPosition = transform.position;
        this.GetComponent<Renderer>().material.color = new Color(1f, 0, 0);
    }

    // Update is called once per frame
    void Update()
    {
        var deltaTime = Time.deltaTime;
        m_timeChangeDir += deltaTime;
        if (m_timeChangeDir >= timeChangeDirection)
        {
            m_timeChangeDir = 0f;
            // The x direction reverses every timeChangeDirection seconds. With speed 1 and 5
            // seconds, the centre goes 5 units one way, then 5 back.
            dir = dir * -1;
        }
        m_centerPosition.x += deltaTime * m_speed * dir;



        float _degreesPerSecond = 360f / m_period;
        // A period of 1 gives 360 degrees per second. Repeat keeps the angle in [0, 360) so it
        // cannot grow without bound.
        m_degrees = Mathf.Repeat(m_degrees + deltaTime * _degreesPerSecond, 360f);

        float _radians = m_degrees * Mathf.Deg2Rad;
        Vector3 direction = new Vector3(0, m_amplitude * Mathf.Sin(_radians), 0);

        transform.position = m_centerPosition + direction;

    }
}
