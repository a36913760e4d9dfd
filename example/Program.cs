// The start: the host's part, as Unity and a player would do it. It makes the main camera and the MainUpdate
// object with the actor's jump curve, starts the game, then runs frames at 60 a second of game time while it
// reads typed commands, one a line (see README.md).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Game;
using Game.Core;
using Knight.Core;
using Knight.Framework;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// One frame of game time, 1/60 s; every frame the host runs advances the game by exactly
        /// this much, however long it takes in real time.
        /// </summary>
        private const float kFrameTime = 1.0f / 60.0f;

        public static void Main()
        {
            // The MainCamera tag is what Unity's Camera.main looks up, so code that asks for the
            // main camera finds this object.
            var rCameraGo = new GameObject("Main Camera") { tag = "MainCamera" };
            rCameraGo.AddComponent<Camera>();
            var rMainUpdateGo = new GameObject("MainUpdate");
            // Keys (0,0), (0.5,1), (1,0) give a curve that rises from 0 to a peak of 1 at half the
            // time and falls back to 0 at time 1.
            rMainUpdateGo.AddComponent<AnimCurve>().Curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
            var rLogic = new GameLogicManager();
            rMainUpdateGo.AddComponent<MainUpdate>().GameLogic = rLogic;

            // Seeds typed first fix Random before the game builds its stage.
            string rLine = Console.ReadLine();
            // Only a run of "seed N" lines at the very start is taken here. The first other line
            // stays in rLine, and the command loop below handles it first, so no line is lost.
            while (rLine != null && rLine.TrimStart().StartsWith("seed "))
            {
                // Trim then Substring(5) drops the "seed " prefix: "seed 42" gives 42. With
                // several seeds the last one wins. A non-integer throws FormatException, which
                // nothing here catches.
                UnityEngine.Random.InitState(int.Parse(rLine.Trim().Substring(5)));
                rLine = Console.ReadLine();
            }
            // Blocks until initialization has finished, so the stage is built before the first
            // frame runs.
            rLogic.Initialize().GetAwaiter().GetResult();

            // Ends at end of input (ReadLine gives null) or once the game has asked to quit.
            for (; !Application.IsQuitRequested && rLine != null; rLine = Console.ReadLine())
            {
                string[] rWords = rLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (rWords.Length == 0) continue;
                Console.WriteLine("> " + rLine.Trim());
                switch (rWords[0])
                {
                    case "wait":
                        // Seconds become frames, rounded to the nearest: 0.5 gives 30 frames, and
                        // 0.01 (0.6 of a frame) gives 1. The invariant culture makes "0.5" parse
                        // the same in every locale.
                        RunFrames((int)Math.Round(float.Parse(rWords[1], CultureInfo.InvariantCulture) / kFrameTime));
                        break;
                    case "tap":
                        // One frame runs after the touch is fed, so the game reads the touch
                        // during that frame.
                        Input.FeedTouch();
                        RunFrames(1);
                        break;
                    case "key":
                        // The word after "key" is never read; this always feeds Escape.
                        Input.FeedKeyDown(KeyCode.Escape);
                        RunFrames(1);
                        break;
                    case "click":
                        // With no INDEX, -1 is passed.
                        bool bClicked = TSingleton<ViewManager>.Instance.Click(rWords[1], rWords[2], rWords.Length > 3 ? int.Parse(rWords[3]) : -1);
                        Console.WriteLine(bClicked ? "clicked" : "no such button shows");
                        break;
                    case "ad":
                        // Each "ad" sets both choices at once. "skip" clears only WatchesVideo,
                        // "cancel" clears only ExitsAtExitAd, and any other word (watch, exit)
                        // sets both to true. So "ad skip" also turns exiting back on.
                        DAP.AdViewer.WatchesVideo = rWords[1] != "skip";
                        DAP.AdViewer.ExitsAtExitAd = rWords[1] != "cancel";
                        break;
                    case "seed":
                        UnityEngine.Random.InitState(int.Parse(rWords[1]));
                        break;
                    case "show":
                        Show();
                        break;
                    case "quit":
                        // Returns at once, so the quit message below is not printed.
                        return;
                    default:
                        Console.WriteLine("commands: wait SECONDS, tap, click VIEW HANDLER [INDEX], key escape, ad watch|skip|exit|cancel, seed N, show, quit");
                        break;
                }
            }
            if (Application.IsQuitRequested)
            {
                Console.WriteLine("the game quit");
            }
        }

        private static void RunFrames(int nCount)
        {
            // Stops early once quit is requested, so frames after the game asks to quit are not
            // run.
            for (int i = 0; i < nCount && !Application.IsQuitRequested; i++)
            {
                PlayerLoop.RunFrame(kFrameTime);
            }
        }

        /// <summary>
        /// Prints each shown view's bound values, the loading screen and the actor's position.
        /// </summary>
        private static void Show()
        {
            foreach (var rView in TSingleton<ViewManager>.Instance.ShownViews)
            {
                Console.WriteLine("[" + rView.ViewName + "]");
                // Looks only at the controller's public fields whose type is ViewModel or derives
                // from it.
                foreach (var rField in rView.Controller.GetType().GetFields().Where(rField => typeof(ViewModel).IsAssignableFrom(rField.FieldType)))
                {
                    ShowValues(rField.GetValue(rView.Controller), "  ");
                }
            }
            Console.WriteLine("loading: " + (GameLoading.Instance.IsShow ? "shown \"" + GameLoading.Instance.Text + "\"" : "hidden"));
            var rActorGo = World.Instance.GameMode?.Actor?.PlayerObj;
            // The bare test on rActorGo uses UnityEngine.Object's bool conversion, which is false
            // for null.
            Console.WriteLine("actor: " + (rActorGo ? rActorGo.transform.position + " " + rActorGo.name + (rActorGo.activeSelf ? "" : " hidden") : "none"));
        }

        private static void ShowValues(object rViewModel, string rIndent)
        {
            // Takes only the public properties marked [DataBinding].
            foreach (var rProp in rViewModel.GetType().GetProperties().Where(rProp => rProp.GetCustomAttribute<DataBindingAttribute>() != null))
            {
                object rValue = rProp.GetValue(rViewModel);
                // A list of SkinItem is expanded item by item, and each item's own bound
                // properties are printed four spaces deeper.
                if (rValue is ObservableList<SkinItem> rItems)
                {
                    for (int i = 0; i < rItems.Count; i++)
                    {
                        Console.WriteLine(rIndent + rProp.Name + "[" + i + "]:");
                        ShowValues(rItems[i], rIndent + "    ");
                    }
                    continue;
                }
                // Strings are quoted, with newlines shown as \n so that each value stays on one
                // line. Other values go through string concatenation, so a null prints as nothing.
                Console.WriteLine(rIndent + rProp.Name + " = " + (rValue is string ? "\"" + rValue.ToString().Replace("\n", "\\n") + "\"" : rValue));
            }
        }
    }
}
