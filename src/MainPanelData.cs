/*
 * A Unity component that stores itself in a static Instance during Awake, so MainPanelController
 * can reach the bound shake-button position tween.
 */
using Knight.Framework.Scene;
using Knight.Framework.Game;
using Knight.Core;
using UnityEngine;
using Knight.Framework;
using Game.Core;
using Knight.Framework.Localization;
using Knight.Framework.Tweening;

namespace Game
{
    public class MainPanelData : TGameMB<MainPanelData>
    {
        private static MainPanelData __instance;
        public static MainPanelData Instance
        {
            get { return __instance; }
        }

        [GameBinding("BtnShakeAnim")]
        public PositionTweening ShakeBtnAnim;

        public override void Awake()
        {
            __instance = this;
        }
    }
}
