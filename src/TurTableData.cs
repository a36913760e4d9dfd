/*
 * A singleton component that publishes itself through Instance in Awake and holds the acceleration
 * curve TurnTableController evaluates on each spin frame; Instance is null before Awake runs.
 */
using Game.Core;
using Knight.Framework.Game;
using UnityEngine;
namespace Game
{
    public class TurTableData : TGameMB<TurTableData>
    {
        private static TurTableData __instance;
        public static TurTableData Instance { get { return __instance; } }
        public override void Awake()
        {
            __instance = this;
        }

        [GameBinding("AnimAccleCurve")]
        public AnimCurve AnimAccleCurve;
    }
}
