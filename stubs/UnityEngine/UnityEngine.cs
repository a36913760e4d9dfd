// Stand-in for the Unity engine (UnityEngine). It is not the engine: it holds only the members that the game
// calls, enough for the game's logic to run on it. Scene objects and their hierarchy, bundles as folders of
// JSON prefabs and text assets, raycasts against boxes, time, input fed by the host, and the player loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float fX, float fY)
        {
            x = fX;
            y = fY;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float fX, float fY, float fZ)
        {
            x = fX;
            y = fY;
            z = fZ;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
        public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
        public static Vector3 right { get { return new Vector3(1, 0, 0); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
        public static Vector3 operator *(float f, Vector3 a) { return a * f; }

        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return a + (b - a) * t;
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }
    }

    public struct Quaternion
    {
        /// <summary>
        /// Unlike Unity's identity, whose w is 1, this gives the all-zero default quaternion; it
        /// only works here because Transform never applies rotation.
        /// </summary>
        public static Quaternion identity { get { return new Quaternion(); } }
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float fTime, float fValue)
        {
            time = fTime;
            value = fValue;
        }
    }

    /// <summary>
    /// Evaluates linearly between its keys, and holds the end values outside them.
    /// </summary>
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] rKeys)
        {
            keys = rKeys;
        }

        /// <summary>
        /// Keys are joined by straight lines and their tangents are ignored, unlike Unity, which
        /// draws a smooth curve through each key with its tangents.
        /// </summary>
        public float Evaluate(float fTime)
        {
            if (keys.Length == 0) return 0;
            if (fTime <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (fTime <= keys[i].time)
                {
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, fTime));
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    public static class Mathf
    {
        public static float Clamp01(float f)
        {
            return f < 0 ? 0 : (f > 1 ? 1 : f);
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }

        public static float InverseLerp(float a, float b, float fValue)
        {
            return a == b ? 0 : Clamp01((fValue - a) / (b - a));
        }
    }

    public static class Random
    {
        private static System.Random sRandom = new System.Random();

        public static void InitState(int nSeed)
        {
            sRandom = new System.Random(nSeed);
        }

        /// <summary>
        /// The max is excluded, as in Unity's int form.
        /// </summary>
        public static int Range(int nMin, int nMax)
        {
            return nMax <= nMin ? nMin : sRandom.Next(nMin, nMax);
        }

        /// <summary>
        /// The max is included, as in Unity's float form.
        /// </summary>
        public static float Range(float fMin, float fMax)
        {
            return fMin + (float)sRandom.NextDouble() * (fMax - fMin);
        }
    }

    public static class Time
    {
        internal static double sTime;

        public static float deltaTime { get; internal set; }
        public static float time { get { return (float)sTime; } }
        /// <summary>
        /// Unlike Unity, where this is wall-clock time that keeps running between frames, it is the
        /// same summed frame time as time.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)sTime; } }
    }

    public static class Debug
    {
        public static void Log(object rMessage) { Console.WriteLine(rMessage); }
        public static void LogError(object rMessage) { Console.WriteLine(rMessage); }
        public static void LogException(Exception rException) { Console.WriteLine(rException); }
    }

    public enum KeyCode { Escape }

    public enum TouchPhase { Began }

    public struct Touch
    {
        public TouchPhase phase;
    }

    /// <summary>
    /// Keys and touches that the host feeds in for the next frame; they are cleared after it.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> sKeysDown = new HashSet<KeyCode>();
        private static readonly List<Touch> sTouches = new List<Touch>();

        public static int touchCount { get { return sTouches.Count; } }

        public static Touch GetTouch(int nIndex) { return sTouches[nIndex]; }

        public static bool GetKeyDown(KeyCode rKey) { return sKeysDown.Contains(rKey); }

        public static void FeedKeyDown(KeyCode rKey) { sKeysDown.Add(rKey); }

        public static void FeedTouch() { sTouches.Add(new Touch { phase = TouchPhase.Began }); }

        internal static void Clear()
        {
            sKeysDown.Clear();
            sTouches.Clear();
        }
    }

    public static class Application
    {
        /// <summary>
        /// Raised by Quit; the host reads it and ends.
        /// </summary>
        public static bool IsQuitRequested { get; private set; }

        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "assets"); } }

        /// <summary>
        /// The save folder: PERSISTENT_DATA_PATH when set, else save/ beside the binaries. A test may point it
        /// at its own folder.
        /// </summary>
        public static string persistentDataPath { get; set; } =
            Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? Path.Combine(AppContext.BaseDirectory, "save");

        /// <summary>
        /// Unlike Unity, which closes the player, this only raises the flag; the game keeps running
        /// until the host reads it.
        /// </summary>
        public static void Quit()
        {
            IsQuitRequested = true;
        }
    }

    /// <summary>
    /// The device bridge: prints the call it would make.
    /// </summary>
    public class AndroidJavaClass : IDisposable
    {
        private readonly string mClassName;

        public AndroidJavaClass(string rClassName)
        {
            mClassName = rClassName;
        }

        public void CallStatic(string rMethodName, params object[] rArgs)
        {
            Console.WriteLine("[device] " + mClassName + "." + rMethodName + "(" + string.Join(", ", rArgs) + ")");
        }

        /// <summary>
        /// Releases the Java reference; the stand-in holds none.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class WaitForSeconds
    {
        internal readonly float mSeconds;

        public WaitForSeconds(float fSeconds)
        {
            mSeconds = fSeconds;
        }
    }

    public class Object
    {
        internal bool mDestroyed;

        public virtual string name { get; set; }

        public static implicit operator bool(Object rObject)
        {
            return !ReferenceEquals(rObject, null) && !rObject.mDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool bNoA = !a, bNoB = !b;
            return (bNoA || bNoB) ? (bNoA && bNoB) : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object rOther) { return rOther is Object rObject ? this == rObject : false; }

        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// Deep-copies a hierarchy with its components into the scene, then calls Awake on its behaviours.
        /// </summary>
        public static T Instantiate<T>(T rOriginal) where T : Object
        {
            GameObject rCopy = GameObject.Copy((rOriginal as GameObject) ?? (rOriginal as Component).gameObject, null);
            rCopy.name = rOriginal.name + "(Clone)";
            // Awake is called on behaviours of inactive objects too, unlike Unity, which waits
            // until the object is first active. Start and OnEnable are never called.
            foreach (var rBehaviour in rCopy.GetComponentsInChildren<MonoBehaviour>(true))
            {
                rBehaviour.Call("Awake");
            }
            return rCopy as T ?? rCopy.GetComponent(typeof(T)) as T;
        }

        /// <summary>
        /// Destruction takes effect at once, unlike Unity, which defers it to the end of the frame.
        /// A destroyed component is only flagged and stays in its object's list, so GetComponent
        /// can still return it.
        /// </summary>
        public static void Destroy(Object rObject)
        {
            GameObject rGo = rObject as GameObject;
            if (rGo == null)
            {
                rObject.mDestroyed = true;
                return;
            }
            rGo.transform.parent = null;
            foreach (var rTransform in rGo.GetComponentsInChildren<Transform>(true))
            {
                rTransform.gameObject.mDestroyed = true;
                GameObject.sScene.Remove(rTransform.gameObject);
            }
        }
    }

    public class GameObject : Object
    {
        /// <summary>
        /// Every object in the scene, in the order made. Prefabs loaded from bundles are not in it.
        /// </summary>
        internal static readonly List<GameObject> sScene = new List<GameObject>();

        private readonly List<Component> mComponents = new List<Component>();
        private bool mActiveSelf = true;

        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; private set; }

        public GameObject(string rName = "New Game Object") : this(rName, true)
        {
        }

        internal GameObject(string rName, bool bInScene)
        {
            name = rName;
            transform = new Transform();
            Attach(transform);
            if (bInScene)
            {
                sScene.Add(this);
            }
        }

        public bool activeSelf { get { return mActiveSelf; } }

        public bool activeInHierarchy
        {
            get { return mActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool bActive)
        {
            mActiveSelf = bActive;
        }

        public bool CompareTag(string rTag) { return tag == rTag; }

        public T AddComponent<T>() where T : Component, new()
        {
            T rComponent = new T();
            Attach(rComponent);
            (rComponent as MonoBehaviour)?.Call("Awake");
            return rComponent;
        }

        /// <summary>
        /// Unlike the generic form and Unity, this form does not call Awake; prefab components read
        /// from bundles get theirs only when Instantiate copies them.
        /// </summary>
        public Component AddComponent(Type rType)
        {
            Component rComponent = (Component)Activator.CreateInstance(rType, true);
            Attach(rComponent);
            return rComponent;
        }

        public T GetComponent<T>() { return GetComponents<T>().FirstOrDefault(); }

        public Component GetComponent(Type rType) { return mComponents.FirstOrDefault(rComponent => rType.IsInstanceOfType(rComponent)); }

        public T[] GetComponents<T>() { return mComponents.OfType<T>().ToArray(); }

        public T[] GetComponentsInChildren<T>(bool bIncludeInactive = false)
        {
            var rResult = new List<T>();
            Collect(this, bIncludeInactive, rResult);
            return rResult.ToArray();
        }

        private static void Collect<T>(GameObject rGo, bool bIncludeInactive, List<T> rResult)
        {
            if (!bIncludeInactive && !rGo.activeSelf) return;
            rResult.AddRange(rGo.GetComponents<T>());
            foreach (var rChild in rGo.transform.mChildren)
            {
                Collect(rChild.gameObject, bIncludeInactive, rResult);
            }
        }

        private void Attach(Component rComponent)
        {
            rComponent.gameObject = this;
            mComponents.Add(rComponent);
        }

        internal static GameObject Copy(GameObject rOriginal, Transform rParent)
        {
            var rCopy = new GameObject(rOriginal.name, true) { tag = rOriginal.tag, layer = rOriginal.layer, mActiveSelf = rOriginal.mActiveSelf };
            rCopy.transform.mParent = rParent;
            rParent?.mChildren.Add(rCopy.transform);
            rCopy.transform.localPosition = rOriginal.transform.localPosition;
            rCopy.transform.localScale = rOriginal.transform.localScale;
            foreach (var rComponent in rOriginal.mComponents)
            {
                if (!(rComponent is Transform))
                {
                    // The copy is shallow, so its fields still point at the originals. Unity
                    // instead deep-copies serialized values and points references inside the
                    // copied hierarchy at the new objects.
                    rCopy.Attach(rComponent.Clone());
                }
            }
            foreach (var rChild in rOriginal.transform.mChildren)
            {
                Copy(rChild.gameObject, rCopy.transform);
            }
            return rCopy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } }

        public bool CompareTag(string rTag) { return gameObject.CompareTag(rTag); }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>(bool bIncludeInactive = false) { return gameObject.GetComponentsInChildren<T>(bIncludeInactive); }

        internal Component Clone() { return (Component)MemberwiseClone(); }
    }

    /// <summary>
    /// World position is the parent's plus the local one: rotation and scale are kept but not applied.
    /// </summary>
    public class Transform : Component
    {
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            get { return mParent == null ? localPosition : mParent.position + localPosition; }
            set { localPosition = mParent == null ? value : value - mParent.position; }
        }

        public Transform parent
        {
            get { return mParent; }
            set { SetParent(value); }
        }

        public int childCount { get { return mChildren.Count; } }

        public Transform GetChild(int nIndex) { return mChildren[nIndex]; }

        /// <summary>
        /// Only direct children are searched, by exact name. Unlike Unity, a path such as "a/b" is
        /// not followed.
        /// </summary>
        public Transform Find(string rName) { return mChildren.FirstOrDefault(rChild => rChild.name == rName); }

        /// <summary>
        /// Keeps the world position.
        /// </summary>
        public void SetParent(Transform rParent)
        {
            Vector3 rWorldPos = position;
            mParent?.mChildren.Remove(this);
            mParent = rParent;
            mParent?.mChildren.Add(this);
            position = rWorldPos;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> sMethods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Calls the message method of that name (Awake, Update, LateUpdate) when this behaviour has one.
        /// </summary>
        internal void Call(string rMethodName)
        {
            var rKey = (GetType(), rMethodName);
            if (!sMethods.TryGetValue(rKey, out MethodInfo rMethod))
            {
                for (Type rType = GetType(); rMethod == null && rType != typeof(MonoBehaviour); rType = rType.BaseType)
                {
                    rMethod = rType.GetMethod(rMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                sMethods[rKey] = rMethod;
            }
            rMethod?.Invoke(this, null);
        }
    }

    public enum CameraClearFlags { Skybox, Depth }

    public class Camera : Behaviour
    {
        public CameraClearFlags clearFlags;

        /// <summary>
        /// The first active camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                // Unlike Unity, the Camera's enabled flag is not checked, so a disabled camera on
                // an active tagged object is still returned.
                return GameObject.sScene.Where(rGo => rGo.activeInHierarchy && rGo.CompareTag("MainCamera"))
                    .Select(rGo => rGo.GetComponent<Camera>()).FirstOrDefault(rCamera => rCamera != null);
            }
        }
    }

    public class ParticleSystem : Component
    {
        public float time;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// These only flip isPlaying. Unlike Unity, time never advances while playing, and no
        /// particles are emitted.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; }
    }

    public class Collider : Component
    {
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 rOrigin, Vector3 rDirection)
        {
            origin = rOrigin;
            direction = rDirection;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class LayerMask
    {
        private static readonly List<string> sLayers = new List<string> { "Default" };

        /// <summary>
        /// Gives each layer name one number, in the order first asked.
        /// </summary>
        public static int NameToLayer(string rLayerName)
        {
            if (!sLayers.Contains(rLayerName))
            {
                sLayers.Add(rLayerName);
            }
            return sLayers.IndexOf(rLayerName);
        }
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest active box in the scene that the ray crosses within fMaxDistance. A box that holds the
        /// ray's origin is not hit.
        /// </summary>
        public static bool Raycast(Ray rRay, out RaycastHit rHit, float fMaxDistance)
        {
            rHit = new RaycastHit();
            float fNearest = float.MaxValue;
            foreach (var rGo in GameObject.sScene)
            {
                if (!rGo.activeInHierarchy) continue;
                foreach (var rBox in rGo.GetComponents<BoxCollider>())
                {
                    // The box is centred on the object's position, with size unscaled and
                    // unrotated. Unity also applies the collider's center offset and the
                    // transform's scale and rotation. No layer mask is taken.
                    float fDistance = Cross(rRay, rBox.transform.position, rBox.size * 0.5f);
                    if (fDistance <= fMaxDistance && fDistance < fNearest)
                    {
                        fNearest = fDistance;
                        rHit = new RaycastHit { collider = rBox, distance = fDistance };
                    }
                }
            }
            return rHit.collider != null;
        }

        private static float Cross(Ray rRay, Vector3 rCenter, Vector3 rHalf)
        {
            float[] o = { rRay.origin.x, rRay.origin.y, rRay.origin.z };
            float[] d = { rRay.direction.x, rRay.direction.y, rRay.direction.z };
            float[] lo = { rCenter.x - rHalf.x, rCenter.y - rHalf.y, rCenter.z - rHalf.z };
            float[] hi = { rCenter.x + rHalf.x, rCenter.y + rHalf.y, rCenter.z + rHalf.z };
            if (o[0] > lo[0] && o[0] < hi[0] && o[1] > lo[1] && o[1] < hi[1] && o[2] > lo[2] && o[2] < hi[2])
            {
                return float.MaxValue;
            }
            float fEnter = 0, fExit = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return float.MaxValue;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                fEnter = Math.Max(fEnter, Math.Min(t1, t2));
                fExit = Math.Min(fExit, Math.Max(t1, t2));
            }
            return fEnter <= fExit ? fEnter : float.MaxValue;
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
    }

    /// <summary>
    /// A bundle is a folder: each *.json in it is a prefab, each *.txt a text asset, named by its file name.
    /// Prefab JSON: {"name", "tag", "layer", "active", "position": [x,y,z], "box": [sx,sy,sz],
    /// "components": [{"type": "Full.Type.Name", "field": value}], "children": []}.
    /// </summary>
    public class AssetBundle : Object
    {
        private string mFolder;

        public static AssetBundle LoadFromFile(string rPath)
        {
            return Directory.Exists(rPath) ? new AssetBundle { mFolder = rPath, name = Path.GetFileName(rPath) } : null;
        }

        public T LoadAsset<T>(string rName) where T : Object
        {
            string rPath = Path.Combine(mFolder, rName + (typeof(T) == typeof(TextAsset) ? ".txt" : ".json"));
            if (!File.Exists(rPath)) return null;
            if (typeof(T) == typeof(TextAsset))
            {
                return new TextAsset { name = rName, bytes = File.ReadAllBytes(rPath) } as T;
            }
            using (var rDoc = JsonDocument.Parse(File.ReadAllText(rPath)))
            {
                return ReadPrefab(rDoc.RootElement, null) as T;
            }
        }

        /// <summary>
        /// Only the *.json prefabs are returned, in ordinal file-name order. The bundle's text
        /// assets are left out, unlike Unity's form, which returns every asset.
        /// </summary>
        public GameObject[] LoadAllAssets()
        {
            return Directory.GetFiles(mFolder, "*.json").OrderBy(rPath => rPath, StringComparer.Ordinal)
                .Select(rPath => LoadAsset<GameObject>(Path.GetFileNameWithoutExtension(rPath))).ToArray();
        }

        private static GameObject ReadPrefab(JsonElement rJson, Transform rParent)
        {
            var rGo = new GameObject(rJson.GetProperty("name").GetString(), false);
            if (rJson.TryGetProperty("tag", out JsonElement rTag)) rGo.tag = rTag.GetString();
            if (rJson.TryGetProperty("layer", out JsonElement rLayer)) rGo.layer = LayerMask.NameToLayer(rLayer.GetString());
            if (rJson.TryGetProperty("active", out JsonElement rActive)) rGo.SetActive(rActive.GetBoolean());
            if (rJson.TryGetProperty("position", out JsonElement rPos)) rGo.transform.localPosition = (Vector3)ReadValue(rPos, typeof(Vector3));
            if (rJson.TryGetProperty("box", out JsonElement rBox)) rGo.AddComponent<BoxCollider>().size = (Vector3)ReadValue(rBox, typeof(Vector3));
            if (rJson.TryGetProperty("components", out JsonElement rComponents))
            {
                foreach (var rComponentJson in rComponents.EnumerateArray())
                {
                    Component rComponent = rGo.AddComponent(TypeFinder.Find(rComponentJson.GetProperty("type").GetString()));
                    foreach (var rField in rComponentJson.EnumerateObject().Where(rField => rField.Name != "type"))
                    {
                        FieldInfo rInfo = rComponent.GetType().GetField(rField.Name);
                        rInfo.SetValue(rComponent, ReadValue(rField.Value, rInfo.FieldType));
                    }
                }
            }
            rGo.transform.SetParent(rParent);
            if (rJson.TryGetProperty("children", out JsonElement rChildren))
            {
                foreach (var rChild in rChildren.EnumerateArray())
                {
                    ReadPrefab(rChild, rGo.transform);
                }
            }
            return rGo;
        }

        private static object ReadValue(JsonElement rJson, Type rType)
        {
            if (rType == typeof(Vector3))
            {
                float[] f = rJson.EnumerateArray().Select(rItem => rItem.GetSingle()).ToArray();
                return new Vector3(f[0], f[1], f[2]);
            }
            if (rType == typeof(AnimationCurve))
            {
                return new AnimationCurve(rJson.EnumerateArray().Select(rKey => new Keyframe(rKey[0].GetSingle(), rKey[1].GetSingle())).ToArray());
            }
            return rJson.Deserialize(rType);
        }
    }

    internal static class TypeFinder
    {
        public static Type Find(string rFullName)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Select(rAssembly => rAssembly.GetType(rFullName)).FirstOrDefault(rType => rType != null);
        }
    }

    /// <summary>
    /// One call runs one frame as Unity's player loop does.
    /// </summary>
    public static class PlayerLoop
    {
        /// <summary>
        /// Start is never called on any behaviour, unlike Unity, which calls it before a
        /// behaviour's first Update. The active list is rebuilt for LateUpdate, so a behaviour
        /// added during Update gets LateUpdate in the same frame.
        /// </summary>
        public static void RunFrame(float fDeltaTime)
        {
            Time.deltaTime = fDeltaTime;
            Time.sTime += fDeltaTime;
            foreach (var rBehaviour in ActiveBehaviours()) rBehaviour.Call("Update");
            Knight.Core.CoroutineManager.Instance.Tick();
            DG.Tweening.DOTween.Tick(fDeltaTime);
            foreach (var rBehaviour in ActiveBehaviours()) rBehaviour.Call("LateUpdate");
            Input.Clear();
        }

        private static List<MonoBehaviour> ActiveBehaviours()
        {
            return GameObject.sScene.Where(rGo => rGo.activeInHierarchy).SelectMany(rGo => rGo.GetComponents<MonoBehaviour>())
                .Where(rBehaviour => rBehaviour.enabled).ToList();
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// The UI namespace: the game imports it and uses none of its types.
    /// </summary>
    internal static class NamespaceHolder { }
}

namespace UnityEngine.Profiling
{
    internal static class NamespaceHolder { }
}
