/*
 * Runs the game's ads and push rewards. Init, reached through the lazy instance getter, creates a
 * hidden bottom banner, subscribes to MoPub banner, interstitial and rewarded-video events, starts
 * loading a video, and starts OneSignal and a Tapjoy launch placement. Two flags, isVideoLoading
 * and isVideoReady, track the single rewarded video and are changed both by callers and by MoPub
 * callbacks. Tick, called each frame by other code, shows or hides an animated ad button as
 * readiness changes and polls the Android plugin for Tapjoy payloads. Both push sources end in
 * HandleNotification, which turns one reward key into a popup.
 */
using MiniJSON;

using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;
using System;
using TapjoyUnity;

public class AdController : MonoBehaviour
{
    /// <summary>
    /// Seconds since the ad button was last used. Only ShowRewardAd resets it, so once it passes
    /// adInterval the button returns whenever a video is ready again.
    /// </summary>
    private float timer;
    public float adInterval;

    public GameObject bannerBackPanel;
    public Button adButton;
    public RectTransform adButtonTransform;
    public Spine.Unity.SkeletonAnimation chzSpine;

    string bannerAdUnit = string.Empty;
    string interstitialAdUnit = string.Empty;
    string rewardVideoAdUnit = string.Empty;

    bool interstitialLoading = false;

    public enum ZONE_TYPE
    {
        REWARD, MINIGAME
    }

    ZONE_TYPE zoneType;

    public delegate void CallbackFunc();

    /// <summary>
    /// ShowVideo sets this before each show, and it is invoked when a video that is not in the
    /// REWARD zone pays out.
    /// </summary>
    CallbackFunc rewardAdFinishCallback;

    private static AdController _instance = null;
    public static AdController instance
    {
        get
        {
            if (!_instance)
            {
                _instance = (AdController)FindObjectOfType(typeof(AdController));
                _instance.Init();
            }
            return _instance;
        }
    }

    public void Init()
    {
        bannerAdUnit = "YOUR_BANNER_AD_UNIT_ID";
        interstitialAdUnit = "YOUR_INTERSTITIAL_AD_UNIT_ID";
        rewardVideoAdUnit = "YOUR_REWARDED_VIDEO_AD_UNIT_ID";

        MoPub.enableLocationSupport(false);

        // The banner is created at the bottom but kept hidden until ShowBanner.
        MoPub.createBanner(bannerAdUnit, MoPubAdPosition.BottomCenter);
        MoPub.showBanner(false);

        MoPubManager.onAdLoadedEvent += OnBannerLoaded;

        // A loaded interstitial is shown at once. Every end state, including being shown, clears
        // interstitialLoading so that ShowInterstitial may request again.
        MoPubManager.onInterstitialLoadedEvent += OnInterstitialLoaded;
        MoPubManager.onInterstitialDismissedEvent += OnInterstitialEnded;
        MoPubManager.onInterstitialExpiredEvent += OnInterstitialEnded;
        MoPubManager.onInterstitialFailedEvent += OnInterstitialEnded;
        MoPubManager.onInterstitialShownEvent += OnInterstitialEnded;

        // Failure, expiry, failure to play and leaving the app all clear both flags, so the next
        // IsReady call reloads. Closing a video reloads at once, and the reward event goes to
        // OnRewardedVideoFinish.
        MoPubManager.onRewardedVideoLoadedEvent += OnRewardedVideoLoadedEvent;
        MoPubManager.onRewardedVideoFailedEvent += OnRewardedVideoFailedEvent;
        MoPubManager.onRewardedVideoExpiredEvent += OnRewardedVideoExpiredEvent;
        MoPubManager.onRewardedVideoClosedEvent += OnRewardedVideoClosedEvent;
        MoPubManager.onRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlayEvent;
        MoPubManager.onRewardedVideoLeavingApplicationEvent += OnRewardedVideoFailedToPlayEvent;
        MoPubManager.onRewardedVideoShownEvent += OnRewardedVideoShownEvent;
        MoPubManager.onRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedRewardEvent;
        MoPub.initializeRewardedVideo();
        RewardedVideoLoad();


         UM_AdManager.Init();

         OneSignal.Init("YOUR_ONESIGNAL_APP_ID", "YOUR_GOOGLE_PROJECT_NUMBER", HandleNotification);
         OneSignal.SendTag("UDID", GameController.GetUniqueID());

         StartCoroutine(ShowCrossPromotionAd());

        pushCheckTimer = 0f;
        timer = 0f;

        adButtonTransform = adButton.GetComponent<RectTransform>();

        adButton.interactable = false;
        adButton.gameObject.SetActive(false);

        // Calls the plugin's static_init on the Android UI thread; this does nothing on other
        // platforms.
        CallStatic("static_init");
    }

    /// <summary>
    /// Removes every handler Init added, plus the Tapjoy handler in case content never arrived.
    /// </summary>
    void OnDestroy()
    {
        MoPubManager.onAdLoadedEvent -= OnBannerLoaded;
        MoPubManager.onInterstitialLoadedEvent -= OnInterstitialLoaded;
        MoPubManager.onInterstitialDismissedEvent -= OnInterstitialEnded;
        MoPubManager.onInterstitialExpiredEvent -= OnInterstitialEnded;
        MoPubManager.onInterstitialFailedEvent -= OnInterstitialEnded;
        MoPubManager.onInterstitialShownEvent -= OnInterstitialEnded;
        MoPubManager.onRewardedVideoLoadedEvent -= OnRewardedVideoLoadedEvent;
        MoPubManager.onRewardedVideoFailedEvent -= OnRewardedVideoFailedEvent;
        MoPubManager.onRewardedVideoExpiredEvent -= OnRewardedVideoExpiredEvent;
        MoPubManager.onRewardedVideoClosedEvent -= OnRewardedVideoClosedEvent;
        MoPubManager.onRewardedVideoFailedToPlayEvent -= OnRewardedVideoFailedToPlayEvent;
        MoPubManager.onRewardedVideoLeavingApplicationEvent -= OnRewardedVideoFailedToPlayEvent;
        MoPubManager.onRewardedVideoShownEvent -= OnRewardedVideoShownEvent;
        MoPubManager.onRewardedVideoReceivedRewardEvent -= OnRewardedVideoReceivedRewardEvent;
        TJPlacement.OnContentReady -= TapjoyContentReady;
    }

    /// <summary>
    /// The button appears with ad_open followed by a looping ad animation once the interval has
    /// passed, a video is ready, and no minigame or sharing is running. If any of these stops
    /// holding while the button is interactable, ad_out plays and SpineAnimationComplete later
    /// hides it. IsReady also starts a load when idle, so polling here keeps a video loading.
    /// </summary>
    public void Tick()
    {
        timer += Time.deltaTime;

        if (timer > adInterval && !adButton.interactable && IsReady() && !MinigameController.instance.isPlay() && !ShareScript.instance.isSharing)
        {
            chzSpine.state.SetAnimation(0, "ad_open", false);
            chzSpine.state.AddAnimation(0, "ad", true, 0);
            adButton.gameObject.SetActive(true);
            adButton.interactable = true;
        }


        if (adButton.interactable)
        {
            if (!IsReady() || MinigameController.instance.isPlay() || ShareScript.instance.isSharing)
            {
                chzSpine.state.Complete += SpineAnimationComplete;
                chzSpine.state.SetAnimation(0, "ad_out", false);
                adButton.interactable = false;
            }
        }

        if (adButton.isActiveAndEnabled)
        {
            if (UIController.instance.uiMode == UIController.UI_MODE.PUB)
            {
                // Moves deltaTime * 5 of the remaining gap each frame, which is about 8% per frame
                // at 60 fps, so the button glides when the UI mode changes.
                adButtonTransform.anchoredPosition += (new Vector2(50f, -45f) - adButtonTransform.anchoredPosition) * Time.deltaTime * 5;
            }
            else if (UIController.instance.uiMode == UIController.UI_MODE.FIELD)
            {
                adButtonTransform.anchoredPosition += (new Vector2(50f, 160f) - adButtonTransform.anchoredPosition) * Time.deltaTime * 5;
            }
        }

        // Roughly once a second; off Android the message is null and nothing happens.
        pushCheckTimer += Time.deltaTime;
        if (pushCheckTimer > 1f)
        {
            pushCheckTimer = 0;

            string msg = GetTapjoyMessage();
            if (!string.IsNullOrEmpty(msg))
            {
                HandleTapjoyPush(msg);
            }
        }
    }

    /// <summary>
    /// Ignored while any popup is open. Otherwise it restarts the interval, retracts the button and
    /// opens the choice popup.
    /// </summary>
    public void ShowRewardAd()
    {
        if (!PopupManager.instance.isPopup())
        {
            timer = 0;

            chzSpine.state.Complete += SpineAnimationComplete;
            chzSpine.state.SetAnimation(0, "ad_out", false);
            adButton.interactable = false;


            PopupManager.instance.popupAdBonus.ShowChoice();
        }
    }

    /// <summary>
    /// Only the end of ad_out deactivates the button and detaches this handler. Other completions
    /// pass through while the handler stays attached.
    /// </summary>
    public void SpineAnimationComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        if (state.GetCurrent(trackIndex).animation.name.Equals("ad_out"))
        {
            adButton.gameObject.SetActive(false);
            chzSpine.state.Complete -= SpineAnimationComplete;
        }
    }


    bool isVideoLoading = false;
    bool isVideoReady = false;

    /// <summary>
    /// True only after MoPub reported a load and the plugin still holds a video for the unit. If
    /// the plugin has none, the ready flag clears so the next call starts a fresh load.
    /// </summary>
    public bool IsReady()
    {
        if (!isVideoLoading && !isVideoReady)
        {
            RewardedVideoLoad();
        }

        if (!isVideoReady)
        {
            return false;
        }


        if (UnityWrapper.HasRewardedVideo(rewardVideoAdUnit))
        {
            return true;
        }
        else
        {
            isVideoReady = false;
            return false;
        }
    }

    /// <summary>
    /// The zone and callback are stored first so the reward event can route the payout. If a video
    /// is ready, it is shown and the flag is cleared. If nothing is loading, it only starts a load,
    /// and nothing is shown when that load finishes. While a load is in progress, it does nothing.
    /// </summary>
    public void ShowVideo(ZONE_TYPE _type, CallbackFunc _callback)
    {
        zoneType = _type;
        rewardAdFinishCallback = _callback;

        if (!isVideoLoading && isVideoReady)
        {
            isVideoReady = false;
            Debug.LogError("MoPub : ShowRewardedVideo");
            MoPub.showRewardedVideo(rewardVideoAdUnit);
        }
        else if (!isVideoLoading && !isVideoReady)
        {
            RewardedVideoLoad();
        }
    }

    /// <summary>
    /// OnInterstitialLoaded shows the requested ad when it arrives.
    /// </summary>
    public void ShowInterstitial()
    {
        if (!SeedManager.instance.removeAd && !interstitialLoading)
        {
            MoPub.requestInterstitialAd(interstitialAdUnit);
            interstitialLoading = true;
        }
    }

    public void ShowExitAd()
    {
        PopupManager.instance.popupQuitGame.gameObject.SetActive(true);
    }

    /// <summary>
    /// TapjoyContentReady detaches itself before showing, so content is shown once per request.
    /// </summary>
    private IEnumerator ShowCrossPromotionAd()
    {
        TJPlacement placement = TJPlacement.CreatePlacement("APP_LAUNCH");

        TJPlacement.OnContentReady += TapjoyContentReady;
        placement.RequestContent();

        yield return null;
    }

  
    private void TapjoyContentReady(TJPlacement placement)
    {
        //remove content ready callback
        TJPlacement.OnContentReady -= TapjoyContentReady;
        //show content
        placement.ShowContent();
    }

    /// <summary>
    /// Scales the pixel height to a 1280-high reference layout: 100 px on a 1920 px screen gives
    /// 66.7, which is truncated to 66.
    /// </summary>
    void OnBannerLoaded(float _height)
    {
        float height = _height / Screen.height * 1280;

        UIController.instance.menuController.SetBannerBoard((int)height);
    }

    void OnInterstitialLoaded()
    {
        MoPub.showInterstitialAd(interstitialAdUnit);
    }

    void OnInterstitialEnded()
    {
        interstitialLoading = false;
    }

    /// <summary>
    /// Both flags stay in this state until a MoPub callback settles them.
    /// </summary>
    public void RewardedVideoLoad()
    {
        MoPub.requestRewardedVideo(rewardVideoAdUnit);
        isVideoLoading = true;
        isVideoReady = false;
    }

    public void OnRewardedVideoLoadedEvent(string arg)
    {
        isVideoLoading = false;
        isVideoReady = true;
    }

    public void OnRewardedVideoFailedEvent(string arg)
    {
        isVideoLoading = false;
        isVideoReady = false;
    }

    public void OnRewardedVideoExpiredEvent(string arg)
    {
        isVideoLoading = false;
        isVideoReady = false;
    }

    public void OnRewardedVideoShownEvent(string arg)
    {

    }
    public void OnRewardedVideoFailedToPlayEvent(string arg)
    {
        isVideoLoading = false;
        isVideoReady = false;
    }

    public void OnRewardedVideoReceivedRewardEvent(MoPubManager.RewardedVideoData arg)
    {
        OnRewardedVideoFinish();
    }

    public void OnRewardedVideoClosedEvent(string arg)
    {
        RewardedVideoLoad();
    }

    public void OnRewardedVideoLeavingApplicationEvent(string arg)
    {

    }

    /// <summary>
    /// REWARD videos open the bonus popup's reward view; any other zone runs the callback stored by
    /// ShowVideo.
    /// </summary>
    void OnRewardedVideoFinish()
    {
        if (zoneType == ZONE_TYPE.REWARD)
        {
            PopupManager.instance.popupAdBonus.ShowReward();
        }
        else
        {
            rewardAdFinishCallback();
        }
    }

    public void ShowBanner()
    {
        if (!SeedManager.instance.removeAd)
        {
            MoPub.showBanner(true);
        }
    }

    /// <summary>
    /// The banner is always hidden, but its backing panel is turned off only when ads were removed.
    /// </summary>
    public void HideBanner()
    {
        if(SeedManager.instance.removeAd)
            bannerBackPanel.SetActive(false);

        MoPub.showBanner(false);

    }

    public void ShowNativeAd()
    {
        CallStatic("static_showNativeAd");
    }

    public void HideNativeAd()
    {
        CallStatic("static_hideNativeAd");
    }

    void SetTapjoyMessage(string msg)
    {
        AndroidJavaClass cls = new AndroidJavaClass("com.jalneria.cheezefarm.NativeAd");
        AndroidJavaObject jc = cls.CallStatic<AndroidJavaObject>("GetInstance");

        jc.Call("SetTapjoyMessage", new object[] { msg });
    }

    string GetTapjoyMessage()
    {
        if (Application.platform != RuntimePlatform.Android)
            return null;

        // The using blocks dispose of the Java handles after the call.
        using (AndroidJavaClass cls = new AndroidJavaClass("com.jalneria.cheezefarm.NativeAd"))
        using (AndroidJavaObject jc = cls.CallStatic<AndroidJavaObject>("GetInstance"))
        {
            return jc.Call<string>("GetTapjoyMessage");
        }
    }

    string adColonyZoneID;

    /// <summary>
    /// The payload's name field serves as the message for duplicate checks.
    /// </summary>
    public void HandleTapjoyPush(string _payload)
    {
        Dictionary<string, object> additionalData = (Dictionary<string, object>)Json.Deserialize(_payload);

        HandleNotification((string)additionalData["name"], additionalData, false);
    }

    float pushCheckTimer = 0f;


    /// <summary>
    /// Skips a message equal to the one last stored under recentPush and stores the new one before
    /// processing, so a repeated payload pays out once. Keys are checked in the order crystal,
    /// seed, ticket, coin, and only the first one found is used. A value that is not over zero
    /// shows nothing.
    /// </summary>
    private void HandleNotification(string message, Dictionary<string, object> additionalData, bool isActive)
    {
        if (additionalData != null)
        {
            if (message.Equals(SecurePlayerPrefs.GetString("recentPush", string.Empty)))
            {
                return;
            }

            SecurePlayerPrefs.SetString("recentPush", message);

            if (additionalData.ContainsKey("crystal"))
            {
                Unit value = Unit.Parse(additionalData["crystal"].ToString()); 

                if (value.isOverZero())
                {
                    StartCoroutine(popupGetPush.ShowPopup(QuestManager.REWARD.GEM, value, additionalData["name"].ToString(), additionalData["desc"].ToString()));
                }
            }
            else if (additionalData.ContainsKey("seed"))
            {
                Unit value = Unit.Parse(additionalData["seed"].ToString());
                if (value.isOverZero())
                {
                    StartCoroutine(popupGetPush.ShowPopup(QuestManager.REWARD.SEED, value, additionalData["name"].ToString(), additionalData["desc"].ToString()));
                }
            }
            else if (additionalData.ContainsKey("ticket"))
            {
                Unit value = Unit.Parse(additionalData["ticket"].ToString()); ;

                if (value.isOverZero())
                {
                    StartCoroutine(popupGetPush.ShowPopup(QuestManager.REWARD.TICKET, value, additionalData["name"].ToString(), additionalData["desc"].ToString()));
                }
            }
            else if (additionalData.ContainsKey("coin"))
            {
                Unit value = Unit.Parse(additionalData["coin"].ToString());

                if (value.isOverZero())
                {
                    StartCoroutine(popupGetPush.ShowPopup(QuestManager.REWARD.COIN, value, additionalData["name"].ToString(), additionalData["desc"].ToString()));
                }
            }


        }
    }

    #region

    public PopupGetPush popupGetPush;

    /// <summary>
    /// Returns at once off Android. Otherwise it looks up the current activity and posts the static
    /// call to its UI thread with runOnUiThread, logging any exception as a warning instead of
    /// throwing.
    /// </summary>
    public static void CallStatic(string methodName, params object[] args)
    {
        if (Application.platform != RuntimePlatform.Android)
            return;

        // make sure on main / UI thread
        try
        {
            AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass ajc = new AndroidJavaClass("com.jalneria.cheezefarm.NativeAd");
            activity.Call("runOnUiThread", new AndroidJavaRunnable(() => {
                ajc.CallStatic(methodName, args);
            }));
        }
        catch (Exception e)
        {
            Debug.LogWarning(e.Message);
        }
    }

    #endregion
}
