using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Stack-based state machine. Only the current (top) state receives the per-frame callbacks.
/// </summary>
public class StateMachine
{
    private State m_currentState;    
    private Stack m_stateStack = new Stack();
    
    protected SortedDictionary<string, State> m_states = new SortedDictionary<string, State>();
    public int m_npcID = 0;
    public State currentState
    {
        get { return m_currentState; }
    }

    public SortedDictionary<string, State>.Enumerator GetEnumerator()
    {
        return m_states.GetEnumerator();
    }

    public int StackCount
    {
        get { return m_stateStack.Count; }
    }



    public StateMachine()
    {
        // A "(none)" state is always registered. Unknown names and an emptied stack fall back to
        // it, so currentState is never null after a switch.
        RegisterState("(none)", new State());
        m_currentState = State("(none)");
    }

    /// <summary>
    /// Clear replaces the collections without calling OnExit or OnPop on the states it drops.
    /// </summary>
    public void Clear()
    {
        m_currentState = null;
        m_stateStack = new Stack();
        m_states = new SortedDictionary<string, State>();
        RegisterState("(none)", new State());
        m_currentState = State("(none)");
    }

    public void Update()
    {
        if (m_currentState != null)
        {
            m_currentState.OnUpdate();
        }
    }

    public void FixedUpdate()
    {
        if (m_currentState != null)
        {
            m_currentState.OnFixedUpdate();
        }
    }

    public void LateUpdate()
    {
        if (m_currentState != null)
        {
            m_currentState.OnLateUpdate();
        }
    }

    public void OnGUI()
    {
        if (m_currentState != null)
        {
            m_currentState.OnGUI();
        }
    }

    public void OnApplicationFocus(bool focus)
    {
        if (m_currentState != null)
        {
            m_currentState.OnApplicationFocus(focus);
        }
    }

    public string StateStackToString()
    {
        string stackState = "(none)";
        // A Stack enumerates from top to bottom, so the text shows the newest state first after
        // "(none)".
        foreach (State state in m_stateStack)
        {
            stackState += "->" + state.name;
        }
        return stackState;
    }

    public bool IsStateOnStack(State state)
    {
        return m_stateStack.Contains(state);
    }

    /// <summary>
    /// SwitchState replaces the top of the stack rather than growing it. The previous state gets
    /// OnExit, not OnPop.
    /// </summary>
    public virtual void SwitchState(string name, params object[] args)
    {
        State state = State(name);
        if (state == null)
            state = State("(none)");

        if (m_currentState != null)
        {
            m_currentState.OnExit(state);
        }


        if (m_stateStack.Count > 0)
        {
            m_stateStack.Pop();
        }

        State oldState = m_currentState;
        m_currentState = state;

        
        m_stateStack.Push(m_currentState);

        
        m_currentState.OnEnter(oldState, args);
    }

    /// <summary>
    /// Pushes the given state onto the state stack.  The specified
    /// state is now active, and the previous state is no longer active.
    /// </summary>
    public void Push(string name, params object[] args)
    {
        State state = State(name);
        if (state == null)
            state = State("(none)");

        if (m_currentState != null)
        {
            m_currentState.OnPush(state);
        }

        State oldState = m_currentState;
        m_currentState = state;

        m_stateStack.Push(m_currentState);

        m_currentState.OnEnter(oldState, args);
    }

    /// <summary>
    /// Pops the top state off the stack.  If the stack is not empty, the previous state
    /// is now active.
    /// </summary>
    public void Pop()
    {
        State newState = null;
        m_stateStack.Pop();
        if (m_stateStack.Count > 0)
            newState = (State)m_stateStack.Peek();

        if (newState == null)
            newState = State("(none)");

        if (m_currentState != null)
        {
            m_currentState.OnExit(newState);
        }

        State oldState = m_currentState;
        m_currentState = newState;



        m_currentState.OnPop(oldState);
    }

    /// <summary>
    /// Register a state object with the state machine. 'name' must be unique.
    /// </summary>
    public void RegisterState(string name, State state, params object[] args)
    {
        m_states.Add(name, state);
        state.name = name;
        state.stateMachine = this;

        state.OnCreate(args);
    }

    /// <summary>
    /// Retrieve a state with a given name. Rememeber, the name is case sensitive.
    /// </summary>
    public State State(string name)
    {
        State state;
        if (m_states.TryGetValue(name, out state))
        {
            return state;
        }
        return null;
    }

    /// <summary>
    /// Retrieve a state with a given name cast to T, returning null if no state
    /// with that name is registered
    /// </summary>
    public T State<T>(string name) where T : State
    {
        State state;
        if (m_states.TryGetValue(name, out state))
        {
            return (T)state;
        }
        return null;
    }
}
