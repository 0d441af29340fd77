// Stand-in for the Heyzap ads SDK, written for this project: a fetched video is always ready and
// ends at once; the ads themselves are only announced on the console.
using UnityEngine;

namespace Heyzap
{
    public class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;

        /// <summary>
        /// Empty here: nothing is started or configured, whereas the real call starts the SDK.
        /// </summary>
        public static void Start(string publisherId, int options)
        {
        }

        public static void HideDebugLogs()
        {
        }

        public static void HideThirdPartyDebugLogs()
        {
        }
    }

    public class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);

        // Set only by the tests: the viewer closes the video before its end.
        public static bool closeBeforeEnd;
        static AdDisplayListener listener;
        static bool fetched;

        public static void Fetch()
        {
            fetched = true;
        }

        /// <summary>
        /// Ready as soon as Fetch has been called, unlike the real SDK, which reports an ad
        /// available only once one has loaded.
        /// </summary>
        public static bool IsAvailable()
        {
            return fetched;
        }

        public static void SetDisplayListener(AdDisplayListener l)
        {
            listener = l;
        }

        public static void Show()
        {
            Host.Log("rewarded video" + (closeBeforeEnd ? " closed" : " watched"));
            if (listener != null)
            {
                listener(closeBeforeEnd ? "incentivized_result_incomplete" : "incentivized_result_complete", string.Empty);
            }
        }
    }

    public class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);

        static AdDisplayListener listener;

        public static void SetDisplayListener(AdDisplayListener l)
        {
            listener = l;
        }

        /// <summary>
        /// Always true in this stub, with no fetch needed.
        /// </summary>
        public static bool IsAvailable()
        {
            return true;
        }

        public static void Show()
        {
            Host.Log("interstitial ad");
            if (listener != null)
            {
                listener("hide", string.Empty);
            }
        }
    }

    public class HZBannerShowOptions
    {
        public string Position;
    }

    public class HZBannerAd
    {
        public const string POSITION_BOTTOM = "bottom";

        public static void ShowWithOptions(HZBannerShowOptions options)
        {
            Host.Log("banner ad at the " + options.Position);
        }
    }
}
