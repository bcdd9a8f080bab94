/*
 * Scrolls the Scrollbar on the same object from 1 down to 0 at a steady rate over about scrollTime
 * seconds, clamped to 0..1, and moves it only while the bar is active in the hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CustomAutoScroll : MonoBehaviour
{

    Scrollbar scroll;
    float scroll_speed;
    public float scrollTime = 10f;

    // Use this for initialization
    void Start()
    {
        scroll = this.GetComponent<Scrollbar>();
        scroll.value = 1;
        // Fraction per second: scrollTime 10 gives 0.1, so 0.1 * deltaTime is removed each step.
        scroll_speed = 1 / scrollTime;
        StartCoroutine(ScrollCoroutine());
    }

    IEnumerator ScrollCoroutine()
    {
        while (true)
        {
            if (scroll.gameObject.activeInHierarchy)
            {
                scroll.value -= scroll_speed * Time.deltaTime;
                scroll.value = Mathf.Clamp01(scroll.value);
                yield return new WaitForSeconds(Time.deltaTime);
            }
        }
    }
}
