/*
 * Runs one level of the world game mode. OnBuildStages registers two stage tasks. LoadAssets
 * resets counters, opens the main panel, builds the scene and player, and points the camera and
 * depth-of-field focus at the player. InitData then hides the loading screen. OnUpdate refreshes
 * the scene's view-distance visibility on every call, but it moves the actor and scene only while
 * the stage state is GameStarting and a main camera exists. StartGame enters that state. EndGame
 * records the result and either offers one revive or runs WinGame, which saves the next stage ID
 * and resets the level. Effects are borrowed from EffectPool and given back by a timed coroutine.
 */
using Knight.Core;
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using Game.Core;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.Profiling;
using System.Collections;
using Knight.Framework;

namespace Game
{
    public class GameMode_World : GameMode
    {
        // 游戏模式状态
        private GameModeState mGameModeState;
        // 游戏关卡状态
        private GameStageState mStageState;

        // 地图管理器
        private GameSceneManager mGameSceneMgr;
        // 主相机
        private Camera mMainCamera;
        // 主相机移动
        private Knight.Framework.CameraController mCameraController;
        // 模糊
        private Kino.Bokeh mBokeh;
        // 人物
        private Actor mActor;
        // 主界面
        private View mMainPanelView;

        // 获取是否胜利
        private bool mIsWin;
        // 复活次数
        private int mReliveCount;

        // 跳跃
        private AnimCurve mActorJumpAnimCurve;

        /// <summary>
        /// Written by the stage tasks and by StartGame, EndGame, WinGame, ReliveGame and ResetGame;
        /// OnUpdate decides each frame from this value whether gameplay runs.
        /// </summary>
        public GameStageState StageState
        {
            get
            {
                return mStageState;
            }
            set
            {
                mStageState = value;
            }
        }


        public Actor Actor
        {
            get
            {
                return mActor;
            }
            set
            {
                mActor = value;
            }
        }

        /// <summary>
        /// Filled in Initialize from the MainUpdate object, so it is null if that object has no
        /// AnimCurve component.
        /// </summary>
        public AnimCurve ActorJumpAnimCurve
        {
            get
            {
                return mActorJumpAnimCurve;
            }
            set
            {
                mActorJumpAnimCurve = value;
            }
        }

        public GameModeState GameModeState
        {
            get
            {
                return mGameModeState;
            }
            set
            {
                mGameModeState = value;
            }
        }

        public GameSceneManager GameSceneManager
        {
            get
            {
                return mGameSceneMgr;
            }
        }

        public Camera MainCamera
        {
            get
            {
                return mMainCamera;
            }
        }

        public Knight.Framework.CameraController CameraController
        {
            get
            {
                return mCameraController;
            }
        }

        public bool IsWin
        {
            get { return mIsWin; }
        }

        /// <summary>
        /// Called first by the LoadAssets task, before the scene or player exist, so it touches
        /// only state, counters and the effect pool.
        /// </summary>
        public void Initialize()
        {
            // 游戏逻辑
            mStageState = GameStageState.LoadAssets;
            mGameModeState = GameModeState.Level;

            mActorJumpAnimCurve = MainUpdate.Instance.gameObject.GetComponent<AnimCurve>();
            mIsWin = false;
            // One revive per attempt: EndGame spends it on the first loss and ResetGame restores
            // it.
            mReliveCount = 1;

            List<GameObject> rEffects = new List<GameObject>(5);
            // All five diamond effects are taken before any is returned, so the pool is asked for
            // five objects at once, the same effect WinGame plays on a win.
            for (int i = 0; i < 5; i++)
            {
                GameObject rEffectGo = EffectPool.Instance.Alloc("Effect_Actor_1_diamond");
                rEffects.Add(rEffectGo);
            }

            for (int i = 0; i < rEffects.Count; i++)
            {
                EffectPool.Instance.Free("Effect_Actor_1_diamond", rEffects[i]);
            }
        }

        /// <summary>
        /// Precondition: CreatePlayer and CreateScene have run, since both fields are used without
        /// null checks.
        /// </summary>
        protected override void OnDestroy()
        {
            mActor.Destroy();
            mGameSceneMgr.Destroy();
        }

        protected override void OnUpdate(float fDeltaTime)
        {
            //摄像机追踪地图加载
            if (mGameSceneMgr != null)
            {
                // Sits before the state check, so decoration visibility keeps following the view
                // in every stage state, not only while playing.
                mGameSceneMgr.SetDecActiveByViewDistance();
            }

            // LoadAssets, InitData and GameEnd all stop here, freezing the actor and the scene's
            // own update.
            if (StageState != GameStageState.GameStarting)
            {
                return;
            }

            // Unity's object truth test, which is false both for null and for a destroyed camera.
            if (!MainCamera)
            {
                return;
            }

            if (mActor != null)
            {
                mActor.Update();
            }

            if (mGameSceneMgr != null)
            {
                mGameSceneMgr.Update();
            }
        }

        /// <summary>
        /// Needs CreateScene to have set up the scene manager first.
        /// </summary>
        public GameObject CreateActorObject(string rActorName)
        {
            return mGameSceneMgr.CreateActor(rActorName);
        }

        /// <summary>
        /// Order matters: assets must finish loading before the background and stages are built.
        /// The stages come from the saved CurStageID, which WinGame increments after each win.
        /// </summary>
        public async Task CreateScene()
        {
            mMainCamera = Camera.main;
            mGameSceneMgr = new GameSceneManager();
            await mGameSceneMgr.LoadSceneAssets();
            mGameSceneMgr.CreateSceneBackground();
            mGameSceneMgr.CreateScenes(Account.Instance.GameLevel.Value.CurStageID);
            mGameSceneMgr.SetDecActiveByViewDistance();
        }

        /// <summary>
        /// Reads the start position from the scene manager, so CreateScene must have completed.
        /// </summary>
        public void CreatePlayer()
        {
            mActor = new Actor();
            mActor.Initialize(mGameSceneMgr.StartPos);
        }

        /// <summary>
        /// The controller is disabled so it stops moving the camera, leaving the tween in control.
        /// The tween then slides the camera to x = -5 over 0.6 seconds, keeping the y and z it had
        /// when called. CameraRevert hands control back.
        /// </summary>
        public void CameraRightMoveAnim()
        {
            mCameraController.enabled = false;
            mCameraController.IsDirectFollow = false;
            Transform rCameraTrans = mCameraController.transform;

            DOTween.To(() =>
            {
                return rCameraTrans.position;
            }, (value) =>
            {
                rCameraTrans.position = value;
            }, new Vector3(-5.0f, rCameraTrans.position.y, rCameraTrans.position.z), 0.6f);
        }

        public void CameraRevert()
        {
            mCameraController.enabled = true;
        }

        /// <summary>
        /// Maps the actor's z, shifted back by 8, onto 0..1 between -9 and the total length;
        /// InverseLerp clamps the result. Example: length 91, z 58 gives (50 + 9) / (91 + 9) =
        /// 0.59.
        /// </summary>
        public float GetCurGameProgress()
        {
            if (mActor == null || mActor.PlayerObj == null)
            {
                return 0f;
            }

            if (mGameSceneMgr == null)
            {
                return 0f;
            }

            float fActorPosZ = mActor.PlayerObj.transform.position.z;
            float fTotalLength = mGameSceneMgr.GetTotalLength();
            float fProgress = Mathf.InverseLerp(-9f, fTotalLength, fActorPosZ - 8f);
            return fProgress;
        }

        /// <summary>
        /// Distance measured from z = -9 without clamping or the 8-unit shift used for progress; z
        /// 41 gives 50, and a point behind -9 gives a negative value.
        /// </summary>
        public float GetCurDistance()
        {
            if (mActor == null || mActor.PlayerObj == null)
            {
                return 0f;
            }

            if (mGameSceneMgr == null)
            {
                return 0f;
            }

            float fActorPosZ = mActor.PlayerObj.transform.position.z;
            float fCurDis = fActorPosZ - (-9f);

            return fCurDis;
        }

        /// <summary>
        /// Entering GameStarting lets the next OnUpdate drive the actor and scene. The camera
        /// leaves the direct, centered follow that ResetGame later restores.
        /// </summary>
        public void StartGame()
        {
            mStageState = GameStageState.GameStarting;
            mCameraController.IsDirectFollow = false;
            mCameraController.IsCenter = false;
            mActor.SetPlayerSpeed();
            mGameSceneMgr.StartGame();
        }

        public void EndGame(bool bIsWin)
        {
            // GameEnd halts OnUpdate's gameplay before the result is handled; ResetEffect hides
            // the actor's effects so only the end effect shows.
            mStageState = GameStageState.GameEnd;
            mIsWin = bIsWin;
            ResetEffect();

            if (!mIsWin)
            {
                // The relive event carries true only while a revive remains. The count is spent
                // here, so a second loss sends false.
                if (mReliveCount > 0)
                {
                    EventManager.Instance.Distribute(GameEvent.kEventGameRelive, true);
                    mReliveCount--;
                }
                else
                {
                    EventManager.Instance.Distribute(GameEvent.kEventGameRelive, false);
                    mReliveCount = 0;
                }
                // The death effect is placed at the player object of World's current mode and
                // returned to the pool after 0.8 seconds.
                PlayEffect("Effect_Actor_1_dead", World.Instance.GameMode.Actor.PlayerObj.transform.position,0.8f);
            }
            else
            {
                // Run as a coroutine so the win screen can stay for two seconds before the level
                // resets.
                CoroutineManager.Instance.Start(WinGame());
            }

            if (Account.Instance.GameActor.Value.IsShake)
            {
                ShakeManager.Instance.ShakeSeveralTimes();
            }
            // Actor settings are saved after every game end, win or loss.
            Account.Instance.GameActor.Save();
        }

        /// <summary>
        /// Adds one to the saved stage ID and saves it before any wait, so a stage 3 win stores 4
        /// even if the coroutine is cut short. After two seconds it hides effects, returns the
        /// camera to its controller and resets the level.
        /// </summary>
        IEnumerator WinGame()
        {
            mStageState = GameStageState.GameEnd;
            Account.Instance.GameLevel.Value.CurStageID = Account.Instance.GameLevel.Value.CurStageID + 1;
            Account.Instance.GameLevel.Save();

            if (Account.Instance.GameActor.Value.IsShake)
            {
                ShakeManager.Instance.ShakeSeveralTimes();
            }

            PlayEffect("Effect_Actor_1_diamond", World.Instance.GameMode.Actor.PlayerObj.transform.position, 2f);
            EventManager.Instance.Distribute(GameEvent.kEventGameWin);
            yield return new WaitForSeconds(2f);
            ResetEffect();
            CameraRevert();
            ResetGame();
            yield return new WaitForSeconds(0.1f);
            mGameSceneMgr.SetDecActiveByViewDistance();
        }

        public void ReliveActor()
        {
            mActor.ReliveActor();
        }

        /// <summary>
        /// Puts the state back to GameStarting so OnUpdate resumes the actor and scene;
        /// mReliveCount is not changed, as EndGame already spent it.
        /// </summary>
        public void ReliveGame()
        {
            mStageState = GameStageState.GameStarting;
            mActor.ReliveStart();
        }

        /// <summary>
        /// Restores a fresh attempt: no result, one revive, centered direct camera follow, the
        /// actor at the scene start and a reset stage. kEventGameReset goes out last, once all of
        /// this is in place.
        /// </summary>
        public void ResetGame()
        {
            mIsWin = false;
            mReliveCount = 1;
            mCameraController.IsDirectFollow = true;
            mCameraController.IsCenter = true;
            // LoadAssets serves here as the idle state that holds gameplay until StartGame; the
            // stage tasks are not run again.
            mStageState = GameStageState.LoadAssets;
            mActor.Reset(mGameSceneMgr.StartPos);
            mGameSceneMgr.ResetStage();
            ResetEffect();
            EventManager.Instance.Distribute(GameEvent.kEventGameReset);
        }

        /// <summary>
        /// Hides each entry of the actor's effect list; the null check lets EndGame or WinGame call
        /// this before a player exists.
        /// </summary>
        public void ResetEffect()
        {
            if(mActor != null)
            foreach (Transform rChild in mActor.EffectList)
            {
                rChild.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Re-points the camera target and the bokeh focus at the actor's current PlayerObj;
        /// nothing changes when no camera controller exists.
        /// </summary>
        public void ActorModelUpdate()
        {
            if (mCameraController != null)
            {
                mCameraController.CameraSettings.Target = mActor.PlayerObj;
                if (mBokeh != null)
                {
                    mBokeh.pointOfFocus = mActor.PlayerObj.transform;
                }
            }
        }

        /// <summary>
        /// Returns at once; the coroutine gives the effect back to the pool after rDurTime seconds.
        /// </summary>
        public void PlayEffect(string rEffectName, Vector3 rPos, float rDurTime,float fScale = 1.0f)
        {
            CoroutineManager.Instance.Start(PlayEffectAsync(rEffectName,rPos, rDurTime, fScale));
        }

        protected IEnumerator PlayEffectAsync(string rEffectName, Vector3 rPos, float rDurTime, float fScale)
        {
            GameObject rEffectGo = EffectPool.Instance.Alloc(rEffectName);
            rEffectGo.transform.position = rPos;
            rEffectGo.transform.localScale = Vector3.one * fScale;
            // GetComponents reads only particle systems on the effect's root object, not on its
            // children.
            ParticleSystem[] rParticles = rEffectGo.GetComponents<ParticleSystem>();
            if (rParticles.Length != 0)
            {
                foreach (ParticleSystem rParticle in rParticles)
                {
                    // Rewinding to 0 makes a reused pooled effect start from its beginning rather
                    // than where it last stopped.
                    rParticle.time = 0f;
                    rParticle.Play();
                }
            }
            yield return new WaitForSeconds(rDurTime);
            if (rParticles.Length != 0)
            {
                foreach (ParticleSystem rParticle in rParticles)
                {
                    rParticle.Pause();
                    rParticle.Stop();
                    rParticle.time = 0f;
                }
            }

            // Freed under the same name used to allocate it.
            EffectPool.Instance.Free(rEffectName, rEffectGo);
        }

        /// <summary>
        /// Example: velocity 3.5 gives level 2, so entries 0, 1 and 2 are shown and any later ones
        /// hidden.
        /// </summary>
        public void VelocityChangeEffect(float rVelocity, List<Transform> rEffects)
        {
            int nCurLevel = GetCurVelocityLevel(rVelocity);
            WhichToShow(nCurLevel, rEffects);
        }

        /// <summary>
        /// Bands are [0,2) → 0, [2,3) → 1, [3,4) → 2 and [4,5) → 3. Speeds of 5 and above fall
        /// through to 4, as do negative speeds and NaN.
        /// </summary>
        protected int GetCurVelocityLevel(float rVelocity)
        {
            if (rVelocity >= 0f &&
                rVelocity < 2f)
            {
                return 0;
            }
            else if (rVelocity >= 2f &&
                rVelocity < 3f)
            {
                return 1;
            }
            else if (rVelocity >= 3f &&
                rVelocity < 4f)
            {
                return 2;
            }
            else if (rVelocity >= 4f &&
                rVelocity < 5f)
            {
                return 3;
            }
            else
            {
                return 4;
            }
        }

        /// <summary>
        /// Entry i is active when i &lt;= rLevel; a level at or beyond the last index shows all,
        /// and a negative level hides all.
        /// </summary>
        protected void WhichToShow(int rLevel, List<Transform> rEffects)
        {
            if (rEffects.Count != 0)
            {
                for (int i = 0; i < rEffects.Count; i++)
                {
                    if (i <= rLevel)
                    {
                        rEffects[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        rEffects[i].gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Registers the loading task first and the data task second, each under the stage state it
        /// sets.
        /// </summary>
        protected override void OnBuildStages()
        {
            AddGameStage(GameStageState.LoadAssets, new StageTask_LoadAssets(this));
            AddGameStage(GameStageState.InitData, new StageTask_InitData(this));
        }

        /// <summary>
        /// Nested inside the game mode so it can assign the mode's private fields directly.
        /// </summary>
        public class StageTask_LoadAssets : StageTask
        {
            public GameMode_World GameMode = null;

            public StageTask_LoadAssets(GameMode_World rGameMode)
            {
                GameMode = rGameMode;
            }

            protected override bool OnInit()
            {
                name = "LoadAssets";
                GameMode.StageState = GameStageState.LoadAssets;
                return true;
            }

            /// <summary>
            /// Each step needs the one before: the main panel must be open for FrameManager, the
            /// scene must exist for CreatePlayer's start position, and the player must exist before
            /// the camera target is set.
            /// </summary>
            protected async override Task OnRun_Async()
            {
                try
                {
                    GameMode.Initialize();
                    GameMode.mMainPanelView = await ViewManager.Instance.OpenAsync("KNMainPanel", View.State.Fixing);
                    await FrameManager.Instance.Initialize(GameMode.mMainPanelView);
                    await GameMode.CreateScene();
                    GameMode.CreatePlayer();

                    GameMode.mCameraController = GameMode.MainCamera.gameObject.ReceiveComponent<Knight.Framework.CameraController>();
                    // Angles, distance and offset are applied only when a player exists; IsCenter
                    // is set either way.
                    if (GameMode.mActor != null)
                    {
                        GameMode.mCameraController.CameraSettings.Target = GameMode.mActor.PlayerObj;
                        GameMode.mCameraController.CameraSettings.AngleX = 0;
                        GameMode.mCameraController.CameraSettings.AngleY = 26;
                        GameMode.mCameraController.CameraSettings.Distance = 11.55f;
                        GameMode.mCameraController.CameraSettings.OffsetY = 0.41f;
                    }
                    GameMode.mCameraController.IsCenter = true;

                    // The Bokeh component is looked up on the scene background object; without
                    // one, no focus is set.
                    GameMode.mBokeh = GameMode.mGameSceneMgr.SceneBackgroundGo.GetComponent<Kino.Bokeh>();
                    if (GameMode.mBokeh != null)
                    {
                        GameMode.mBokeh.pointOfFocus = World.Instance.GameMode.Actor.PlayerObj.transform;
                    }
                }
                catch (Exception e)
                {
                    // Logs through Unity, then rethrows so the stage run still sees the failure.
                    Debug.LogException(e);
                    throw;
                }
            }
        }

        public class StageTask_InitData : StageTask
        {

            public GameMode_World GameMode = null;

            public StageTask_InitData(GameMode_World rGameMode)
            {
                GameMode = rGameMode;
            }

            protected override bool OnInit()
            {
                name = "InitData";
                GameMode.StageState = GameStageState.InitData;
                return true;
            }

            /// <summary>
            /// The last registered task: once loading has finished it hides the loading screen,
            /// revealing the built level.
            /// </summary>
            protected async override Task OnRun_Async()
            {
                await base.OnRun_Async();
                GameLoading.Instance.Hide();
                GameMode.StageState = GameStageState.InitData;
                Debug.Log("GameStage -- Init data complete.");
            }
        }
    }
}
