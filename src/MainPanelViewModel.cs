/*
 * Holds the main panel's display state as bindable properties: visibility flags as bool,
 * ready-made texts as string, and one float progress value. Each property wraps a private backing
 * field, and its setter stores the value before calling PropChanged with the property's own name.
 * Because there is no equality check, every assignment notifies the view, even one that repeats
 * the current value. Nothing here computes, formats or validates values, so callers choose flags
 * and build strings themselves. Until first set, each field keeps its type default: false, null or
 * 0.
 */
using Game.Core;
using UnityEngine.UI;

namespace Game
{
    /// <summary>
    /// Every public property below carries DataBinding and follows one pattern: a backing field, a
    /// getter, and a setter that assigns and then notifies. A new bound property should copy that
    /// pattern.
    /// </summary>
    [DataBinding]
    public class MainPanelViewModel : ViewModel
    {
        /// <summary>
        /// Backing fields for the next seven bound properties. Write them only through those
        /// properties, because assigning a field directly changes the value without raising
        /// PropChanged.
        /// </summary>
        private bool mIsDisplayNotThanksBtn;
        private bool mIsDisplayRetryBtn;
        private bool mIsDisplayRelivePanel;
        /// <summary>
        /// Kept as a string, so whoever sets it must format the countdown. The view model stores
        /// any text, including null, unchanged.
        /// </summary>
        private string mReliveCountdownTime;
        private bool mGameOverDisplayProgressTip;
        private string mGameOverProgressTip;
        private bool mIsDisplayGameOver;

        [DataBinding]
        public bool IsDisplayNotThanksBtn
        {
            get => mIsDisplayNotThanksBtn;
            set
            {
                mIsDisplayNotThanksBtn = value;
                // The value is assigned before the notification, so a listener that reads
                // IsDisplayNotThanksBtn inside the PropChanged callback already sees the new
                // value.
                PropChanged(nameof(IsDisplayNotThanksBtn));
            }
        }

        [DataBinding]
        public bool IsDisplayRetryBtn
        {
            get => mIsDisplayRetryBtn;
            set
            {
                mIsDisplayRetryBtn = value;
                PropChanged(nameof(IsDisplayRetryBtn));
            }
        }

        [DataBinding]
        public bool IsDisplayRelivePanel
        {
            get => mIsDisplayRelivePanel;
            set
            {
                mIsDisplayRelivePanel = value;
                PropChanged(nameof(IsDisplayRelivePanel));
            }
        }

        /// <summary>
        /// The countdown text and the IsDisplayRelivePanel flag are independent. Showing the panel
        /// does not refresh this text.
        /// </summary>
        [DataBinding]
        public string ReliveCountdownTime
        {
            get => mReliveCountdownTime;
            set
            {
                mReliveCountdownTime = value;
                PropChanged(nameof(ReliveCountdownTime));
            }
        }

        /// <summary>
        /// The game-over tip flag and its text are set separately. Setting GameOverProgressTip does
        /// not make it visible unless GameOverDisplayProgressTip is also set to true.
        /// </summary>
        [DataBinding]
        public bool GameOverDisplayProgressTip
        {
            get => mGameOverDisplayProgressTip;
            set
            {
                mGameOverDisplayProgressTip = value;
                PropChanged(nameof(GameOverDisplayProgressTip));
            }
        }

        [DataBinding]
        public string GameOverProgressTip
        {
            get => mGameOverProgressTip;
            set
            {
                mGameOverProgressTip = value;
                PropChanged(nameof(GameOverProgressTip));
            }
        }

        /// <summary>
        /// IsDisplayGameOver is its own flag. Nothing here ties it to IsDisplayRetryBtn or
        /// IsDisplayNotThanksBtn, so callers set each of them.
        /// </summary>
        [DataBinding]
        public bool IsDisplayGameOver
        {
            get => mIsDisplayGameOver;
            set
            {
                mIsDisplayGameOver = value;
                PropChanged(nameof(IsDisplayGameOver));
            }
        }

        /// <summary>
        /// Stores the icon name as a plain string. The view model does not resolve it to an image.
        /// </summary>
        private string mShakeBtnIcon;

        [DataBinding]
        public string ShakeBtnIcon
        {
            get => mShakeBtnIcon;
            set
            {
                mShakeBtnIcon = value;
                PropChanged(nameof(ShakeBtnIcon));
            }
        }

        /// <summary>
        /// Defaults to false until a caller sets it, like every other flag here.
        /// </summary>
        private bool mIsDisplayStartingPanel;

        [DataBinding]
        public bool IsDisplayStartingPanel
        {
            get => mIsDisplayStartingPanel;
            set
            {
                mIsDisplayStartingPanel = value;
                PropChanged(nameof(IsDisplayStartingPanel));
            }
        }

        /// <summary>
        /// Label text for the mode button, stored exactly as assigned.
        /// </summary>
        private string mGameModeBtnText;

        [DataBinding]
        public string GameModeBtnText
        {
            get => mGameModeBtnText;
            set
            {
                mGameModeBtnText = value;
                PropChanged(nameof(GameModeBtnText));
            }
        }

        /// <summary>
        /// BestScore and DiamondCount are strings, so numeric values must be converted before
        /// assignment; for example, a count of 250 is set as "250".
        /// </summary>
        private string mBestScore;

        [DataBinding]
        public string BestScore
        {
            get => mBestScore;
            set
            {
                mBestScore = value;
                PropChanged(nameof(BestScore));
            }
        }

        private string mDiamondCount;

        [DataBinding]
        public string DiamondCount
        {
            get => mDiamondCount;
            set
            {
                mDiamondCount = value;
                PropChanged(nameof(DiamondCount));
            }
        }
        #region 当前关卡进度
        /// <summary>
        /// Visibility of the level score block, separate from its texts. Hiding it leaves
        /// CurLevelScore and the level labels unchanged.
        /// </summary>
        private bool mIsDisplayLevelScore;

        [DataBinding]
        public bool IsDisplayLevelScore
        {
            get => mIsDisplayLevelScore;
            set
            {
                mIsDisplayLevelScore = value;
                PropChanged(nameof(IsDisplayLevelScore));
            }
        }

        /// <summary>
        /// Score text for the current level; no formatting or bounds are applied.
        /// </summary>
        private string mCurLevelScore;

        [DataBinding]
        public string CurLevelScore
        {
            get => mCurLevelScore;
            set
            {
                mCurLevelScore = value;
                PropChanged(nameof(CurLevelScore));
            }
        }

        /// <summary>
        /// CurLevelProgress is the only float here. It is not clamped, so any value, including one
        /// outside 0 to 1, reaches the view as is.
        /// </summary>
        private float mCurLevelProgress;

        [DataBinding]
        public float CurLevelProgress
        {
            get => mCurLevelProgress;
            set
            {
                mCurLevelProgress = value;
                PropChanged(nameof(CurLevelProgress));
            }
        }

        /// <summary>
        /// NextLevel and CurLevel are separate strings, and nothing keeps NextLevel one ahead of
        /// CurLevel. Callers set both; SkinController fills its own view model with such a pair
        /// computed as level and level + 1.
        /// </summary>
        private string mNextLevel;

        [DataBinding]
        public string NextLevel
        {
            get => mNextLevel;
            set
            {
                mNextLevel = value;
                PropChanged(nameof(NextLevel));
            }
        }

        private string mCurLevel;

        [DataBinding]
        public string CurLevel
        {
            get => mCurLevel;
            set
            {
                mCurLevel = value;
                PropChanged(nameof(CurLevel));
            }
        }
        #endregion
        #region 新手提示
        /// <summary>
        /// Flag for the progress tip, set independently of the title tip below.
        /// </summary>
        private bool mIsDisplayProgressTip;

        [DataBinding]
        public bool IsDisplayProgressTip
        {
            get => mIsDisplayProgressTip;
            set
            {
                mIsDisplayProgressTip = value;
                PropChanged(nameof(IsDisplayProgressTip));
            }
        }

        /// <summary>
        /// TitleTip text and IsDisplayTitleTip visibility are separate, so updating the text alone
        /// does not show it.
        /// </summary>
        private string mTitleTip;

        [DataBinding]
        public string TitleTip
        {
            get => mTitleTip;
            set
            {
                mTitleTip = value;
                PropChanged(nameof(TitleTip));
            }
        }

        private bool mIsDisplayTitleTip;

        [DataBinding]
        public bool IsDisplayTitleTip
        {
            get => mIsDisplayTitleTip;
            set
            {
                mIsDisplayTitleTip = value;
                PropChanged(nameof(IsDisplayTitleTip));
            }
        }
        #endregion
        #region 广告后倒计时
        /// <summary>
        /// Flag for the countdown shown after a video. Its text is the string property that
        /// follows.
        /// </summary>
        private bool mIsDisPlayCountDownAfterVideo;
        [DataBinding]
        public bool IsDisPlayCountDownAfterVideo
        {
            get => mIsDisPlayCountDownAfterVideo;
            set
            {
                mIsDisPlayCountDownAfterVideo = value;
                PropChanged(nameof(IsDisPlayCountDownAfterVideo));
            }
        }
        /// <summary>
        /// Countdown text, formatted by the caller, like ReliveCountdownTime.
        /// </summary>
        private string mCountDownAfterVideo;
        [DataBinding]
        public string CountDownAfterVideo
        {
            get => mCountDownAfterVideo;
            set
            {
                mCountDownAfterVideo = value;
                PropChanged(nameof(CountDownAfterVideo));
            }
        }
        #endregion
    }
}
