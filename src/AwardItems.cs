/*
 * Holds one wheel row's prize data: its ID, its integer weight in the weighted draw, and its
 * parsed award entries.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class AwardItems
    {
        public int AwardID
        {
            get;
            set;
        }

        public int AwardProbality
        {
            get;
            set;
        }

        public AwardConfigItem[] Awards
        {
            get;
            set;
        }
    }
}
