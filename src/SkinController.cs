/*
 * Builds and drives a skin selection screen. OnShow reloads the bag, resets the view model flags,
 * derives level labels from the current stage, and calls GetSkinItems. GetSkinItems builds one
 * SkinItem per item-table row of the current tab's type and marks each one locked or unlocked from
 * bag contents and unlock progress. Tapping an unlocked item makes it the chosen skin, saves its
 * ID and reskins the actor. Tapping a locked item opens an info box showing either a diamond
 * purchase offer or a progress readout. OnBtnBuyToUnlock acts on CurSkinItemIndex, so it depends
 * on an earlier OnBtnSelect having set that index.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Game.Core;
using Knight.Core;
using Knight.Framework;
using UnityEngine;
using Knight.Framework.Game;
using Baidu;

namespace Game
{
    public class SkinController : ViewController
    {
        [GameBinding("GameSkin")] 
        public SkinViewModel GameSkin;

        /// <summary>
        /// Index into GameSkin.SkinItems of the last tapped item. OnBtnSelect writes it and
        /// OnBtnBuyToUnlock reads it. OnShow does not reset it, so it keeps its old value after the
        /// list is rebuilt.
        /// </summary>
        public int CurSkinItemIndex = 0;
        /// <summary>
        /// Tab passed to GetSkinItems. It is reset to 0 on every OnShow, so the rows with table
        /// Type 1 are listed.
        /// </summary>
        private int mCurTabIndex = 0;
        private int mCurSkinItemIndex = 0;

        /// <summary>
        /// Runs OnShow once after base initialization, so the list is also filled on first display.
        /// </summary>
        protected override async Task OnInitialize()
        {
            await base.OnInitialize();
            this.OnShow();
        }

        protected override void OnShow()
        {
            // The bag is reloaded before GetSkinItems, so the ownership checks use the stored item
            // list.
            TSingleton<Account>.Instance.GameBag.Load();
            // View-wide flags are reset before rebuilding. GetSkinItems may set IsBuyBtnGray back
            // to true for a diamond skin the player cannot afford.
            GameSkin.IsMessageBoxActive = false;
            GameSkin.IsBuyToUnlock = false;
            GameSkin.IsBuyBtnGray = false;
            mCurTabIndex = 0;
            int curLevelID = TSingleton<Account>.Instance.GameLevel.Value.CurStageID;
            
            // Example: CurStageID 10023 gives 10023 % 10000 = 23, so CurLevel is "23", NextLevel
            // is "24", and 23 is the first format argument of the LevelTitle text.
            int levelID = curLevelID % 10000;
            GameSkin.CurLevel = levelID.ToString();
            GameSkin.NextLevel = (levelID + 1).ToString();
            GameSkin.CurLevelTitle = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage((ushort)LocalIndexEnum.LevelTitle), levelID);
            // A new list must exist before GetSkinItems, which clears it and then adds to it.
            GameSkin.SkinItems = new ObservableList<SkinItem>();
        
            GetSkinItems(mCurTabIndex);
            // The coin text is built from the current DiamondCount through the localized TotalCoin
            // format.
            GameSkin.TotalCoin = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage((ushort)LocalIndexEnum.TotalCoin), TSingleton<Account>.Instance.GameActor.Value.DiamondCount);
            GameSkin.SkinItems.Refresh();
        }

        [DataBinding]
        protected void OnBtnBg_Clicked(EventArg rEventArg)
        {
            GameSkin.IsMessageBoxActive = false;
        }

        [DataBinding]
        protected void OnBtnCancel_Clicked(EventArg rEventArg)
        {
            // Within this controller, the camera is reverted only on this close path.
            TSingleton<FrameManager>.Instance.Close(GUID, true);
            TSingleton<World>.Instance.GameMode.CameraRevert();
        }

        [DataBinding]
        protected void OnBtnBuyToUnlock_Clicked(EventArg rEventArg)
        {
            // The item comes from CurSkinItemIndex, set by the last OnBtnSelect. The price is read
            // from the item table, not from the SkinItem.
            var config = GameSkin.SkinItems[CurSkinItemIndex];
            RofItemRow rItemConfig = TSingleton<RofManager>.Instance.RofItemTable.GetDataByID(config.SkinID);
            // With too few diamonds the method returns and nothing changes, so the message box
            // stays open. Example: with 80 diamonds and a price of 100 it returns; with 120
            // diamonds, 20 are left after the deduction below.
            if (TSingleton<Account>.Instance.GameActor.Value.DiamondCount < rItemConfig.Price)
            {
                return;
            }
            GameSkin.IsBuyBtnGray = false;
            // The balance is deducted and saved before BOTTOM_RESOURCES_UPDATE is broadcast, so
            // anything reading DiamondCount on that event gets the new balance.
            TSingleton<Account>.Instance.GameActor.Value.DiamondCount -= rItemConfig.Price;
            TSingleton<Account>.Instance.GameActor.Save();
            TSingleton<EventManager>.Instance.Distribute((ushort) EventID.BOTTOM_RESOURCES_UPDATE);
            GameSkin.IsMessageBoxActive = false;
            // Adding the item to the bag is what keeps it unlocked on the next OnShow.
            // GetSkinItems unlocks diamond skins only through bag ownership, because their
            // CurFilledAmount stays 1.
            TSingleton<Account>.Instance.AddBagItem(rItemConfig.ID, 1);
            config.IsLocked = false;
            // The award popup receives ASSERT_AWARD_NEW with the bought item's ID and a count of 1
            // from the Open callback.
            TSingleton<ViewManager>.Instance.Open("KNAwardMassageBox", View.State.Popup, _ =>
            {
                TSingleton<EventManager>.Instance.Distribute((ushort)EventID.ASSERT_AWARD_NEW, new AwardConfigItem()
                {
                    ID = rItemConfig.ID,
                    Count = 1
                });
            });
            config.IsLocked = false;
            // A fill of 0 marks the bar complete, matching GetSkinItems, which treats 0 as
            // unlocked.
            config.CurFilledAmount = 0f;
            // The coin text now shows the reduced balance. The bought item is unlocked but not
            // chosen until it is tapped again.
            GameSkin.TotalCoin = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage((ushort)LocalIndexEnum.TotalCoin), TSingleton<Account>.Instance.GameActor.Value.DiamondCount);
            GameSkin.SkinItems.Refresh();
        }

        [DataBinding]
        protected void OnBtnSelect_Clicked(int nIndex, EventArg rEventArg)
        {
            Actor rActor = TSingleton<World>.Instance.GameMode.Actor;
            var config = GameSkin.SkinItems[nIndex];
            CurSkinItemIndex = nIndex;
            // Selection moves to the tapped item even when it is locked, so exactly one item is
            // marked selected.
            for (int i = 0; i < GameSkin.SkinItems.Count; i++)
            {
                GameSkin.SkinItems[i].IsSelected = (i == nIndex);
            }
            
            if (config.IsLocked == false)
            {
                // Only a change of choice updates the IsChosen flags and saves the ID. Tapping the
                // skin that is already chosen skips the save but still calls ReplaceSkin below.
                if (config.IsChosen == false)
                {
                    for (int i = 0; i < GameSkin.SkinItems.Count; i++)
                    {
                        GameSkin.SkinItems[i].IsChosen = (i == nIndex);
                    }
                    GameSkin.SkinItems.Refresh();
                    SaveChosenItemID(nIndex);
                }
                TSingleton<World>.Instance.GameMode.Actor.ReplaceSkin();
                
                // Random.Range with int bounds returns 0 to 99. If SkinReplaceShowInsetRate
                // returns 30, values 0 to 29 pass, about 30 draws in 100.
                int k = UnityEngine.Random.Range(0, 100);
                if (k < Constant.SkinReplaceShowInsetRate())
                {
                    TSingleton<AdsManager>.Instance.ShowInterstitialAd();
                }
            }
            else
            {
                // Locked item: open the info box. The unlock type decides whether it offers a
                // purchase or shows progress.
                GameSkin.IsMessageBoxActive = true;
                switch (config.ObtainType)
                {
                    // Diamond skins show the purchase offer with the table price. The buy button
                    // is handled by OnBtnBuyToUnlock.
                    case (int)SkinUnLockEnum.CUMULATIVE_DIAMODN:
                        GameSkin.IsBuyToUnlock = true;
                        RofItemRow rSkinConfig = TSingleton<RofManager>.Instance.RofItemTable.GetDataByID(config.SkinID);
                        GameSkin.BoxMessage = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage((ushort)LocalIndexEnum.UnLockBuy_Tips), rSkinConfig.Price);
                        break;
                    // Every other unlock type shows its prepared texts. CurSkinProgress turns the
                    // fill back into progress; for example, a fill of 0.6 gives 0.4.
                    default:
                        GameSkin.IsBuyToUnlock = false;
                        GameSkin.BoxMessage = config.SkinDetail;
                        GameSkin.CurSkinProgress = 1 - config.CurFilledAmount;
                        GameSkin.CurItemUnLockPro = config.ItemUnLockProgress;
                        break;
                }
            }
        }
        
        /// <summary>
        /// Rebuilds GameSkin.SkinItems from RofItemTable in row order, keeping only rows whose Type
        /// equals aType + 1, so tab 0 selects Type 1.
        /// </summary>
        private void GetSkinItems(int aType)
        {
            Bag rBag = TSingleton<Account>.Instance.GameBag.Value;
            // A missing item list is replaced by an empty one stored on the bag object, so the
            // ownership loop below can run.
            if (rBag.Items == null)
            {
                rBag.Items = new List<BagItem>();
            }
            GameSkin.SkinItems.Clear();
            var rSkinItemTable = TSingleton<RofManager>.Instance.RofItemTable;
            for (int m = 0; m < rSkinItemTable.RowNum; m++)
            {
                RofItemRow rSkinConfig = rSkinItemTable.GetDataByRow(m);
                if (rSkinConfig.Type == aType + 1) 
                {
                    SkinItem rSkin = new SkinItem();
                    
                    rSkin.SkinID = rSkinConfig.ID;
                    // Defaults are a fully unfilled bar and a locked item. Owning the item in the
                    // bag unlocks it regardless of progress.
                    rSkin.CurFilledAmount = 1;
                    rSkin.IsLocked = true;
                    for (int i = 0; i < rBag.Items.Count; i++)
                    {
                        if (rBag.Items[i].ItemID == rSkinConfig.ID)
                        {
                            rSkin.IsLocked = false;
                            break;
                        }
                    }
                    rSkin.ObtainType = rSkinConfig.ObtainType;

                    switch (rSkin.ObtainType)
                    {
                        // Example: with CurStageID 10023 and Price 50, the level is 23,
                        // InverseLerp(0, 50, 23) = 0.46 and the fill is 0.54. A level of 50 or
                        // more clamps to 1, giving a fill of 0, and the item unlocks below. A
                        // price of 0 sets progress to 1 here, so that skin unlocks at once.
                        case (int)SkinUnLockEnum.CURRENT_LEVEL:
                            int curID = TSingleton<Account>.Instance.GameLevel.Value.CurStageID;
                            int levelID = curID % 10000;
                            float curPro = Mathf.InverseLerp(0, rSkinConfig.Price, levelID);
                            if (rSkinConfig.Price == 0)
                            {
                                curPro = 1;
                            }
                            rSkin.CurFilledAmount = 1 - curPro;
                            rSkin.SkinDetail = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage((ushort)LocalIndexEnum.UnLock_Tips_1), rSkinConfig.Price);
                            rSkin.ItemUnLockProgress = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage((ushort)LocalIndexEnum.UnLock_Progress_Tips), levelID, rSkinConfig.Price);
                            rSkin.UnLockInfo = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage((ushort)LocalIndexEnum.UnLock_Description_1), rSkinConfig.Price);
                            break;
                        // The same pattern, using the best endless score as the counter. The
                        // remaining cases differ only in which GameActor counter is measured and
                        // which localized texts are used.
                        case (int)SkinUnLockEnum.CURRENT_ENDLESS_LEVEL:
                            int EndlessLevelID = TSingleton<Account>.Instance.GameActor.Value.BestEndlessScore;
                            float EndlessPro = Mathf.InverseLerp(0, rSkinConfig.Price, EndlessLevelID);
                            if (rSkinConfig.Price == 0)
                            {
                                EndlessPro = 0;
                            }
                            rSkin.CurFilledAmount = 1 - EndlessPro;
                            rSkin.SkinDetail = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage((ushort)LocalIndexEnum.UnLock_Tips_2), rSkinConfig.Price);
                            rSkin.ItemUnLockProgress = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage((ushort)LocalIndexEnum.UnLock_Progress_Tips), EndlessLevelID, rSkinConfig.Price);
                            rSkin.UnLockInfo = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage((ushort)LocalIndexEnum.UnLock_Description_2), rSkinConfig.Price);
                            break;
                        // Diamond skins never unlock through progress: their fill stays 1, so only
                        // bag ownership unlocks them. Any listed diamond skin costing more than
                        // the balance sets the shared IsBuyBtnGray flag.
                        case (int)SkinUnLockEnum.CUMULATIVE_DIAMODN:
                            rSkin.CurFilledAmount = 1;
                            rSkin.SkinDetail = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage((ushort)LocalIndexEnum.UnLock_Tips_3));
                            rSkin.ItemUnLockProgress = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage((ushort)LocalIndexEnum.UnLock_Tips_3));
                            if (TSingleton<Account>.Instance.GameActor.Value.DiamondCount < rSkinConfig.Price)
                            {
                                GameSkin.IsBuyBtnGray = true;
                            }
                            rSkin.UnLockInfo = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage((ushort)LocalIndexEnum.UnLock_Description_3), rSkinConfig.Price);
                            break;
                        case (int)SkinUnLockEnum.WATCH_VEDIO:
                            int WatchVedioCount = TSingleton<Account>.Instance.GameActor.Value.WatchAdsCount;
                            float WatchVedioPro = Mathf.InverseLerp(0, rSkinConfig.Price, WatchVedioCount);
                            if (rSkinConfig.Price == 0)
                            {
                                WatchVedioPro = 0;
                            }
                            rSkin.CurFilledAmount = 1 - WatchVedioPro;
                            rSkin.SkinDetail = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage((ushort)LocalIndexEnum.UnLock_Tips_4), rSkinConfig.Price);
                            rSkin.ItemUnLockProgress = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage((ushort)LocalIndexEnum.UnLock_Progress_Tips), WatchVedioCount, rSkinConfig.Price);
                            rSkin.UnLockInfo = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage((ushort)LocalIndexEnum.UnLock_Description_4), rSkinConfig.Price);
                            break;
                        case (int)SkinUnLockEnum.REVIVE_CNT:
                            int ReviveCnt = TSingleton<Account>.Instance.GameActor.Value.ReliveCount;
                            float ReviveCntPro = Mathf.InverseLerp(0, rSkinConfig.Price, ReviveCnt);
                            if (rSkinConfig.Price == 0)
                            {
                                ReviveCntPro = 0;
                            }
                            rSkin.CurFilledAmount = 1 - ReviveCntPro;
                            rSkin.SkinDetail = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage((ushort)LocalIndexEnum.UnLock_Tips_5), rSkinConfig.Price);
                            rSkin.ItemUnLockProgress = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage((ushort)LocalIndexEnum.UnLock_Progress_Tips), ReviveCnt, rSkinConfig.Price);
                            rSkin.UnLockInfo = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage((ushort)LocalIndexEnum.UnLock_Description_5), rSkinConfig.Price);
                            break;
                        case (int)SkinUnLockEnum.GAME_SUCCESS_CNT:
                            int GameSuccessCnt = TSingleton<Account>.Instance.GameActor.Value.PlayGameCount;
                            float GameSuccessPro = Mathf.InverseLerp(0, rSkinConfig.Price, GameSuccessCnt);
                            if (rSkinConfig.Price == 0)
                            {
                                GameSuccessPro = 0;
                            }
                            rSkin.CurFilledAmount = 1 - GameSuccessPro;
                            string Unlock_Tips_6 = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage((ushort)LocalIndexEnum.UnLock_Tips_6), rSkinConfig.Price);
                            // In this localized text only, literal backslash-n pairs are turned
                            // into real line breaks.
                            rSkin.SkinDetail = Unlock_Tips_6.Replace("\\n", "\n");
                            rSkin.ItemUnLockProgress = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage((ushort)LocalIndexEnum.UnLock_Progress_Tips), GameSuccessCnt, rSkinConfig.Price);
                            rSkin.UnLockInfo = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage((ushort)LocalIndexEnum.UnLock_Description_6), rSkinConfig.Price);
                            break;
                        case (int)SkinUnLockEnum.LOAD_GAME_COUNT:
                            int LoadGame = TSingleton<Account>.Instance.GameActor.Value.LoadGameCount;
                            float LoadGamePro = Mathf.InverseLerp(0, rSkinConfig.Price, LoadGame);
                            if (rSkinConfig.Price == 0)
                            {
                                LoadGamePro = 0;
                            }
                            rSkin.CurFilledAmount = 1 - LoadGamePro;
                            rSkin.SkinDetail = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage((ushort)LocalIndexEnum.UnLock_Tips_7), rSkinConfig.Price);
                            rSkin.ItemUnLockProgress = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage((ushort)LocalIndexEnum.UnLock_Progress_Tips), LoadGame, rSkinConfig.Price);
                            rSkin.UnLockInfo = string.Format(TSingleton<LocalizationManager>.Instance.GetMultiLanguage((ushort)LocalIndexEnum.UnLock_Description_7), rSkinConfig.Price);
                            break;
                    }
                    // The comparison is exact. Only a progress clamped to 1 gives exactly 0, so
                    // partial progress stays locked unless the bag holds the item.
                    if (rSkin.CurFilledAmount == 0)
                    {
                        rSkin.IsLocked = false;
                    }
                    // IsChosen follows the saved ChosenSkinID. IsSelected starts equal to it but
                    // is cleared for a locked item, so a chosen skin that is still locked is not
                    // pre-selected.
                    rSkin.IsChosen = (TSingleton<Account>.Instance.GameActor.Value.ChosenSkinID == rSkinConfig.ID);
                    rSkin.IsSelected = rSkin.IsChosen;
                    if (rSkin.IsLocked)
                    {
                        rSkin.IsSelected = false;
                    }
                    rSkin.SkinPhotoName = rSkinConfig.IconName;
                    rSkin.ResName = rSkinConfig.ResName;
                    GameSkin.SkinItems.Add(rSkin);
                }
                GameSkin.SkinItems.Refresh();
            }
        }
        
        /// <summary>
        /// Writes the SkinID at rIndex as ChosenSkinID and saves GameActor immediately.
        /// GetSkinItems reads this ID back to set IsChosen on the next rebuild.
        /// </summary>
        private void SaveChosenItemID(int rIndex)
        {
            TSingleton<Account>.Instance.GameActor.Value.ChosenSkinID = GameSkin.SkinItems[rIndex].SkinID;
            TSingleton<Account>.Instance.GameActor.Save();
        }
    }
}
