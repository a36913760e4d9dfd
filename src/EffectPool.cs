/*
 * Keeps one GameObject pool per effect name, all parented under a single root object created in
 * Initialize. Initialize must run before Alloc, Free or Destroy. A pool is made on the first Alloc
 * of a name, from the prefab EffectAssetLoader returns for it. It lives until Destroy disposes
 * every pool and destroys the root.
 */
using Knight.Framework;
using UnityEngine;
using Knight.Core;

namespace Game
{
    public class EffectPool : TSingleton<EffectPool>
    {
        private GameObject mPoolRootGo;
        private Dict<string, GameObjectPool> mEffectPools;

        private EffectPool()
        {
        }

        public void Initialize()
        {
            mEffectPools = new Dict<string, GameObjectPool>();
            mPoolRootGo = UtilTool.CreateGameObject("__effect_pool_root");
            mPoolRootGo.transform.position = new Vector3(0.0f, -1000.0f, 0.0f);
        }

        public GameObject Alloc(string rEffectName)
        {
            GameObjectPool rPool = null;
            if (!mEffectPools.TryGetValue(rEffectName, out rPool))
            {
                GameObject rPrefab = EffectAssetLoader.Instance.GetEffect(rEffectName);
                rPool = new GameObjectPool(mPoolRootGo, rPrefab);

                mEffectPools.Add(rEffectName, rPool);
            }

            GameObject rEffectGo = rPool.Alloc();
            // The allocated object is taken out from under the pool root and sits at the scene's
            // top level.
            rEffectGo.transform.parent = null;

            return rEffectGo;
        }

        public void Free(string rEffectName, GameObject rEffectGo)
        {
            GameObjectPool rPool = null;
            // Free needs the same name that was used in Alloc. An unknown name only logs an error,
            // and the object is left as it is.
            if (mEffectPools.TryGetValue(rEffectName, out rPool))
            {
                rPool.Free(rEffectGo);
            }
            else
            {
                Debug.LogError(string.Format("Cannot find EffectPool: {0}..", rEffectName));
            }
        }

        public void Destroy()
        {
            foreach (var rKeyValue in mEffectPools)
            {
                rKeyValue.Value.Dispose();
            }

            mEffectPools.Clear();

            UtilTool.SafeDestroy(mPoolRootGo);
        }
    }
}
