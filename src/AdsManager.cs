/*
 * Forwards ad requests, the per-frame update and the rating dialog to the one AdsSDKObject that
 * Initialize creates. Every method returns without effect until Initialize has run, so earlier
 * calls are dropped, not queued.
 */
using Knight.Core;

namespace Game
{
    public class AdsManager : TSingleton<AdsManager>
    {
        private AdsSDKObject mAdsSDKObject = null;
        
        private AdsManager() { }

        #region method
        /// <summary>
        /// 初始化
        /// </summary>
        public void Initialize()
        {
            // The concrete SDK adapter is created here and starts loading its ads at once; calling
            // Initialize again replaces it with a new instance.
            mAdsSDKObject = new AdsSDKObject_Baidu();
            mAdsSDKObject.Initialize();
        }
        /// <summary>
        /// 切换到后台
        /// </summary>
        /// <param name="bIsPaused"></param>
        public void OnApplicationPause(bool bIsPaused)
        {
            if (mAdsSDKObject == null)
            { return; }
            // The adapter created in Initialize does not override this method, so the base no-op
            // runs.
            mAdsSDKObject.OnApplicationPause(bIsPaused);
        }
        /// <summary>
        /// 创建视频广告
        /// </summary>
        public void CreateVideoAd()
        {
            if (mAdsSDKObject == null)
            { return; }
            mAdsSDKObject.CreateVideoAd();
        }
        /// <summary>
        /// 播放视频广告
        /// </summary>
        /// <param name="rPlayCompleted"></param>
        public void PlayVideoAd(System.Action<bool> rPlayCompleted)
        {
            if (mAdsSDKObject == null)
            { return; }
            // Before Initialize the callback is never invoked, so a caller waiting on the result
            // gets no answer.
            mAdsSDKObject.PlayVideoAd(rPlayCompleted);
        }
        /// <summary>
        /// 创建全屏广告
        /// </summary>
        public void CreateInterstitialAd()
        {
            if (mAdsSDKObject == null)
            { return; }
            mAdsSDKObject.CreateInterstitialAd();
        }
        /// <summary>
        /// 显示全屏广告
        /// </summary>
        public void ShowInterstitialAd()
        {
            if (mAdsSDKObject == null)
            { return; }
            mAdsSDKObject.ShowInterstitialAd();
        }
        /// <summary>
        /// 创建横幅广告
        /// </summary>
        public void CreateBannerAd()
        {
            if (mAdsSDKObject == null)
            { return; }
            mAdsSDKObject.CreateBannerAd();
        }
        /// <summary>
        /// 显示横幅广告
        /// </summary>
        public void ShowBannerAd()
        {
            if (mAdsSDKObject == null)
            { return; }
            mAdsSDKObject.ShowBannerAd();
        }
        /// <summary>
        /// 隐藏横幅广告
        /// </summary>
        public void HideBannerAd()
        {
            if (mAdsSDKObject == null)
            { return; }
            mAdsSDKObject.HideBannerAd();
        }
        #endregion

        #region 其他返回键退出相关方法
        public void Update()
        {
            if (mAdsSDKObject == null)
            { return; }
            // Must be called each frame for the exit ad to react to Escape.
            mAdsSDKObject.Update();
        }
        public void ShowGooglePlayRate()
        {
            if (mAdsSDKObject == null)
            { return; }
            mAdsSDKObject.ShowGooglePlayRate();
        }
        #endregion

    }
}
