/*
 * Data-bound state for a skin screen: level labels, coin total, progress, unlock text, a message
 * box and the list of skin entries. Each property stores its value in a private field and then
 * calls PropChanged with its own name as a string literal. No setter checks for an unchanged
 * value, so every assignment raises a notification.
 */
using Knight.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    [DataBinding]
    public class SkinViewModel : Core.ViewModel
    {
        /// <summary>
        /// Only replacing the whole list through SkinItems notifies from this class; edits made
        /// inside the ObservableList do not pass through that setter.
        /// </summary>
        private ObservableList<SkinItem> mSkinItems;

        /// <summary>
        /// Visibility of the message box; its text lives in mBoxMessage and is notified separately,
        /// so setting both raises two notifications.
        /// </summary>
        private bool mIsMessageBoxActive;

        private string mBoxMessage;

        /// <summary>
        /// Level and coin values are held as display strings, so any number formatting must happen
        /// before they are assigned.
        /// </summary>
        private string mCurLevel;

        private string mNextLevel;

        private string mCurLevelTitle;

        private string mTotalCoin;

        /// <summary>
        /// No range is enforced here; any clamping of the progress value is up to whoever assigns
        /// it.
        /// </summary>
        private float mCurSkinProgress;

        private bool mIsBuyToUnlock;

        private string mCurItemUnLockPro;

        /// <summary>
        /// Gray state of the buy button, set independently of IsBuyToUnlock; nothing in this class
        /// keeps the two consistent.
        /// </summary>
        private bool mIsBuyBtnGray;

        [DataBinding]
        public bool IsBuyBtnGray
        {
            get
            {
                return mIsBuyBtnGray;
            }
            set
            {
                mIsBuyBtnGray = value;
                PropChanged("IsBuyBtnGray");
            }
        }

        [DataBinding]
        public string CurItemUnLockPro
        {
            get
            {
                return mCurItemUnLockPro;
            }
            set
            {
                mCurItemUnLockPro = value;
                PropChanged("CurItemUnLockPro");
            }
        }

        [DataBinding]
        public bool IsBuyToUnlock
        {
            get
            {
                return mIsBuyToUnlock;
            }
            set
            {
                mIsBuyToUnlock = value;
                PropChanged("IsBuyToUnlock");
            }
        }

        [DataBinding]
        public float CurSkinProgress
        {
            get
            {
                return mCurSkinProgress;
            }
            set
            {
                mCurSkinProgress = value;
                PropChanged("CurSkinProgress");
            }
        }

        [DataBinding]
        public string TotalCoin
        {
            get
            {
                return mTotalCoin;
            }
            set
            {
                mTotalCoin = value;
                PropChanged("TotalCoin");
            }
        }

        [DataBinding]
        public string CurLevelTitle
        {
            get
            {
                return mCurLevelTitle;
            }
            set
            {
                mCurLevelTitle = value;
                PropChanged("CurLevelTitle");
            }
        }

        [DataBinding]
        public string NextLevel
        {
            get
            {
                return mNextLevel;
            }
            set
            {
                mNextLevel = value;
                PropChanged("NextLevel");
            }
        }

        [DataBinding]
        public string CurLevel
        {
            get
            {
                return mCurLevel;
            }
            set
            {
                mCurLevel = value;
                PropChanged("CurLevel");
            }
        }

        [DataBinding]
        public string BoxMessage
        {
            get
            {
                return mBoxMessage;
            }
            set
            {
                mBoxMessage = value;
                PropChanged("BoxMessage");
            }
        }

        [DataBinding]
        public bool IsMessageBoxActive
        {
            get
            {
                return mIsMessageBoxActive;
            }
            set
            {
                mIsMessageBoxActive = value;
                PropChanged("IsMessageBoxActive");
            }
        }

        [DataBinding]
        public ObservableList<SkinItem> SkinItems
        {
            get
            {
                return mSkinItems;
            }
            set
            {
                mSkinItems = value;
                PropChanged("SkinItems");
            }
        }
    }
}
