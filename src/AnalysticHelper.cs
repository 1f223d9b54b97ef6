/*
 * Each method logs one Firebase Analytics event with up to three named parameters, and most name
 * the event after the enum value. ButtonClick instead logs every click under one fixed event name
 * and puts the enum name in its button parameter.
 */
using Firebase.Analytics;

/// <summary>
/// Logs the game's events with their parameters to the analytics service.
/// </summary>
public static class AnalysticHelper
{
    public static void FireEvent(FIRE_EVENT e)
    {
        FirebaseAnalytics.LogEvent(e.ToString());
    }

    public static void ButtonClick(FIRE_EVENT e)
    {
        FirebaseAnalytics.LogEvent("Button_Click", new Parameter("button", e.ToString()));
    }

    public static void Rank_View(FIRE_EVENT e, string boardId)
    {
        FirebaseAnalytics.LogEvent(e.ToString(), new Parameter("board", boardId));
    }

    public static void FacebookLogin(LOGIN_TYPE type)
    {
        // The event name is always Facebook_Login, and the login type only goes into its
        // parameter.
        FirebaseAnalytics.LogEvent(FIRE_EVENT.Facebook_Login.ToString(), new Parameter("type", type.ToString()));
    }

    public static void Song(string song, FIRE_EVENT e, int stars, int endlessMode)
    {
        FirebaseAnalytics.LogEvent(e.ToString(), new Parameter("song", song), new Parameter("stars", stars), new Parameter("endless_mode", endlessMode));
    }
}
