/*
 * Tracks the server clock by taking the value from each heartbeat response and extrapolating it
 * every frame with local real time. OnInitialize creates a TimeSync that sends the heartbeat
 * requests. OnUpdate both ticks it and refreshes ServerTime. Until the first response arrives,
 * ServerTime stays at zero.
 */
using Game.Core;
using Game.Net;
using Knight.Core;
using Knight.Framework;
using Knight.Framework.Game;
using Knight.Framework.Net;
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// 时间管理器
    /// </summary>
    public class TimeManager : KnightObject
    {
        // 当前的服务器时间
        private long mNetServerTime;
        private double mServerRealTime;
        // 从开始算服务器时间到现在所经过的时间
        private float mStartCountTime;
        private bool mIsStart;

        private TimeSync mTimeSync;

        public TimeManager()
        {

        }

        public static TimeManager Instance
        {
            get { return Singleton<TimeManager>.GetInstance(); }
        }

        public double ServerTime
        {
            get { return mServerRealTime; }
        }

        protected async override Task OnInitialize()
        {
            await base.OnInitialize();

            mTimeSync = new TimeSync();
            mTimeSync.Initialize();
        }

        protected override void OnUpdate()
        {
            if (mIsStart)
            {
                float fPassedTime = Time.realtimeSinceStartup - mStartCountTime;
                // For example, a response of 1000 followed by 2.5 seconds of real time gives
                // ServerTime 1002.5.
                mServerRealTime = mNetServerTime + (double)fPassedTime;
            }

            if (mTimeSync != null)
            {
                mTimeSync.Update();
            }
        }

        [MessageHandler((ushort)UdpCommandID.Response_Heartbeat, "Game.Net.CommonN64")]
        void OnSyncServerTime(EventArg rEventArg)
        {
            CommonN64 rMessage = rEventArg.Get<CommonN64>(0);
            if (rMessage == null)
            {
                return;
            }

            mIsStart = true;
            // The drift is measured against the extrapolated time before it is overwritten. A gap
            // of over one second either way is only logged, and the server value is still taken.
            double nOffTime = mServerRealTime - rMessage.Value;
            if (nOffTime > 1.0f || nOffTime < -1.0f)
            {
                Debug.Log("本地同步的服务器时间和服务器发的服务器时间误差超过1秒了。");
            }

            mStartCountTime = Time.realtimeSinceStartup;
            mNetServerTime = rMessage.Value;
            mServerRealTime = rMessage.Value;
        }
    }
}
