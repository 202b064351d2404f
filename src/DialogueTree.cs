using System;
using System.Collections.Generic;

public class DialogueTree
{
    /// <summary>
    /// 对应的节点ID
    /// </summary>
    public int level_Id;
    /// <summary>
    /// 对话当前ID
    /// </summary>
    public int id;
    /// <summary>
    /// 指向下一段对话的节点
    /// </summary>
    public Dictionary<int, DialogueTree> next_dialogueTree;
    /// <summary>
    /// 当前对话信息
    /// </summary>
    public DialogueData currentDialogueData;
    /// <summary>
    /// 是否可以选择
    /// </summary>
    public bool canSelect;

    /// <summary>
    /// 已经找到的对话ID
    /// </summary>
    public List<int> nextId;

    /// <summary>
    /// 选择的字段
    /// </summary>
    public List<DialogueSelect> dialogueSelects;
    
    /// <summary>
    /// 剧情自动跳转最大时间,不填表示只有无剧情分支的才会自动播放
    /// </summary>
    public float showTime;
}

public class DialogueSelect
{
    /// <summary>
    /// 对于结果
    /// </summary>
    public String canSelect;

    /// <summary>
    /// 调用的结果
    /// </summary>
    public int result;
   
    /// <summary>
    /// 结果调用的参数值
    /// </summary>
    public int resultParam;
}
