/*
 * Vibrates an Android device by calling the static setVibrator method of com.knight.KnightLib with
 * a duration in milliseconds. ShakeOnce gives a single 15 ms pulse. ShakeSeveralTimes starts a
 * coroutine that twice waits 0.06 s and then pulses for 50 ms.
 */
using UnityEngine;
using Knight.Core;
using System.Collections;

namespace Game
{
    public class ShakeManager : TSingleton<ShakeManager>
    {
        private ShakeManager()
        {
        }

        public void ShakeOnce()
        {
            Shake(15);
        }

        public void ShakeSeveralTimes()
        {
            CoroutineManager.Instance.Start(ShakeInterval(2));
        }

        private IEnumerator ShakeInterval(int nCount)
        {
            for (int i = 0; i < nCount; i++)
            {
                yield return new WaitForSeconds(0.06f);
                Shake(50);
            }
        }

        private void Shake(int nMiliSeconds)
        {
            using (var rJniLib = new AndroidJavaClass("com.knight.KnightLib"))
            {
                rJniLib.CallStatic("setVibrator", nMiliSeconds);
            }
        }

    }
}
