/*
 * Typed wrappers over PlayerPrefs, keyed by the LocalDataType name. Only int, float and string are
 * read or written. Loading any other type returns its default; saving one writes nothing but still
 * flushes PlayerPrefs.
 */
using UnityEngine;

public class SGLocalDataManager
{
    public static T LoadData<T>(LocalDataType dataType)
    {
        // Stays default(T) for types not handled by the switch.
        object result = default(T);
        System.Type type = typeof(T);
        try
        {
            switch (System.Type.GetTypeCode(type))
            {
                case System.TypeCode.Int32:
                    // A missing key yields PlayerPrefs' own default value for that getter.
                    result = System.Convert.ChangeType(PlayerPrefs.GetInt(dataType.ToString()), type);
                    break;
                case System.TypeCode.Single:
                    result = System.Convert.ChangeType(PlayerPrefs.GetFloat(dataType.ToString()), type);
                    break;
                case System.TypeCode.String:
                    result = System.Convert.ChangeType(PlayerPrefs.GetString(dataType.ToString()), type);
                    break;
            }
        }
        catch (System.ArgumentException)
        {
            // A conversion failure is logged with the key and type.
            Debug.LogErrorFormat("Error LocalDataType [Data:{0}, Type:{1}]", dataType.ToString(), type.ToString());
            result = null;
        }
        return (T)result;
    }

    public static void SaveData<T>(LocalDataType dataType, T data)
    {
        object saveData = default(T);
        System.Type type = typeof(T);
        try
        {
            // Converts the value to T before the switch casts it to the stored type.
            saveData = System.Convert.ChangeType(data, typeof(T));
            switch (System.Type.GetTypeCode(type))
            {
                case System.TypeCode.Int32:
                    PlayerPrefs.SetInt(dataType.ToString(), (int)saveData);
                    break;
                case System.TypeCode.Single:
                    PlayerPrefs.SetFloat(dataType.ToString(), (float)saveData);
                    break;
                case System.TypeCode.String:
                    PlayerPrefs.SetString(dataType.ToString(), (string)saveData);
                    break;
            }
            // Flushes PlayerPrefs to disk after every save, not only on quit.
            PlayerPrefs.Save();
        }
        catch (System.ArgumentException)
        {
            Debug.LogErrorFormat("Error LocalDataType [Data:{0}, Type:{1}]", dataType.ToString(), type.ToString());
        }
    }
}
