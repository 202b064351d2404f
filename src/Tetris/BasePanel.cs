using UnityEngine;

namespace Ohayoo.RDCenter.Base.Runtime
{
    /// <summary>
    /// A panel of a mini-game's own canvas, shown and hidden by the game rather than by OhayooUGUI.
    /// </summary>
    public abstract class BasePanel : MonoBehaviour
    {
        protected PanelType panelType;

        public abstract BasePanel Show();

        public abstract void Init();

        public abstract void Hide();

        public abstract void Destroy();
    }
}
