using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Marks a view model, or a member that a view binds: a bound value, or a button handler that a click calls
    /// by name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Method)]
    public class DataBindingAttribute : Attribute
    {
    }

    /// <summary>
    /// Event ids shared across views; the values are those of GameEvent.
    /// </summary>
    public enum EventID
    {
        BOTTOM_RESOURCES_UPDATE = GameEvent.kEventUpdateCoin,
        MESSAGE_BOX_TIPS = GameEvent.kEventMessageBoxTips,
        ASSERT_AWARD_NEW = GameEvent.kEventOpenAwardsBox
    }

    public enum GameEventDefine
    {
        GameOverEvent = GameEvent.kEventGameRelive,
        GameRestartEvent = GameEvent.kEventGameReset,
        GameWinEvent = GameEvent.kEventGameWin
    }

    public enum ViewEventDefine
    {
        OpenAwardBoxView = GameEvent.kEventOpenAwardsBox
    }

    /// <summary>
    /// Text ids of the language table.
    /// </summary>
    public enum LocalIndexEnum
    {
        LevelTitle = 3001,
        TotalCoin = 3002,
        UnLockBuy_Tips = 3003,
        UnLock_Progress_Tips = 3004,
        UnLock_Tips_1 = 3011,
        UnLock_Tips_2,
        UnLock_Tips_3,
        UnLock_Tips_4,
        UnLock_Tips_5,
        UnLock_Tips_6,
        UnLock_Tips_7,
        UnLock_Description_1 = 3021,
        UnLock_Description_2,
        UnLock_Description_3,
        UnLock_Description_4,
        UnLock_Description_5,
        UnLock_Description_6,
        UnLock_Description_7
    }

    /// <summary>
    /// How a skin is unlocked: the item table's ObtainType.
    /// </summary>
    public enum SkinUnLockEnum
    {
        CURRENT_LEVEL = 1,
        CURRENT_ENDLESS_LEVEL,
        CUMULATIVE_DIAMODN,
        WATCH_VEDIO,
        REVIVE_CNT,
        GAME_SUCCESS_CNT,
        LOAD_GAME_COUNT
    }

    /// <summary>
    /// One built segment of the stage, spanning SceneStartPos to SceneLastPos along z.
    /// </summary>
    public class PlayerScene
    {
        public GameObject ScenObj;
        public GameObject ScenDecObj;
        public float SceneStartPos;
        public float SceneLastPos;
    }

    public class ScenePrefab
    {
        public GameObject ScenePrefabObj;
        public float SenceLength;
        public int SceneTileCount;
    }

    /// <summary>
    /// On the background prefab: its children are the background's variants.
    /// </summary>
    public class GameSceneConfig : MonoBehaviour
    {
        public void SetScene(int nIndex)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(i == nIndex);
            }
        }
    }
}
