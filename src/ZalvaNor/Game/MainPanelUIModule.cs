namespace ZalvaNor.Game
{
    /// <summary>
    /// 主界面隐藏状态：获得物品的流程用 "MN_Hide_AllUI" 隐藏顶栏，这里记下状态并转发为
    /// "MN_Hide_AllUI_Real"，让主界面按钮和场景提示也一起隐藏
    /// </summary>
    public class MainPanelUIModule : GameModuleBase
    {
        private bool m_hideState = false;

        /// <summary>
        /// 是否处于隐藏状态
        /// </summary>
        public bool hideState => m_hideState;

        public override void Init()
        {
            base.Init();
            Messenger.AddListener<bool>("MN_Hide_AllUI", OnHideAllUI);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Messenger.RemoveListener<bool>("MN_Hide_AllUI", OnHideAllUI);
        }

        /// <summary>
        /// Only a change is relayed, so MainPanel's nesting count stays balanced. The state is set
        /// before the relay, so listeners already read the new value.
        /// </summary>
        private void OnHideAllUI(bool hide)
        {
            if (m_hideState == hide)
            {
                return;
            }

            m_hideState = hide;
            Messenger.Broadcast("MN_Hide_AllUI_Real", hide);
        }
    }
}
