/*
 * Represents one skill page: setting PageID updates its label, and a click raises the static
 * OnSkillPageSelect event with the page id. Page names are kept in PlayerPrefs under "PageName"
 * plus the id.
 */
using System;
using UnityEngine;

public class SkillPageItemComp : MonoBehaviour
{
    public static Action<int> OnSkillPageSelect;
    public UnityEngine.UI.Text TextSkillPageId;

    [SerializeField]
    private int pageId;

    public int PageID
    {
        get
        {
            return pageId;
        }
        set
        {
            pageId = value;
            TextSkillPageId.text = "" + pageId;
        }
    }

    private const string PAGE_NAME = "PageName";

    public string LoadPageName()
    {
        // For pageId 2 the key is "PageName2" and the default name is "Skill Page 2". A missing
        // key is written with the default, so the next load reads it back.
        string name = "Skill Page " + pageId;
        string key = PAGE_NAME + pageId;
        if (PlayerPrefs.HasKey(key))
        {
            name = PlayerPrefs.GetString(key);
        }
        else
        {
            SavePageName(name);
        }
        return name;
    }

    public void SavePageName(string name)
    {
        string key = PAGE_NAME + pageId;
        PlayerPrefs.SetString(key, name);
        PlayerPrefs.Save();
    }

    public void OnSkillPageClicked()
    {
        if (OnSkillPageSelect != null)
        {
            OnSkillPageSelect(pageId);
        }
    }
}
