using UnityEngine;

namespace Game
{
    /// <summary>
    /// IDs for game events. Each value must stay unique, because handlers are matched by the
    /// integer alone.
    /// </summary>
    public class GameEvent
    {
        #region Model
        /// <summary>
        /// 打开随机宝箱
        /// </summary>
        public const int kEventOpenAwardsBox = 60001;
        #endregion

        #region view
        /// <summary>
        /// 提示信息
        /// </summary>
        public const int kEventMessageBoxTips = 50002;
        #endregion

        #region test
        /// <summary>
        /// 更新角色金币
        /// </summary>
        public const int kEventUpdateCoin = 31001;
        /// <summary>
        /// 角色复活
        /// </summary>
        public const int kEventGameRelive = 30001;

        /// <summary>
        /// 重置游戏
        /// </summary>
        public const int kEventGameReset = 30002;

        public const int kEventGameWin = 30003;
        #endregion
    }
}
