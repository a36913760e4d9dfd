/*
 * Adapts an ad SDK to AdsSDKObject. Initialize creates the exit, banner, video and interstitial
 * ads and starts loading each, and the SDK callbacks set load flags that the Show methods check. A
 * Show call made before a load finishes only starts another load, so callers must retry later. A
 * video's result reaches the caller through a stored callback that the video-end handler invokes,
 * and Update opens the exit ad when Escape is pressed.
 */
using UnityEngine;
using Knight.Core;
using DAP;

namespace Game
{
    class AdsSDKObject_Baidu : AdsSDKObject
    {
        /// <summary>
        /// Holds the callback from the latest PlayVideoAd. Each call replaces it, and the
        /// VideoAdEnd handler passes it the view result.
        /// </summary>
        System.Action<bool> mVideoPlayCompleted = null;
        
        #region BannerAd
        private int mBannerPID = 0;
        // 横幅广告是否读取完
        private bool mIsBannerAdLoaded     = false;
        private BannerAd mBannerAd         = null;
        /// <summary>
        /// Set by the banner load and error callbacks; ShowBannerAd shows only when it is true and
        /// otherwise reloads.
        /// </summary>
        private bool mBannerLoadComplete   = false;
        #endregion

        #region VideoAd
        private int mVideoPID              = 0;
        private VideoAd mVideoAd           = null;
        #endregion

        #region 其他返回键退出相关对象
        /// <summary>
        /// Set once CreateExitAds has built the exit ad; Update requires it before showing the ad
        /// on Escape.
        /// </summary>
        private bool mExitAdInit = false;
        private int mExitPID               = 0;
        private ExitAd mExitAd             = null;
        #endregion
        
        #region InterstitialAd
        private int mInterstitialPID       = 0;
        private InterstitialAd mInterstitialAd = null;
        /// <summary>
        /// True from an interstitial receive until the next show, which clears it and requests the
        /// following ad.
        /// </summary>
        private bool mInterstitialLoadComplete = false;
        #endregion

        #region 评价弹出页面
        private int mNotifyPID             = 0;
        #endregion

        #region method
        public AdsSDKObject_Baidu() { }
        public override void Initialize()
        {
            CreateAds();
        }
        // 创建广告
        public void CreateAds()
        {
            // All four ad types are created at start-up, in this order: exit, banner, video,
            // interstitial.
            CreateExitAds(null);
            CreateBannerAds(null);
            CreateVideoAds();
            CreateInterstitialAd();
            AppRater.SetFirstShowTime(0);
        }
        #endregion

        #region BannerAd
        public void CreateBannerAds(System.Action rCreateCompleted)
        {
            // Any previous banner is disposed before the reference is overwritten with the new
            // one.
            DisposeBannerAds();
            mBannerAd = new BannerAd(mBannerPID, AdPosition.BOTTOM);
            mBannerAd.BannerAdLoaded = delegate()
            {
                mBannerLoadComplete = true;
                // The completion callback runs on both load and error, so a caller learns that
                // loading ended but not whether it succeeded.
                UtilTool.SafeExecute(rCreateCompleted);
                Debug.Log("------------------------------------BannerAd Loaded");
            };

            mBannerAd.BannerAdError = delegate (string errorMessage)
            {
                mBannerLoadComplete = false;
                UtilTool.SafeExecute(rCreateCompleted);
                Debug.Log("------------------------------------BannerAdError : " + errorMessage);
            };

            mBannerAd.BannerAdClicked = delegate () 
            {
                Debug.Log("-----------------------------BannerAdClicked");
            };

            mBannerAd.LoadAd();
        }

        public override void CreateBannerAd()
        {
            CreateBannerAds(null);
        }

        public override void ShowBannerAd()
        {
            // Before a banner has loaded, this only starts another load and shows nothing; a later
            // call after BannerAdLoaded shows it.
            if (!mBannerLoadComplete)
            {
                if (mBannerAd != null)
                {
                    mBannerAd.LoadAd();
                }
            }
            else
            {
                Debug.Log("---------------------------------Show banner ads");
                if (mBannerAd != null)
                {
                    mBannerAd.Show();
                }
            }
        }
        
        public override void HideBannerAd()
        {
            if (mBannerAd != null)
            {
                mBannerAd.HideAd();
            }
        }

        public void DisposeBannerAds()
        {
            if (mBannerAd != null)
            {
                mBannerAd.Dispose();
            }
        }
        #endregion

        #region VideoAd
        public void CreateVideoAds()
        {
            mVideoAd = new VideoAd(mVideoPID);
            Debug.Log("----------------------------- video playable : " + mVideoAd.IsAdPlayable());
            mVideoAd.VideoAdEnd = delegate (bool isSuccessfulView, bool isCallToActionClicked)
            {
                // Reports whether the view completed, then loads the next video so a later play
                // can start at once.
                UtilTool.SafeExecute(mVideoPlayCompleted, isSuccessfulView);
                Debug.Log("isSuccessfulView : " + isSuccessfulView + ", isCallToActionClicked : " + isCallToActionClicked);
                
                mVideoAd.LoadAd();
            };

            mVideoAd.VideoAdError = delegate (int errorCode)
            {
                Debug.Log("----------------------------- video errorCode : " + errorCode);
            };

            mVideoAd.VideoAdPlayable = delegate ()
            {
                Debug.Log("------------------------------- VideoAdPlayable");
            };

            mVideoAd.VideoAdStart = delegate ()
            {
                Debug.Log("---------------------------------- VideoAdStart");
            };
            // The first load starts only after every handler is attached.
            mVideoAd.LoadAd();
        }

        public override void CreateVideoAd()
        {
            CreateVideoAds();
        }

        public override void PlayVideoAd(System.Action<bool> rPlayCompleted)
        {
            // If no ad is playable, a load is started. If the ad is still not playable at the
            // second check, the caller gets false at once.
            if (mVideoAd != null && !mVideoAd.IsAdPlayable())
            {
                mVideoAd.LoadAd();
            }
            // Stored before playing, because the result arrives later through VideoAdEnd.
            mVideoPlayCompleted = rPlayCompleted;

            if (mVideoAd != null && mVideoAd.IsAdPlayable())
            {
                Debug.Log("videoAd.IsAdPlayable() :" + mVideoAd.IsAdPlayable());
                if (mVideoAd.IsAdPlayable())
                {
                    mVideoAd.PlayAdVideo();
                }
            }
            else
            {
                UtilTool.SafeExecute(rPlayCompleted, false);
            }
        }

        public void VideoDispose()
        {
            if (mVideoAd != null)
            {
                mVideoAd.Dispose();
            }
        }
        #endregion
        
        #region ExitMethod
        public void CreateExitAds(System.Action rCreateCompleted)
        {
            mExitAd = new ExitAd(mExitPID);
            // The exit ad is filled and loaded right away. Its completion callback runs on receive
            // or on error, and choosing exit inside the ad quits the application.
            mExitAdInit = true;
            mExitAd.ExitAdError = delegate (int errorCode) 
            {
                UtilTool.SafeExecute(rCreateCompleted);
                Debug.Log("--------------------------------ExitAdError : " + errorCode);
            };
            mExitAd.ExitAdReceived = delegate () 
            {
                UtilTool.SafeExecute(rCreateCompleted);
                Debug.Log("--------------------------------ExitAdReceived");
            };
            mExitAd.ExitAdCanceled = delegate () 
            {
                Debug.Log("--------------------------------ExitAdCanceled");
            };
            mExitAd.ExitAdClicked = delegate () 
            {
                Debug.Log("--------------------------------ExitAdClicked");
            };
            mExitAd.ExitAdDismissed = delegate () 
            {
                Debug.Log("--------------------------------ExitAdDismissed");
            };
            mExitAd.ExitAdExit = delegate () 
            {
                Debug.Log("--------------------------------ExitAdExit");
                Application.Quit();
            };
            mExitAd.ExitAdPresent = delegate () 
            {
                Debug.Log("--------------------------------ExitAdPresent");
            };
            mExitAd.Fill();
            mExitAd.Load();
        }
        #endregion

        #region Interstital
        public override void CreateInterstitialAd()
        {
            mInterstitialAd = new InterstitialAd(mInterstitialPID);
            mInterstitialAd.InterstitialAdReceive = delegate () 
            {
                mInterstitialLoadComplete = true;
                Debug.Log("InterstitialAdReceive");
            };
            mInterstitialAd.InterstitialAdPresent = delegate () 
            {
                Debug.Log("InterstitialAdPresent");
            };
            mInterstitialAd.InterstitialAdClicked = delegate () 
            {
                Debug.Log("InterstitialAdClicked");
            };
            mInterstitialAd.InterstitialAdDismissed = delegate () 
            {
                Debug.Log("InterstitialAdDismissed");
            };
            mInterstitialAd.InterstitialAdError = delegate (int errorCode) 
            {
                Debug.Log("InterstitialAdError : " + errorCode);
            };
            mInterstitialAd.LoadAd();
        }

        public override void ShowInterstitialAd()
        {
            // Same pattern as the banner: without a loaded ad this only loads. After a show the
            // flag is cleared and the next ad requested, so two shows need a receive between them.
            if (!mInterstitialLoadComplete)
            {
                if (mInterstitialAd != null)
                {
                    mInterstitialAd.LoadAd();
                }
            }
            else
            {
                if (mInterstitialAd != null)
                {
                    mInterstitialAd.ShowAd();
                    mInterstitialLoadComplete = false;
                    mInterstitialAd.LoadAd();
                }
            }
        }
        #endregion
        
        public override void ShowGooglePlayRate()
        {
            try
            {
                Debug.LogError("Show ShowRatingDialog...");
                // Failures while opening the rating dialog are logged and caught here, so they
                // never reach the caller.
                AppRater.ShowRatingDialog();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }
        /// <summary>
        /// Escape opens the exit ad; AdsManager.Update calls this each frame.
        /// </summary>
        public override void Update()
        {
            if (mExitAd == null)
            {
                return;
            }

            // Both the exit ad and its init flag must be set; the ad is shown on the frame Escape
            // goes down.
            if (Input.GetKeyDown(KeyCode.Escape) && mExitAdInit)
            {
                Debug.Log("GetKeyDown Escape");
                mExitAd.Show();
            }
        }
    }
}
