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
        private const string kStart = "click KNMainPanel OnGameStartBtn_Clicked";

        [Fact]
        public void StartShowsTheSavedStageAndCountsTheLaunch()
        {
            var rPlayer = new Player();
            string rOutput = rPlayer.Play("show");
            Assert.True(rOutput.IndexOf("[loading] shown \"Loading...\"") < rOutput.IndexOf("[loading] hidden"));
            Assert.Equal("Level 1", Player.Last(rOutput, "TitleTip"));
            Assert.Equal("BEST 0", Player.Last(rOutput, "BestScore"));
            Assert.Equal("0", Player.Last(rOutput, "DiamondCount"));
            Assert.Equal("MODE\\nLevel", Player.Last(rOutput, "GameModeBtnText"));
            Assert.Equal(1, rPlayer.Saved("GameActor").GetProperty("LoadGameCount").GetInt32());
            rPlayer.Play();
            Assert.Equal(2, rPlayer.Saved("GameActor").GetProperty("LoadGameCount").GetInt32());
        }

        [Fact]
        public void LevelRunSpeedsUpSwitchesLaneOnTapAndScores()
        {
            string rOutput = new Player().Play("seed 1", kStart, "wait 1", "show", "tap", "wait 1", "show");
            Assert.Contains("[ad] banner hidden", rOutput);
            Assert.Equal("False", Player.Last(rOutput, "IsDisplayStartingPanel"));
            var rActor = Player.Actor(rOutput);
            Assert.Equal(1, rActor[0][0]);
            Assert.True(rActor[1][0] < -0.5f);
            Assert.True(rActor[1][2] - rActor[0][2] > rActor[0][2]);
            // One point for the second, one for the tap on level 1.
            Assert.Equal("2", Player.Last(rOutput, "CurLevelScore"));
            Assert.True(float.Parse(Player.Last(rOutput, "CurLevelProgress")) > 0.3f);
        }

        [Fact]
        public void DiamondsCountAtOnceAndAreSavedAtTheEnd()
        {
            var rPlayer = new Player();
            string rOutput = rPlayer.Play("seed 1", kStart, "wait 1", "tap", "wait 1", "show");
            Assert.Equal("1", Player.Last(rOutput, "DiamondCount"));
            Assert.Equal(0, rPlayer.Saved("GameActor").GetProperty("DiamondCount").GetInt32());
            rOutput = rPlayer.Play("seed 1", kStart, "wait 1", "tap", "wait 30", "show");
            Assert.Equal(Player.Last(rOutput, "DiamondCount"), rPlayer.Saved("GameActor").GetProperty("DiamondCount").GetInt32().ToString());
        }

        [Fact]
        public void JumpArcsDownOneStepOntoTheNextSegment()
        {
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
            Assert.Equal(10002, rPlayer.Saved("GameLevel").GetProperty("CurStageID").GetInt32());
            int nScore = int.Parse(Player.Last(rOutput, "CurLevelScore"));
            Assert.Equal(nScore, rPlayer.Saved("GameActor").GetProperty("BestLevelScore").GetInt32());
            Assert.Equal(nScore, rPlayer.Saved("GameActor").GetProperty("LevelsScore").GetInt32());
            Assert.Equal(new float[] { 1, 0, 0 }, Player.Actor(rOutput)[0].Take(3));
        }

        [Fact]
        public void WallHitOffersARevivingCountdownThenEnds()
        {
            var rPlayer = new Player();
            string rOutput = rPlayer.Play("seed 1", kStart, "wait 3", "show", "wait 2.1", "show", "wait 5", "show");
            string[] rShows = rOutput.Split("actor:");
            Assert.EndsWith("hidden", rShows[1].Split('\n')[0]);
            Assert.Equal("5", Player.Last(rShows[0], "ReliveCountdownTime"));
            Assert.Equal("False", Player.Last(rShows[0], "IsDisplayNotThanksBtn"));
            Assert.Equal("3", Player.Last(rShows[1], "ReliveCountdownTime"));
            Assert.Equal("True", Player.Last(rShows[1], "IsDisplayNotThanksBtn"));
            Assert.Matches("^[0-9]+% COMPLETED$", Player.Last(rOutput, "GameOverProgressTip"));
            Assert.Equal("True", Player.Last(rOutput, "IsDisplayRetryBtn"));
            Assert.Equal(1, rPlayer.Saved("GameActor").GetProperty("BestLevelScore").GetInt32());
        }

        [Fact]
        public void WatchedVideoRevivesInTheOtherLaneAndSkippedOneEnds()
        {
            string rOutput = new Player().Play("seed 1", kStart, "wait 3", "click KNMainPanel OnWatchVideoBtn_Clicked", "show", "wait 3.1", "wait 1", "show");
            Assert.Contains("[ad] video watched", rOutput);
            Assert.Equal("3", Player.Last(rOutput.Split("actor:")[0], "CountDownAfterVideo"));
            var rActor = Player.Actor(rOutput);
            Assert.Equal(-1, rActor[0][0]);
            Assert.True(rActor[1][2] > rActor[0][2] + 5);

            rOutput = new Player().Play("seed 1", kStart, "wait 3", "ad skip", "click KNMainPanel OnWatchVideoBtn_Clicked", "show");
            Assert.Matches("^[0-9]+% COMPLETED$", Player.Last(rOutput, "GameOverProgressTip"));
        }

        [Fact]
        public void RestartResetsTheActorStageAndLevelScore()
        {
            string rOutput = new Player().Play("seed 1", kStart, "wait 1", "tap", "wait 1", "tap", "wait 10", "click KNMainPanel OnRestartGameBtn_Clicked", "show");
            Assert.Equal("True", Player.Last(rOutput, "IsDisplayStartingPanel"));
            Assert.Equal("False", Player.Last(rOutput, "IsDisplayGameOver"));
            Assert.Equal("0", Player.Last(rOutput, "CurLevelScore"));
            Assert.Equal(new float[] { 1, 0, 0 }, Player.Actor(rOutput)[0].Take(3));
        }

        [Fact]
        public void EndlessModeRunsOnOverNewSegmentsScoringFaster()
        {
            string rOutput = new Player().Play("seed 3", "click KNMainPanel OnGameModeBtn_Clicked", "show", kStart, "wait 0.5", "tap", "wait 0.5", "show",
                "wait 10", "show", "wait 10", "show", "click KNMainPanel OnGameModeBtn_Clicked", "show");
            string[] rShows = rOutput.Split("actor:");
            Assert.Equal("Endless", Player.Last(rShows[0], "TitleTip"));
            Assert.Equal("MODE\\nEndless", Player.Last(rShows[0], "GameModeBtnText"));
            var rActor = Player.Actor(rOutput);
            Assert.True(rActor[1][2] > 20);
            Assert.True(rActor[3][1] <= -40);
            int nScore1 = int.Parse(Player.Last(rShows[1], "CurLevelScore")), nScore2 = int.Parse(Player.Last(rShows[2], "CurLevelScore")), nScore3 = int.Parse(Player.Last(rShows[3], "CurLevelScore"));
            Assert.True(nScore3 - nScore2 > nScore2 - nScore1);
            Assert.Equal("Level 1", Player.Last(rOutput, "TitleTip"));
        }

        [Fact]
        public void SettingsButtonPlaysTheShakeButtonTweenForwardThenBack()
        {
            string rOutput = new Player().Play("click KNMainPanel OnSettingBtn_Clicked", "wait 0.5", "click KNMainPanel OnSettingBtn_Clicked", "wait 0.5");
            int nForward = rOutput.IndexOf("[tween] BtnShakeAnim at (0.00, -200.00, 0.00)");
            Assert.True(nForward > 0 && rOutput.IndexOf("[tween] BtnShakeAnim at (0.00, 0.00, 0.00)") > nForward);
        }

        [Fact]
        public void ShakeIsSavedAndVibratesOnTapAndAtTheEnd()
        {
            var rPlayer = new Player();
            string rOutput = rPlayer.Play("seed 1", "click KNMainPanel OnShakeBtn_Clicked", "show", kStart, "wait 0.5", "tap", "wait 0.3", "tap", "wait 3");
            Assert.Equal("shake_open", Player.Last(rOutput, "ShakeBtnIcon"));
            Assert.True(rPlayer.Saved("GameActor").GetProperty("IsShake").GetBoolean());
            Assert.Equal(2, Player.Count(rOutput, "[device] com.knight.KnightLib.setVibrator(15)"));
            Assert.Equal(2, Player.Count(rOutput, "[device] com.knight.KnightLib.setVibrator(50)"));
            rOutput = rPlayer.Play("click KNMainPanel OnShakeBtn_Clicked", "show");
            Assert.Equal("shake_close", Player.Last(rOutput, "ShakeBtnIcon"));
        }
    }
}
