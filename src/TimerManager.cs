/*
 * Schedules callbacks and runs them from a per-frame Update. Each AsyncTaskBase holds a callback
 * with its due point, interval, loop count, id and owner; AsyncTaskHeap keeps the earliest due at
 * the top and runs those that are due. TimerManager keeps one heap counted in milliseconds summed
 * from deltaTime and one counted in frames, each with owner-to-id lists for cancelling an owner's
 * tasks together.
 */
using System.Collections.Generic;

/// <summary>
/// 一个异步操作
/// </summary>
public class AsyncTaskBase : ICompareFind
{
    public delegate void AsyncTaskCB(int sequence);
    //0表示只执行一次，负数表示无穷
    private int m_loopCount;
    private int m_sequence;
    /// <summary>
    /// Due point in the units of the heap holding the task; the constructor sets it to curFlag +
    /// interval, so interval 200 at time 500 gives 700.
    /// </summary>
    private int m_executeFlag;
    private int m_interval;
    private AsyncTaskCB m_action;
    private object m_belongObj;

    public AsyncTaskBase(int curFlag,int interval,int loopCount,int sequence, AsyncTaskCB action,object obj )
    {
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
        // A positive count means that many runs after the first. One is used per call, so loop = 2
        // runs three times in total: the count goes 2 to 1 to 0, and then IsLoop is false.
        if( m_loopCount > 0)
        {
            m_loopCount--;
        }

    }

    public void UpdateExecuteFlag(int curFlag)
    {
        // An interval of 0 is due again on the next pass, not in the same one.
        m_executeFlag = m_interval > 0 ? m_executeFlag + m_interval : curFlag + 1;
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
    /// Returns 1 when this task is due earlier, so BinaryHeap, which keeps the greatest at the top,
    /// puts the earliest task there; flags 100 against 300 give 1.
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

    public bool FindTo(object obj)
    {
        // Matches by id only, so delete removes the task with the same sequence.
        return m_sequence == (obj as AsyncTaskBase).m_sequence;
    }
}

public class AsyncTaskHeap : BinaryHeap<AsyncTaskBase>
{
    public void Update(int curTime)
    {
        // This runs every task that is due, earliest first. A looping task whose next due time is
        // still at or before curTime runs again in the same pass. It is pushed back before its
        // callback runs, so that the callback can remove it.
        for (AsyncTaskBase task = getTop(); task != null && task.GetExecuteFlag() <= curTime; task = getTop())
        {
            pop();
            if (task.IsLoop() == true)
            {
                // With an interval the next due point counts from the old one, not from curTime:
                // due 700, interval 200, seen at 750 gives 900.
                task.UpdateExecuteFlag(curTime);
                push(task);
            }
            task.Execute();
        }
    }

    //删除任务 唯一sequence bInvoke区分说是否管删除中直接调用操作
    public AsyncTaskBase Remove(int sequence, bool bInvoke)
    {
        // Linear scan by id; with bInvoke the callback runs once before removal, which also uses
        // up one loop. Returns the removed task or null.
        for (int i = 0; i < _dataArray.Count; i++)
        {
            if (_dataArray[i].IsSequenceMatched(sequence))
            {
                AsyncTaskBase task = _dataArray[i];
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
        // Drops every task without running any.
        _dataArray.Clear();
    }
}

public class TimerManager : Singleton<TimerManager>
{
    /// <summary>
    /// Replaced in Init, and m_frameTaskHeap is only created there, so the manager must be obtained
    /// through instance.
    /// </summary>
    AsyncTaskHeap m_timerTaskHeap = new AsyncTaskHeap();
    /// <summary>
    /// Owner to the ids it added. Ids of tasks that end on their own stay listed; removing them
    /// later finds nothing.
    /// </summary>
    Dictionary<object, List<int>> m_timerSeqDic = new Dictionary<object, List<int>>();

    AsyncTaskHeap m_frameTaskHeap;
    Dictionary<object, List<int>> m_frameSeqDic = new Dictionary<object, List<int>>();

    int m_currentSequence = 0;
    int m_curTime = 0;            //ms级
    int m_curFrame = 0;           //记录累计帧数

    public override void Init()
    {
        //初始化堆
        m_timerTaskHeap = new AsyncTaskHeap();
        m_frameTaskHeap = new AsyncTaskHeap();
    }

    public void Update( float deltaTime)
    {
        //执行堆中时间到达的任务
        m_timerTaskHeap.Update(m_curTime);

        // Both heaps are checked against counters before they advance, so a timer added between
        // Updates with time 0 runs in the next one.
        m_frameTaskHeap.Update(m_curFrame);

        // The cast truncates, so 0.0166 s adds 16 ms and the fraction is lost.
        m_curTime += ((int)(deltaTime * 1000.0f));
        m_curFrame++;
    }

    //添加定时器
    public int AddTimer(int time,int loop, AsyncTaskBase.AsyncTaskCB onTimeUpHandler, object obj)
    {
        // time is in ms and loop follows AsyncTaskBase's loop count; obj is a Dictionary key, so
        // it must not be null.
        ++m_currentSequence;
        m_timerTaskHeap.push(new AsyncTaskBase(m_curTime, time, loop, m_currentSequence, onTimeUpHandler, obj));
        if( m_timerSeqDic.ContainsKey(obj) )
        {
            m_timerSeqDic[obj].Add(m_currentSequence);
        }
        else
        {
            m_timerSeqDic.Add(obj, new List<int>());
            m_timerSeqDic[obj].Add(m_currentSequence);
        }
        return m_currentSequence;
    }

    //移除定时器
    public void RemoveTimer(int sequence, bool bInvoke = false)
    {
        // With bInvoke the callback runs once even if the task was not yet due.
        AsyncTaskBase timer = m_timerTaskHeap.Remove(sequence, bInvoke);
        if (timer != null)
        {
            List<int> objTimer = null;
            if (m_timerSeqDic.TryGetValue(timer.GetBelongObj(), out objTimer) )
            {
                objTimer.Remove(sequence);
            }
        }
    }

    public void RemoveTimersByClass(object obj)
    {
        List<int> objTimer = null;
        if (m_timerSeqDic.TryGetValue(obj, out objTimer))
        {
            for ( int i = 0; i < objTimer.Count; i++)
            {
                m_timerTaskHeap.Remove(objTimer[i], false);
            }
            //移除key值
            m_timerSeqDic.Remove(obj);
        }
    }

    //删除全部定时器
    public void RemoveAllTimer()
    {
        // Only millisecond timers; frame tasks are left.
        m_timerSeqDic.Clear();
        m_timerTaskHeap.Clear();
    }

    //间隔指定帧数后执行异步任务,并返回任务sequence
    public int AddFrameTask(int intervalFrame,int loop, AsyncTaskBase.AsyncTaskCB callback, object obj)
    {
        ++m_currentSequence;
        // Due at the current frame count plus intervalFrame: added at count 10 with 2, it runs in
        // the Update that sees count 12.
        m_frameTaskHeap.push(new AsyncTaskBase(m_curFrame, intervalFrame, loop, m_currentSequence, callback, obj));
        if (m_frameSeqDic.ContainsKey(obj))
        {
            m_frameSeqDic[obj].Add(m_currentSequence);
        }
        else
        {
            m_frameSeqDic.Add(obj, new List<int>());
            m_frameSeqDic[obj].Add(m_currentSequence);
        }
        return m_currentSequence;
    }

    //移除帧任务
    public void RemoveFrameTask(int taskSeq, bool bInvoke = false)
    {
        AsyncTaskBase task = m_frameTaskHeap.Remove(taskSeq, bInvoke);
        if (task != null)
        {
            List<int> tasks = null;
            if (m_frameSeqDic.TryGetValue(task.GetBelongObj(), out tasks))
            {
                tasks.Remove(taskSeq);
            }
        }
    }

    //移除所属对象的该类型全部任务
    public void RemoveFrameTasksByObject(object obj)
    {
        List<int> tasks = null;
        if (m_frameSeqDic.TryGetValue(obj, out tasks))
        {
            for (int i = 0; i < tasks.Count; i++)
            {
                m_frameTaskHeap.Remove(tasks[i], false);
            }
            m_frameSeqDic.Remove(obj);
        }
    }

    //移除所有任务
    public void RemoveAllAsyncTask()
    {
        // Only frame tasks; millisecond timers are left.
        m_frameSeqDic.Clear();
        m_frameTaskHeap.Clear();
    }

    public override void Dispose()
    {
        // Clears both heaps and lists but leaves the time, frame and id counters as they are.
        m_frameSeqDic.Clear();
        m_frameTaskHeap.Clear();
        m_timerTaskHeap.Clear();
        m_timerSeqDic.Clear();
    }
}
