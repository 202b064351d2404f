using System.Collections.Generic;
using UnityEngine;

namespace Ohayoo.RDCenter.uGUI
{
    /// <summary>
    /// The root of every panel: the object "UIRoot" (tag "GuiRoot"), kept across scene loads, with one
    /// child per layer, "Normal" below "Top", and the windows under their layer:
    /// UIRoot/&lt;layer&gt;/&lt;assetKey&gt;/&lt;assetKey&gt; (window, then the view's prefab instance).
    /// A layer of another name is added on top when first used.
    /// </summary>
    public class UIRoot : MonoBehaviour
    {
        private const int LayerSortingStep = 100;

        private static UIRoot s_instance;

        /// <summary>
        /// The UIRoot of the scene, made (and kept across scene loads) when there is none.
        /// </summary>
        public static UIRoot Instance
        {
            get
            {
                if (!s_instance)
                {
                    s_instance = (UIRoot)FindObjectOfType(typeof(UIRoot));
                    if (!s_instance)
                    {
                        GameObject root = new GameObject("UIRoot");
                        root.tag = "GuiRoot";
                        root.AddComponent<RectTransform>();
                        DontDestroyOnLoad(root);
                        s_instance = root.AddComponent<UIRoot>();
                    }
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Loads the panel prefabs; until it is set, windows open without a view.
        /// </summary>
        public ILoadAssetAsyncAgent loadAssetAsyncAgent;

        /// <summary>Bottom to top.</summary>
        public List<UILayer> uiLayers = new List<UILayer>();

        private int m_nextWindowId = 1;

        private void Awake()
        {
            GetOrCreateLayer("Normal");
            GetOrCreateLayer("Top");
        }

        /// <summary>
        /// The open (or still loading) window of the key in the layer, or null. windowId -1: any id.
        /// </summary>
        public UIWindow GetUIWindowInLayer(string assetKey, int windowId, string layerName)
        {
            UILayer layer = GetLayer(layerName);
            if (layer == null)
            {
                return null;
            }
            foreach (UIWindow window in layer.GetWindowContainer().childWindows)
            {
                if (window.assetKey == assetKey && (windowId == -1 || window.windowId == windowId))
                {
                    return window;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs the view's OnViewClose, takes the window out of its layer at once and destroys it with
        /// its view. A window still loading gets no OnViewClose and its prefab is not used. null, or a
        /// window already closed, does nothing.
        /// </summary>
        public void CloseUIWindow(UIWindow window)
        {
            if (!window || window.m_closed)
            {
                return;
            }
            window.m_closed = true;
            if (window.viewBehaviour)
            {
                window.viewBehaviour.ViewClose();
            }
            UILayer layer = GetLayer(window.layerName);
            if (layer != null)
            {
                layer.GetWindowContainer().childWindows.Remove(window);
            }
            Destroy(window.gameObject);
        }

        internal UIWindow GetOrOpenUIWindow(string assetKey, string layerName)
        {
            UIWindow window = GetUIWindowInLayer(assetKey, -1, layerName);
            if (window)
            {
                return window;
            }

            UILayer layer = GetOrCreateLayer(layerName);
            GameObject go = new GameObject(assetKey);
            go.AddComponent<RectTransform>();
            go.transform.SetParent(layer.transform, false);
            window = go.AddComponent<UIWindow>();
            window.assetKey = assetKey;
            window.layerName = layerName;
            window.windowId = m_nextWindowId++;
            window.canvas = layer.canvas;
            window.GetUserData();
            layer.GetWindowContainer().childWindows.Add(window);

            if (loadAssetAsyncAgent == null)
            {
                Debug.LogError("UIRoot: no loadAssetAsyncAgent, panel " + assetKey + " opens without a view");
                return window;
            }
            loadAssetAsyncAgent.LoadPanelAsync(assetKey, prefab => OnPanelLoaded(window, prefab));
            return window;
        }

        private void OnPanelLoaded(UIWindow window, GameObject prefab)
        {
            if (!window || window.m_closed)
            {
                return;
            }
            if (prefab == null)
            {
                Debug.LogError("UIRoot: the prefab of panel " + window.assetKey + " can't be loaded; the window has no view");
                return;
            }
            GameObject instance = Instantiate(prefab, window.transform);
            instance.name = window.assetKey;
            UIViewBase view = instance.GetComponent<UIViewBase>();
            if (view)
            {
                view.uiWindow = window;
                window.viewBehaviour = view;
            }
            instance.SetActive(true);
            if (view)
            {
                view.ViewOpen();
            }
        }

        private UILayer GetLayer(string layerName)
        {
            foreach (UILayer layer in uiLayers)
            {
                if (layer.layerName == layerName)
                {
                    return layer;
                }
            }
            return null;
        }

        private UILayer GetOrCreateLayer(string layerName)
        {
            UILayer layer = GetLayer(layerName);
            if (layer != null)
            {
                return layer;
            }
            GameObject go = new GameObject(layerName);
            go.AddComponent<RectTransform>();
            go.transform.SetParent(transform, false);
            layer = go.AddComponent<UILayer>();
            layer.layerName = layerName;
            layer.canvas = go.AddComponent<Canvas>();
            layer.canvas.sortingOrder = uiLayers.Count * LayerSortingStep;
            layer.windowContainer = go.AddComponent<UIWindow>();
            layer.windowContainer.assetKey = layerName;
            layer.windowContainer.layerName = layerName;
            layer.windowContainer.canvas = layer.canvas;
            uiLayers.Add(layer);
            return layer;
        }
    }
}
