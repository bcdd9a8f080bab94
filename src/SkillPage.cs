/*
 * Represents one skill page tab: its name persists in PlayerPrefs per pageID, and turning its
 * toggle on raises OnPageSelect with that ID.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SkillPage : MonoBehaviour {
    public Action<int> OnPageSelect;
    const string PAGE_NAME = "PageName";

    public int pageID;
    public Toggle ButtonSelectPage;
    public Text TextPageID;

	public string PageName
	{
		get
		{
			return LoadPageName();
		}
		set
		{
			SavePageName(value);
		}
	}

	void Start()
	{
		ButtonSelectPage.onValueChanged.RemoveListener(OnPageSelected);
		ButtonSelectPage.onValueChanged.AddListener(OnPageSelected);
	}

	void OnDestroy()
	{
		ButtonSelectPage.onValueChanged.RemoveListener(OnPageSelected);
	}

	public string LoadPageName()
	{
		// Example: pageID 2 uses the key PageName2 and defaults to "Skill Page 2", which is saved
		// on the first read.
		var name = "Skill Page " + pageID;
		var PageNameKey = PAGE_NAME + pageID; 
		if (PlayerPrefs.HasKey(PageNameKey))
		{
			name = PlayerPrefs.GetString(PageNameKey);
		}
		else
		{
			SavePageName(name);
		}
		return name;
	}

	public void SavePageName(string name)
	{
		var PageNameKey = PAGE_NAME + pageID; 
		PlayerPrefs.SetString(PageNameKey, name);
		PlayerPrefs.Save();

	}

    /// <summary>
    /// Only a toggle turning on raises the event; turning off is ignored.
    /// </summary>
    void OnPageSelected(bool isOn)
    {
        if (isOn && OnPageSelect != null)
            OnPageSelect(pageID);
    }
}
