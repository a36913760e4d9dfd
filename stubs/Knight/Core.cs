// Stand-in for the Knight framework's core library (Knight.Core): singletons, the dictionary and list types,
// UtilTool, the coroutine runner and the WindJson parser, written from what the game calls of them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Knight.Core
{
    /// <summary>
    /// One instance per type, made on first use through the type's private constructor.
    /// </summary>
    public class TSingleton<T> where T : class
    {
        private static T __instance;

        public static T Instance
        {
            get
            {
                if (__instance == null)
                {
                    __instance = (T)Activator.CreateInstance(typeof(T), true);
                }
                return __instance;
            }
        }
    }

    public class Singleton<T> where T : class, new()
    {
        private static T __instance;

        public static T GetInstance()
        {
            if (__instance == null)
            {
                __instance = new T();
            }
            return __instance;
        }
    }

    public class Dict<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public bool TryGetValue(TKey rKey, ref TValue rValue)
        {
            bool bFound = base.TryGetValue(rKey, out TValue rFound);
            if (bFound)
            {
                rValue = rFound;
            }
            return bFound;
        }
    }

    public class ObservableList<T> : List<T>
    {
        /// <summary>
        /// Tells bound list widgets to redraw; no widget is bound here.
        /// </summary>
        public void Refresh()
        {
        }
    }

    public static class UtilTool
    {
        public static void SafeDestroy(UnityEngine.Object rObject)
        {
            if (rObject)
            {
                UnityEngine.Object.Destroy(rObject);
            }
        }

        public static void SafeExecute(Action rAction)
        {
            rAction?.Invoke();
        }

        public static void SafeExecute<T>(Action<T> rAction, T rArg)
        {
            rAction?.Invoke(rArg);
        }

        public static GameObject CreateGameObject(string rName)
        {
            return new GameObject(rName);
        }

        /// <summary>
        /// Gets the component, adding it when the object has none.
        /// </summary>
        public static T ReceiveComponent<T>(this GameObject rGo) where T : Component, new()
        {
            return rGo.GetComponent<T>() ?? rGo.AddComponent<T>();
        }
    }

    public class CoroutineHandler
    {
        internal IEnumerator mRoutine;
        internal double mWakeTime;
        internal bool mIsDone;
    }

    /// <summary>
    /// Start runs a coroutine to its first yield at once; each frame then resumes those due. WaitForSeconds waits
    /// game time, any other yield one frame.
    /// </summary>
    public class CoroutineManager : TSingleton<CoroutineManager>
    {
        private readonly List<CoroutineHandler> mHandlers = new List<CoroutineHandler>();

        private CoroutineManager()
        {
        }

        public CoroutineHandler Start(IEnumerator rRoutine)
        {
            return StartHandler(rRoutine);
        }

        public CoroutineHandler StartHandler(IEnumerator rRoutine)
        {
            var rHandler = new CoroutineHandler { mRoutine = rRoutine };
            mHandlers.Add(rHandler);
            Step(rHandler);
            return rHandler;
        }

        public void Stop(CoroutineHandler rHandler)
        {
            if (rHandler != null)
            {
                rHandler.mIsDone = true;
                mHandlers.Remove(rHandler);
            }
        }

        internal void Tick()
        {
            foreach (var rHandler in mHandlers.ToArray())
            {
                if (!rHandler.mIsDone && UnityEngine.Time.sTime + 1e-6 >= rHandler.mWakeTime)
                {
                    Step(rHandler);
                }
            }
        }

        private void Step(CoroutineHandler rHandler)
        {
            if (!rHandler.mRoutine.MoveNext())
            {
                Stop(rHandler);
                return;
            }
            var rWait = rHandler.mRoutine.Current as WaitForSeconds;
            rHandler.mWakeTime = UnityEngine.Time.sTime + (rWait != null ? rWait.mSeconds : 0);
        }
    }
}

namespace Knight.Core.WindJson
{
    public static class JsonParser
    {
        public static JsonNode Parse(string rText)
        {
            return new JsonNode(JsonDocument.Parse(rText).RootElement);
        }
    }

    public class JsonNode
    {
        private static readonly JsonSerializerOptions sOptions = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };
        private readonly JsonElement mElement;

        internal JsonNode(JsonElement rElement)
        {
            mElement = rElement;
        }

        public JsonNode this[int nIndex] { get { return new JsonNode(mElement[nIndex]); } }

        public float AsFloat { get { return mElement.GetSingle(); } }

        public List<T> ToList<T>() { return mElement.Deserialize<List<T>>(sOptions); }

        public T[] ToArray<T>() { return mElement.Deserialize<T[]>(sOptions); }
    }
}
