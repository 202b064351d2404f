using UnityEngine;

namespace Ohayoo.RDCenter.uGUI
{
    /// <summary>
    /// A named layer under UIRoot, with the canvas that draws its windows. Layers later in
    /// UIRoot.uiLayers draw above earlier ones.
    /// </summary>
    public class UILayer : MonoBehaviour
    {
        public string layerName;
        public Canvas canvas;
        public UIWindow windowContainer;

        /// <summary>
        /// The layer's own window; its childWindows are the open panels of the layer.
        /// </summary>
        public UIWindow GetWindowContainer()
        {
            return windowContainer;
        }
    }
}
