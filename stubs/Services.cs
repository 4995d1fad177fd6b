// Stand-ins for the outside services: the ad networks (GoogleMobileAds interstitials, Unity Ads
// rewarded video), the leaderboard and achievements behind UnityEngine.Social (signs in locally),
// and UnityEngine.Analytics. Each records what it was asked in StandIn.Services.asked.
using System;
using System.Collections.Generic;

namespace StandIn
{
    public static class Services
    {
        /// <summary>What the ad, leaderboard and analytics stand-ins were asked, in order.</summary>
        public static readonly List<string> asked = new List<string>();

        /// <summary>Whether a rewarded video is ready; a test may set it to false.</summary>
        public static bool rewardedVideoReady = true;
    }
}

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class InterstitialAd
    {
        private readonly string adUnitId;
        private bool requested;
        private int requestFrame;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        /// <summary>The ad comes over the network: it is loaded from the next frame on.</summary>
        public void LoadAd(AdRequest request)
        {
            requested = true;
            requestFrame = UnityEngine.Time.frameCount;
            StandIn.Services.asked.Add("interstitial load " + adUnitId);
        }

        public bool IsLoaded() => requested && UnityEngine.Time.frameCount > requestFrame;

        /// <summary>An interstitial shows once; the next one is loaded anew.</summary>
        public void Show()
        {
            bool loaded = IsLoaded();
            StandIn.Services.asked.Add(loaded ? "interstitial show" : "interstitial show (not loaded)");
            if (loaded)
                UnityEngine.Debug.Log("Interstitial ad shown.");
            requested = false;
        }

        public void Destroy()
        {
            requested = false;
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId) => StandIn.Services.rewardedVideoReady;

        /// <summary>The video is watched to the end.</summary>
        public static void Show(string placementId, ShowOptions showOptions)
        {
            StandIn.Services.asked.Add("rewarded video " + placementId);
            showOptions?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private sealed class LocalUser : SocialPlatforms.ILocalUser
        {
            public bool authenticated { get; set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                StandIn.Services.asked.Add("leaderboard sign in");
                callback(true);
            }
        }

        private static LocalUser user = new LocalUser();

        public static SocialPlatforms.ILocalUser localUser => user;

        internal static void SignOut()
        {
            user = new LocalUser();
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            StandIn.Services.asked.Add("achievement " + achievementID + " " + progress);
            callback(user.authenticated);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            StandIn.Services.asked.Add("score " + score + " to " + board);
            callback(user.authenticated);
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = string.Join(", ", eventData ?? new Dictionary<string, object>());
            StandIn.Services.asked.Add("analytics " + customEventName + (data.Length > 0 ? " " + data : ""));
        }
    }
}
