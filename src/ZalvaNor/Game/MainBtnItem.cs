using UnityEngine;

namespace ZalvaNor.Game
{
    /// <summary>
    /// 主界面按钮的基类；MainPanel 打开时调用 Init，主界面隐藏和恢复时通知
    /// </summary>
    public class MainBtnItem : MonoBehaviour
    {
        public virtual void Init()
        {
        }

        /// <summary>
        /// 主界面开始隐藏
        /// </summary>
        public virtual void OnStartHide()
        {
        }

        /// <summary>
        /// 主界面恢复显示
        /// </summary>
        public virtual void OnMainPanelReset()
        {
        }
    }
}
