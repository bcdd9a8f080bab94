/*
 * Shows each panel in UI only while the toggle at the same index is on, and resyncs all panels
 * whenever any toggle changes.
 */
using UnityEngine;
using UnityEngine.UI;
public class CustomToggleUI : MonoBehaviour {

    public GameObject[] UI;
    public Toggle[] toggleTabs;

    void Awake()
    {
        for (int i = 0; i < toggleTabs.Length; i++)
        {
            toggleTabs[i].onValueChanged.RemoveListener(ActiveTab);
            toggleTabs[i].onValueChanged.AddListener(ActiveTab);
        }
    }

    /// <summary>
    /// The isOn argument is ignored; every toggle is read, which requires toggleTabs to have at
    /// least as many entries as UI.
    /// </summary>
    public void ActiveTab(bool isOn)
    {
        for (int i = 0; i < UI.Length; i++)
        {
            UI[i].SetActive(toggleTabs[i].isOn);
        }
    }
}
