/*
 * Runs a six-slice prize wheel. OnShow, also called from OnInitialize, refreshes the daily spin
 * counts, splits the wheel into 60-degree regions and loads six prize rows; the share and video
 * buttons spend a spin and call DoLottery. DoLottery draws a prize by weight, turns it into a stop
 * angle and starts the spin, and OnUpdate animates RealRotateAngle along the shared curve for a
 * fixed time. When time runs out, OnUpdate opens the award popup, credits the prize through
 * SaveAwardToBag and keeps the resting angle as the next spin's start. mIsClickedBtnLottery is the
 * shared gate: while it is true, every button handler returns early and OnUpdate keeps animating.
 */
using Knight.Core;
using Knight.Framework;
using System.Collections.Generic;
using Game.Core;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Game
{
    public class TurnTableController : Core.ViewController
    {
        [GameBinding("TurnTable")]
        public TurnTableViewModel TurnTable;

        private List<RofTurntableRow> mCurTurtableItems;

        private bool mIsClickedBtnLottery;

        /// <summary>
        /// Local copies of the actor's remaining spins, re-read from the account before each use;
        /// they drive the gray state of the buttons.
        /// </summary>
        private int mFreeLotteryCount;

        private int mVideoLotteryCount;

        private int mShareLotteryCount;

        /// <summary>
        /// Index into mAwardList of the prize drawn by the current spin; OnShow sets it to -1.
        /// </summary>
        private int mCurAwardIndex;

        private int mRotateCount;

        private int mRegionCount;

        private float mRotateAngleZ;

        private float mTotalRotateTime;

        /// <summary>
        /// Absolute target z angle of the current spin; it is negative because the wheel turns
        /// toward negative z.
        /// </summary>
        private float mTotalRotateAngleZ;

        private float mCurRotateTime;

        /// <summary>
        /// Width of one region in degrees: 360 / 6 = 60.
        /// </summary>
        private float mPerRegionAngleZ;

        private float mRandomAngleZ;

        private List<Vector2> mRegionList;

        private List<AwardItems> mAwardList;

        /// <summary>
        /// Weights copied from mAwardList in the same order, so an index drawn from this list also
        /// indexes mAwardList.
        /// </summary>
        private List<int> mProbalityList;

        /// <summary>
        /// Start angle of the next spin: the previous stop angle reduced to within one turn.
        /// </summary>
        private float mLastAngleZ;

        private bool mIsNotifyAdsOpen;

        [DataBinding]
        protected void OnBtnClose_Clicked(EventArg rEventArg)
        {
            if (mIsClickedBtnLottery) { return; }
            TSingleton<FrameManager>.Instance.Close(GUID, true);
            TSingleton<World>.Instance.GameMode.CameraRevert();
        }

        [DataBinding]
        protected void OnBtnVedioLottery_Clicked(EventArg rEventArg)
        {
            if (mIsClickedBtnLottery) { return; }

            // A new calendar day refills all three counts from Constant; the date is stamped only
            // when a spin starts in DoLottery.
            if (CheckCurDateIsOverOneDay())
            {
                TSingleton<Account>.Instance.GameActor.Value.FreeLotteryCount = Constant.GetLotteryCountFree();
                TSingleton<Account>.Instance.GameActor.Value.VideoLotteryCount = Constant.GetLotteryCountByVideo();
                TSingleton<Account>.Instance.GameActor.Value.ShareLotteryCount = Constant.GetLotteryCountByShare();
            }

            mFreeLotteryCount = 0;
            mShareLotteryCount = TSingleton<Account>.Instance.GameActor.Value.ShareLotteryCount;
            mVideoLotteryCount = TSingleton<Account>.Instance.GameActor.Value.VideoLotteryCount;

            if (mVideoLotteryCount <= 0)
            {
                return;
            }

            if (mFreeLotteryCount > 0)
            {
                TSingleton<Account>.Instance.GameActor.Value.FreeLotteryCount -= 1;
                mFreeLotteryCount--;
                DoLottery();
            }
            else

                {
                    // The video spin is spent only inside the callback and only when the ad
                    // reports a successful view, so a failed or skipped ad costs nothing and
                    // starts no spin.
                    TSingleton<AdsManager>.Instance.PlayVideoAd((bool bIsSuccessfulView) =>
                    {
                        Debug.LogError("xxxx");
                        if (bIsSuccessfulView)
                        {
                            TSingleton<Account>.Instance.GameActor.Value.VideoLotteryCount -= 1;
                            mVideoLotteryCount--;

                            TSingleton<Account>.Instance.GameActor.Value.WatchAdsCount++;

                            DoLottery();
                        }
                    });
                }
            }

        [DataBinding]
        protected void OnBtnShareLottery_Clicked(EventArg rEventArg)
        {
            if (mIsClickedBtnLottery) { return; }

            if (CheckCurDateIsOverOneDay())
            {
                TSingleton<Account>.Instance.GameActor.Value.FreeLotteryCount = Constant.GetLotteryCountFree();
                TSingleton<Account>.Instance.GameActor.Value.VideoLotteryCount = Constant.GetLotteryCountByVideo();
                TSingleton<Account>.Instance.GameActor.Value.ShareLotteryCount = Constant.GetLotteryCountByShare();
            }

            mFreeLotteryCount = 0;
            mShareLotteryCount = TSingleton<Account>.Instance.GameActor.Value.ShareLotteryCount;
            mVideoLotteryCount = TSingleton<Account>.Instance.GameActor.Value.VideoLotteryCount;
            if (mShareLotteryCount <= 0)
            {
                return;
            }

            // Unlike the video path, the share spin is spent at once and the wheel starts without
            // waiting on any callback.
            TSingleton<Account>.Instance.GameActor.Value.ShareLotteryCount -= 1;
            mShareLotteryCount--;
            DoLottery();
        }

        protected override async System.Threading.Tasks.Task OnInitialize()
        {
            await base.OnInitialize();
            // The first showing is set up here, after the base initialization has completed.
            OnShow();
        }

        protected override void OnShow()
        {
            // Each showing puts the wheel back at zero, makes zero the next spin's start, and
            // clears the drawn index.
            TurnTable.RealRotateAngle = Vector3.zero;

            mIsClickedBtnLottery = false;
            TurnTable.Title = TSingleton<LocalizationManager>.Instance.GetMultiLanguage(7003);
            TurnTable.Tip = TSingleton<LocalizationManager>.Instance.GetMultiLanguage(7004);

            mLastAngleZ = 0;
            mCurAwardIndex = -1;

            if (CheckCurDateIsOverOneDay())
            {
                TSingleton<Account>.Instance.GameActor.Value.FreeLotteryCount = Constant.GetLotteryCountFree();
                TSingleton<Account>.Instance.GameActor.Value.VideoLotteryCount = Constant.GetLotteryCountByVideo();
                TSingleton<Account>.Instance.GameActor.Value.ShareLotteryCount = Constant.GetLotteryCountByShare();
                // This reset also stamps LotteryDateTime with the current time, so later checks on
                // the same day return false.
                TSingleton<Account>.Instance.GameActor.Value.LotteryDateTime = DateTime.Now.Ticks;
            }
            int lotteryCountByVideo = Constant.GetLotteryCountByVideo();
            int curVideoLotteryCount = TSingleton<Account>.Instance.GameActor.Value.VideoLotteryCount;
            // Shows the remaining video spins against the daily allowance from Constant, formatted
            // with text 7010.
            TurnTable.SpinTip = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage(7010),
               curVideoLotteryCount, lotteryCountByVideo);

            mFreeLotteryCount = 0;
            mShareLotteryCount = TSingleton<Account>.Instance.GameActor.Value.ShareLotteryCount;
            mVideoLotteryCount = TSingleton<Account>.Instance.GameActor.Value.VideoLotteryCount;

            TurnTable.LotteryName = (mFreeLotteryCount == 0 ? TSingleton<LocalizationManager>.Instance.GetMultiLanguage(7006)
                                    : TSingleton<LocalizationManager>.Instance.GetMultiLanguage(7008));

            // A button turns gray only when its remaining count is exactly 0.
            TurnTable.IsShareLoterryBtnGray = mShareLotteryCount == 0;
            TurnTable.IsVedioLoterryBtnGray = mVideoLotteryCount == 0;

            // Spin parameters: 5 full turns over 2.8 seconds, on a wheel of 6 regions.
            mRotateCount = 5;
            mTotalRotateTime = 2.8f;
            mCurRotateTime = 0;

            mRotateAngleZ = 0;
            mTotalRotateAngleZ = 0;
            mRegionCount = 6;
            mRegionList = new List<Vector2>();
            mAwardList = new List<AwardItems>();
            mProbalityList = new List<int>();
            mPerRegionAngleZ = 360f / mRegionCount;
            for (int i = 0; i < mRegionCount; i++)
            {

                // Region i covers 60i to 60(i+1) degrees; for example, i = 2 gives (120, 180).
                Vector2 rRegion = new Vector2(mPerRegionAngleZ * i, mPerRegionAngleZ * (i + 1));
                mRegionList.Add(rRegion);
            }

            // Must run after mRegionCount is set and mAwardList is recreated, because it reads
            // rows 0 to mRegionCount-1 and appends to that list.
            InitAwardList();

            for (int i = 0; i < mAwardList.Count; i++)
            {
                mProbalityList.Add(mAwardList[i].AwardProbality);
            }


        }

        protected override void OnUpdate()
        {
            if (!mIsClickedBtnLottery) { return; }

            // Mathf.InverseLerp clamps its result to 0..1, so t stays at 1 once 2.8 seconds have
            // passed.
            mCurRotateTime += Time.deltaTime;

            float t = Mathf.InverseLerp(0, mTotalRotateTime, mCurRotateTime);
            // The curve must end at 1. The spin finishes once the whole rotate time has passed.
            t = TurTableData.Instance.AnimAccleCurve.Curve.Evaluate(t);

            // The target is absolute, so the stop angle depends only on the drawn prize, and
            // mLastAngleZ sets only where the motion begins; for example, going from -300 to -1810
            // turns the wheel 1510 degrees.
            mRotateAngleZ = Mathf.Lerp(mLastAngleZ, mTotalRotateAngleZ, t);
            TurnTable.RealRotateAngle = new Vector3(0, 0, mRotateAngleZ);
            // Runs once per spin, because clearing mIsClickedBtnLottery below keeps later frames
            // from getting past the first check.
            if (mCurRotateTime >= mTotalRotateTime)
            {
                TSingleton<ViewManager>.Instance.Open("KNAwardMassageBox", View.State.Popup, (View rView) =>
                {
                    // The popup callback sends the drawn row's full award array as the payload of
                    // the open-awards event.
                    TSingleton<EventManager>.Instance.Distribute(GameEvent.kEventOpenAwardsBox, mAwardList[mCurAwardIndex].Awards);
                });

                // The prize is credited at once, without waiting for the popup to appear.
                SaveAwardToBag(mCurAwardIndex);

                mIsClickedBtnLottery = false;

                // C# % keeps the sign of its left side, so a stop at -2100 gives -2100 % 360 =
                // -300.
                mLastAngleZ = TurnTable.RealRotateAngle.z % 360;
            }
        }

        private void InitAwardList()
        {
            mCurTurtableItems = new List<RofTurntableRow>();
            // Rows are read by position 0 to mRegionCount-1, not by their ID.
            RofTable<RofTurntableRow> rofTurntableTable = TSingleton<RofManager>.Instance.RofTurntableTable;
            CurShowAward rCurShowAward = new CurShowAward();
            for (int i = 0; i < mRegionCount; i++)
            {
                RofTurntableRow recordItem = rofTurntableTable.GetDataByRow(i);
                // A row's AwardConfigItem field is JSON text, parsed into an array of
                // AwardConfigItem entries.
                Knight.Core.WindJson.JsonNode configNode = Knight.Core.WindJson.JsonParser.Parse(recordItem.AwardConfigItem);
                var awardItems = configNode.ToArray<AwardConfigItem>();

                mAwardList.Add(new AwardItems() { AwardID = recordItem.ID, AwardProbality = recordItem.Probality, Awards = awardItems });

                // Every entry of the row overwrites the same rCurShowAward and the same slot, so
                // the slot ends up showing the row's last entry; SaveAwardToBag grants Awards[0].
                for (int j = 0; j < mAwardList[i].Awards.Length; j++)
                {
                    AwardConfigItem curKnAwardItem = mAwardList[i].Awards[j];

                    // Award ID 1 is treated as diamonds: its name is text 7002 formatted with the
                    // count, and its icon is fixed. Any other ID is looked up in the item table.
                    if (curKnAwardItem.ID == 1)
                    {
                        rCurShowAward.CurAwardName = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage(7002), curKnAwardItem.Count);
                        rCurShowAward.CurAwardImg = "icon_diamond";
                    }
                    else
                    {
                        RofItemRow rCurAwardItem = TSingleton<RofManager>.Instance.RofItemTable.GetDataByID(curKnAwardItem.ID);
                        rCurShowAward.CurAwardName = rCurAwardItem.Name;
                        rCurShowAward.CurAwardImg = rCurAwardItem.IconName;
                    }
                    if (rCurShowAward == null)
                    {
                        Debug.LogError("未找到奖励");
                        break;
                    }

                    // Row i fills slot 5 - i, so slot k shows row 5 - k; RandomAwardByProb uses
                    // the same reversal, which makes slot k and region k belong to the same row.
                    switch (i)
                    {
                        case 5:
                            TurnTable.AwardName0 = rCurShowAward.CurAwardName;
                            TurnTable.AwardImg0 = rCurShowAward.CurAwardImg;
                            break;
                        case 4:
                            TurnTable.AwardName1 = rCurShowAward.CurAwardName;
                            TurnTable.AwardImg1 = rCurShowAward.CurAwardImg;
                            break;
                        case 3:
                            TurnTable.AwardName2 = rCurShowAward.CurAwardName;
                            TurnTable.AwardImg2 = rCurShowAward.CurAwardImg;
                            break;
                        case 2:
                            TurnTable.AwardName3 = rCurShowAward.CurAwardName;
                            TurnTable.AwardImg3 = rCurShowAward.CurAwardImg;
                            break;
                        case 1:
                            TurnTable.AwardName4 = rCurShowAward.CurAwardName;
                            TurnTable.AwardImg4 = rCurShowAward.CurAwardImg;
                            break;
                        case 0:
                            TurnTable.AwardName5 = rCurShowAward.CurAwardName;
                            TurnTable.AwardImg5 = rCurShowAward.CurAwardImg;
                            break;
                    }
                }
            }
        }

        private int CountProbality(IList<int> aProbalityList)
        {
            // 奖励概率区间[0,选取权重总和)，获取随机数落到哪个奖励的区间内
            int rAwardId = -1;
            // Example: weights [10, 20, 30] give a total of 60. r = 25 skips row 0 (10 > 25 is
            // false) and picks row 1 (30 > 25).
            int rTotalWeight = 0;
            for (int i = 0; i < aProbalityList.Count; i++)
            {
                rTotalWeight += aProbalityList[i];
            }
            // Integer Random.Range excludes its upper bound, so r < total. A row with weight 0 can
            // never be chosen, because the running sum does not grow at that row. A total of 0
            // gives r = 0 and a result of -1.
            int rRandomVal = UnityEngine.Random.Range(0, rTotalWeight);
            // An empty list throws here, at index 0.
            int rSumWeight = aProbalityList[0];
            if (rSumWeight > rRandomVal)
            {
                return 0;
            }
            for (int i = 1; i < aProbalityList.Count; i++)
            {
                rSumWeight += aProbalityList[i];
                if (rSumWeight > rRandomVal)
                {
                    rAwardId = i;
                    break;
                }
            }

            return rAwardId;
        }

        private float RandomAwardByProb()
        {
            int rAwardId = CountProbality(mProbalityList);
            if (rAwardId == -1)
            {
                Debug.LogError("不存在奖励范围：" + rAwardId);
                return -1;
            }
            // OnUpdate and SaveAwardToBag later index mAwardList with this value.
            mCurAwardIndex = rAwardId;
            // offset 30 moves each region back by half of its 60 degrees, which centers the band
            // on 60 times the region number. moveOffset 20 trims 20 degrees from both ends,
            // leaving a 20-degree band; for example, award 2 uses region 3 and gives
            // Random.Range(170, 190).
            int offset = 30;
            int moveOffset = 20;
            // Award k uses region 5 - k, which matches the slot order InitAwardList set up; for
            // example, award 5 uses region 0, the band from -10 to 10.
            switch (rAwardId)
            {
                case 5:
                    return UnityEngine.Random.Range(mRegionList[0].x - offset + moveOffset, mRegionList[0].y - offset - moveOffset);
                case 4:
                    return UnityEngine.Random.Range(mRegionList[1].x - offset + moveOffset, mRegionList[1].y - offset - moveOffset);
                case 3:
                    return UnityEngine.Random.Range(mRegionList[2].x - offset + moveOffset, mRegionList[2].y - offset - moveOffset);
                case 2:
                    return UnityEngine.Random.Range(mRegionList[3].x - offset + moveOffset, mRegionList[3].y - offset - moveOffset);
                case 1:
                    return UnityEngine.Random.Range(mRegionList[4].x - offset + moveOffset, mRegionList[4].y - offset - moveOffset);
                case 0:
                    return UnityEngine.Random.Range(mRegionList[5].x - offset + moveOffset, mRegionList[5].y - offset - moveOffset);
                default:
                    return -1;
            }
        }

        private void DoLottery()
        {
            // Setting the gate first blocks the buttons and lets OnUpdate animate from the next
            // frame.
            mIsClickedBtnLottery = true;
            mCurRotateTime = 0;

            // Snaps the view to the previous resting angle, where the new spin begins.
            TurnTable.RealRotateAngle = new UnityEngine.Vector3(0, 0, mLastAngleZ);
            mRandomAngleZ = RandomAwardByProb();
            // Five full turns plus the stop angle, negated; for example, a stop angle of 180 gives
            // -1800 - 180 = -1980.
            mTotalRotateAngleZ = -(mRotateCount * 360) - mRandomAngleZ;

            // Stamping and saving the time marks today as the last spin day, so
            // CheckCurDateIsOverOneDay returns false until the date changes.
            TSingleton<Account>.Instance.GameActor.Value.LotteryDateTime = System.DateTime.Now.Ticks;
            TSingleton<Account>.Instance.GameActor.Save();

            TurnTable.LotteryName =
               (mFreeLotteryCount == 0 ? TSingleton<LocalizationManager>.Instance.GetMultiLanguage(7006)
                       : TSingleton<LocalizationManager>.Instance.GetMultiLanguage(7008));

            // Refreshes the buttons and the tip with the counts the handler has just decremented.
            TurnTable.IsShareLoterryBtnGray = mShareLotteryCount == 0;
            TurnTable.IsVedioLoterryBtnGray = mVideoLotteryCount == 0;

            int lotteryCountByVideo = Constant.GetLotteryCountByVideo();
            int curVideoLotteryCount = TSingleton<Account>.Instance.GameActor.Value.VideoLotteryCount;
            TurnTable.SpinTip = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage(7010),
               curVideoLotteryCount, lotteryCountByVideo);
        }

        private void SaveAwardToBag(int aIndex)
        {
            // Only Awards[0] of the drawn row is granted.
            if (mAwardList[aIndex].Awards[0].ID == 1)
            {
                TSingleton<Account>.Instance.GameActor.Value.DiamondCount += mAwardList[aIndex].Awards[0].Count;
                TSingleton<Account>.Instance.GameActor.Save();
                // The coin update event is sent only for diamond prizes. Item prizes save the bag
                // instead.
                TSingleton<EventManager>.Instance.Distribute(GameEvent.kEventUpdateCoin);
                // Returning here skips the bag save below; only the actor is saved for diamonds.
                return;
            }
            else
            {
                // A missing item list is created with this prize as its first entry.
                if (TSingleton<Account>.Instance.GameBag.Value.Items == null)
                {
                    TSingleton<Account>.Instance.GameBag.Value.Items = new List<BagItem>();
                    TSingleton<Account>.Instance.GameBag.Value.Items.Add(new BagItem() { ItemID = mAwardList[aIndex].Awards[0].ID, Count = 1 });
                }
                else
                {
                    bool flag = false;
                    // An existing entry for the same item gains 1; otherwise a new entry with
                    // count 1 is appended. The award's Count is not used for items.
                    for (int i = 0; i < TSingleton<Account>.Instance.GameBag.Value.Items.Count; i++)
                    {
                        if (TSingleton<Account>.Instance.GameBag.Value.Items[i].ItemID == mAwardList[aIndex].Awards[0].ID)
                        {
                            TSingleton<Account>.Instance.GameBag.Value.Items[i].Count++;
                            flag = true;
                            break;
                        }
                    }

                    if (!flag)
                    {
                        TSingleton<Account>.Instance.GameBag.Value.Items.Add(new BagItem() { ItemID = mAwardList[aIndex].Awards[0].ID, Count = 1 });
                    }
                }
            }

            TSingleton<Account>.Instance.GameBag.Save();
        }

        private bool CheckCurDateIsOverOneDay()
        {
            // LotteryDateTime holds DateTime ticks; a value of 0 gives DateTime.MinValue, which
            // counts as a new day.
            DateTime preDate = new DateTime(TSingleton<Account>.Instance.GameActor.Value.LotteryDateTime);
            // Only the calendar dates are compared, so a spin at 23:59 and a check at 00:01 are
            // one day apart. A clock set back gives a negative count and no reset.
            int count = (DateTime.Now.Date - preDate.Date).Days;
            return count >= 1;
        }
    }
}
