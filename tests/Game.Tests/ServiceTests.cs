/*
 * Tests public services of the game in this process through their shared singletons, plus one
 * private method reached by reflection. Several tests change global state: singleton contents, the
 * console writer, the save folder path and static ad flags. They put that state back when they
 * finish, and the assembly attribute stops the tests running in parallel so they don't overlap.
 * Each test drives a service through its calls in order and then checks the state or output that
 * results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Game.Core;
using Knight.Core;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// The public calls that no screen reaches, and the rules the jobs rest on, called in this process.
    /// </summary>
    public class ServiceTests
    {
        [Fact]
        public void MessageBoxShowsItsTextsAndEachButtonRunsItsActionAndCloses()
        {
            // The view manager must be initialised before a message box can be opened and found
            // among the shown views.
            TSingleton<ViewManager>.Instance.Initialize();
            string rRan = "";
            MessageBoxViewModel rFirst = null;
            foreach (string rButton in new[] { "OnBtnConfirm_Clicked", "OnBtnCancel_Clicked", "OnBtnClose_Clicked" })
            {
                TSingleton<MessageBoxManager>.Instance.Open("Title", "Tips", "Yes", "No", () => rRan += "confirm ", () => rRan += "cancel ");
                // Single throws if no box or more than one box is shown. This also proves the
                // previous iteration's box was removed.
                var rInfo = ((MessageBoxController)TSingleton<ViewManager>.Instance.ShownViews.Single(rView => rView.ViewName == "KNMessageBox").Controller).MessageInfo;
                Assert.Equal(("Title", "Tips", "Yes", "No"), (rInfo.MessageTitle, rInfo.MessageTips, rInfo.ConfirmName, rInfo.CancelName));
                Assert.True(TSingleton<ViewManager>.Instance.Click("KNMessageBox", rButton));
                Assert.DoesNotContain(TSingleton<ViewManager>.Instance.ShownViews, rView => rView.ViewName == "KNMessageBox");
                rFirst = rFirst ?? rInfo;
            }
            // Confirm runs the first action. Cancel and close both run the second action, so three
            // clicks give "confirm cancel cancel ".
            Assert.Equal("confirm cancel cancel ", rRan);
            // A closed view's handlers no longer run.
            TSingleton<EventManager>.Instance.Distribute((ushort)EventID.MESSAGE_BOX_TIPS, "Other", "", "", "", null, null);
            // The first box's info still holds its original title, so the tips event sent with new
            // texts did not reach it.
            Assert.Equal("Title", rFirst.MessageTitle);
        }

        [Fact]
        public void EventReachesOnlyTheHandlersOfItsIdAndAnArrayIsTheArgumentList()
        {
            var rGot = new List<string>();
            // Passing an array yields a count of 2, so the array's elements become the argument
            // list rather than one argument.
            Action<EventArg> rFirst = rArg => rGot.Add("first " + rArg.Args.Count);
            Action<EventArg> rSecond = rArg => rGot.Add("second");
            TSingleton<EventManager>.Instance.Binding(91001, rFirst);
            TSingleton<EventManager>.Instance.Binding(91002, rSecond);
            TSingleton<EventManager>.Instance.Distribute(91001, new AwardConfigItem[] { new AwardConfigItem(), new AwardConfigItem() });
            TSingleton<EventManager>.Instance.Unbinding(91001, rFirst);
            // Once the handler is unbound, events for 91001 reach nothing. 91003 has no handler,
            // and 91002 is never sent, so only one entry is recorded.
            TSingleton<EventManager>.Instance.Distribute(91001);
            TSingleton<EventManager>.Instance.Distribute(91003);
            // Unbinding keeps the shared event manager free of this test's handlers.
            TSingleton<EventManager>.Instance.Unbinding(91002, rSecond);
            Assert.Equal(new[] { "first 2" }, rGot);
        }

        [Fact]
        public void ConfigTablesReadRowsInFileOrderAndAMissingIdIsNull()
        {
            TSingleton<RofManager>.Instance.Initialize("game/rofconfig.ab");
            var rManager = TSingleton<RofManager>.Instance;
            Assert.Equal(6, rManager.RofTurntableTable.RowNum);
            Assert.Equal(1, rManager.RofTurntableTable.GetDataByRow(0).ID);
            Assert.Equal("[\"2_1\",\"2_2\"]", rManager.RofGameStageTable.GetDataByID(20001).AssetPaths);
            Assert.Equal(0.8f, rManager.RofGameStageTable.GetDataByID(20001).MaxSpeed);
            Assert.Equal("Level {0}", rManager.GetMultiLanguage(2002));
            // An unknown ID gives null rather than an exception.
            Assert.Null(rManager.RofItemTable.GetDataByID(9999));
            Assert.Equal(10, Constant.PerLevelEndScoredFactor());
            rManager.RofParameterTable = new RofTable<RofParameterRow>(Encoding.UTF8.GetBytes("ID\tParam1\n1\t2\n"));
            // Swapping in a one-row table built from tab-separated text changes the result from 10
            // to 1. This shows the factor is read from the parameter table on each call.
            Assert.Equal(1, Constant.PerLevelEndScoredFactor());
            // Reloading restores the original tables for the tests that follow.
            rManager.Initialize("game/rofconfig.ab");
        }

        [Fact]
        public void WheelDrawFollowsTheWeights()
        {
            var rController = new TurnTableController();
            MethodInfo rDraw = typeof(TurnTableController).GetMethod("CountProbality", BindingFlags.Instance | BindingFlags.NonPublic);
            // A fixed seed makes the 400 draws repeatable.
            UnityEngine.Random.InitState(1);
            // Weights 0, 3, 0 and 1 total 4. Index 1 should come up about 3/4 × 400 = 300 times
            // and index 3 about 100 times. Indexes with zero weight never appear.
            var rDrawn = Enumerable.Range(0, 400).Select(i => (int)rDraw.Invoke(rController, new object[] { new List<int> { 0, 3, 0, 1 } })).ToList();
            Assert.Equal(new[] { 1, 3 }, rDrawn.Distinct().OrderBy(i => i));
            Assert.InRange(rDrawn.Count(i => i == 1), 260, 340);
            // When every weight is zero, nothing can be drawn and the result is -1.
            Assert.Equal(-1, (int)rDraw.Invoke(rController, new object[] { new List<int> { 0, 0 } }));
        }

        [Fact]
        public void AccountDefaultsAndMergesBagItemsInTheSavedTable()
        {
            // A new empty folder ensures no earlier save changes the default values.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            TSingleton<Account>.Instance.Initialize();
            Assert.Equal(10001, TSingleton<Account>.Instance.GameLevel.Value.CurStageID);
            Assert.Equal(1101, TSingleton<Account>.Instance.GameActor.Value.ChosenSkinID);
            TSingleton<Account>.Instance.AddBagItem(1104, 1);
            TSingleton<Account>.Instance.AddBagItem(1105, 1);
            // Adding an item that is already held merges the counts, 1 + 2 = 3. Item 1105 keeps
            // its own entry, after 1104.
            TSingleton<Account>.Instance.AddBagItem(1104, 2);
            TSingleton<Account>.Instance.GameBag.Load();
            Assert.Equal(new[] { (1104, 3), (1105, 1) }, TSingleton<Account>.Instance.GameBag.Value.Items.Select(rItem => (rItem.ItemID, rItem.Count)));
        }

        [Fact]
        public void IronSourceReportsOnlyRewardedVideosAndShowsReadyAds()
        {
            var rOutput = new StringWriter();
            TextWriter rConsole = Console.Out;
            Console.SetOut(rOutput);
            try
            {
                var rAds = new AdsSDKObject_IronSource();
                var rResults = new List<bool>();
                // Before Initialize, a video reports false, which is the first recorded result.
                rAds.PlayVideoAd(rResults.Add);
                rAds.ShowBannerAd();
                rAds.ShowInterstitialAd();
                Assert.False(IronSource.Agent.IsBannerShown);
                Assert.DoesNotContain("[ad] interstitial shown", rOutput.ToString());
                // The first interstitial call prints nothing. The test expects the second call to
                // print that the ad was shown.
                rAds.ShowInterstitialAd();
                Assert.Contains("[ad] interstitial shown", rOutput.ToString());

                rAds.Initialize();
                rAds.ShowBannerAd();
                Assert.True(IronSource.Agent.IsBannerShown);
                rAds.PlayVideoAd(rResults.Add);
                IronSource.WatchesVideo = false;
                rAds.PlayVideoAd(rResults.Add);
                Assert.Equal(new[] { false, true, false }, rResults);
            }
            finally
            {
                // Restored in finally so a failed assertion doesn't leave other tests with a
                // changed flag or a redirected console.
                IronSource.WatchesVideo = true;
                Console.SetOut(rConsole);
            }
        }

        [Fact]
        public async Task ServerTimeComesFromTheHeartbeatAndRunsOn()
        {
            long nNow = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            await TimeManager.Instance.Initialize();
            double fStart = TimeManager.Instance.ServerTime;
            Assert.InRange(fStart, nNow, nNow + 2);
            RunFrames(4);
            // After four simulated seconds the clock has moved on by about 4. The precision of 1
            // compares to one decimal place.
            Assert.Equal(fStart + 4, TimeManager.Instance.ServerTime, 1);
            // After 5 s a new heartbeat sets it back to the server's clock.
            RunFrames(2);
            // Without the heartbeat reset the time would be near fStart + 6, so the upper bound of
            // fStart + 3 catches a clock that never resynced.
            Assert.InRange(TimeManager.Instance.ServerTime, nNow, fStart + 3);
        }

        private static void RunFrames(float fSeconds)
        {
            // Sixty steps per second, so 4 seconds run 240 frames. Each frame advances the player
            // loop by 1/60 s and then calls Update.
            for (int i = 0; i < fSeconds * 60; i++)
            {
                PlayerLoop.RunFrame(1.0f / 60.0f);
                TimeManager.Instance.Update();
            }
        }
    }
}
