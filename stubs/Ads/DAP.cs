// Stand-in for the Baidu DAP ad SDK (an ad service: a plain stand-in). A load fires the loaded callback, a
// show the present then dismissed callbacks; a video ends watched or skipped, and the exit ad exits or
// cancels, as AdViewer (the viewer's choice, set by the host) says. Each ad event is printed.
using System;

namespace DAP
{
    public enum AdPosition { BOTTOM }

    /// <summary>
    /// What the viewer does: watch videos to the end (or skip them), and choose exit (or cancel) at the exit ad.
    /// </summary>
    public static class AdViewer
    {
        public static bool WatchesVideo = true;
        public static bool ExitsAtExitAd = true;
    }

    public class BannerAd
    {
        public Action BannerAdLoaded;
        public Action<string> BannerAdError;
        public Action BannerAdClicked;

        public bool IsShown { get; private set; }

        public BannerAd(int nPID, AdPosition rPosition)
        {
        }

        public void LoadAd() { BannerAdLoaded?.Invoke(); }

        public void Show() { IsShown = true; Console.WriteLine("[ad] banner shown"); }

        public void HideAd() { IsShown = false; Console.WriteLine("[ad] banner hidden"); }

        public void Dispose() { IsShown = false; }
    }

    public class VideoAd
    {
        public Action<bool, bool> VideoAdEnd;
        public Action<int> VideoAdError;
        public Action VideoAdPlayable;
        public Action VideoAdStart;

        private bool mIsLoaded;

        public VideoAd(int nPID)
        {
        }

        public bool IsAdPlayable() { return mIsLoaded; }

        public void LoadAd()
        {
            mIsLoaded = true;
            VideoAdPlayable?.Invoke();
        }

        public void PlayAdVideo()
        {
            mIsLoaded = false;
            VideoAdStart?.Invoke();
            Console.WriteLine("[ad] video " + (AdViewer.WatchesVideo ? "watched" : "skipped"));
            VideoAdEnd?.Invoke(AdViewer.WatchesVideo, false);
        }

        public void Dispose() { mIsLoaded = false; }
    }

    public class ExitAd
    {
        public Action<int> ExitAdError;
        public Action ExitAdReceived;
        public Action ExitAdCanceled;
        public Action ExitAdClicked;
        public Action ExitAdDismissed;
        public Action ExitAdExit;
        public Action ExitAdPresent;

        public ExitAd(int nPID)
        {
        }

        public void Fill() { }

        public void Load() { ExitAdReceived?.Invoke(); }

        public void Show()
        {
            Console.WriteLine("[ad] exit ad shown");
            ExitAdPresent?.Invoke();
            if (AdViewer.ExitsAtExitAd)
            {
                ExitAdExit?.Invoke();
            }
            else
            {
                ExitAdCanceled?.Invoke();
            }
        }
    }

    public class InterstitialAd
    {
        public Action InterstitialAdReceive;
        public Action InterstitialAdPresent;
        public Action InterstitialAdClicked;
        public Action InterstitialAdDismissed;
        public Action<int> InterstitialAdError;

        public InterstitialAd(int nPID)
        {
        }

        public void LoadAd() { InterstitialAdReceive?.Invoke(); }

        public void ShowAd()
        {
            Console.WriteLine("[ad] interstitial shown");
            InterstitialAdPresent?.Invoke();
            InterstitialAdDismissed?.Invoke();
        }
    }

    public static class AppRater
    {
        public static void SetFirstShowTime(int nTime) { }

        public static void ShowRatingDialog() { Console.WriteLine("[ad] rating dialog shown"); }
    }
}

namespace Baidu
{
    internal static class NamespaceHolder { }
}
