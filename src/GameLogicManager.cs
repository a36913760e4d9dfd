/*
 * Drives game startup and the per-frame loop. Initialize sets up views, sound and the effect pool,
 * then awaits StartAsync. StartAsync brings up ads, loads the configuration, atlas and effect
 * bundles, sets localization, loads account data, counts the launch and initializes the world.
 * Update then ticks views, the world with the frame's delta time, and ads.
 */
using Knight.Core;
using System;
using Knight.Framework;
using Game.Core;
using Game.Net;
using UnityEngine;
using System.Threading.Tasks;
using Knight.Framework.Sound;
using UnityEngine.UI;

namespace Game
{
    public class GameLogicManager : Knight.Framework.Game.IGameLogicManager
    {
        public GameLogicManager()
        {
        }

        public async Task Initialize()
        {
            TSingleton<ViewManager>.Instance.Initialize();
            SoundManager.Instance.Initialize();

            TSingleton<EffectPool>.Instance.Initialize();

            await StartAsync();

            Debug.Log("End hotfix init...");
        }

        public void Update()
        {
            TSingleton<ViewManager>.Instance.Update();

            TSingleton<World>.Instance.Update(Time.deltaTime);

            //广告轮询
            TSingleton<AdsManager>.Instance.Update();
        }


        async Task StartAsync()
        {
            // 初始化广告模块
            try
            {
                // A failure in ad setup is logged and swallowed so the rest of startup still runs.
                TSingleton<AdsManager>.Instance.Initialize();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }

            await TSingleton<RofManager>.Instance.Initialize("game/rofconfig.ab");

            await UIAtlasManager.Instance.Load_Async("game/ui/atlas_config.ab");
            await EffectAssetLoader.Instance.Load("game/effect.ab");

            // 初始化当前的本地化系统
            LocalizationManager.Instance.Initialize(new GameLocalization());

            // 所有玩家数据显示
            TSingleton<Account>.Instance.Initialize();

            // 开始加载过场加载个人场景
            GameLoading.Instance.StartLoading(1.0f, "Loading...");

            // Account.Initialize has just created GameActor. The launch count is raised by one and
            // saved on each start.
            if (TSingleton<Account>.Instance.GameActor != null)
            {
                TSingleton<Account>.Instance.GameActor.Value.LoadGameCount += 1;
                TSingleton<Account>.Instance.GameActor.Save();
            }

            await TSingleton<World>.Instance.Initialize();
        }
    }
}
