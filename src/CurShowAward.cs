/*
 * Holds one prize's display name and icon name while InitAwardList fills the wheel's slots.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class CurShowAward
    {
        public string CurAwardImg
        {
            get;
            set;
        }
        public string CurAwardName
        {
            get;
            set;
        }
    }
}
