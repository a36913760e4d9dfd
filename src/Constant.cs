/*
 * Exposes tuning values read from RofManager's parameter table. Each accessor looks up one fixed
 * row ID and returns its Param1, doing a fresh lookup on every call. Reads must come after
 * RofManager has loaded its configuration. Integer values are returned as stored, speed and time
 * values are scaled down by 1000, and the three rate values are returned as floats with no
 * scaling.
 */
using Knight.Core;

namespace Game
{
	public class Constant
	{
		/// <summary>
		/// All members are static, so no instance is needed to read a value.
		/// </summary>
		public Constant()
		{
		}

        public static int SceneZInterval()
        {
			return TSingleton<RofManager>.Instance.RofParameterTable.GetDataByID(16).Param1;
		}

        public static int SceneHeightInterval()
        {
			return TSingleton<RofManager>.Instance.RofParameterTable.GetDataByID(17).Param1;
		}

        public static int TotalJumpDistance()
        {
			return TSingleton<RofManager>.Instance.RofParameterTable.GetDataByID(18).Param1;
		}

        public static int TotalJumpHeight()
        {
			return TSingleton<RofManager>.Instance.RofParameterTable.GetDataByID(19).Param1;
		}

		public static int EndlessClickedScored()
        {
			return TSingleton<RofManager>.Instance.RofParameterTable.GetDataByID(1).Param1;
		}

        /// <summary>
        /// 免费抽奖 次数
        /// </summary>
        /// <returns></returns>
        public static int GetLotteryCountFree()
        {
            return TSingleton<RofManager>.Instance.RofParameterTable.GetDataByID(2).Param1;
        }


        /// <summary>
        /// 视频获取 次数
        /// </summary>
        /// <returns></returns>
        public static int GetLotteryCountByVideo()
        {
            return TSingleton<RofManager>.Instance.RofParameterTable.GetDataByID(3).Param1;
        }


        /// <summary>
        /// 分享 次数
        /// </summary>
        /// <returns></returns>
        public static int GetLotteryCountByShare()
        {
            return TSingleton<RofManager>.Instance.RofParameterTable.GetDataByID(4).Param1;
        }

		public static int GetReliveInvincibleStatusTime()
        {
			return TSingleton<RofManager>.Instance.RofParameterTable.GetDataByID(5).Param1;
		}

        public static int LevelPerSecScored()
        {
			return TSingleton<RofManager>.Instance.RofParameterTable.GetDataByID(6).Param1;
		}

        public static int PerLevelEndScoredFactor()
        {
			// Only this accessor checks for a missing row and returns 1 when row 7 is absent. The
			// others read Param1 from whatever GetDataByID returns.
			var rRofTable = TSingleton<RofManager>.Instance.RofParameterTable.GetDataByID(7);
            if (rRofTable == null)
            {
				return 1;
            }
			return rRofTable.Param1;
		}

        public static float EndlessScoredSpeedUp()
        {
			int nSpeedUp = TSingleton<RofManager>.Instance.RofParameterTable.GetDataByID(8).Param1;
			// The float divisor avoids integer division: a stored 1500 gives 1.5 and a stored 250
			// gives 0.25.
			return nSpeedUp / 1000.0f;
		}

		public static float EndlessScoredMaxSpeed()
		{
            int nSpeedUp = TSingleton<RofManager>.Instance.RofParameterTable.GetDataByID(9).Param1;
			return nSpeedUp / 1000.0f;
		}

		public static float EndlessSpeedUpTime()
		{
            int nSpeedUp = TSingleton<RofManager>.Instance.RofParameterTable.GetDataByID(10).Param1;
			return nSpeedUp / 1000.0f;
		}

		public static int DiamondMinRandomCount()
        {
            return TSingleton<RofManager>.Instance.RofParameterTable.GetDataByID(11).Param1;
        }

        public static int DiamondMaxRandomCount()
        {
            return TSingleton<RofManager>.Instance.RofParameterTable.GetDataByID(12).Param1;
        }

        /// <summary>
        /// The integer Param1 converts to float directly, so a stored 30 returns 30.0, not 0.03.
        /// </summary>
        public static float GameOverShowInsertRate()
        {
			return TSingleton<RofManager>.Instance.RofParameterTable.GetDataByID(13).Param1;
        }

		public static float ReturnNainShowInsertRate()
		{
			return TSingleton<RofManager>.Instance.RofParameterTable.GetDataByID(14).Param1;
		}

		public static float SkinReplaceShowInsetRate()
		{
			return TSingleton<RofManager>.Instance.RofParameterTable.GetDataByID(15).Param1;
		}
	}
}
