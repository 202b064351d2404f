/// <summary>
/// Base class for a running dialogue. Init stores the dialogue id, guid and story flag for
/// subclasses, and selection and MoveNext do nothing here. OnUpdate returns true until a subclass
/// sets finish, then false.
/// </summary>
public class DialogueDataBase
{
    protected bool finish;
    public bool isStory;
    public int systemDialogueID;
    public long guid;

    /// <summary>
    /// 对话初始化
    /// </summary>
    protected void Init(int systemDialogueID_, long guid_, bool isStory_)
    {
        systemDialogueID = systemDialogueID_;
        guid = guid_;
        isStory = isStory_;
    }

    /// <summary>
    /// 选择时触发
    /// </summary>
    /// <param name="id"></param>
    public virtual void OnSelectItemId(int id)
    {

    }

    /// <summary>
    /// 对话进行下一步
    /// </summary>
    public virtual void MoveNext(bool skipTime = false)
    {

    }

    /// <summary>
    /// 计时器
    /// </summary>
    public virtual bool OnUpdate(float deltaTime)
    {
        return finish ? false : true;
    }
}
