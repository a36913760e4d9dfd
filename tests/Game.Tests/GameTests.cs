/*
 * Drives the whole game through a Player that takes typed commands (seeds, clicks on named panel
 * handlers with an optional argument, taps, waits, keys, ad outcomes and "show") and returns the
 * printed log as one string. Each test asserts on that log: Player.Last is used for a displayed
 * value by name, Player.Actor for the actor's numbers at each show, and Player.Saved for the
 * stored data. One Player keeps its saved data across Play calls, so a second Play acts as a
 * relaunch, while a new Player starts empty or from what Save put in. Seed commands make the
 * random draws repeat, so lanes, prizes and ad chances come out the same each run.
 */
using System;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The jobs of the game, each played through its start with typed commands.
    /// </summary>
    public class GameTests
    {
        /// <summary>
        /// Presses the main panel's start button; most run tests seed first so the track and draws
        /// repeat.
        /// </summary>
        private const string kStart = "click KNMainPanel OnGameStartBtn_Clicked";

        [Fact]
        public void StartShowsTheSavedStageAndCountsTheLaunch()
        {
            var rPlayer = new Player();
            string rOutput = rPlayer.Play("show");
            // Comparing the IndexOf positions checks order: the loading text must be shown before
            // it is hidden.
            Assert.True(rOutput.IndexOf("[loading] shown \"Loading...\"") < rOutput.IndexOf("[loading] hidden"));
            Assert.Equal("Level 1", Player.Last(rOutput, "TitleTip"));
            Assert.Equal("BEST 0", Player.Last(rOutput, "BestScore"));
            Assert.Equal("0", Player.Last(rOutput, "DiamondCount"));
            // The expected value holds a literal backslash and n, so the log prints this line
            // break unexpanded.
            Assert.Equal("MODE\\nLevel", Player.Last(rOutput, "GameModeBtnText"));
            // LoadGameCount goes from 1 to 2 on the same Player, so even a Play with no commands
            // counts as a launch.
            Assert.Equal(1, rPlayer.Saved("GameActor").GetProperty("LoadGameCount").GetInt32());
            rPlayer.Play();
            Assert.Equal(2, rPlayer.Saved("GameActor").GetProperty("LoadGameCount").GetInt32());
        }

        [Fact]
        public void LevelRunSpeedsUpSwitchesLaneOnTapAndScores()
        {
            // Show 0 is taken one second into the run, before the tap, and show 1 one second after
            // it.
            string rOutput = new Player().Play("seed 1", kStart, "wait 1", "show", "tap", "wait 1", "show");
            Assert.Contains("[ad] banner hidden", rOutput);
            Assert.Equal("False", Player.Last(rOutput, "IsDisplayStartingPanel"));
            // Each entry is one show's actor values; these tests read index 0 as the lane x, 1 as
            // height and 2 as distance.
            var rActor = Player.Actor(rOutput);
            Assert.Equal(1, rActor[0][0]);
            // An x below -0.5 means the tap moved the actor from lane 1 toward the other lane.
            Assert.True(rActor[1][0] < -0.5f);
            // The distance gained in the second second must beat the whole first second's
            // distance, which shows the speed-up.
            Assert.True(rActor[1][2] - rActor[0][2] > rActor[0][2]);
            // One point for the second, one for the tap on level 1.
            Assert.Equal("2", Player.Last(rOutput, "CurLevelScore"));
            // Two seconds of running should already pass 30% of the level.
            Assert.True(float.Parse(Player.Last(rOutput, "CurLevelProgress")) > 0.3f);
        }

        [Fact]
        public void DiamondsCountAtOnceAndAreSavedAtTheEnd()
        {
            var rPlayer = new Player();
            // On seed 1 the tap collects a diamond that the screen counts at once, while the saved
            // count stays 0 during the run.
            string rOutput = rPlayer.Play("seed 1", kStart, "wait 1", "tap", "wait 1", "show");
            Assert.Equal("1", Player.Last(rOutput, "DiamondCount"));
            Assert.Equal(0, rPlayer.Saved("GameActor").GetProperty("DiamondCount").GetInt32());
            // Thirty seconds lets the level run to its end, after which the saved count must match
            // the shown one.
            rOutput = rPlayer.Play("seed 1", kStart, "wait 1", "tap", "wait 30", "show");
            Assert.Equal(Player.Last(rOutput, "DiamondCount"), rPlayer.Saved("GameActor").GetProperty("DiamondCount").GetInt32().ToString());
        }

        [Fact]
        public void JumpArcsDownOneStepOntoTheNextSegment()
        {
            // Show 0 catches the actor mid-jump above height 0; a second later it has landed at
            // -2, one step down.
            string rOutput = new Player().Play("seed 1", kStart, "wait 1", "tap", "wait 1", "show", "wait 1", "show");
            var rActor = Player.Actor(rOutput);
            Assert.True(rActor[0][1] > 0);
            Assert.Equal(-2, rActor[1][1]);
        }

        [Fact]
        public void WinSavesTheNextStageAndBuildsIt()
        {
            var rPlayer = new Player();
            string rOutput = rPlayer.Play(kStart, "wait 1", "tap", "wait 30", "show");
            Assert.Equal("YOU WIN !", Player.Last(rOutput, "GameOverProgressTip"));
            Assert.Equal("True", Player.Last(rOutput, "IsDisplayStartingPanel"));
            Assert.Equal("Level 2", Player.Last(rOutput, "TitleTip"));
            // The saved ID 10002 goes with the title Level 2; the rating test below relies on the
            // same pairing.
            Assert.Equal(10002, rPlayer.Saved("GameLevel").GetProperty("CurStageID").GetInt32());
            int nScore = int.Parse(Player.Last(rOutput, "CurLevelScore"));
            // After one run both saved score totals equal that run's score.
            Assert.Equal(nScore, rPlayer.Saved("GameActor").GetProperty("BestLevelScore").GetInt32());
            Assert.Equal(nScore, rPlayer.Saved("GameActor").GetProperty("LevelsScore").GetInt32());
            // The actor is back in lane 1 at the origin, ready for the new stage.
            Assert.Equal(new float[] { 1, 0, 0 }, Player.Actor(rOutput)[0].Take(3));
        }

        [Fact]
        public void WallHitOffersARevivingCountdownThenEnds()
        {
            var rPlayer = new Player();
            // With no taps, seed 1 runs into a wall within 3 seconds; the shows fall at 3, 5.1 and
            // 10.1 seconds.
            string rOutput = rPlayer.Play("seed 1", kStart, "wait 3", "show", "wait 2.1", "show", "wait 5", "show");
            // Splitting on "actor:" leaves each show's panel values ahead of its actor line, so
            // rShows[k] reads the panel at show k.
            string[] rShows = rOutput.Split("actor:");
            // The first actor line ends in "hidden": the actor disappears once it hits.
            Assert.EndsWith("hidden", rShows[1].Split('\n')[0]);
            Assert.Equal("5", Player.Last(rShows[0], "ReliveCountdownTime"));
            Assert.Equal("False", Player.Last(rShows[0], "IsDisplayNotThanksBtn"));
            // 2.1 seconds take the countdown from 5 to 3, and by then the no-thanks button has
            // appeared.
            Assert.Equal("3", Player.Last(rShows[1], "ReliveCountdownTime"));
            Assert.Equal("True", Player.Last(rShows[1], "IsDisplayNotThanksBtn"));
            // Once the countdown runs out, the game-over tip gives a whole percentage completed
            // and offers retry.
            Assert.Matches("^[0-9]+% COMPLETED$", Player.Last(rOutput, "GameOverProgressTip"));
            Assert.Equal("True", Player.Last(rOutput, "IsDisplayRetryBtn"));
            Assert.Equal(1, rPlayer.Saved("GameActor").GetProperty("BestLevelScore").GetInt32());
        }

        [Fact]
        public void WatchedVideoRevivesInTheOtherLaneAndSkippedOneEnds()
        {
            // Watching the video revives the actor; 3.1 seconds cover the post-video countdown of
            // 3, then one more second runs.
            string rOutput = new Player().Play("seed 1", kStart, "wait 3", "click KNMainPanel OnWatchVideoBtn_Clicked", "show", "wait 3.1", "wait 1", "show");
            Assert.Contains("[ad] video watched", rOutput);
            Assert.Equal("3", Player.Last(rOutput.Split("actor:")[0], "CountDownAfterVideo"));
            var rActor = Player.Actor(rOutput);
            // The revived actor sits in lane -1, and between the two shows it moves more than 5
            // units forward.
            Assert.Equal(-1, rActor[0][0]);
            Assert.True(rActor[1][2] > rActor[0][2] + 5);

            var rPlayer = new Player();
            // "ad skip" makes the next video end unwatched, so the same click leads straight to
            // game over.
            rOutput = rPlayer.Play("seed 1", kStart, "wait 3", "ad skip", "click KNMainPanel OnWatchVideoBtn_Clicked", "show");
            Assert.Matches("^[0-9]+% COMPLETED$", Player.Last(rOutput, "GameOverProgressTip"));
            Assert.Equal(1, rPlayer.Saved("GameActor").GetProperty("BestLevelScore").GetInt32());
        }

        [Fact]
        public void RestartResetsTheActorStageAndLevelScore()
        {
            // Two taps then ten seconds end the run, so the restart click comes from the game-over
            // panel.
            string rOutput = new Player().Play("seed 1", kStart, "wait 1", "tap", "wait 1", "tap", "wait 10", "click KNMainPanel OnRestartGameBtn_Clicked", "show");
            Assert.Equal("True", Player.Last(rOutput, "IsDisplayStartingPanel"));
            Assert.Equal("False", Player.Last(rOutput, "IsDisplayGameOver"));
            Assert.Equal("0", Player.Last(rOutput, "CurLevelScore"));
            Assert.Equal(new float[] { 1, 0, 0 }, Player.Actor(rOutput)[0].Take(3));
        }

        [Fact]
        public void EndlessModeRunsOnOverNewSegmentsScoringFaster()
        {
            // The mode is switched before starting; the shows fall at 0, 1, 11 and 21 seconds of
            // the run, then after switching back.
            string rOutput = new Player().Play("seed 3", "click KNMainPanel OnGameModeBtn_Clicked", "show", kStart, "wait 0.5", "tap", "wait 0.5", "show",
                "wait 10", "show", "wait 10", "show", "click KNMainPanel OnGameModeBtn_Clicked", "show");
            string[] rShows = rOutput.Split("actor:");
            Assert.Equal("Endless", Player.Last(rShows[0], "TitleTip"));
            Assert.Equal("MODE\\nEndless", Player.Last(rShows[0], "GameModeBtnText"));
            var rActor = Player.Actor(rOutput);
            // Ten seconds take the actor past 20 units, and by show 3 it has stepped down at least
            // 30, so new segments keep coming.
            Assert.True(rActor[1][2] > 20);
            Assert.True(rActor[3][1] <= -30);
            int nScore1 = int.Parse(Player.Last(rShows[1], "CurLevelScore")), nScore2 = int.Parse(Player.Last(rShows[2], "CurLevelScore")), nScore3 = int.Parse(Player.Last(rShows[3], "CurLevelScore"));
            // Points gained between shows 2 and 3 must beat those between shows 1 and 2: scoring
            // speeds up over the same ten seconds.
            Assert.True(nScore3 - nScore2 > nScore2 - nScore1);
            // Switching the mode back returns the title to the saved level.
            Assert.Equal("Level 1", Player.Last(rOutput, "TitleTip"));
        }

        [Fact]
        public void SettingsButtonPlaysTheShakeButtonTweenForwardThenBack()
        {
            string rOutput = new Player().Play("click KNMainPanel OnSettingBtn_Clicked", "wait 0.5", "click KNMainPanel OnSettingBtn_Clicked", "wait 0.5");
            int nForward = rOutput.IndexOf("[tween] BtnShakeAnim at (0.00, -200.00, 0.00)");
            // The first click plays the tween out to y -200 and the second plays it back to 0;
            // nForward > 0 also checks that the first line was found.
            Assert.True(nForward > 0 && rOutput.IndexOf("[tween] BtnShakeAnim at (0.00, 0.00, 0.00)") > nForward);
        }

        [Fact]
        public void ShakeIsSavedAndVibratesOnTapAndAtTheEnd()
        {
            var rPlayer = new Player();
            string rOutput = rPlayer.Play("seed 1", "click KNMainPanel OnShakeBtn_Clicked", "show", kStart, "wait 0.5", "tap", "wait 0.3", "tap", "wait 3");
            // Once shake is on, its icon and saved flag agree, and two vibrations of each length
            // are expected from the two taps and the run's end.
            Assert.Equal("shake_open", Player.Last(rOutput, "ShakeBtnIcon"));
            Assert.True(rPlayer.Saved("GameActor").GetProperty("IsShake").GetBoolean());
            Assert.Equal(2, Player.Count(rOutput, "[device] com.knight.KnightLib.setVibrator(15)"));
            Assert.Equal(2, Player.Count(rOutput, "[device] com.knight.KnightLib.setVibrator(50)"));
            rOutput = rPlayer.Play("click KNMainPanel OnShakeBtn_Clicked", "show");
            Assert.Equal("shake_close", Player.Last(rOutput, "ShakeBtnIcon"));
        }
            /// <summary>
            /// Six shows trace the wheel: opened (0), after a share spin with a close click during
            /// it (1), after two more share spins (2), after a skipped video spin (3), after a
            /// watched one (4), and after confirming and closing (5).
            /// </summary>
            [Fact]
        public void WheelSpinsOnAllowancesAndGrantsTheDrawnPrize()
        {
            var rPlayer = new Player();
            string rOutput = rPlayer.Play("seed 3", "click KNMainPanel OnTurnTableBtn_Clicked", "show",
                "click KNTurntable OnBtnShareLottery_Clicked", "click KNTurntable OnBtnClose_Clicked", "wait 3", "show",
                "click KNAwardMassageBox OnBtnConfirm_Clicked", "click KNTurntable OnBtnShareLottery_Clicked", "wait 3",
                "click KNAwardMassageBox OnBtnConfirm_Clicked", "click KNTurntable OnBtnShareLottery_Clicked", "wait 3", "show",
                "ad skip", "click KNTurntable OnBtnVedioLottery_Clicked", "wait 3", "show",
                "ad watch", "click KNTurntable OnBtnVedioLottery_Clicked", "wait 3", "show",
                "click KNAwardMassageBox OnBtnConfirm_Clicked", "click KNTurntable OnBtnClose_Clicked", "wait 0.1", "show");
            string[] rShows = rOutput.Split("actor:");
            // Opening the wheel hides the main panel and fills all six prize names.
            Assert.DoesNotContain("[KNMainPanel]", rShows[0]);
            Assert.Equal(6, Enumerable.Range(0, 6).Count(i => !string.IsNullOrEmpty(Player.Last(rShows[0], "AwardName" + i))));
            // The close click during the spin is ignored: the wheel stays open and shows the drawn
            // prize.
            Assert.Contains("[KNTurntable]", rShows[1]);
            Assert.Equal("Player", Player.Last(rShows[1], "CurAwardName"));
            // After two share spins the button turns grey, and the third click gives no award box.
            Assert.Equal("True", Player.Last(rShows[2], "IsShareLoterryBtnGray"));
            Assert.DoesNotContain("[KNAwardMassageBox]", rShows[2]);
            // A skipped video uses no spin and gives no prize; a watched one uses a spin, leaving
            // 2 of 3.
            Assert.Equal("Video spins: 3/3", Player.Last(rShows[3], "SpinTip"));
            Assert.DoesNotContain("[KNAwardMassageBox]", rShows[3]);
            Assert.Equal("Video spins: 2/3", Player.Last(rShows[4], "SpinTip"));
            Assert.Contains("[KNAwardMassageBox]", rShows[4]);
            Assert.Contains("[KNMainPanel]", rShows[5]);
            Assert.DoesNotContain("[KNTurntable]", rShows[5]);
            var rActor = rPlayer.Saved("GameActor");
            Assert.Equal(0, rActor.GetProperty("ShareLotteryCount").GetInt32());
            Assert.Equal(2, rActor.GetProperty("VideoLotteryCount").GetInt32());
            Assert.Equal(Player.Last(rShows[5], "DiamondCount"), rActor.GetProperty("DiamondCount").GetInt32().ToString());
            // The first share prize, a skin named "Player", is stored in the bag as item 1107 with
            // count 1.
            Assert.Contains("{\"ItemID\":1107,\"Count\":1}", rPlayer.Saved("GameBag").ToString());

            // Seed 10's second spin starts off angle 0, and its end angle misses the target by a rounding step.
            rOutput = new Player().Play("seed 10", "click KNMainPanel OnTurnTableBtn_Clicked", "click KNTurntable OnBtnShareLottery_Clicked", "wait 3",
                "click KNAwardMassageBox OnBtnConfirm_Clicked", "click KNTurntable OnBtnShareLottery_Clicked", "wait 3", "show");
            Assert.Contains("[KNAwardMassageBox]", rOutput);
        }

        [Fact]
        public void WheelAllowancesRefillOnlyOnANewDay()
        {
            var rPlayer = new Player();
            // LotteryDateTime holds DateTime ticks; a value from yesterday makes opening the wheel
            // count as a new day, refilling both allowances.
            rPlayer.Save("GameActor", "{\"VideoLotteryCount\":0,\"ShareLotteryCount\":0,\"LotteryDateTime\":" + DateTime.Now.AddDays(-1).Ticks + "}");
            string rOutput = rPlayer.Play("click KNMainPanel OnTurnTableBtn_Clicked", "show");
            Assert.Equal("Video spins: 3/3", Player.Last(rOutput, "SpinTip"));
            Assert.Equal("False", Player.Last(rOutput, "IsShareLoterryBtnGray"));

            // With today's ticks the zero allowances stay, so the video button is grey and no
            // video is asked for.
            rPlayer.Save("GameActor", "{\"VideoLotteryCount\":0,\"ShareLotteryCount\":0,\"LotteryDateTime\":" + DateTime.Now.Ticks + "}");
            rOutput = rPlayer.Play("click KNMainPanel OnTurnTableBtn_Clicked", "click KNTurntable OnBtnVedioLottery_Clicked", "show");
            Assert.Equal("Video spins: 0/3", Player.Last(rOutput, "SpinTip"));
            Assert.Equal("True", Player.Last(rOutput, "IsVedioLoterryBtnGray"));
            Assert.DoesNotContain("[ad] video", rOutput);
        }

        [Fact]
        public void SkinShopEquipsShowsUnlockRulesAndSellsForDiamonds()
        {
            var rPlayer = new Player();
            // 25 diamonds buy the 20-diamond skin once, leaving 5, too few for the second purchase
            // below.
            rPlayer.Save("GameActor", "{\"DiamondCount\":25}");
            string rOutput = rPlayer.Play("click KNMainPanel OnSkinBtn_Clicked", "show", "click KNGameSkin OnBtnSelect_Clicked 1", "show",
                "click KNGameSkin OnBtnSelect_Clicked 3", "show", "click KNGameSkin OnBtnBuyToUnlock_Clicked", "show",
                "click KNAwardMassageBox OnBtnConfirm_Clicked", "click KNGameSkin OnBtnSelect_Clicked 3", "show",
                "click KNGameSkin OnBtnCancel_Clicked", "show");
            string[] rShows = rOutput.Split("actor:");
            Assert.Equal("True", Player.Last(Item(rShows[0], 0), "IsChosen"));
            Assert.Equal("True", Player.Last(Item(rShows[0], 3), "IsLocked"));
            Assert.Equal("Diamonds: 25", Player.Last(rShows[0], "TotalCoin"));
            // Skin 1 is locked behind a level rule; from level 1 its progress reads 1/5.
            Assert.Equal("Reach level 5 to unlock", Player.Last(rShows[1], "BoxMessage"));
            Assert.Equal("1/5", Player.Last(rShows[1], "CurItemUnLockPro"));
            Assert.Equal("True", Player.Last(rShows[2], "IsBuyToUnlock"));
            Assert.Equal("Buy it for 20 diamonds?", Player.Last(rShows[2], "BoxMessage"));
            // Buying takes 25 - 20 = 5 diamonds, unlocks skin 3 and opens the award box named
            // "Jewel".
            Assert.Equal("Diamonds: 5", Player.Last(rShows[3], "TotalCoin"));
            Assert.Equal("False", Player.Last(Item(rShows[3], 3), "IsLocked"));
            Assert.Equal("Jewel", Player.Last(rShows[3], "CurAwardName"));
            Assert.Equal("True", Player.Last(Item(rShows[4], 3), "IsChosen"));
            // Cancel returns to the main panel with the fourth skin's model loaded.
            Assert.Contains("Actor_4(Clone)", rShows[5]);
            Assert.Contains("[KNMainPanel]", rShows[5]);
            // Index 3 is saved as 1104, three above the default 1101 at index 0.
            Assert.Equal(1104, rPlayer.Saved("GameActor").GetProperty("ChosenSkinID").GetInt32());
            Assert.Equal(5, rPlayer.Saved("GameActor").GetProperty("DiamondCount").GetInt32());

            // With only 5 diamonds the buy click changes nothing and opens no box.
            rOutput = rPlayer.Play("click KNMainPanel OnSkinBtn_Clicked", "click KNGameSkin OnBtnSelect_Clicked 2", "click KNGameSkin OnBtnBuyToUnlock_Clicked", "show");
            Assert.Equal("Diamonds: 5", Player.Last(rOutput, "TotalCoin"));
            Assert.Equal("True", Player.Last(Item(rOutput, 2), "IsLocked"));
            Assert.DoesNotContain("[KNAwardMassageBox]", rOutput);
        }

        [Fact]
        public void SkinUnlockProgressFollowsEachRule()
        {
            var rPlayer = new Player();
            // These saved values set each skin's progress; item i's expected fill is rFills[i].
            rPlayer.Save("GameLevel", "{\"CurStageID\":10005}");
            rPlayer.Save("GameActor", "{\"BestEndlessScore\":50,\"WatchAdsCount\":3,\"ReliveCount\":1,\"PlayGameCount\":10,\"LoadGameCount\":3}");
            string rOutput = rPlayer.Play("click KNMainPanel OnSkinBtn_Clicked", "show");
            float[] rFills = { 0, 0, 0.5f, 1, 0, 0.5f, 0, 0.2f };
            for (int i = 0; i < rFills.Length; i++)
            {
                // The third argument compares to 3 decimal places.
                Assert.Equal(rFills[i], float.Parse(Player.Last(Item(rOutput, i), "CurFilledAmount")), 3);
                // A fill of 0 means unlocked, and any other fill, even the full 1 at item 3, means
                // still locked.
                Assert.Equal(rFills[i] == 0 ? "False" : "True", Player.Last(Item(rOutput, i), "IsLocked"));
            }
            Assert.Equal("4/5", Player.Last(Item(rOutput, 7), "ItemUnLockProgress"));
            Assert.Equal("Play 10 games\\nto unlock", Player.Last(Item(rOutput, 6), "SkinDetail"));
        }

        [Fact]
        public void AwardBoxShowsItemOrDiamondsAndConfirmCloses()
        {
            // Seed 3 draws skin 1107 on the first share spin and 20 diamonds on the second.
            string rOutput = new Player().Play("seed 3", "click KNMainPanel OnTurnTableBtn_Clicked", "click KNTurntable OnBtnShareLottery_Clicked", "wait 3", "show",
                "click KNAwardMassageBox OnBtnConfirm_Clicked", "click KNTurntable OnBtnShareLottery_Clicked", "wait 3", "show",
                "click KNAwardMassageBox OnBtnConfirm_Clicked", "show");
            string[] rShows = rOutput.Split("actor:");
            Assert.Equal("icon_skin_1107", Player.Last(rShows[0], "CurAwardImg"));
            Assert.Equal("Player", Player.Last(rShows[0], "CurAwardName"));
            Assert.Equal("icon_diamond", Player.Last(rShows[1], "CurAwardImg"));
            Assert.Equal("20 Diamonds", Player.Last(rShows[1], "CurAwardName"));
            Assert.DoesNotContain("[KNAwardMassageBox]", rShows[2]);
        }

        [Fact]
        public void AdsFollowThePanelAndEscapeShowsTheExitAd()
        {
            // Shop commands: restart, open skins, four clicks on skin 0, then an escape after "ad
            // cancel" and one after "ad exit".
            string rOutput = new Player().Play("seed 1", kStart, "wait 10", "click KNMainPanel OnRestartGameBtn_Clicked",
                "click KNMainPanel OnSkinBtn_Clicked", "click KNGameSkin OnBtnSelect_Clicked 0", "click KNGameSkin OnBtnSelect_Clicked 0",
                "click KNGameSkin OnBtnSelect_Clicked 0", "click KNGameSkin OnBtnSelect_Clicked 0", "ad cancel", "key escape", "wait 1", "ad exit", "key escape", "wait 1");
            // Keeping only ad lines and the quit line turns the log into the ordered list of ad
            // events.
            string[] rAds = rOutput.Split('\n').Where(rLine => rLine.StartsWith("[ad]") || rLine.StartsWith("the game")).ToArray();
            // Seeded: the game over and the fourth skin change draw under the 30% rates.
            Assert.Equal(new[] { "[ad] banner shown", "[ad] banner hidden", "[ad] interstitial shown", "[ad] banner shown", "[ad] banner hidden",
                "[ad] interstitial shown", "[ad] exit ad shown", "[ad] exit ad shown", "the game quit" }, rAds);
        }

        [Fact]
        public void RatingPromptShowsOnceAfterAWinPastLevelThree()
        {
            var rPlayer = new Player();
            rPlayer.Save("GameLevel", "{\"CurStageID\":10003}");
            // Starting at 10003, two winning runs reach Level 5, and the prompt must show only
            // once across them.
            string rOutput = rPlayer.Play(kStart, "wait 1", "tap", "wait 30", kStart, "wait 1", "tap", "wait 30", "show");
            Assert.Equal("Level 5", Player.Last(rOutput, "TitleTip"));
            Assert.Equal(1, Player.Count(rOutput, "[ad] rating dialog shown"));
            Assert.True(rPlayer.Saved("GameActor").GetProperty("IsShowGoogleRate").GetBoolean());
        }

        [Fact]
        public void SavedDataStartsWithDefaultsAndSurvivesARestart()
        {
            var rPlayer = new Player();
            // One seeded win saves the next stage, the default skin 1101 and some diamonds.
            rPlayer.Play("seed 1", kStart, "wait 1", "tap", "wait 30");
            Assert.Equal(10002, rPlayer.Saved("GameLevel").GetProperty("CurStageID").GetInt32());
            Assert.Equal(1101, rPlayer.Saved("GameActor").GetProperty("ChosenSkinID").GetInt32());
            int nDiamonds = rPlayer.Saved("GameActor").GetProperty("DiamondCount").GetInt32();
            Assert.True(nDiamonds > 0);
            // A second Play on the same Player reloads the saved stage and diamonds.
            string rOutput = rPlayer.Play("wait 0.1", "show");
            Assert.Equal("Level 2", Player.Last(rOutput, "TitleTip"));
            Assert.Equal(nDiamonds.ToString(), Player.Last(rOutput, "DiamondCount"));
        }

        /// <summary>
        /// The shown values of one skin in the shop's list.
        /// </summary>
        private static string Item(string rShow, int nIndex)
        {
            // Slicing starts at the first "SkinItems[n]:" in rShow, so callers pass one show's
            // text; with no such marker, IndexOf gives -1 and Substring throws
            // ArgumentOutOfRangeException.
            string rItem = rShow.Substring(rShow.IndexOf("SkinItems[" + nIndex + "]:"));
            // The closing "]:" keeps index 1 from matching "SkinItems[10]:"; for index 2 the slice
            // ends just before "SkinItems[3]:".
            int nEnd = rItem.IndexOf("SkinItems[" + (nIndex + 1) + "]:");
            // When no next marker follows, as for the list's last item, the slice runs to the end
            // of the text.
            return nEnd < 0 ? rItem : rItem.Substring(0, nEnd);
        }
    }
}
