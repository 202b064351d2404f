/*
 * Tests the timer manager's time and frame tasks by recording each callback's tag together with
 * the Update call it fired in, then comparing the recorded list to the expected order. The
 * constructor resets the engine host and releases the manager singleton before taking its
 * instance, so each test works on a freshly obtained manager. RunFrames drives Update and advances
 * the call counter, so an entry such as "x@n" means the task ran in the call that starts at n ×
 * 100 ms.
 */
using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The timer manager's time and frame tasks, driven by TimerManager.Update. Each frame here is
    /// 100 ms; the task due at time t runs in the Update call that starts at t.
    /// </summary>
    public class TimerManagerTests
    {
        readonly List<string> m_fired = new List<string>();
        readonly TimerManager m_timers;
        int m_call;

        public TimerManagerTests()
        {
            UnityEngine.EngineHost.Reset();
            TimerManager.Release();
            m_timers = TimerManager.instance;
        }

        AsyncTaskBase.AsyncTaskCB Record(string tag)
        {
            // The lambda reads m_call when the task runs, not when Record is called, so each entry
            // carries the call it fired in.
            return seq => m_fired.Add(tag + "@" + m_call);
        }

        void RunFrames(int count)
        {
            // m_call is increased only after each Update, so the first call is numbered 0.
            for (int i = 0; i < count; i++, m_call++)
                m_timers.Update(0.1f);
        }

        // A positive loop count is the number of runs after the first (each run uses one), 0 is a single run.
        [Fact]
        public void TimersWithDifferentIntervalsAndLoopsFireInDueOrder()
        {
            object owner = new object();
            m_timers.AddTimer(300, 0, Record("once300"), owner);
            m_timers.AddTimer(200, 3, Record("loop200"), owner);
            m_timers.AddTimer(500, 2, Record("loop500"), owner);

            RunFrames(20);

            // loop200 with loop count 3 runs four times, at 200, 400, 600 and 800 ms, which are
            // calls 2, 4, 6 and 8. loop500 with loop count 2 runs at calls 5, 10 and 15, and
            // once300 runs once, at call 3.
            Assert.Equal(new[] { "loop200@2", "once300@3", "loop200@4", "loop500@5", "loop200@6", "loop200@8", "loop500@10", "loop500@15" }, m_fired);
        }

        [Fact]
        public void FrameTaskFiresOnItsFrameAndIntervalZeroOnTheNextUpdate()
        {
            object owner = new object();
            m_timers.AddFrameTask(3, 0, Record("frame3"), owner);
            m_timers.AddFrameTask(0, 0, Record("frame0"), owner);
            m_timers.AddFrameTask(0, 2, Record("every"), owner);

            RunFrames(6);

            // An interval of 0 runs in call 0, so "every", with 2 further runs, fires at calls 0,
            // 1 and 2.
            Assert.Equal(new[] { "frame0@0", "every@0", "every@1", "every@2", "frame3@3" }, m_fired);
        }

        [Fact]
        public void RemovingByOwnerStopsItsTimersAndFrameTasksOnly()
        {
            object removed = new object(), kept = new object();
            m_timers.AddTimer(100, -1, Record("removedTimer"), removed);
            m_timers.AddFrameTask(1, -1, Record("removedFrame"), removed);
            m_timers.AddTimer(300, 0, Record("keptTimer"), kept);
            m_timers.AddFrameTask(2, 0, Record("keptFrame"), kept);
            RunFrames(2);
            // The removed owner's tasks already fired in call 1, so the list is cleared to keep
            // only the fires that follow the removal.
            m_fired.Clear();

            m_timers.RemoveTimersByClass(removed);
            m_timers.RemoveFrameTasksByObject(removed);
            RunFrames(5);

            Assert.Equal(new[] { "keptFrame@2", "keptTimer@3" }, m_fired);
        }

        [Fact]
        public void RemoveTimerWithInvokeRunsItOnceAtOnceAndNeverAgain()
        {
            int seq = m_timers.AddTimer(200, 3, Record("t"), new object());
            RunFrames(1);

            m_timers.RemoveTimer(seq, true);
            // The timer is due at call 2, but invoking on removal runs it now, while m_call is 1.
            Assert.Equal(new[] { "t@1" }, m_fired);

            RunFrames(10);
            Assert.Equal(new[] { "t@1" }, m_fired);
        }

        [Fact]
        public void RemovingOneOfTwoTimersDueTogetherKeepsTheOther()
        {
            object owner = new object();
            int first = m_timers.AddTimer(200, 0, Record("first"), owner);
            m_timers.AddTimer(200, 0, Record("second"), owner);

            m_timers.RemoveTimer(first);
            RunFrames(4);

            Assert.Equal(new[] { "second@2" }, m_fired);
        }

        [Fact]
        public void NegativeLoopCountRepeatsUntilRemoved()
        {
            int seq = m_timers.AddTimer(100, -1, Record("forever"), new object());
            // A looping task may also remove itself from its own callback.
            m_timers.AddFrameTask(1, -1, s => { m_fired.Add("self@" + m_call); m_timers.RemoveFrameTask(s); }, new object());
            RunFrames(4);
            m_timers.RemoveTimer(seq);
            RunFrames(4);

            // The self-removing frame task fires once, at call 1. The 100 ms timer fires at calls
            // 1 to 3 and is removed before call 4.
            Assert.Equal(new[] { "forever@1", "self@1", "forever@2", "forever@3" }, m_fired);
        }
    }
}
