/*
 * Connects the game's ad interface to the ironSource SDK for rewarded video, interstitial and
 * banner ads. Initialize configures and starts the SDK with mAppID, then calls the three Create
 * methods. These subscribe this object's handlers to the static IronSourceEvents and request the
 * first interstitial and banner. Rewarded video hands its result to a caller callback kept in one
 * field, and banner readiness is tracked in mIsBannerAdLoaded. Both are changed only by the public
 * calls and by SDK event handlers.
 */
using UnityEngine;
using System;
using Knight.Core;

namespace Game
{
    /// <summary>
    /// 广告SDK对象，这里是ironSource
    /// </summary>
    public class AdsSDKObject_IronSource : AdsSDKObject
    {
        /// <summary>
        /// Callback from the latest PlayVideoAd call. Each handler that reports a result clears it,
        /// so the caller gets the first result that arrives and later events pass SafeExecute a
        /// null.
        /// </summary>
        private Action<bool> mRewardVedioPlayCompleted;
        /// <summary>
        /// Set by the banner loaded and load-failed events, and read by ShowBannerAd to choose
        /// between displaying and loading.
        /// </summary>
        private bool mIsBannerAdLoaded;
        private string mAppID = "YOUR_IRONSOURCE_APP_KEY";


        #region override method
        public override void Initialize()
        {
            // Only for iOS. If you use iOS12 and above and show ironSource ATT(App tracking transparency) dialog prior to initializing the LevelPlayer SDK you should set the client side callbacks to false.
            // The callbacks are true by default and are called automatically by the ironSource SDK after ironSource ATT dialog is dismissed by the user.
            IronSourceConfig.Instance.setClientSideCallbacks(true);

            // The advertiser ID is fetched only to be logged.
            string id = IronSource.Agent.getAdvertiserId();
            Debug.Log("unity-script: IronSource.Agent.getAdvertiserId : " + id);

            //The rewarded video and interstitial allow pausing the game after an ad is shown.
            //Calling the methods - onApplicationPause(true)/onApplicationPause(false) is required.

            Debug.Log("unity-script: IronSource.Agent.validateIntegration");
            IronSource.Agent.validateIntegration();

            Debug.Log("unity-script: unity version" + IronSource.unityVersion());

            // SDK init
            IronSource.Agent.init(mAppID);
            IronSource.Agent.shouldTrackNetworkState(true);
            IronSource.Agent.setAdaptersDebug(true);

            // Create instance
            CreateVideoAd();//激励视频
            CreateInterstitialAd();//插屏广告
            CreateBannerAd();//横条广告
        }

        /// <summary>
        /// Passes the pause flag through unchanged, so the SDK sees both the pause and the resume.
        /// </summary>
        public override void OnApplicationPause(bool bIsPaused)
        {
            Debug.Log("unity-script: OnApplicationPause = " + bIsPaused);
            IronSource.Agent.onApplicationPause(bIsPaused);
        }

        /// <summary>
        /// 创建视频广告
        /// </summary>
        public override void CreateVideoAd()
        {
            // Add Rewarded Video Events
            IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
            // Handlers are added with +=, so each call of CreateVideoAd adds another subscription
            // and every handler then runs once per subscription.
            IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
            IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
            IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
            IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
        }

        /// <summary>
        /// Stores the callback before checking availability so the SDK events can report to it.
        /// When no video is available, the caller gets false at once and no ad is shown.
        /// </summary>
        public override void PlayVideoAd(Action<bool> rPlayCompleted)
        {
            mRewardVedioPlayCompleted = rPlayCompleted;

            Debug.Log("unity-script: ShowRewardedVideoButtonClicked");
            if (IronSource.Agent.isRewardedVideoAvailable())
            {
                IronSource.Agent.showRewardedVideo();
            }
            else
            {
                Debug.Log("unity-script: IronSource.Agent.isRewardedVideoAvailable - False");

                UtilTool.SafeExecute(mRewardVedioPlayCompleted, false);
                mRewardVedioPlayCompleted = null;
            }
        }

        private void RewardedVideoAdOpenedEvent()
        {
            Debug.Log("unity-script: I got RewardedVideoAdOpenedEvent");
        }

        /// <summary>
        /// Reports false on close. If the rewarded event already fired, the field is null by now,
        /// so a watched video still reaches the caller as true.
        /// </summary>
        private void RewardedVideoAdClosedEvent()
        {
            Debug.Log("unity-script: I got RewardedVideoAdClosedEvent");

            UtilTool.SafeExecute(mRewardVedioPlayCompleted, false);
            mRewardVedioPlayCompleted = null;
        }

        private void RewardedVideoAvailabilityChangedEvent(bool available)
        {
            Debug.Log("unity-script: I got RewardedVideoAvailabilityChangedEvent, value = " + available);
        }

        private void RewardedVideoAdStartedEvent()
        {
            Debug.Log("unity-script: I got RewardedVideoAdStartedEvent");
        }

        private void RewardedVideoAdEndedEvent()
        {
            Debug.Log("unity-script: I got RewardedVideoAdEndedEvent");
        }

        /// <summary>
        /// The only path that reports true. The reward amount and name are logged but not passed to
        /// the caller.
        /// </summary>
        private void RewardedVideoAdRewardedEvent(IronSourcePlacement ssp)
        {
            Debug.Log("unity-script: I got RewardedVideoAdRewardedEvent, amount = " + ssp.getRewardAmount() + " name = " + ssp.getRewardName());

            UtilTool.SafeExecute(mRewardVedioPlayCompleted, true);
            mRewardVedioPlayCompleted = null;
        }

        /// <summary>
        /// 播放失败
        /// </summary>
        /// <param name="error"></param>
        private void RewardedVideoAdShowFailedEvent(IronSourceError error)
        {
            // A failed show reports false to the caller, the same as a close does.
            Debug.Log("unity-script: I got RewardedVideoAdShowFailedEvent, code :  " + error.getCode() + ", description : " + error.getDescription());

            UtilTool.SafeExecute(mRewardVedioPlayCompleted, false);
            mRewardVedioPlayCompleted = null;
        }
        #endregion

        #region 插屏广告
        public override void CreateInterstitialAd()
        {
            //Add Interstitial Events
            IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
            // As with video, each call adds another set of handlers. The first interstitial is
            // requested only after the handlers are attached.
            IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
            IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
            IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
            IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
            IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
            IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;

            Debug.Log("unity-script: LoadInterstitial..");
            IronSource.Agent.loadInterstitial();
        }

        /// <summary>
        /// Shows only an interstitial that has already loaded. Otherwise it starts a new load and
        /// this request shows nothing, so a later call is needed.
        /// </summary>
        public override void ShowInterstitialAd()
        {
            Debug.Log("unity-script: ShowInterstitialButtonClicked");
            if (IronSource.Agent.isInterstitialReady())
            {
                IronSource.Agent.showInterstitial();
            }
            else
            {
                IronSource.Agent.loadInterstitial();
                Debug.Log("unity-script: IronSource.Agent.isInterstitialReady - False");
            }
        }

        private void InterstitialAdLoadFailedEvent(IronSourceError error)
        {
            Debug.Log("unity-script: I got InterstitialAdShowFailedEvent, code :  " + error.getCode() + ", description : " + error.getDescription());
        }

        private void InterstitialAdShowSucceededEvent()
        {
            Debug.Log("unity-script: I got InterstitialAdShowSucceededEvent");
        }

        private void InterstitialAdShowFailedEvent(IronSourceError error)
        {
            Debug.Log("unity-script: I got InterstitialAdLoadFailedEvent, code: " + error.getCode() + ", description : " + error.getDescription());
        }

        private void InterstitialAdClickedEvent()
        {
            Debug.Log("unity-script: I got InterstitialAdClickedEvent");
        }

        private void InterstitialAdClosedEvent()
        {
            Debug.Log("unity-script: I got InterstitialAdClosedEvent");
            // Loads the next interstitial as soon as one closes, so the following
            // ShowInterstitialAd can find one ready.
            IronSource.Agent.loadInterstitial();
        }

        private void InterstitialAdReadyEvent()
        {
            Debug.Log("unity-script: I got InterstitialAdReadyEvent");
        }

        private void InterstitialAdOpenedEvent()
        {
            Debug.Log("unity-script: I got InterstitialAdOpenedEvent");
        }
        #endregion

        #region 横条广告
        public override void CreateBannerAd()
        {
            // Add Banner Events
            IronSourceEvents.onBannerAdLoadedEvent += BannerAdLoadedEvent;
            // Subscribing before loadBanner lets BannerAdLoadedEvent set mIsBannerAdLoaded for
            // this first request.
            IronSourceEvents.onBannerAdLoadFailedEvent += BannerAdLoadFailedEvent;
            IronSourceEvents.onBannerAdClickedEvent += BannerAdClickedEvent;
            IronSourceEvents.onBannerAdScreenPresentedEvent += BannerAdScreenPresentedEvent;
            IronSourceEvents.onBannerAdScreenDismissedEvent += BannerAdScreenDismissedEvent;
            IronSourceEvents.onBannerAdLeftApplicationEvent += BannerAdLeftApplicationEvent;

            //LevelPlay Banner
            IronSource.Agent.loadBanner(IronSourceBannerSize.BANNER, IronSourceBannerPosition.BOTTOM);
            Debug.Log("unity-script: Load Banner..");
        }

        /// <summary>
        /// Displays the banner only once a load has succeeded. Otherwise it requests a
        /// bottom-placed banner of standard size and displays nothing on this call.
        /// </summary>
        public override void ShowBannerAd()
        {
            if (mIsBannerAdLoaded)
            {
                IronSource.Agent.displayBanner();
            }
            else
            {
                IronSource.Agent.loadBanner(IronSourceBannerSize.BANNER, IronSourceBannerPosition.BOTTOM);
            }
        }

        /// <summary>
        /// Hides the banner without clearing mIsBannerAdLoaded, so a later ShowBannerAd displays it
        /// again directly.
        /// </summary>
        public override void HideBannerAd()
        {
            IronSource.Agent.hideBanner();
        }

        private void BannerAdLoadedEvent()
        {
            Debug.Log("unity-script: I got BannerAdLoadedEvent");
            mIsBannerAdLoaded = true;
        }

        private void BannerAdLoadFailedEvent(IronSourceError error)
        {
            Debug.Log("unity-script: I got BannerAdLoadedFailedEvent");
            // Clearing the flag makes the next ShowBannerAd request a new load rather than a
            // display.
            mIsBannerAdLoaded = false;
        }

        private void BannerAdClickedEvent()
        {
            Debug.Log("unity-script: I got BannerAdClickedEvent");
        }

        private void BannerAdScreenPresentedEvent()
        {
            Debug.Log("unity-script: I got BannerAdPresentedEvent");
        }

        private void BannerAdScreenDismissedEvent()
        {
            Debug.Log("unity-script: I got BannerAdScreenDismissedEvent");
        }

        private void BannerAdLeftApplicationEvent()
        {
            Debug.Log("unity-script: I got BannerAdLeftApplicationEvent");
        }
        #endregion
    }
}
