/*
 * Small helpers shared by the game's scripts.
 */
using System;

public static class Utils
{
    /// <summary>
    /// Parses the name of a T value (case ignored); a null, empty or unknown name gives
    /// defaultValue. Example: ToEnum("MaxHP", ChipAttribute.None) is ChipAttribute.MaxHP.
    /// </summary>
    public static T ToEnum<T>(string value, T defaultValue) where T : struct
    {
        T result;
        if (string.IsNullOrEmpty(value) || !Enum.TryParse(value.Trim(), true, out result) || !Enum.IsDefined(typeof(T), result))
        {
            return defaultValue;
        }
        return result;
    }
}
