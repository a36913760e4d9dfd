/*
 * Coordinates the main panel with the screens opened over it. Opening any screen hides the main
 * panel, and a counter of the openings that asked for it decides when a close brings the panel
 * back. Two screens are opened once in Initialize and kept, then shown and hidden rather than
 * recreated; any other screen is opened and closed through ViewManager. Initialize must finish
 * before Open or Close, since it sets the main panel and the sub-view table.
 */
using System;
using System.Threading.Tasks;
using Knight.Framework;
using Knight.Framework.Game;
using Knight.Framework.Log;
using Knight.Framework.Time;
using Knight.Framework.Resource;
using Knight.Core;
using Knight.Framework.Localization;
using UnityEngine;
using UnityEngine.UI;
using Game.Core;

namespace Game
{
    public class FrameManager : TSingleton<FrameManager>
    {
        /// <summary>
        /// Counts open screens that want the main panel back; e.g. two such opens give 2, the first
        /// Close leaves the panel hidden and the second shows it.
        /// </summary>
        private int mDisplayMainView;
        private View mMainPanelView;
        private Dict<string, View> mSubViews;

        private FrameManager()
        {

        }

        public async Task Initialize(View rMainPanelView)
        {
            mSubViews = new Dict<string, View>();
            mMainPanelView = rMainPanelView;

            View pKNTurntable = await TSingleton<ViewManager>.Instance.OpenAsync("KNTurntable", View.State.Fixing);
            mSubViews.Add("KNTurntable", pKNTurntable);

            View pKNGameSkin = await TSingleton<ViewManager>.Instance.OpenAsync("KNGameSkin", View.State.Fixing);
            mSubViews.Add("KNGameSkin", pKNGameSkin);
        }

        public void Open(string rViewName, View.State rViewState, bool bNeedDisplayMainView = true)
        {
            if (bNeedDisplayMainView)
            {
                mDisplayMainView++;
            }
            TSingleton<ViewManager>.Instance.Hide(mMainPanelView.GUID);

            View rView = null;
            if (mSubViews.TryGetValue(rViewName, ref rView))
            {
                TSingleton<ViewManager>.Instance.Show(rView.GUID);
            }
            else
            {
                TSingleton<ViewManager>.Instance.Open(rViewName, rViewState);
            }
        }

        public void Close(string rGUID, bool bNeedDisplayMainView)
        {
            if (bNeedDisplayMainView)
            {
                mDisplayMainView--;
            }

            // The count is clamped at zero, so a Close without a matching counted Open still shows
            // the main panel instead of driving the count negative.
            if (mDisplayMainView <= 0)
            {
                mDisplayMainView = 0;
                TSingleton<ViewManager>.Instance.Show(mMainPanelView.GUID);
            }

            bool bIsSubView = false;
            foreach (var keyValue in mSubViews)
            {
                if(keyValue.Value.GUID == rGUID)
                {
                    TSingleton<ViewManager>.Instance.Hide(keyValue.Value.GUID);
                    bIsSubView = true;
                    break;
                }
            }
            if(!bIsSubView)
            {
                TSingleton<ViewManager>.Instance.CloseView(rGUID);
            }
        }
    }
}
