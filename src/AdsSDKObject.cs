/*
 * Base for ad SDK adapters, in which each method is an empty virtual. Any operation a subclass
 * leaves unoverridden does nothing, and AdsManager calls the adapter only through this type.
 */
using UnityEngine;
using Knight.Core;

namespace Game
{
    public class AdsSDKObject
    {
        public virtual void Initialize() { }

        public virtual void OnApplicationPause(bool bIsPaused) { }

        #region InterstitialAd
        public virtual void CreateInterstitialAd() { }
        public virtual void ShowInterstitialAd() { }
        #endregion
        
        #region Banner    
        public virtual void CreateBannerAd() { }
        public virtual void ShowBannerAd() { }
        public virtual void HideBannerAd() { }
        #endregion

        #region Video      
        public virtual void CreateVideoAd() { }
        /// <summary>
        /// The base never invokes rPlayCompleted.
        /// </summary>
        public virtual void PlayVideoAd(System.Action<bool> rPlayCompleted) { }
        #endregion

        #region method
        // 刷新
        public virtual void Update() { }

        //谷歌评分页
        public virtual void ShowGooglePlayRate() { }
        #endregion
    }
}
