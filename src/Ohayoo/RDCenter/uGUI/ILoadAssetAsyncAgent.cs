using System;
using UnityEngine;

namespace Ohayoo.RDCenter.uGUI
{
    /// <summary>
    /// Loads the prefab of a panel for UIRoot.
    /// </summary>
    public interface ILoadAssetAsyncAgent
    {
        /// <summary>
        /// onLoaded runs after this call has returned (on a later frame) with the prefab, or with null
        /// when it can't be loaded.
        /// </summary>
        void LoadPanelAsync(string assetKey, Action<GameObject> onLoaded);
    }
}
