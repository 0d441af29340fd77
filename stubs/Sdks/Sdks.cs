// Stand-ins for the small SDKs and plug-ins (GameAnalytics, Google Play Games, the Taptic plug-in,
// the native URL check and the cross-promo), written for this project: plain, nothing is sent.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Undefined,
        Start,
        Complete,
        Fail
    }

    public class GameAnalytics
    {
        public static void NewDesignEvent(string eventName)
        {
        }

        public static void NewDesignEvent(string eventName, float value)
        {
        }

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02)
        {
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static void Activate()
        {
        }
    }
}

namespace TapticPlugin
{
    public enum NotificationFeedback
    {
        Success,
        Warning,
        Error
    }

    public class TapticManager
    {
        public static bool IsSupport()
        {
            return false;
        }

        public static void Notification(NotificationFeedback feedback)
        {
            Host.Log("taptic " + feedback);
        }
    }
}

public class CustomNative
{
    // No app is installed here, so no URL scheme is handled.
    public static bool CheckURLScheme(string scheme)
    {
        return false;
    }
}

public class TelbetorPromo
{
    public static void RequestTelbetorPromo()
    {
    }

    public static void FetchTelbetorSquare()
    {
        Host.Log("cross-promo square");
    }

    public static void RemoveTelbetorSquare()
    {
    }
}
