/*
 * Sets up the game's run as a list of stage tasks. GameStageManager asks the
 * GameMode.GetCurrentMode delegate for the mode, has it rebuild its stage list, and then keeps
 * that same list. StageIntialize calls every stage's Init in list order, and StageRunning then
 * awaits each stage's Run in turn, so the calls must come in the order InitGame, StageIntialize,
 * StageRunning.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Knight.Core;

namespace Game.Core
{
    public abstract class GameMode
    {
        /// <summary>
        /// Must be set before InitGame, which invokes it without a null check.
        /// </summary>
        public static Func<GameMode> GetCurrentMode;

        internal List<StageTask> Stages = new List<StageTask>();

        public void Update(float fDeltaTime)
        {
            OnUpdate(fDeltaTime);
        }

        public void Destroy()
        {
            OnDestroy();
        }

        internal void BuildStages()
        {
            Stages.Clear();
            OnBuildStages();
        }

        /// <summary>
        /// Stages run in the order added.
        /// </summary>
        protected void AddGameStage(GameStageState rStageState, StageTask rStageTask)
        {
            Stages.Add(rStageTask);
        }

        protected abstract void OnBuildStages();

        protected virtual void OnUpdate(float fDeltaTime)
        {
        }

        protected virtual void OnDestroy()
        {
        }
    }

    public class StageTask
    {
        public string name;

        internal bool Init() { return OnInit(); }
        internal Task Run() { return OnRun_Async(); }

        protected virtual bool OnInit()
        {
            return true;
        }

        protected virtual Task OnRun_Async()
        {
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Builds the current mode's stages, initializes them, then runs them one after another.
    /// </summary>
    public class GameStageManager : TSingleton<GameStageManager>
    {
        private List<StageTask> mStages = new List<StageTask>();

        private GameStageManager()
        {
        }

        public void InitGame()
        {
            GameMode rGameMode = GameMode.GetCurrentMode();
            rGameMode.BuildStages();
            // The manager holds the mode's own list, not a copy, so a later BuildStages on the
            // same mode clears and refills what the manager runs.
            mStages = rGameMode.Stages;
        }

        public void StageIntialize()
        {
            foreach (var rStage in mStages)
            {
                rStage.Init();
            }
        }

        public async Task StageRunning()
        {
            foreach (var rStage in mStages)
            {
                // A stage starts only after the previous stage's task completes. An exception from
                // one stage ends the loop, so the later stages never run.
                await rStage.Run();
            }
        }
    }
}
