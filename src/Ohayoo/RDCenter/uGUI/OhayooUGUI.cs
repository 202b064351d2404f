namespace Ohayoo.RDCenter.uGUI
{
    /// <summary>
    /// Opens and closes panels by asset key. A panel is a window in a named layer ("Normal", or "Top"
    /// above it); each key has at most one window per layer.
    /// The window is returned at once, with its user data "_" ready and no view yet. The panel prefab
    /// is loaded through UIRoot.loadAssetAsyncAgent (LoadAASAsyncAgent: the prefab of key K is at
    /// "UI/Prefab/K.prefab", i.e. the address "Assets/ABAsset/UI/Prefab/K.prefab"); on a later frame it
    /// is instantiated under the window and its UIViewBase gets OnViewOpen, so callers set user data
    /// after opening. A prefab that can't be loaded leaves the window without a view, with an error in
    /// the log.
    /// </summary>
    public static class OhayooUGUI
    {
        public static UIWindow GetOrOpenPanelUIWindow(string assetKey, string layerName = "Normal")
        {
            return UIRoot.Instance.GetOrOpenUIWindow(assetKey, layerName);
        }

        /// <summary>
        /// windowId -1 closes the key's window whatever its id. Closing a window that is not open does
        /// nothing.
        /// </summary>
        public static void ClosePanelUIWindow(string assetKey, int windowId = -1, string layerName = "Normal")
        {
            UIRoot.Instance.CloseUIWindow(UIRoot.Instance.GetUIWindowInLayer(assetKey, windowId, layerName));
        }
    }
}
