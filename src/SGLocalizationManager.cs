/*
 * Looks up localized text by id in the loaded string config. It returns "@error@" while the config
 * is not loaded and "(id)" for unknown ids. Literal backslash-n pairs become real line breaks, and
 * surrounding quotes are stripped. ReloadLanguage asks every UILocalize in the scene to refresh
 * its text.
 */
using UnityEngine;

public class SGLocalizationManager
{
    public static string GetString(string id)
    {
        if (SGConfigManager.configString == null || SGConfigManager.configString.isLoaded == false)
        {
            return "@error@";
        }
        else
        {
            ConfigStringItem item = SGConfigManager.configString.GetStringItem(id);
            if (item == null)
            {
                return string.Format("({0})", id);
            }

            string str = item.String;
            // Joins the parts with a real newline between them, so "A\\nB" becomes "A", a line
            // break, then "B".
            string[] split = str.Split(new string[] { "\\n" }, System.StringSplitOptions.None);
            str = string.Empty;
            for (int i = 0; i < split.Length; i++)
            {
                if (i == split.Length - 1)
                {
                    str += split[i];
                    break;
                }

                str += split[i] + '\n';

            }

            // Trims double quotes at both ends only; for example, "\"Hi\"" becomes Hi.
            str = str.Trim(new char[] { '\"' });
            return str;
        }
    }

    public static void ReloadLanguage()
    {
        // FindObjectsOfType returns only active objects, so inactive UILocalize components are not
        // refreshed here.
        UILocalize[] localizes = Object.FindObjectsOfType(typeof(UILocalize)) as UILocalize[];
        for (int i = 0; i < localizes.Length; i++)
        {
            localizes[i].OnLocalize();
        }
    }
}
