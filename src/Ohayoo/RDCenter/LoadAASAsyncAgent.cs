using System;
using Game.Framework;
using Ohayoo.RDCenter.uGUI;
using UnityEngine;

namespace Ohayoo.RDCenter
{
    /// <summary>
    /// Loads panel prefabs through Addressables. The prefab of the panel key K is the asset
    /// "UI/Prefab/K.prefab" under ABAsset, i.e. the address "Assets/ABAsset/UI/Prefab/K.prefab"
    /// (see AssetLoaderUtil), e.g. "Assets/ABAsset/UI/Prefab/MainPanel.prefab".
    /// </summary>
    public class LoadAASAsyncAgent : ILoadAssetAsyncAgent
    {
        private const string PanelPrefabFolder = "UI/Prefab/";
        private const string PanelPrefabExtension = ".prefab";

        public void LoadPanelAsync(string assetKey, Action<GameObject> onLoaded)
        {
            AssetLoaderUtil.LoadAssetAsync<GameObject>(PanelPrefabFolder + assetKey + PanelPrefabExtension,
                (prefab, succ, path) => onLoaded(prefab));
        }
    }
}
