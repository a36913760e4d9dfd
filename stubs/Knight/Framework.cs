// Stand-in for the Knight framework's game layer (Knight.Framework and its Game, Input, Sound and Tweening
// parts): saved tables, the camera follower, pools, localization, the asset loaders, the loading screen, the
// main update object and the behaviours the game derives from, written from what the game calls of them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Knight.Core;
using UnityEngine;

namespace Knight.Framework
{
    public abstract class DataStorageTable
    {
        internal string mName;

        protected string FilePath { get { return Path.Combine(Application.persistentDataPath, mName + ".json"); } }

        public abstract void Load();
        public abstract void Save();
    }

    /// <summary>
    /// Saved as JSON (public fields and properties) under persistentDataPath; Load re-reads the file.
    /// </summary>
    public class TDataStorageTable<T> : DataStorageTable where T : new()
    {
        private static readonly JsonSerializerOptions sOptions = new JsonSerializerOptions { IncludeFields = true };

        public T Value = new T();

        public override void Load()
        {
            if (File.Exists(FilePath))
            {
                Value = JsonSerializer.Deserialize<T>(File.ReadAllText(FilePath), sOptions);
            }
        }

        public override void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Value, sOptions));
        }
    }

    public class DataStorageManager : TSingleton<DataStorageManager>
    {
        private readonly Dict<string, DataStorageTable> mTables = new Dict<string, DataStorageTable>();

        private DataStorageManager()
        {
        }

        public void Initialize()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            mTables.Clear();
        }

        public void AddTable(string rName, DataStorageTable rTable)
        {
            rTable.mName = rName;
            mTables[rName] = rTable;
        }

        public void LoadAll()
        {
            foreach (var rTable in mTables.Values)
            {
                rTable.Load();
            }
        }
    }

    public class CameraSettings
    {
        public GameObject Target;
        public float AngleX;
        public float AngleY;
        public float Distance;
        public float OffsetY;
    }

    /// <summary>
    /// Each LateUpdate keeps the camera behind and above its target by Distance at AngleY degrees, raised by
    /// OffsetY; x stays at 0 while IsCenter. Idle while disabled.
    /// </summary>
    public class CameraController : MonoBehaviour
    {
        public CameraSettings CameraSettings = new CameraSettings();
        public bool IsDirectFollow;
        public bool IsCenter;

        private void LateUpdate()
        {
            if (CameraSettings.Target == null)
            {
                return;
            }
            double fAngle = CameraSettings.AngleY * Math.PI / 180.0;
            Vector3 rTargetPos = CameraSettings.Target.transform.position;
            transform.position = new Vector3(IsCenter ? 0 : rTargetPos.x,
                rTargetPos.y + CameraSettings.Distance * (float)Math.Sin(fAngle) + CameraSettings.OffsetY,
                rTargetPos.z - CameraSettings.Distance * (float)Math.Cos(fAngle));
        }
    }

    public class GameObjectPool
    {
        private readonly GameObject mRootGo;
        private readonly GameObject mPrefab;
        private readonly Stack<GameObject> mFreeGos = new Stack<GameObject>();
        private readonly List<GameObject> mAllGos = new List<GameObject>();

        public GameObjectPool(GameObject rRootGo, GameObject rPrefab)
        {
            mRootGo = rRootGo;
            mPrefab = rPrefab;
        }

        public GameObject Alloc()
        {
            GameObject rGo = mFreeGos.Count > 0 ? mFreeGos.Pop() : null;
            if (rGo == null)
            {
                rGo = UnityEngine.Object.Instantiate(mPrefab);
                rGo.transform.SetParent(mRootGo.transform);
                mAllGos.Add(rGo);
            }
            rGo.SetActive(true);
            return rGo;
        }

        public void Free(GameObject rGo)
        {
            rGo.SetActive(false);
            rGo.transform.SetParent(mRootGo.transform);
            mFreeGos.Push(rGo);
        }

        public void Dispose()
        {
            mAllGos.ForEach(UtilTool.SafeDestroy);
            mAllGos.Clear();
            mFreeGos.Clear();
        }
    }

    public interface ILocalization
    {
        string GetMultiLanguage(int nMultiLangID);
    }

    public class LocalizationManager : TSingleton<LocalizationManager>
    {
        private ILocalization mLocalization;

        private LocalizationManager()
        {
        }

        public void Initialize(ILocalization rLocalization)
        {
            mLocalization = rLocalization;
        }

        public string GetMultiLanguage(int nMultiLangID)
        {
            return mLocalization.GetMultiLanguage(nMultiLangID);
        }
    }

    public class EffectAssetLoader : TSingleton<EffectAssetLoader>
    {
        private Dict<string, GameObject> mEffects;

        private EffectAssetLoader()
        {
        }

        public Task Load(string rABPath)
        {
            mEffects = SceneAssetLoader.LoadPrefabs(rABPath);
            return Task.CompletedTask;
        }

        public GameObject GetEffect(string rEffectName)
        {
            GameObject rEffect = null;
            mEffects.TryGetValue(rEffectName, ref rEffect);
            return rEffect;
        }
    }

    public class SceneAssetLoader : TSingleton<SceneAssetLoader>
    {
        public class SceneLoaderRequest
        {
            public Dict<string, GameObject> SceneGoList;
        }

        private SceneAssetLoader()
        {
        }

        public Task<SceneLoaderRequest> Load(string rABPath)
        {
            return Task.FromResult(new SceneLoaderRequest { SceneGoList = LoadPrefabs(rABPath) });
        }

        internal static Dict<string, GameObject> LoadPrefabs(string rABPath)
        {
            var rPrefabs = new Dict<string, GameObject>();
            foreach (var rPrefab in AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/" + rABPath).LoadAllAssets())
            {
                rPrefabs.Add(rPrefab.name, rPrefab);
            }
            return rPrefabs;
        }
    }

    /// <summary>
    /// The loading screen: its text and whether it shows, printed as the screen would show it.
    /// </summary>
    public class GameLoading : TSingleton<GameLoading>
    {
        public bool IsShow { get; private set; }
        public string Text { get; private set; }

        private GameLoading()
        {
        }

        public void StartLoading(float fProgress, string rText)
        {
            IsShow = true;
            Text = rText;
            Console.WriteLine("[loading] shown \"" + rText + "\"");
        }

        public void Hide()
        {
            IsShow = false;
            Console.WriteLine("[loading] hidden");
        }
    }

    /// <summary>
    /// Sprite atlases are for the renderer, which is not here: loading one does nothing.
    /// </summary>
    public class UIAtlasManager : TSingleton<UIAtlasManager>
    {
        private UIAtlasManager()
        {
        }

        public Task Load_Async(string rABPath)
        {
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// The object the host creates; each frame it updates the game logic.
    /// </summary>
    public class MainUpdate : MonoBehaviour
    {
        public static MainUpdate Instance { get; private set; }

        public Game.IGameLogicManager GameLogic;

        private void Awake()
        {
            Instance = this;
        }

        private void Update()
        {
            GameLogic?.Update();
        }
    }
}

namespace Knight.Framework.Game
{
    public interface IGameLogicManager
    {
        Task Initialize();
        void Update();
    }

    public class TGameMB<T> : MonoBehaviour
    {
        public virtual void Awake()
        {
        }
    }

    /// <summary>
    /// Initialize registers the object's [MessageHandler] methods with the network, then runs OnInitialize.
    /// </summary>
    public class KnightObject
    {
        public async Task Initialize()
        {
            TSingleton<Net.GameNetwork>.Instance.Register(this);
            await OnInitialize();
        }

        public void Update()
        {
            OnUpdate();
        }

        protected virtual Task OnInitialize()
        {
            return Task.CompletedTask;
        }

        protected virtual void OnUpdate()
        {
        }
    }
}

namespace Knight.Framework.Input
{
    public class TouchObject
    {
        public TouchPhase phase;
    }

    public class TouchInput : TSingleton<TouchInput>
    {
        private TouchInput()
        {
        }

        /// <summary>
        /// This frame's touch of that index, or null.
        /// </summary>
        public TouchObject GetTouch(int nIndex)
        {
            return nIndex < UnityEngine.Input.touchCount ? new TouchObject { phase = UnityEngine.Input.GetTouch(nIndex).phase } : null;
        }
    }
}

namespace Knight.Framework.Sound
{
    /// <summary>
    /// Sound is for a device, which is not here: it has nothing to set up.
    /// </summary>
    public class SoundManager : TSingleton<SoundManager>
    {
        private SoundManager()
        {
        }

        public void Initialize()
        {
        }
    }
}

namespace Knight.Framework.Tweening
{
    /// <summary>
    /// Moves its transform between From and To over Duration: Play forward, PlayBackwards back. Prints where it
    /// stops, as the screen would show it.
    /// </summary>
    public class PositionTweening : MonoBehaviour
    {
        public Vector3 From;
        public Vector3 To;
        public float Duration = 1;

        private float mProgress;
        private int mDirection;

        public void Play()
        {
            mDirection = 1;
        }

        public void PlayBackwards()
        {
            mDirection = -1;
        }

        private void Update()
        {
            if (mDirection == 0)
            {
                return;
            }
            mProgress = Mathf.Clamp01(mProgress + mDirection * UnityEngine.Time.deltaTime / Duration);
            transform.localPosition = Vector3.Lerp(From, To, mProgress);
            if (mProgress == 0 || mProgress == 1)
            {
                mDirection = 0;
                Console.WriteLine("[tween] " + name + " at " + transform.localPosition);
            }
        }
    }
}

namespace Knight.Framework.Localization
{
    internal static class NamespaceHolder { }
}

namespace Knight.Framework.Log
{
    internal static class NamespaceHolder { }
}

namespace Knight.Framework.Time
{
    internal static class NamespaceHolder { }
}

namespace Knight.Framework.Resource
{
    internal static class NamespaceHolder { }
}

namespace Knight.Framework.Scene
{
    internal static class NamespaceHolder { }
}
