public class DialogueData
{
    public int id;
    /// <summary>
    /// 对话字符串
    /// </summary>
    public string dialogueStr;
    /// <summary>
    /// 弹出物品Id（需要检测的特殊ID）
    /// </summary>
    public int item_Id;
    /// <summary>
    /// 需要弹出的NPCid
    /// </summary>
    public int npc_Id;
    /// <summary>
    /// 对话有效状态下调用的多次接口
    /// </summary>
    public int npcResult;
    /// <summary>
    /// 多次接口对应的调用参数
    /// </summary>
    public int npcResultValue;
    /// <summary>
    /// 调用的参数，如多少次完成后参数加多少
    /// </summary>
    public int npcResultParam;
}
