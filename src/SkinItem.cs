/*
 * Bindable view model for one entry in the skin list. SkinController.GetSkinItems fills it, and
 * the controller's select and buy handlers update it. Bound properties store their value and call
 * PropChanged on every set. ResName, SkinID and ObtainType are plain auto-properties that raise no
 * notification, so changing them after the item is shown does not update the view.
 */
using Game.Core;
using Knight.Framework;
using UnityEngine.UI;
namespace Game
{
    [DataBinding]
    public class SkinItem : ViewModel
    {
        private string mSkinName;
        private string mSkinPhotoName;
        private string mSkinDetail;
        private bool mIsLocked = false;
        private bool mIsChosen = false;
        private bool mIsSelected = false;
        /// <summary>
        /// Share of the unlock bar still unfilled. GetSkinItems sets it to 1 minus progress, and an
        /// item whose value is exactly 0 is treated as unlocked.
        /// </summary>
        private float mCurFilledAmount = 0;
        private string mItemUnLockProgress;
        private string mUnlockInfo;

        public string ResName { get; set; }
        /// <summary>
        /// SkinID is looked up in RofItemTable by the controller's handlers and compared with
        /// ChosenSkinID to set IsChosen.
        /// </summary>
        public int SkinID { get; set; }
        
        /// <summary>
        /// Raw int compared against SkinUnLockEnum values cast to int. A value matching no case
        /// leaves the defaults from GetSkinItems.
        /// </summary>
        public int ObtainType { get; set; }
        
        
        [DataBinding]
        public string UnLockInfo
        {
            get => mUnlockInfo;
            set
            {
                mUnlockInfo = value;
                PropChanged(nameof(UnLockInfo));
            }
        }
        
        [DataBinding]
        public string ItemUnLockProgress
        {
            get => mItemUnLockProgress;
            set
            {
                mItemUnLockProgress = value;
                PropChanged(nameof(ItemUnLockProgress));
            }
        }

        [DataBinding]
        public float CurFilledAmount
        {
            get => mCurFilledAmount;
            set
            {
                mCurFilledAmount = value;
                PropChanged(nameof(CurFilledAmount));
            }
        }

        /// <summary>
        /// IsSelected marks the tapped item, while IsChosen marks the saved skin. Through
        /// OnBtnSelect a locked item can become selected but never chosen.
        /// </summary>
        [DataBinding]
        public bool IsSelected
        {
            get => mIsSelected;
            set
            {
                mIsSelected = value;
                PropChanged(nameof(IsSelected));
            }
        }

        [DataBinding]
        public bool IsChosen
        {
            get => mIsChosen;
            set
            {
                mIsChosen = value;
                PropChanged(nameof(IsChosen));
            }
        }

        /// <summary>
        /// Cleared by bag ownership, by a fill of 0, or by a purchase; the controller never sets it
        /// back to true on an existing item.
        /// </summary>
        [DataBinding]
        public bool IsLocked 
        {
            get => mIsLocked;
            set
            {
                mIsLocked = value;
                PropChanged(nameof(IsLocked));
            }
        }

        [DataBinding]
        public string SkinPhotoName
        {
            get => mSkinPhotoName;
            set
            {
                mSkinPhotoName = value;
                PropChanged(nameof(SkinPhotoName));
            }
        }

        [DataBinding]
        public string SkinName
        {
            get => mSkinName;
            set
            {
                mSkinName = value;
                PropChanged(nameof(SkinName));
            }
        }

        [DataBinding]
        public string SkinDetail
        {
            get => mSkinDetail;
            set
            {
                mSkinDetail = value;
                PropChanged(nameof(SkinDetail));
            }
        }

        [DataBinding]
        protected void OnBtnSelect_Clicked(EventArg rEventArg)
        {
            
        }
    }
}    
