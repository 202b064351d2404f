/*
 * Runs a StateMachine with three registered recording states and checks the exact order of hook
 * calls that SwitchState, Push, Pop and Update produce. It also checks how the stack count
 * changes, how unknown names and an emptied stack fall back to the "(none)" state, and how
 * RegisterState names a state, calls OnCreate and refuses a repeated name.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
    /// <summary>The stack state machine: which hooks switch, push and pop call, and the "(none)" fallback.</summary>
    public class StateMachineTests
    {
        /// <summary>
        /// Every instance appends to the one log it is given, so the entries of all three states
        /// form a single ordered sequence the tests compare as a whole.
        /// </summary>
        sealed class RecordingState : State
        {
            readonly List<string> m_log;
            public RecordingState(List<string> log) { m_log = log; }

            /// <summary>
            /// Turns a null neighbour into "null", yet the expected logs show "(none)" where there
            /// is no real neighbour, so the machine hands the hooks its named fallback state rather
            /// than null.
            /// </summary>
            static string N(State s) { return s == null ? "null" : s.name; }

            public override void OnCreate(params object[] args) { m_log.Add(name + ".OnCreate(" + string.Join(",", args) + ")"); }
            /// <summary>
            /// The comma and arguments are added only when arguments were passed, which gives
            /// "A.OnEnter((none),7)" for SwitchState("A", 7) and "B.OnEnter(A)" for Push("B").
            /// </summary>
            public override void OnEnter(State previous, params object[] args) { m_log.Add(name + ".OnEnter(" + N(previous) + (args.Length > 0 ? "," + string.Join(",", args) : "") + ")"); }
            public override void OnExit(State next) { m_log.Add(name + ".OnExit(" + N(next) + ")"); }
            public override void OnPush(State next) { m_log.Add(name + ".OnPush(" + N(next) + ")"); }
            public override void OnPop(State previous) { m_log.Add(name + ".OnPop(" + N(previous) + ")"); }
            public override void OnUpdate() { m_log.Add(name + ".OnUpdate"); }
        }

        readonly List<string> m_log = new List<string>();
        readonly StateMachine m_sm = new StateMachine();

        /// <summary>
        /// xUnit builds a new instance for each test, so each test starts with its own log and
        /// machine; the log is cleared after registration so no OnCreate entries reach the expected
        /// sequences.
        /// </summary>
        public StateMachineTests()
        {
            UnityEngine.EngineHost.Reset();
            foreach (string n in new[] { "A", "B", "C" })
                m_sm.RegisterState(n, new RecordingState(m_log));
            m_log.Clear();
        }

        [Fact]
        public void SwitchPushAndPopCallTheirHooksAndOnlyTheTopStateUpdates()
        {
            m_sm.SwitchState("A", 7);
            m_sm.Push("B");
            m_sm.Update();
            m_sm.Pop();
            m_sm.Update();

            // Push calls the covered state's OnPush before the new top's OnEnter, and Pop calls
            // OnExit on the leaving state before OnPop on the uncovered one; only the top state
            // receives OnUpdate.
            Assert.Equal(new[]
            {
                "A.OnEnter((none),7)",
                "A.OnPush(B)", "B.OnEnter(A)",
                "B.OnUpdate",
                "B.OnExit(A)", "A.OnPop(B)",
                "A.OnUpdate",
            }, m_log);
            Assert.Same(m_sm.State("A"), m_sm.currentState);
            Assert.Equal(1, m_sm.StackCount);
        }

        [Fact]
        public void SwitchReplacesTheTopOfTheStackInsteadOfGrowingIt()
        {
            m_sm.SwitchState("A");
            m_sm.Push("B");
            m_log.Clear();

            // With A and B on the stack, switching replaces B, so the count stays 2 and the
            // listing runs "(none)", then C as the top, then A.
            m_sm.SwitchState("C");
            Assert.Equal(new[] { "B.OnExit(C)", "C.OnEnter(B)" }, m_log);
            Assert.Equal(2, m_sm.StackCount);
            Assert.Equal("(none)->C->A", m_sm.StateStackToString());
            Assert.False(m_sm.IsStateOnStack(m_sm.State("B")));

            m_log.Clear();
            // Popping C uncovers A, which gets OnPop(C) and not OnEnter.
            m_sm.Pop();
            Assert.Equal(new[] { "C.OnExit(A)", "A.OnPop(C)" }, m_log);
        }

        [Fact]
        public void UnknownNamesFallBackToNone()
        {
            m_sm.SwitchState("A");
            // An unregistered name does not throw: the current state becomes the fallback, a Push
            // of an unknown name still adds an entry, and State() returns null for that name.
            m_sm.SwitchState("Missing");
            Assert.Equal("(none)", m_sm.currentState.name);

            m_sm.Push("AlsoMissing");
            Assert.Equal("(none)", m_sm.currentState.name);
            Assert.Equal(2, m_sm.StackCount);
            Assert.Null(m_sm.State("Missing"));
        }

        [Fact]
        public void PoppingTheLastStateLeavesNoneCurrent()
        {
            m_sm.SwitchState("A");
            m_log.Clear();

            // Popping the only state passes the fallback to OnExit as the next state and empties
            // the stack.
            m_sm.Pop();

            Assert.Equal(new[] { "A.OnExit((none))" }, m_log);
            Assert.Equal("(none)", m_sm.currentState.name);
            Assert.Equal(0, m_sm.StackCount);
        }

        [Fact]
        public void RegisterNamesTheStateCallsOnCreateAndRejectsADuplicateName()
        {
            var d = new RecordingState(m_log);
            // Extra arguments reach OnCreate, which joins 1 and "x" into "1,x"; registration also
            // sets the state's stateMachine, and a second "D" throws ArgumentException.
            m_sm.RegisterState("D", d, 1, "x");

            Assert.Equal(new[] { "D.OnCreate(1,x)" }, m_log);
            Assert.Same(m_sm, d.stateMachine);
            Assert.Same(d, m_sm.State<RecordingState>("D"));
            Assert.Throws<ArgumentException>(() => m_sm.RegisterState("D", new RecordingState(m_log)));
        }
    }
}
