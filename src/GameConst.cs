/*
 * Holds fixed string values used across the game: a version, an app identifier, a key and two
 * store page addresses.
 */
using UnityEngine;

public class GameConst
{
    /// <summary>
    /// These are const fields, so their values are set at compile time and cannot change while
    /// running.
    /// </summary>
    public const string VERSION = "1.0.4";
    public const string APP_ID = "YOUR_APP_ID";

    public const string secret_key = "YOUR_SECRET_KEY";

    public const string ITUNE_URL = "https://itunes.apple.com/vn/app/cells-war/idYOUR_ITUNES_APP_ID?mt=8";
    public const string GOOGLEPLAY_URL = "https://play.google.com/store/apps/details?id=YOUR_PACKAGE_NAME";
}
