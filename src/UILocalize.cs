/*
 * Localised label: shows the string of key from SGLocalizationManager in the Text on the same
 * object, when enabled and whenever SGLocalizationManager.ReloadLanguage calls OnLocalize.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILocalize : MonoBehaviour
{
    /// <summary>Id of the string in the string config.</summary>
    public string key;

    void OnEnable()
    {
        OnLocalize();
    }

    public void OnLocalize()
    {
        Text label = GetComponent<Text>();
        if (label != null && !string.IsNullOrEmpty(key))
        {
            label.text = SGLocalizationManager.GetString(key);
        }
    }
}
