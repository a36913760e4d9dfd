// Stand-in for the IronSource ad SDK (an ad service: a plain stand-in). Loads fire the ready and loaded events,
// a show the opened then closed events; a rewarded video is rewarded or closed early as WatchesVideo (the
// viewer's choice, set by the caller) says; the banner keeps whether it shows. Each ad event is printed.
using System;

public enum IronSourceBannerPosition { BOTTOM }

public class IronSourceBannerSize
{
    public static readonly IronSourceBannerSize BANNER = new IronSourceBannerSize();
}

public class IronSourcePlacement
{
    /// <summary>
    /// This stub always gives 1, unlike IronSource, where the placement carries the reward amount
    /// set up for it.
    /// </summary>
    public int getRewardAmount() { return 1; }
    public string getRewardName() { return "reward"; }
}

public class IronSourceError
{
    private readonly int mCode;
    private readonly string mDescription;

    public IronSourceError(int nCode, string rDescription)
    {
        mCode = nCode;
        mDescription = rDescription;
    }

    public int getCode() { return mCode; }
    public string getDescription() { return mDescription; }
}

public class IronSourceConfig
{
    public static IronSourceConfig Instance { get; } = new IronSourceConfig();

    public void setClientSideCallbacks(bool bStatus) { }
}

public static class IronSourceEvents
{
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action onRewardedVideoAdStartedEvent;
    public static event Action onRewardedVideoAdEndedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

    public static event Action onInterstitialAdReadyEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static event Action onInterstitialAdShowSucceededEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static event Action onInterstitialAdClickedEvent;
    public static event Action onInterstitialAdOpenedEvent;
    public static event Action onInterstitialAdClosedEvent;

    public static event Action onBannerAdLoadedEvent;
    public static event Action<IronSourceError> onBannerAdLoadFailedEvent;
    public static event Action onBannerAdClickedEvent;
    public static event Action onBannerAdScreenPresentedEvent;
    public static event Action onBannerAdScreenDismissedEvent;
    public static event Action onBannerAdLeftApplicationEvent;

    internal static void RewardedVideoAvailable(bool bAvailable) { onRewardedVideoAvailabilityChangedEvent?.Invoke(bAvailable); }

    internal static void RewardedVideoShown(bool bWatched)
    {
        onRewardedVideoAdOpenedEvent?.Invoke();
        onRewardedVideoAdStartedEvent?.Invoke();
        if (bWatched)
        {
            onRewardedVideoAdEndedEvent?.Invoke();
            onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement());
        }
        onRewardedVideoAdClosedEvent?.Invoke();
    }

    internal static void InterstitialReady() { onInterstitialAdReadyEvent?.Invoke(); }

    internal static void InterstitialShown()
    {
        onInterstitialAdOpenedEvent?.Invoke();
        onInterstitialAdShowSucceededEvent?.Invoke();
        onInterstitialAdClosedEvent?.Invoke();
    }

    internal static void BannerLoaded() { onBannerAdLoadedEvent?.Invoke(); }
}

public class IronSource
{
    /// <summary>
    /// The viewer's choice: watch rewarded videos to the end, or close them early.
    /// </summary>
    public static bool WatchesVideo = true;

    public static IronSource Agent { get; } = new IronSource();

    public static string unityVersion() { return "stand-in"; }

    private bool mIsInitialized;
    private bool mIsInterstitialReady;

    public bool IsBannerShown { get; private set; }

    public string getAdvertiserId() { return string.Empty; }

    public void validateIntegration() { }

    /// <summary>
    /// This stub reports a rewarded video available at once, within init. In IronSource,
    /// availability is reported later through the callback, once an ad has loaded.
    /// </summary>
    public void init(string rAppKey)
    {
        mIsInitialized = true;
        IronSourceEvents.RewardedVideoAvailable(true);
    }

    public void shouldTrackNetworkState(bool bTrack) { }

    public void setAdaptersDebug(bool bDebug) { }

    public void onApplicationPause(bool bIsPaused) { }

    public bool isRewardedVideoAvailable() { return mIsInitialized; }

    /// <summary>
    /// This stub fires every event synchronously inside the call and does not check availability.
    /// IronSource plays the video and raises these events later as it happens.
    /// </summary>
    public void showRewardedVideo()
    {
        Console.WriteLine("[ad] rewarded video " + (WatchesVideo ? "watched" : "closed early"));
        IronSourceEvents.RewardedVideoShown(WatchesVideo);
    }

    public void loadInterstitial()
    {
        mIsInterstitialReady = true;
        IronSourceEvents.InterstitialReady();
    }

    public bool isInterstitialReady() { return mIsInterstitialReady; }

    public void showInterstitial()
    {
        mIsInterstitialReady = false;
        Console.WriteLine("[ad] interstitial shown");
        IronSourceEvents.InterstitialShown();
    }

    public void loadBanner(IronSourceBannerSize rSize, IronSourceBannerPosition rPosition)
    {
        IronSourceEvents.BannerLoaded();
    }

    public void displayBanner()
    {
        IsBannerShown = true;
        Console.WriteLine("[ad] banner shown");
    }

    public void hideBanner()
    {
        IsBannerShown = false;
        Console.WriteLine("[ad] banner hidden");
    }
}
