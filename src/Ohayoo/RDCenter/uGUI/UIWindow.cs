using System.Collections.Generic;
using UnityEngine;

namespace Ohayoo.RDCenter.uGUI
{
    /// <summary>
    /// A panel's window (UIRoot/&lt;layer&gt;/&lt;assetKey&gt;), holding its view once the prefab has
    /// loaded, and the user data its opener writes. Each layer's own object is a window too: its
    /// container, whose childWindows are the open panels of the layer, bottom to top.
    /// </summary>
    public class UIWindow : MonoBehaviour
    {
        public const string DefaultUserDataKey = "_";

        public string assetKey;
        public int windowId;
        public string layerName;
        public UIViewBase viewBehaviour;
        /// <summary>The canvas that draws the window (its layer's; worldCamera null: overlay).</summary>
        public Canvas canvas;
        public List<UIWindow> childWindows = new List<UIWindow>();

        internal bool m_closed;
        private Dictionary<string, UIUserData> m_userData = new Dictionary<string, UIUserData>();

        /// <summary>
        /// The user data "_", which every window has from the start.
        /// </summary>
        public UIUserData GetUserData()
        {
            return GetUserData(DefaultUserDataKey, true);
        }

        /// <summary>
        /// null when the key has no user data and create is false.
        /// </summary>
        public UIUserData GetUserData(string key, bool create = false)
        {
            if (!m_userData.TryGetValue(key, out UIUserData data) && create)
            {
                data = new UIUserData();
                m_userData.Add(key, data);
            }
            return data;
        }

        /// <summary>
        /// The user data as a T. With create, an entry of another type is replaced by a T holding its
        /// values; without, it gives null.
        /// </summary>
        public T GetUserData<T>(string key, bool create = false) where T : UIUserData, new()
        {
            m_userData.TryGetValue(key, out UIUserData data);
            if (data is T typed)
            {
                return typed;
            }
            if (!create)
            {
                return null;
            }
            typed = new T();
            if (data != null)
            {
                typed.CopyFrom(data);
            }
            m_userData[key] = typed;
            return typed;
        }

        public void RemoveUserData(string key)
        {
            m_userData.Remove(key);
        }

        public void CloseMyself()
        {
            UIRoot.Instance.CloseUIWindow(this);
        }
    }
}
