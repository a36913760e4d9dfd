/*
 * Runs the main game screen through MainPanelViewModel, moving it between start, play, game-over,
 * relive and win displays as buttons are pressed and game events arrive. While the stage is in
 * GameStarting, OnUpdate adds time-based points with CalculateScore and tap points with
 * ClickedPanelScore to mCurScore, which SaveBestScoreToBag compares with the stored bests. A
 * game-over event waits one second, then either runs a five-second relive countdown or ends the
 * game; watching a video stops that countdown and, on success, revives after three seconds.
 * Endings may show an interstitial ad and a one-time rating prompt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Knight.Core;
using Knight.Framework;
using Knight.Framework.Game;
using Knight.Framework.Log;
using Knight.Framework.Input;
using UnityEngine.UI;
using UnityEngine;
using Knight.Framework.Scene;
using Knight.Framework.Localization;
using Game.Core;

namespace Game
{
    internal class MainPanelController : ViewController
    {
        [GameBinding("MainPanel")]
        public MainPanelViewModel MainPanel;

        /// <summary>
        /// True while the settings tween has been played forward; the next click plays it backwards
        /// and flips this back.
        /// </summary>
        private bool mIsPopupSettingBtn;
        /// <summary>
        /// Handle to the five-second relive countdown, kept so a video watch or EndGame can stop it
        /// before it ends the game on its own.
        /// </summary>
        private CoroutineHandler mReliveCoroutineHandler;
        /// <summary>
        /// Seconds since the last level-mode per-second award or the last endless speed-up; reset
        /// to 0 after each.
        /// </summary>
        private float mCurTimer;
        /// <summary>
        /// Endless-mode interval between automatic points, starting at 1 second and shrinking at
        /// each speed-up until it reaches the EndlessScoredMaxSpeed floor.
        /// </summary>
        private float mScoreTimer;
        /// <summary>
        /// Seconds gathered toward the next endless automatic point; compared against mScoreTimer.
        /// </summary>
        private float mCurScoreTimer;
        /// <summary>
        /// Running score for the current round; level mode starts it from the saved LevelsScore so
        /// score carries across levels, while endless starts at 0.
        /// </summary>
        private int mCurScore;

        public MainPanelController()
        {

        }

        /// <summary>
        /// Puts the panel into its start-screen state and resets the score timers; the restart
        /// event handler sets the same values again, so the two must change together.
        /// </summary>
        protected async override Task OnInitialize()
        {
            await base.OnInitialize();

            MainPanel.IsDisplayProgressTip = TSingleton<World>.Instance.GameMode.GameModeState == GameModeState.Level;
            MainPanel.IsDisplayLevelScore = false;
            MainPanel.IsDisplayTitleTip = true;
            MainPanel.IsDisplayStartingPanel = true;
            MainPanel.IsDisplayGameOver = false;
            MainPanel.IsDisplayRelivePanel = false;
            MainPanel.GameOverDisplayProgressTip = false;

            MainPanel.IsDisPlayCountDownAfterVideo = false;
            MainPanel.CountDownAfterVideo = "0";
            MainPanel.IsDisplayNotThanksBtn = false;

            mIsPopupSettingBtn = false;
            mCurTimer = 0f;
            mScoreTimer = 1f;
            mCurScoreTimer = 0f;


            MainPanel.DiamondCount = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage(2006), TSingleton<Account>.Instance.GameActor.Value.DiamondCount);
            mCurScore = TSingleton<World>.Instance.GameMode.GameModeState == GameModeState.Level ? TSingleton<Account>.Instance.GameActor.Value.LevelsScore : 0;
            RefreshPanel();
        }

        protected override void OnShow()
        {
            // The banner ad is shown and hidden together with this panel.
            TSingleton<AdsManager>.Instance.ShowBannerAd();
        }

        protected override void OnHide()
        {
            TSingleton<AdsManager>.Instance.HideBannerAd();
        }

        protected override void OnUpdate()
        {
            // Skips the frame while no world or game mode exists, since everything below reads
            // them.
            if (TSingleton<World>.Instance == null ||
                TSingleton<World>.Instance.GameMode == null)
                return;

            // Points only build up during play; progress and diamond text are refreshed on every
            // frame regardless.
            if (TSingleton<World>.Instance.GameMode.StageState == GameStageState.GameStarting)
            {
                CalculateScore(Time.deltaTime);
                ClickedPanelScore();
            }

            MainPanel.CurLevelProgress = TSingleton<World>.Instance.GameMode.GetCurGameProgress();
            MainPanel.DiamondCount = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage(2006), TSingleton<Account>.Instance.GameActor.Value.DiamondCount);
        }

        private void RefreshPanel()
        {
            bool bIsLevel = TSingleton<World>.Instance.GameMode.GameModeState == GameModeState.Level;

            // Stage IDs are offset by 10000, so stage 10005 gives level 5 and a next-level label
            // of 6; the win and rating checks use % 10000, which agrees for IDs from 10000 to
            // 19999.
            int curLevel = TSingleton<Account>.Instance.GameLevel.Value.CurStageID - 10000;
            MainPanel.TitleTip = bIsLevel ? string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage(2002), curLevel) : TSingleton<LocalizationManager>.Instance.GetMultiLanguage(2004);
            MainPanel.CurLevel = curLevel.ToString();
            MainPanel.NextLevel = (curLevel + 1).ToString();
            MainPanel.CurLevelProgress = 0;
            MainPanel.CurLevelScore = mCurScore.ToString();
            int nBestScore = bIsLevel ? TSingleton<Account>.Instance.GameActor.Value.BestLevelScore : TSingleton<Account>.Instance.GameActor.Value.BestEndlessScore;

            MainPanel.BestScore = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage(2001), nBestScore);
            string szGameModeBtnText = bIsLevel ? TSingleton<LocalizationManager>.Instance.GetMultiLanguage(2005) : TSingleton<LocalizationManager>.Instance.GetMultiLanguage(2004);
            // The mode name is inserted into a second localized format, so the button text is
            // built from two lookups.
            szGameModeBtnText = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage(2003), szGameModeBtnText);
            
            // A literal backslash-n in the localized text becomes a real line break in the button
            // label.
            szGameModeBtnText = szGameModeBtnText.Replace("\\n", "\n");
            MainPanel.GameModeBtnText = szGameModeBtnText;

            MainPanel.ShakeBtnIcon = TSingleton<Account>.Instance.GameActor.Value.IsShake ? "shake_open" : "shake_close";
        }

        [DataBinding]
        private void OnGameModeBtn_Clicked(EventArg rEventArg)
        {
            GameModeState gameMode = TSingleton<World>.Instance.GameMode.GameModeState;
            // Only Level and Endless swap; any other mode state is written back unchanged.
            if(gameMode == GameModeState.Level)
            {
                gameMode = GameModeState.Endless;
            }
            else if (gameMode == GameModeState.Endless)
            {
                gameMode = GameModeState.Level;
            }

            TSingleton<World>.Instance.GameMode.GameModeState = gameMode;
            MainPanel.IsDisplayProgressTip = gameMode == GameModeState.Level;
            // Switching mode restarts the shown score: the saved LevelsScore for level mode, 0 for
            // endless.
            mCurScore = TSingleton<World>.Instance.GameMode.GameModeState == GameModeState.Level ? TSingleton<Account>.Instance.GameActor.Value.LevelsScore : 0;
            RefreshPanel();
        }

        [DataBinding]
        private void OnGameStartBtn_Clicked(EventArg rEventArg)
        {
            MainPanel.IsDisplayProgressTip = TSingleton<World>.Instance.GameMode.GameModeState == GameModeState.Level;
            MainPanel.IsDisplayTitleTip = false;
            MainPanel.IsDisplayLevelScore = true;
            MainPanel.CurLevelScore = mCurScore.ToString();
            MainPanel.IsDisplayStartingPanel = false;
            MainPanel.CurLevelProgress = 0;

            TSingleton<AdsManager>.Instance.HideBannerAd();
            TSingleton<World>.Instance.GameMode.StartGame();

            TSingleton<Account>.Instance.GameActor.Value.PlayGameCount++;
        }

        [DataBinding]
        private void OnTurnTableBtn_Clicked(EventArg rEventArg)
        {
            // FrameManager counts this open and hides the main panel, and the camera also moves
            // aside for the popup.
            TSingleton<FrameManager>.Instance.Open("KNTurntable", View.State.Popup);
            TSingleton<World>.Instance.GameMode.CameraRightMoveAnim();
        }

        [DataBinding]
        private void OnSettingBtn_Clicked(EventArg rEventArg)
        {
            if (mIsPopupSettingBtn)
            {
                MainPanelData.Instance.ShakeBtnAnim.PlayBackwards();
            }
            else
            {
                MainPanelData.Instance.ShakeBtnAnim.Play();
            }
            mIsPopupSettingBtn = !mIsPopupSettingBtn;
        }

        [DataBinding]
        private void OnSkinBtn_Clicked(EventArg rEventArg)
        {
            TSingleton<FrameManager>.Instance.Open("KNGameSkin", View.State.Popup);
            TSingleton<World>.Instance.GameMode.CameraRightMoveAnim();
        }

        [DataBinding]
        private void OnNoAdsBtn_Clicked(EventArg rEventArg)
        {

        }

        [DataBinding]
        private void OnShakeBtn_Clicked(EventArg rEventArg)
        {
            bool isShake = TSingleton<Account>.Instance.GameActor.Value.IsShake;
            TSingleton<Account>.Instance.GameActor.Value.IsShake = !isShake;
            // The shake setting is saved at once, and the icon is then read back from the stored
            // value.
            TSingleton<Account>.Instance.GameActor.Save();
            MainPanel.ShakeBtnIcon = TSingleton<Account>.Instance.GameActor.Value.IsShake ? "shake_open" : "shake_close";
        }

        [DataBinding]
        private void OnWatchVideoBtn_Clicked(EventArg rEventArg)
        {
            // The relive countdown is stopped before the ad plays so it cannot end the game while
            // the video is on screen.
            TSingleton<CoroutineManager>.Instance.Stop(mReliveCoroutineHandler);
            TSingleton<AdsManager>.Instance.PlayVideoAd((bool bIsSuccessfulView) =>
            {
                if (bIsSuccessfulView)
                {
                    MainPanel.IsDisplayGameOver = false;
                    MainPanel.IsDisPlayCountDownAfterVideo = true;
                    TSingleton<World>.Instance.GameMode.CameraRevert();
                    // Watching the video through gives a three-second countdown before play goes
                    // on; any other result saves the best score and ends the game.
                    TSingleton<CoroutineManager>.Instance.StartHandler(ReliveCountDownAfterVideo(3));
                }
                else
                {
                    SaveBestScoreToBag();
                    EndGame();
                }
            });
        }

        [DataBinding]
        private void OnLeftAdsBtn_Clicked(EventArg rEventArg)
        {

        }

        [DataBinding]
        private void OnRestartGameBtn_Clicked(EventArg rEventArg)
        {
            if (TSingleton<World>.Instance.GameMode.GameModeState == GameModeState.Level)
            {
                // Clearing the saved level score means any later read of LevelsScore for the new
                // round gives 0.
                TSingleton<Account>.Instance.GameActor.Value.LevelsScore = 0;
            }
            TSingleton<World>.Instance.GameMode.ResetGame();
            TSingleton<World>.Instance.GameMode.CameraRevert();
        }

        [DataBinding]
        private void OnNoThanksBtn_Clicked(EventArg rEventArg)
        {
            SaveBestScoreToBag();
            EndGame();
        }

        [Event((ushort)GameEventDefine.GameOverEvent)]
        private void OnGameOverEvent_Handler(EventArg rEventArg)
        {
            // The handler only starts a coroutine so the game-over display can appear after a
            // delay.
            TSingleton<CoroutineManager>.Instance.Start(GameOverEventHandler_Async(rEventArg));
        }

        private IEnumerator GameOverEventHandler_Async(EventArg rEventArg)
        {
            yield return new WaitForSeconds(1);
            TSingleton<World>.Instance.GameMode.CameraRightMoveAnim();
            // The first event argument says whether a relive is offered: if so, the relive panel
            // and countdown appear; otherwise the best score is saved and the game ends at once.
            bool bIsRelive = rEventArg.Get<bool>(0);
            MainPanel.IsDisplayGameOver = true;
            MainPanel.IsDisplayRelivePanel = bIsRelive;
            MainPanel.GameOverDisplayProgressTip = !bIsRelive;
            if (bIsRelive)
            {
                MainPanel.ReliveCountdownTime = "5";
                // The handler is kept so OnWatchVideoBtn_Clicked and EndGame can stop this
                // countdown.
                mReliveCoroutineHandler = TSingleton<CoroutineManager>.Instance.StartHandler(ReliveCountDown(5));
            }
            else
            {
                SaveBestScoreToBag();
                EndGame();
            }
        }

        [Event((ushort)GameEventDefine.GameRestartEvent)]
        private void OnGameRestartEvent_Handler(EventArg rEventArg)
        {
            MainPanel.IsDisplayProgressTip = TSingleton<World>.Instance.GameMode.GameModeState == GameModeState.Level;
            MainPanel.IsDisplayLevelScore = false;
            MainPanel.IsDisplayTitleTip = true;
            MainPanel.IsDisplayStartingPanel = true;
            MainPanel.IsDisplayGameOver = false;
            MainPanel.IsDisplayRelivePanel = false;
            MainPanel.GameOverDisplayProgressTip = false;
            mIsPopupSettingBtn = false;
            mCurTimer = 0f;
            mScoreTimer = 1f;
            mCurScoreTimer = 0f;
            // Level mode resumes from the saved LevelsScore, which is 0 after the restart button
            // has cleared it.
            mCurScore = TSingleton<World>.Instance.GameMode.GameModeState == GameModeState.Level ? TSingleton<Account>.Instance.GameActor.Value.LevelsScore : 0;

            TSingleton<AdsManager>.Instance.ShowBannerAd();
            RefreshPanel();
        }

        [Event((ushort)GameEventDefine.GameWinEvent)]
        private void OnGameWinEvent_Handler(EventArg rEventArg)
        {
            // The win bonus is the factor times the level number; e.g. a factor of 10 on stage
            // 10004 adds 40 points. The total is stored as LevelsScore so the next level starts
            // from it.
            int nPerLevelEndScored = Constant.PerLevelEndScoredFactor();
            int nCurStageID = TSingleton<Account>.Instance.GameLevel.Value.CurStageID;
            int nCurrentLevel = nCurStageID % 10000;
            mCurScore += nPerLevelEndScored * nCurrentLevel;
            MainPanel.CurLevelScore = mCurScore.ToString();
            TSingleton<Account>.Instance.GameActor.Value.LevelsScore = mCurScore;
            SaveBestScoreToBag();

            MainPanel.IsDisplayGameOver = true;
            MainPanel.IsDisplayRelivePanel = false;
            MainPanel.GameOverDisplayProgressTip = true;
            // The win screen hides retry; only EndGame turns it back on.
            MainPanel.IsDisplayRetryBtn = false;
            MainPanel.GameOverProgressTip = "YOU WIN !";

            // Random.Range with int bounds returns 0 to 99, so a rate of 30 shows the interstitial
            // on 30 of 100 rolls.
            int randomNumber = UnityEngine.Random.Range(0, 100);
            if (randomNumber < Constant.ReturnNainShowInsertRate())
            {
                TSingleton<AdsManager>.Instance.ShowInterstitialAd();
            }
            ShowGoogleRate();
        }

        /// <summary>
        /// Counts down to 0 inclusive, so a start of 5 shows 5, 4, 3, 2, 1, 0 for one second each,
        /// about six seconds, before ending the game; No Thanks is shown from 3 down.
        /// </summary>
        private IEnumerator ReliveCountDown(int nCountdownTime)
        {
            for (int i = nCountdownTime; i >= 0; i--)
            {
                MainPanel.ReliveCountdownTime = i.ToString();
                MainPanel.IsDisplayNotThanksBtn = i <= 3;
                yield return new WaitForSeconds(1);
            }

            SaveBestScoreToBag();
            EndGame();
        }

        /// <summary>
        /// Revives the actor first, then shows 3, 2, 1 (stopping before 0) for one second each, and
        /// only then resumes play and counts the ad watch and the relive.
        /// </summary>
        private IEnumerator ReliveCountDownAfterVideo(int nCountdownTime)
        {
            TSingleton<World>.Instance.GameMode.ReliveActor();
            for (int i = nCountdownTime; i > 0; i--)
            {
                MainPanel.CountDownAfterVideo = i.ToString();
                yield return new WaitForSeconds(1);
            }
            MainPanel.IsDisPlayCountDownAfterVideo = false;
            // The text is reset to 3 for the next video relive.
            MainPanel.CountDownAfterVideo = "3";
            if(!MainPanel.IsDisPlayCountDownAfterVideo)
            {
                TSingleton<World>.Instance.GameMode.ReliveGame();
                TSingleton<Account>.Instance.GameActor.Value.WatchAdsCount++;
                TSingleton<Account>.Instance.GameActor.Value.ReliveCount++;
            }
        }

        private void EndGame()
        {
            // Stops any relive countdown so it cannot end the game a second time.
            TSingleton<CoroutineManager>.Instance.Stop(mReliveCoroutineHandler);
            MainPanel.IsDisplayRelivePanel = false;
            MainPanel.GameOverDisplayProgressTip = true;
            MainPanel.IsDisplayRetryBtn = true;
            if (TSingleton<World>.Instance.GameMode.GameModeState == GameModeState.Level)
            {
                // Progress is a fraction turned into a whole percent by truncation; e.g. 0.456
                // shows 45% COMPLETED.
                int nCurProgress = (int)(TSingleton<World>.Instance.GameMode.GetCurGameProgress() * 100);
                MainPanel.GameOverProgressTip = $"{nCurProgress}% COMPLETED";
            }
            else
            {
                MainPanel.GameOverProgressTip = "GAME OVER";
            }
            
            int randomNumber = UnityEngine.Random.Range(0, 100);
            if (randomNumber < Constant.GameOverShowInsertRate())
            {
                TSingleton<AdsManager>.Instance.ShowInterstitialAd();
            }
            ShowGoogleRate();
        }

        private void ShowGoogleRate()
        {
            // Once the flag is set and saved, the prompt is not offered again. Level mode needs a
            // win on a level above 3; endless needs a score of at least 100.
            if (!TSingleton<Account>.Instance.GameActor.Value.IsShowGoogleRate)
            {
                if(TSingleton<World>.Instance.GameMode.GameModeState == GameModeState.Level)
                {
                    if (TSingleton<World>.Instance.GameMode.IsWin)
                    {
                        int nCurStageID = TSingleton<Account>.Instance.GameLevel.Value.CurStageID;
                        int nCurrentLevel = nCurStageID % 10000;
                        if (nCurrentLevel > 3)
                        {
                            TSingleton<AdsManager>.Instance.ShowGooglePlayRate();
                            TSingleton<Account>.Instance.GameActor.Value.IsShowGoogleRate = true;
                            TSingleton<Account>.Instance.GameActor.Save();
                        }
                    }
                }
                else if(TSingleton<World>.Instance.GameMode.GameModeState == GameModeState.Endless)
                {
                    if(mCurScore >= 100)
                    {
                        TSingleton<AdsManager>.Instance.ShowGooglePlayRate();
                        TSingleton<Account>.Instance.GameActor.Value.IsShowGoogleRate = true;
                        TSingleton<Account>.Instance.GameActor.Save();
                    }
                }
            }
        }

        /// <summary>
        /// Called once per play frame with the frame time. Level mode adds LevelPerSecScored each
        /// time a full second has built up, and resetting to 0 drops the overshoot. Endless mode
        /// gives one extra point every EndlessSpeedUpTime seconds and shortens the automatic-point
        /// interval, and it also awards one point whenever mCurScoreTimer reaches mScoreTimer.
        /// </summary>
        private void CalculateScore(float fDeltaTime)
        {
            GameModeState gameModeState = TSingleton<World>.Instance.GameMode.GameModeState;
            if(gameModeState == GameModeState.Level)
            {
                if(mCurTimer >= 1)
                {
                    mCurScore += Constant.LevelPerSecScored();
                    MainPanel.CurLevelScore = mCurScore.ToString();
                    mCurTimer = 0;
                }
            }
            else
            {
                if (mCurTimer >= Constant.EndlessSpeedUpTime())
                {
                    mCurScore++;
                    MainPanel.CurLevelScore = mCurScore.ToString();
                    // Each speed-up trims the interval by EndlessScoredSpeedUp while it is above
                    // the floor; e.g. with a step of 0.1 and a floor of 0.5 it goes 1, 0.9, 0.8
                    // and so on, then is set to 0.5 once it is no longer above it.
                    if (mScoreTimer > Constant.EndlessScoredMaxSpeed())
                    {
                        mScoreTimer -= Constant.EndlessScoredSpeedUp();
                    }
                    else
                    {
                        mScoreTimer = Constant.EndlessScoredMaxSpeed();
                    }
                    mCurTimer = 0;
                }
                if (mCurScoreTimer >= mScoreTimer)
                {
                    mCurScore++;
                    MainPanel.CurLevelScore = mCurScore.ToString();
                    mCurScoreTimer = 0;
                }
                // The timers advance after the checks, so a point is earned on the frame after the
                // threshold is reached.
                mCurScoreTimer += fDeltaTime;
            }
            mCurTimer += fDeltaTime;
        }

        private void ClickedPanelScore()
        {
            // Only the first touch counts, and only on the frame it begins, so holding a finger
            // does not keep adding points.
            TouchObject pTouch = TouchInput.Instance.GetTouch(0);
            if (pTouch != null && pTouch.phase == TouchPhase.Began)
            {
                if(TSingleton<World>.Instance.GameMode.GameModeState == GameModeState.Level)
                {
                    // Level mode adds the current level number parsed from the CurLevel label set
                    // by RefreshPanel; e.g. each tap on level 5 adds 5 points.
                    mCurScore += int.Parse(MainPanel.CurLevel);
                    MainPanel.CurLevelScore = mCurScore.ToString();
                }
                else
                {
                    mCurScore += Constant.EndlessClickedScored();
                    MainPanel.CurLevelScore = mCurScore.ToString();
                }
            }
        }

        private void SaveBestScoreToBag()
        {
            // Only raises the stored best for the current mode, never lowers it, and calls Save
            // either way.
            if(TSingleton<World>.Instance.GameMode.GameModeState == GameModeState.Level)
            {
                int nBestScoreLevel = TSingleton<Account>.Instance.GameActor.Value.BestLevelScore;
                if (mCurScore > nBestScoreLevel)
                {
                    TSingleton<Account>.Instance.GameActor.Value.BestLevelScore = mCurScore;
                }
            }
            else
            {
                int nBestScoreEndless = TSingleton<Account>.Instance.GameActor.Value.BestEndlessScore;
                if (mCurScore > nBestScoreEndless)
                {
                    TSingleton<Account>.Instance.GameActor.Value.BestEndlessScore = mCurScore;
                }
            }
            TSingleton<Account>.Instance.GameActor.Save();
        }
    }
}
