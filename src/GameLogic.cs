/// <summary>
/// Shared timing and limit values for matches, respawning, capture points and flame-trap phases;
/// they are mutable statics, not constants.
/// </summary>
public class GameLogic
{
    public static int GameTime = 180;
    public static int RequireTimeToQuitGame = 60;

    public static float TimeRespawn = 12.0f;
    public static int TimeManualCountdown = 10;
    public static float MAX_TIME_ASSIST = 10f;
    public static int LimitCapturePoint = 100;

    public static int TimeStartFlameTrap = 30;
    public static int TimeTriggerFlameTrap = 5;
    public static int TimeDelayActiveFlameTrap = 2;
    public static int TimeActiveFlameTrap = 15;
}
