// Stand-in for DOTween (DG.Tweening), the tweening library: the one To form and Kill, which the game calls.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T rValue);

    public class Tweener
    {
        internal Vector3 mStart;
        internal Vector3 mEnd;
        internal float mDuration;
        internal float mElapsed;
        internal DOSetter<Vector3> mSetter;

        /// <summary>
        /// Stops the tween where it is.
        /// </summary>
        public void Kill()
        {
            DOTween.sTweens.Remove(this);
        }
    }

    /// <summary>
    /// A tween reads its start once when made; each frame, in the order made, sets the value between start and
    /// end by elapsed time, and is gone when done.
    /// </summary>
    public static class DOTween
    {
        internal static readonly List<Tweener> sTweens = new List<Tweener>();

        public static Tweener To(DOGetter<Vector3> rGetter, DOSetter<Vector3> rSetter, Vector3 rEndValue, float fDuration)
        {
            var rTween = new Tweener { mStart = rGetter(), mEnd = rEndValue, mDuration = fDuration, mSetter = rSetter };
            sTweens.Add(rTween);
            return rTween;
        }

        internal static void Tick(float fDeltaTime)
        {
            foreach (var rTween in sTweens.ToArray())
            {
                rTween.mElapsed += fDeltaTime;
                rTween.mSetter(Vector3.Lerp(rTween.mStart, rTween.mEnd, rTween.mElapsed / rTween.mDuration));
                if (rTween.mElapsed >= rTween.mDuration)
                {
                    sTweens.Remove(rTween);
                }
            }
        }
    }
}
