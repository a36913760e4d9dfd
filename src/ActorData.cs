/*
 * Plain data holder for one player's counters and settings, with no logic. Actor reads
 * ChosenSkinID and IsShake through Account.Instance.GameActor.Value and adds each collected
 * diamond to DiamondCount.
 */
namespace Game
{
    public class ActorData
    {
		// 最好关卡分数 - -废弃
		public int BestLevelScore { get; set; }

		// 最好无尽分数 - -废弃
		public int BestEndlessScore { get; set; }

		// 钻石数据
		public int DiamondCount { get; set; }

        // 免费抽奖次数
        public int FreeLotteryCount { get; set; }

        // 观看视频抽奖次数
        public int VideoLotteryCount { get; set; }

        // 分享抽奖次数
        public int ShareLotteryCount { get; set; }

        // 上次抽奖时间
        public long LotteryDateTime { get; set; }

        // 选中的皮肤ID
        public int ChosenSkinID { get; set; }

        // 设置中的震动选项
        public bool IsShake { get; set; }

		// 观看广告数量，做统计
		public int WatchAdsCount { set; get; }

		// 总复活数量，做统计
		public int ReliveCount { set; get; }

		// 启动游戏数量，做统计
		public int PlayGameCount { set; get; }

        // 玩游戏次数 - - 计算广告出现频率用
        public int LoadGameCount { set; get; }

        // 各个关卡总分
        public int LevelsScore { set; get; }

        // 查看过谷歌评分
        public bool IsShowGoogleRate { set; get; }
    }
}
