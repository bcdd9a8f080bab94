/*
 * Analytics wrapper: the game reports its events (START_GAME, END_GAME, IN_GAME) with one
 * parameter each through AddCustomEvent. There is no analytics service here, so the event is
 * written to the log.
 */
using UnityEngine;

public static class OverloadAnalytics
{
    public enum Event
    {
        START_GAME,
        END_GAME,
        IN_GAME
    }

    /// <summary>Parameter names, one enum per event.</summary>
    public static class Param
    {
        public enum StartGame
        {
            PLAY_MODE,
            GAME_MODE,
            SUPPORT_SKILL,
            VEHICLE,
            SKIN
        }

        public enum EndGame
        {
            EXP,
            COIN,
            TIME,
            WIN,
            LOSE,
            DRAW,
            BEST_KILL
        }

        public enum InGame
        {
            KILL,
            KDA,
            DEATH,
            ASSIST
        }
    }

    public static void AddCustomEvent(string eventName, string paramName, object value)
    {
        Debug.Log("Analytics: " + eventName + " " + paramName + "=" + value);
    }
}
