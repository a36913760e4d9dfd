/*
 * For every direct child of the scene root whose name contains "scene_diamond", shows one randomly
 * chosen child of that group and hides the rest.
 */
using UnityEngine;

namespace Game
{
    public class ItemManager
    {
        public void CreatDiamondOnScene(PlayerScene rPlayerScene)
        {
            Transform rTransform = rPlayerScene.ScenObj.transform;
            for (int i = 0; i < rTransform.childCount; i++)
            {
                Transform rChild = rTransform.GetChild(i);
                if (rChild.name.Contains("scene_diamond"))
                {
                    // Integer Random.Range excludes its upper bound, so the index is 0 to
                    // childCount-1.
                    int randomIndex = Random.Range(0, rChild.childCount);
                    for (int j = 0; j < rChild.childCount; j++)
                    {
                        Transform rObj = rChild.GetChild(j);
                        rObj.gameObject.SetActive(randomIndex == j);
                    }
                }
            }
        }
    }
}
