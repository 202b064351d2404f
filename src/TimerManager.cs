/// <summary>
/// 一个异步操作
/// </summary>
public class AsyncTaskBase : ICompareFind
{
    /// <summary>
    /// The callback receives the task's own sequence number.
    /// </summary>
    public delegate void AsyncTaskCB(int sequence);
    //0表示只执行一次，负数表示无穷
    private int m_loopCount;
    private int m_sequence;
    private int m_executeFlag;
    private int m_interval;
    private AsyncTaskCB m_action;
    private object m_belongObj;

    public AsyncTaskBase(int curFlag,int interval,int loopCount,int sequence, AsyncTaskCB action,object obj )
    {
        // The first run is due one interval after creation. For example, time 1000 with interval
        // 500 gives 1500.
        m_executeFlag = curFlag + interval;
        m_interval = interval;
        m_loopCount = loopCount;
        m_sequence = sequence;
        m_action = action;
        m_belongObj = obj;
    }

    //取出关联拥有对象
    public object GetBelongObj()
    {
        return m_belongObj;
    }

    public bool IsLoop()
    {
        if(m_loopCount > 0)
        {
            return true;
        }
        else if (m_loopCount == 0)
        {
            return false;
        }
        else
        {
            return true;//负数无穷
        }

    }

    public void Execute()
    {
        if (m_action != null )
        {
            m_action(m_sequence);
        }
        // A positive count means that many runs. One run is used per call, so loop = 2 runs three
        // times in total: the count goes 2 to 1 to 0, and then IsLoop is false.
        if( m_loopCount > 0)
        {
            m_loopCount--;
        }

    }

    public void UpdateExecuteFlag()
    {
        m_executeFlag += m_interval;
    }

    public int GetExecuteFlag()
    {
        return m_executeFlag;
    }

    public bool IsSequenceMatched(int sequence)
    {
        return m_sequence == sequence;
    }

    /// <summary>
    /// The order is reversed so that the earliest due task compares greatest. This puts the soonest
    /// task at the top of the max-heap.
    /// </summary>
    public int CompareTo(object obj)
    {
        AsyncTaskBase pTimerTask = obj as AsyncTaskBase;
        if (m_executeFlag > pTimerTask.GetExecuteFlag())
        {
            return -1;
        }
        else if (m_executeFlag < pTimerTask.GetExecuteFlag())
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Tasks are identified by sequence, so two tasks due at the same time are still told apart.
    /// </summary>
    public bool FindTo(object obj)
    {
        return m_sequence == (obj as AsyncTaskBase).m_sequence;
    }
}

public class AsyncTaskHeap : HydraHeap<AsyncTaskBase>
{
    public void Update(int curTime)
    {
        // This runs every task that is due, earliest first. A looping task whose next due time is
        // still at or before curTime runs again in the same pass. With an interval of 0 it is
        // re-pushed as still due, so the loop never exits.
        for (AsyncTaskBase task = getTop(); task != null && task.GetExecuteFlag() <= curTime; task = getTop())
        {
            pop();
            task.Execute();
            if (task.IsLoop() == true)
            {
                task.UpdateExecuteFlag();
                push(task);
            }
        }
    }

    //删除任务 唯一sequence bInvoke区分说是否管删除中直接调用操作
    public AsyncTaskBase Remove(int sequence, bool bInvoke)
    {
        for (int i = 0; i < _dataArray.Count; i++)
        {
            if (_dataArray[i].IsSequenceMatched(sequence))
            {
                AsyncTaskBase task = _dataArray[i];
                // An invoked task also uses up one of its loop count, then it is removed whatever
                // count is left.
                if (bInvoke)
                {
                    task.Execute();
                }
                delete(task);
                return task;
            }
        }
        return null;
    }

    public void Clear()
    {
        _dataArray.Clear();
    }
}
