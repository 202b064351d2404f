/*
 * Stores T items in a List as an implicit binary heap where each parent compares at least as great
 * as its children, so the greatest item by CompareTo is at index 0. push sifts up from the end,
 * pop and the array constructor sift down, and delete rebuilds the heap after removing one match.
 */
using System.Collections.Generic;
using UnityEngine;

public class BinaryHeap<T> where T : ICompareFind
{
    /// <summary>
    /// Children of index i are at 2i+1 and 2i+2.
    /// </summary>
    protected List<T>   _dataArray = new List<T>();
    
    public BinaryHeap()
    {
    }

    public BinaryHeap(T[] a)
    {
        if (a.Length == 0)
            return;
        for (int i = 0; i < a.Length; i++)
        {
            _dataArray.Add(a[i]);
        }
        // Starts at the last parent and sifts each one down; with 5 items that is index (5-2)/2 =
        // 1, then 0.
        for (int i = (a.Length - 2) / 2; i >= 0; i--)
        {
            _adjustDown(i);
        }
    }
    
    //由下往上调整
    protected void _adjustUp(int Child)
    {
        int Parent = (Child - 1) / 2;
        while (Child > 0)
        {
            if (_dataArray[Parent].CompareTo(_dataArray[Child]) >= 0)
                break;
            T temp = _dataArray[Child];
            _dataArray[Child] = _dataArray[Parent];
            _dataArray[Parent] = temp;
            Child = Parent;
            Parent = (Child - 1) / 2;
        }
    }

    //由上往下调整
    protected void _adjustDown( int Parent)
    {
        for (int Child = Parent * 2 + 1; Child < _dataArray.Count; Child = Parent * 2 + 1)
        {
            if (Child + 1 < _dataArray.Count)
            {
                // Takes the greater child, so the item moved up stays at least as great as its
                // sibling.
                if (_dataArray[Child].CompareTo(_dataArray[Child + 1]) < 0)
                    Child++;
            }
            if (_dataArray[Child].CompareTo(_dataArray[Parent]) <= 0) 
                break;
            T temp = _dataArray[Child];
            _dataArray[Child] = _dataArray[Parent];
            _dataArray[Parent] = temp;
            Parent = Child;
        }

    }

    /// <summary>
    /// 压入数据
    /// </summary>
    /// <param name="a"> 压入的数据</param>
    public void push(T a)
    {
        _dataArray.Add(a);
        _adjustUp(_dataArray.Count - 1);
    }

    /// <summary>
    /// 删除第一个，弹出操作
    /// </summary>
    public void pop()
    {
        int Tail = _dataArray.Count;
        if (Tail > 0)
        {
            T temp = _dataArray[0];
            // Moves the last item to the top so RemoveAt drops the end without shifting; nothing
            // is returned, so read getTop first.
            _dataArray[0] = _dataArray[Tail - 1];
            _dataArray[Tail-1] = temp;

            _dataArray.RemoveAt(Tail - 1);
            _adjustDown(0);
        }
    }

    //查找并删除
    public bool delete(T a)
    {
        int Tail = _dataArray.Count;
        bool bDelete = false;
        for (int i = 0; i < _dataArray.Count; ++i)
        {
            if (_dataArray[i].FindTo(a))
            {
                T temp = _dataArray[i];
                _dataArray[i] = _dataArray[Tail-1];
                _dataArray[Tail - 1] = temp;

                _dataArray.RemoveAt(Tail - 1);
                Tail--;

                bDelete = true;
                break;
            }
        }
        if (bDelete)
        {
            // The swapped-in item may be out of order in either direction, so every parent is
            // sifted again.
            for (int i = (Tail - 2) / 2; i >= 0; i--)
            {
                _adjustDown(i);
            }
        }
        return bDelete;
    }

    /// <summary>
    /// 返回首个元素
    /// </summary>
    /// <returns>返回首个元素</returns>
    public T getTop()
    {
        // On empty gives default(T), which is null for classes and ends the loop in
        // AsyncTaskHeap.Update.
        if (_dataArray.Count == 0)
            return default(T);

        return _dataArray[0];
    }

    public bool isEmpty()
    {
        return _dataArray.Count > 0 ? false : true;
    }

    public virtual void print()
    {
        Debug.Log("Data-------------Heap data-------------");
        for (int i = 0; i < _dataArray.Count; i++)
            Debug.LogFormat("Data {0}:{1}", i, _dataArray[i]);
        Debug.Log("Data-------------Heap data-------------");
    }


}
