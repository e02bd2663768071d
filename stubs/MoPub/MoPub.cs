// Stands in for the legacy MoPub Unity plugin: banner, interstitials and rewarded videos that load on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum MoPubAdPosition
{
    BottomCenter
}

public class MoPubMediationSetting
{
}

public static class MoPub
{
    // A 50 dp banner at the 720x1280 screen's density of 2.
    const float BannerHeight = 100f;

    static readonly HashSet<string> readyVideos = new HashSet<string>();
    static readonly HashSet<string> loadedInterstitials = new HashSet<string>();

    // Host side: what the ads did.
    public static bool BannerVisible { get; private set; }
    public static int InterstitialsShown { get; private set; }
    public static int RewardedVideosShown { get; private set; }

    static MoPub()
    {
        Engine.Resetting += () =>
        {
            readyVideos.Clear();
            loadedInterstitials.Clear();
            BannerVisible = false;
            InterstitialsShown = RewardedVideosShown = 0;
        };
    }

    // Host side: whether a rewarded video of the ad unit is loaded and not yet shown.
    public static bool HasRewardedVideo(string adUnitId)
    {
        return readyVideos.Contains(adUnitId);
    }

    public static void enableLocationSupport(bool shouldUseLocation)
    {
    }

    public static void createBanner(string adUnitId, MoPubAdPosition position)
    {
        Engine.Later(() => MoPubManager.onAdLoadedEvent?.Invoke(BannerHeight));
    }

    public static void showBanner(bool shouldShow)
    {
        BannerVisible = shouldShow;
    }

    public static void requestInterstitialAd(string adUnitId, string keywords = "")
    {
        Engine.Later(() =>
        {
            loadedInterstitials.Add(adUnitId);
            MoPubManager.onInterstitialLoadedEvent?.Invoke();
        });
    }

    // A loaded interstitial shows and the person closes it.
    public static void showInterstitialAd(string adUnitId)
    {
        if (!loadedInterstitials.Remove(adUnitId)) return;
        InterstitialsShown++;
        Engine.Later(() =>
        {
            MoPubManager.onInterstitialShownEvent?.Invoke();
            MoPubManager.onInterstitialDismissedEvent?.Invoke();
        });
    }

    public static void initializeRewardedVideo()
    {
    }

    public static void requestRewardedVideo(string adUnitId, List<MoPubMediationSetting> mediationSettings = null, string keywords = null, double latitude = 99999, double longitude = 99999, string customerId = null)
    {
        Engine.Later(() =>
        {
            readyVideos.Add(adUnitId);
            MoPubManager.onRewardedVideoLoadedEvent?.Invoke(adUnitId);
        });
    }

    // A ready video plays to the end, grants its reward and closes; otherwise it fails to play.
    public static void showRewardedVideo(string adUnitId)
    {
        if (!readyVideos.Remove(adUnitId))
        {
            Engine.Later(() => MoPubManager.onRewardedVideoFailedToPlayEvent?.Invoke(adUnitId));
            return;
        }
        RewardedVideosShown++;
        Engine.Later(() =>
        {
            MoPubManager.onRewardedVideoShownEvent?.Invoke(adUnitId);
            MoPubManager.onRewardedVideoReceivedRewardEvent?.Invoke(new MoPubManager.RewardedVideoData());
            MoPubManager.onRewardedVideoClosedEvent?.Invoke(adUnitId);
        });
    }
}

public class MoPubManager
{
    /// <summary>
    /// Has no fields here; the MoPub plugin's reward data gives the ad unit, currency type and
    /// amount.
    /// </summary>
    public class RewardedVideoData
    {
    }

    public static Action<float> onAdLoadedEvent;
    public static Action onInterstitialLoadedEvent;
    public static Action onInterstitialShownEvent;
    public static Action onInterstitialDismissedEvent;
    /// <summary>
    /// Every request in this stub loads, so it never raises onInterstitialExpiredEvent,
    /// onInterstitialFailedEvent, onRewardedVideoFailedEvent, onRewardedVideoExpiredEvent or
    /// onRewardedVideoLeavingApplicationEvent. The MoPub plugin raises them when an ad fails to
    /// load, expires or leaves the app.
    /// </summary>
    public static Action onInterstitialExpiredEvent;
    public static Action onInterstitialFailedEvent;
    public static Action<string> onRewardedVideoLoadedEvent;
    public static Action<string> onRewardedVideoFailedEvent;
    public static Action<string> onRewardedVideoExpiredEvent;
    public static Action<string> onRewardedVideoShownEvent;
    public static Action<string> onRewardedVideoFailedToPlayEvent;
    public static Action<string> onRewardedVideoLeavingApplicationEvent;
    public static Action<string> onRewardedVideoClosedEvent;
    public static Action<RewardedVideoData> onRewardedVideoReceivedRewardEvent;

    static MoPubManager()
    {
        Engine.Resetting += () =>
        {
            onAdLoadedEvent = null;
            onInterstitialLoadedEvent = onInterstitialShownEvent = onInterstitialDismissedEvent = null;
            onInterstitialExpiredEvent = onInterstitialFailedEvent = null;
            onRewardedVideoLoadedEvent = onRewardedVideoFailedEvent = onRewardedVideoExpiredEvent = null;
            onRewardedVideoShownEvent = onRewardedVideoFailedToPlayEvent = onRewardedVideoLeavingApplicationEvent = null;
            onRewardedVideoClosedEvent = null;
            onRewardedVideoReceivedRewardEvent = null;
        };
    }
}
