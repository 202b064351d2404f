using UnityEngine;

namespace Ohayoo.RDCenter.uGUI
{
    /// <summary>
    /// The view of a panel prefab. uiWindow is set before OnViewOpen; OnViewClose runs inside the call
    /// that closes the window, before the view is destroyed.
    /// </summary>
    public abstract class UIViewBase : MonoBehaviour
    {
        public UIWindow uiWindow { get; internal set; }

        protected virtual void OnViewOpen()
        {
        }

        protected virtual void OnViewClose()
        {
        }

        public void CloseParentWindow()
        {
            uiWindow.CloseMyself();
        }

        internal void ViewOpen()
        {
            OnViewOpen();
        }

        internal void ViewClose()
        {
            OnViewClose();
        }
    }
}
