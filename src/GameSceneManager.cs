/*
 * Loads the scene bundle, measures each prefab, and chains scene segments along the z axis. Each
 * segment starts where the previous one ends plus a gap, and its height steps down. Each segment
 * also gets a decoration object, shown only within 150 units of the main camera. LoadSceneAssets
 * must finish before any other call. CreateSceneBackground must run before CreateScenes, which
 * reads its config, and CreateScenes must run before StartGame, which needs the chain's tail. In
 * endless mode, Update recycles the front segment once the camera passes it.
 */
using Knight.Core;
using Knight.Core.WindJson;
using Knight.Framework;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Game
{
    public class GameSceneManager
    {
        public GameObject SceneBackgroundGo;
        public List<string> EndlessStagePaths = new List<string>();

        public List<PlayerScene> PlayerScenes = new List<PlayerScene>();
        public Vector3 StartPos;

        /// <summary>
        /// Keyed by prefab object name and filled only in LoadSceneAssets; segment lookups build
        /// keys as "Scene" or "Scenedec" plus a suffix.
        /// </summary>
        private Dict<string, ScenePrefab> mAllSceneAssets;
        /// <summary>
        /// Tail of the chain; each new segment is positioned from its end z.
        /// </summary>
        private PlayerScene mLastPlayerScene;
        private ItemManager mItemManager = new ItemManager();
        /// <summary>
        /// Height for the next segment: it starts at 0 and is lowered by SceneHeightInterval after
        /// each segment is placed.
        /// </summary>
        private float mCurSceneHeight = 0;

        public async Task LoadSceneAssets()
        {
            var rSceneAssetPath = "game/scene.ab";

            SceneAssetLoader.SceneLoaderRequest rSceneLoaderRequest = await TSingleton<SceneAssetLoader>.Instance.Load(rSceneAssetPath);

            mAllSceneAssets = new Dict<string, ScenePrefab>();

            foreach (var itemGo in rSceneLoaderRequest.SceneGoList)
            {
                var rSceneGo = rSceneLoaderRequest.SceneGoList[itemGo.Key];
                // Passing true includes inactive children, so hidden tiles still count toward the
                // length.
                var sceneTransforms = rSceneGo.GetComponentsInChildren<Transform>(true);
                float sceneLength = 0;
                int sceneTileCount = 0;

                for (int i = 0; i < sceneTransforms.Length; i++)
                {
                    // Each transform whose name contains "scene_tile" adds 25 units, so a prefab
                    // with 3 tiles gets length 75 and tile count 3.
                    if (sceneTransforms[i].name.Contains("scene_tile"))
                    {
                        sceneLength += 25f;
                        sceneTileCount++;
                    }
                }

                mAllSceneAssets.Add(rSceneGo.name, new ScenePrefab { ScenePrefabObj = rSceneGo, SenceLength = sceneLength, SceneTileCount = sceneTileCount });
            }
            // The endless pool comes from the AssetPaths JSON list of stage row 20001.
            RofGameStageRow rofGameStageRow = TSingleton<RofManager>.Instance.RofGameStageTable.GetDataByID(20001);
            EndlessStagePaths = JsonParser.Parse(rofGameStageRow.AssetPaths).ToList<string>();
        }

        public void CreateSceneBackground()
        {
            var rStageStr = "Scene2_Background";
            // The background is parented to the camera at zero local offset so it moves with it,
            // and the camera then clears only depth.
            SceneBackgroundGo = GameObject.Instantiate(mAllSceneAssets[rStageStr].ScenePrefabObj);
            SceneBackgroundGo.transform.SetParent(TSingleton<World>.Instance.GameMode.MainCamera.transform);
            SceneBackgroundGo.transform.localPosition = Vector3.zero;
            SceneBackgroundGo.transform.localRotation = Quaternion.identity;
            SceneBackgroundGo.transform.localScale = Vector3.one;
            TSingleton<World>.Instance.GameMode.MainCamera.clearFlags = CameraClearFlags.Depth;
        }

        public void StartGame()
        {
            var rGameModeState = TSingleton<World>.Instance.GameMode.GameModeState;
            if (rGameModeState == GameModeState.Level)
            {
                // Only direct children of the tail segment are searched for LastPoint markers.
                var rChildCount = mLastPlayerScene.ScenObj.transform.childCount;
                for (int i = 0; i < rChildCount; i++)
                {
                    var rChild = mLastPlayerScene.ScenObj.transform.GetChild(i);
                    if (rChild.name.Contains("LastPoint"))
                    {
                        rChild.gameObject.SetActive(false);
                    }
                }
                // CreateScenes lowers the height once more after its last segment, so adding it
                // back puts the finish piece at the last segment's height; it is placed with no z
                // gap.
                mCurSceneHeight += Constant.SceneHeightInterval();
                mLastPlayerScene = CreateOnePlayerScene("2_999", mCurSceneHeight, 0, mLastPlayerScene);
            }
        }

        public float GetTotalLength()
        {
            // Requires at least one segment in PlayerScenes.
            return PlayerScenes[PlayerScenes.Count - 1].SceneLastPos;
        }

        public void CreateScenes(int nStageID)
        {
            mCurSceneHeight = 0;
            // IDs of 10031 and above, except 20001, are replaced by a random ID from 10020 to
            // 10030, because the upper bound of the integer Range is exclusive.
            if (nStageID >= 10031 && nStageID != 20001)
            {
                nStageID = UnityEngine.Random.Range(10020, 10031);
            }
            RofGameStageRow rofGameStageRow = TSingleton<RofManager>.Instance.RofGameStageTable.GetDataByID(nStageID);
            if (rofGameStageRow == null)
            {
                Debug.LogError("Cannot find stage: " + nStageID);
                return;
            }
            List<string> rAllSceneStrs = JsonParser.Parse(rofGameStageRow.AssetPaths).ToList<string>();
            // The start piece has no predecessor, so it is placed at the origin whatever the
            // height.
            mLastPlayerScene = CreateOnePlayerScene("2_0", mCurSceneHeight, 0, null);
            StartPos = mLastPlayerScene.ScenObj.transform.Find("StartPos").transform.position;
            // Segments are drawn at random with replacement, and the first one gets no z gap so it
            // sits flush against the start piece.
            for (int i = 0; i < rofGameStageRow.SenceCount; i++)
            {
                var rRandomIdx = UnityEngine.Random.Range(0, rAllSceneStrs.Count);
                string rCurScene = rAllSceneStrs[rRandomIdx];
                mLastPlayerScene = CreateOnePlayerScene(rCurScene, mCurSceneHeight, (i == 0) ? 0 : Constant.SceneZInterval(), mLastPlayerScene);
                mCurSceneHeight -= Constant.SceneHeightInterval();
            }
            // The background config takes a random variant index of 0, 1 or 2.
            var rGameSceneConfig = SceneBackgroundGo.GetComponent<GameSceneConfig>();
            if (rGameSceneConfig != null)
            {
                rGameSceneConfig.SetScene(UnityEngine.Random.Range(0, 3));
            }
        }

        public GameObject CreateActor(string rActorName)
        {
            ScenePrefab rScenePrefab = null;
            // Returns a new instance, or null when the name is not loaded.
            if (mAllSceneAssets.TryGetValue(rActorName, ref rScenePrefab))
            {
                GameObject actorObject = GameObject.Instantiate(rScenePrefab.ScenePrefabObj);
                return actorObject;
            }
            return null;
        }

        public GameObject GetDiamondPrefab(string rDiamondName)
        {
            ScenePrefab rScenePrefab = null;
            mAllSceneAssets.TryGetValue(rDiamondName, ref rScenePrefab);
            // Returns the prefab itself, not an instance, or null if the name is absent.
            return rScenePrefab?.ScenePrefabObj;
        }

        private PlayerScene CreateOnePlayerScene(string rStageStr, float fCurHeight, float fZInterval, PlayerScene rLastPlayerScene)
        {
            var rScenePrefab = mAllSceneAssets["Scene" + rStageStr];
            GameObject sceneObject = GameObject.Instantiate(rScenePrefab.ScenePrefabObj);
            sceneObject.SetActive(true);
            if (rLastPlayerScene == null)
            {
                sceneObject.transform.position = Vector3.zero;
            }
            else
            {
                // Centre z is the previous end plus half this length plus the gap: with a previous
                // end of 50, length 75 and gap g, the centre is 87.5+g and the span runs from 50+g
                // to 125+g.
                sceneObject.transform.position = new Vector3(0, fCurHeight, rLastPlayerScene.SceneLastPos + rScenePrefab.SenceLength / 2 + fZInterval);
            }
            var rCurPlayerScene = new PlayerScene
            {
                ScenObj = sceneObject,
                SceneStartPos = sceneObject.transform.position.z - rScenePrefab.SenceLength / 2,
                SceneLastPos = sceneObject.transform.position.z + rScenePrefab.SenceLength / 2
            };

            string rDecPath = "2_";
            if (rStageStr == "2_0" || rStageStr == "2_999")
            {
                rDecPath = rStageStr;
            }
            else
            {
                // Ordinary segments pick decoration by tile count, so a 3-tile segment uses
                // "Scenedec2_2"; start and finish pieces use their own suffix.
                rDecPath += (rScenePrefab.SceneTileCount - 1).ToString();
            }
            var rDecPrefab = mAllSceneAssets["Scenedec" + rDecPath];
            var rDecObj = GameObject.Instantiate(rDecPrefab.ScenePrefabObj);
            rDecObj.transform.position = sceneObject.transform.position;
            rCurPlayerScene.ScenDecObj = rDecObj;
            // Diamonds are placed only on ordinary segments, not on the start or finish pieces.
            if ((rStageStr != "2_0" && rStageStr != "2_999") && sceneObject != null)
            {
                mItemManager.CreatDiamondOnScene(rCurPlayerScene);
            }
            var cameraPos = TSingleton<World>.Instance.GameMode.MainCamera.transform.position;
            var distance = Vector3.Distance(rDecObj.transform.position, cameraPos);
            // The same 150-unit threshold is used later by SetDecActiveByViewDistance.
            rCurPlayerScene.ScenDecObj.SetActive(distance < 150);
            PlayerScenes.Add(rCurPlayerScene);

            return rCurPlayerScene;
        }

        public void SetDecActiveByViewDistance()
        {
            if (PlayerScenes == null)
            {
                return;
            }
            for (int i = 0; i < PlayerScenes.Count; i++)
            {
                var rDecPos = PlayerScenes[i].ScenDecObj.transform.position;
                var rCameraPos = TSingleton<World>.Instance.GameMode.MainCamera.transform.position;
                var rDistance = Vector3.Distance(rDecPos, rCameraPos);
                PlayerScenes[i].ScenDecObj.SetActive(rDistance < 150);
            }

        }

        public void ResetStage()
        {
            // Must destroy first, because CreateScenes appends to PlayerScenes instead of clearing
            // it.
            Destroy();
            CreateScenes(TSingleton<Account>.Instance.GameLevel.Value.CurStageID);
            SetDecActiveByViewDistance();
        }

        public void EndlessModeUpdateScene()
        {
            if (EndlessStagePaths == null || EndlessStagePaths.Count == 0)
            {
                return;
            }
            float rCameraPos = TSingleton<World>.Instance.GameMode.MainCamera.transform.position.z;
            float rSceneLastPos = PlayerScenes[0].SceneLastPos;

            // Once the camera's z passes the front segment's end, that segment is removed and one
            // random endless segment is appended. The count stays the same, and at most one swap
            // happens per call. This requires PlayerScenes to be non-empty.
            if (rCameraPos > rSceneLastPos)
            {
                UtilTool.SafeDestroy(PlayerScenes[0].ScenObj);
                UtilTool.SafeDestroy(PlayerScenes[0].ScenDecObj);
                PlayerScenes.RemoveAt(0);
                var rRandomValue = UnityEngine.Random.Range(0, EndlessStagePaths.Count);
                mLastPlayerScene = CreateOnePlayerScene(EndlessStagePaths[rRandomValue], mCurSceneHeight, Constant.SceneZInterval(), mLastPlayerScene);
                mCurSceneHeight -= Constant.SceneHeightInterval();
            }
        }

        public void Update()
        {
            var rGameModeState = TSingleton<World>.Instance.GameMode.GameModeState;
            // Only endless mode streams segments; level mode keeps its fixed chain.
            if (rGameModeState == GameModeState.Endless)
            {
                EndlessModeUpdateScene();
            }
        }

        public void Destroy()
        {
            for (int i = 0; i < PlayerScenes.Count; i++)
            {
                UtilTool.SafeDestroy(PlayerScenes[i].ScenObj);
                UtilTool.SafeDestroy(PlayerScenes[i].ScenDecObj);
            }
            // The tail and the height counter are left as they are; CreateScenes resets both.
            PlayerScenes.Clear();
        }
    }
}
