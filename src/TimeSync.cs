/*
 * Sends a heartbeat request through GameNetwork once on Initialize and then about every five
 * seconds from Update. Update does nothing until Initialize has run.
 */
using Game.Core;
using Game.Net;
using Knight.Core;
using Knight.Framework.Net;
using UnityEngine;

namespace Game
{
    public class TimeSync
    {
        private bool mIsStart;
        private float mCurTime;
        private float mStartTime;
        private float mIntervalTime = 5.0f;

        public TimeSync()
        {
        }

        public void Initialize()
        {
            mIntervalTime = 5.0f;
            mCurTime = Time.realtimeSinceStartup;
            mStartTime = Time.realtimeSinceStartup;
            mIsStart = true;
            SendSyncMessage();
        }

        public void Update()
        {
            if (!mIsStart)
            {
                return;
            }

            // mCurTime holds the previous frame's time, so the interval is checked one frame late.
            // The next heartbeat is timed from when this one was sent.
            if (mCurTime > mStartTime + mIntervalTime)
            {
                SendSyncMessage();
                mStartTime = Time.realtimeSinceStartup;
            }

            mCurTime = Time.realtimeSinceStartup;
        }

        public void SendSyncMessage()
        {
            TSingleton<GameNetwork>.Instance.Send((ushort)UdpCommandID.Request_Heartbeat, new CommonN8());
        }
    }
}
