/*
 * Shows dialogs one at a time. Callers queue a priority and an action, and the singleton's Update
 * runs the best pending request whenever none is current. Higher priority wins, and ties go to the
 * lower sequence index, so equal priorities run in arrival order. A dispatched request stays
 * current until OnDialogClose or ClearAll is called, so the code that shows the dialog must report
 * its closing or no later request runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ohayoo.Merge.DialogQueue
{
    /// <summary>
    /// 对话框显示队列，如队列中排序，相同优先级将优先展示先进入的对话框
    /// </summary>
    public class DialogRequest
    {
        /// <summary>
        /// Shared by all requests and incremented once per constructed request, so a request built
        /// later gets a larger index and loses ties to earlier ones of the same priority.
        /// </summary>
        public static int totalIndex = 1;

        public int priority;

        public Action action;

        public int index; //进入队列的顺序

        public bool autoClose;

        public DialogRequest(int _priority, Action _action)
        {
            priority = _priority;
            action = _action;
            index = totalIndex++;
        }
    }

    /// <summary>
    /// 对话框显示队列，如队列中排序
    /// </summary>
    public class DialogQueue : MonoSingleton<DialogQueue>
    {
        /// <summary>
        /// Holds pending requests by reference, so two requests with the same priority and action
        /// are still separate entries.
        /// </summary>
        private HashSet<DialogRequest> m_requests = new HashSet<DialogRequest>();
        
        private DialogRequest _curReq = null; //当前获得优先权的Dialog

        /// <summary>
        /// Priority 0 is added only when no dialog is open or waiting, so a low-priority dialog is
        /// dropped rather than waiting behind others; immediateUpdate has no effect.
        /// </summary>
        public void AddShowDialogRequest(int priority, Action action, bool immediateUpdate = false)
        {
            if (priority == 0 && !IsEmpty) return;
            m_requests.Add(new DialogRequest(priority, action));
        }

        public bool IsEmpty
        {
            get { return _curReq == null && m_requests.Count == 0; }
        }

        public void OnDialogClose()
        {
            _curReq = null;
        }

        public void ClearAll()
        {
            m_requests.Clear();
            _curReq = null;
        }

        private void Update()
        {
            if (m_requests.Count == 0) return;

            if (_curReq == null)
            {
                var req = m_requests.First();
                foreach (var r in m_requests)
                {
                    if (r.priority > req.priority ||
                        (r.priority == req.priority && r.index < req.index)
                    )
                        req = r;
                }

                // Set before the action runs, so a priority-0 request added from inside the action
                // sees a non-empty queue and is dropped. Example: pending (2, #5), (3, #7) and (3,
                // #6) selects (3, #6).
                _curReq = req;
                m_requests.Remove(req);

                if (req.action != null) {
                    req.action.Invoke();
                }
                    
            }
        }
    }
}
