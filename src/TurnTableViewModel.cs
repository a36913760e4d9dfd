/*
 * Data-bound state for the prize wheel screen, written by TurnTableController. Each property keeps
 * a private field and calls PropChanged with its own name as a string literal on every assignment,
 * even when the value is unchanged. Award slots are name and icon pairs numbered 0 to 7.
 * TurnTableController assigns slots 0 to 5, one per region, and slot k shows the table row 5 - k.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    [DataBinding]
    public class TurnTableViewModel : Core.ViewModel
    {
        internal object rAwardName;

        /// <summary>
        /// Only the z component is used. During a spin it runs negative, past several full turns.
        /// It stays at the spin's full target until the next spin snaps it back to the reduced
        /// start angle.
        /// </summary>
        private Vector3 mRealRotateAngle;

       /// <summary>
       /// Caption of the lottery button; the controller picks text 7006 or 7008 depending on the
       /// free spin count.
       /// </summary>
       private string mLotteryName;

        /// <summary>
        /// Title and Tip receive localized texts 7003 and 7004 each time the wheel is shown.
        /// </summary>
        private string mTitle;

        private string mTip;

        /// <summary>
        /// Slot 0 shows table row 5, and the slot order runs in reverse of the table rows.
        /// </summary>
        private string mAwardName0;

        private string mAwardImg0;

        private string mAwardName1;

        private string mAwardImg1;

        private string mAwardName2;

        private string mAwardImg2;

        private string mAwardName3;

        private string mAwardImg3;

        private string mAwardName4;

        private string mAwardImg4;

        private string mAwardName5;

        private string mAwardImg5;

        private string mAwardName6;

        private string mAwardImg6;

        private string mAwardName7;

        private string mAwardImg7;

        /// <summary>
        /// True when the remaining share spins are exactly 0; refreshed on showing and at the start
        /// of each spin.
        /// </summary>
        private bool mIsShareLoterryBtnGray;

        /// <summary>
        /// The same rule for the remaining video spins.
        /// </summary>
        private bool mIsVedioLoterryBtnGray;

        /// <summary>
        /// Text 7010 formatted with the remaining video spins and the daily video allowance.
        /// </summary>
        private string mSpinTip;

        [DataBinding]
        public string SpinTip
        {
            get
            {
                return mSpinTip;
            }
            set
            {
                mSpinTip = value;
                PropChanged("SpinTip");
            }
        }

        [DataBinding]
        public bool IsShareLoterryBtnGray
        {
            get
            {
                return mIsShareLoterryBtnGray;
            }
            set
            {
                mIsShareLoterryBtnGray = value;
                PropChanged("IsShareLoterryBtnGray");
            }
        }

        [DataBinding]
        public bool IsVedioLoterryBtnGray
        {
            get
            {
                return mIsVedioLoterryBtnGray;
            }
            set
            {
                mIsVedioLoterryBtnGray = value;
                PropChanged("IsVedioLoterryBtnGray");
            }
        }

        [DataBinding]
        public string LotteryName
        {
            get
            {
                return mLotteryName;
            }
            set
            {
                mLotteryName = value;
                PropChanged("LotteryName");
            }
        }

        [DataBinding]
        public Vector3 RealRotateAngle
        {
            get
            {
                return mRealRotateAngle;
            }
            set
            {
                // Assigned once per frame while the wheel spins, so every frame of a spin raises
                // one notification.
                mRealRotateAngle = value;
                PropChanged("RealRotateAngle");
            }
        }

        [DataBinding]
        public string AwardName0
        {
            get
            {
                return mAwardName0;
            }
            set
            {
                // Each slot is written from InitAwardList on every showing, so a changed table row
                // shows up the next time the wheel opens.
                mAwardName0 = value;
                PropChanged("AwardName0");
            }
        }

        [DataBinding]
        public string AwardImg0
        {
            get
            {
                return mAwardImg0;
            }
            set
            {
                // Holds an icon name: for diamonds it is a fixed name, and for items it is the
                // item table's IconName.
                mAwardImg0 = value;
                PropChanged("AwardImg0");
            }
        }

        [DataBinding]
        public string AwardName1
        {
            get
            {
                return mAwardName1;
            }
            set
            {
                mAwardName1 = value;
                PropChanged("AwardName1");
            }
        }

        [DataBinding]
        public string AwardImg1
        {
            get
            {
                return mAwardImg1;
            }
            set
            {
                mAwardImg1 = value;
                PropChanged("AwardImg1");
            }
        }
        [DataBinding]
        public string AwardName2
        {
            get
            {
                return mAwardName2;
            }
            set
            {
                mAwardName2 = value;
                PropChanged("AwardName2");
            }
        }

        [DataBinding]
        public string AwardImg2
        {
            get
            {
                return mAwardImg2;
            }
            set
            {
                mAwardImg2 = value;
                PropChanged("AwardImg2");
            }
        }

        [DataBinding]
        public string AwardName3
        {
            get
            {
                return mAwardName3;
            }
            set
            {
                mAwardName3 = value;
                PropChanged("AwardName3");
            }
        }

        [DataBinding]
        public string AwardImg3
        {
            get
            {
                return mAwardImg3;
            }
            set
            {
                mAwardImg3 = value;
                PropChanged("AwardImg3");
            }
        }

        [DataBinding]
        public string AwardName4
        {
            get
            {
                return mAwardName4;
            }
            set
            {
                mAwardName4 = value;
                PropChanged("AwardName4");
            }
        }

        [DataBinding]
        public string AwardImg4
        {
            get
            {
                return mAwardImg4;
            }
            set
            {
                mAwardImg4 = value;
                PropChanged("AwardImg4");
            }
        }

        [DataBinding]
        public string AwardName5
        {
            get
            {
                return mAwardName5;
            }
            set
            {
                mAwardName5 = value;
                PropChanged("AwardName5");
            }
        }

        [DataBinding]
        public string AwardImg5
        {
            get
            {
                return mAwardImg5;
            }
            set
            {
                mAwardImg5 = value;
                PropChanged("AwardImg5");
            }
        }

        [DataBinding]
        public string AwardName6
        {
            get
            {
                return mAwardName6;
            }
            set
            {
                // Like every setter here, this one notifies even when the new value equals the old
                // one.
                mAwardName6 = value;
                PropChanged("AwardName6");
            }
        }

        [DataBinding]
        public string AwardImg6
        {
            get
            {
                return mAwardImg6;
            }
            set
            {
                mAwardImg6 = value;
                PropChanged("AwardImg6");
            }
        }

        [DataBinding]
        public string AwardName7
        {
            get
            {
                return mAwardName7;
            }
            set
            {
                mAwardName7 = value;
                PropChanged("AwardName7");
            }
        }

        [DataBinding]
        public string AwardImg7
        {
            get
            {
                return mAwardImg7;
            }
            set
            {
                mAwardImg7 = value;
                PropChanged("AwardImg7");
            }
        }

        [DataBinding]
        public string Title
        {
            get
            {
                return mTitle;
            }
            set
            {
                // Set again on every showing, so the text follows the current language.
                mTitle = value;
                PropChanged("Title");
            }
        }

        [DataBinding]
        public string Tip
        {
            get
            {
                return mTip;
            }
            set
            {
                mTip = value;
                PropChanged("Tip");
            }
        }
    }
}
