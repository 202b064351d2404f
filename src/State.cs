/// <summary>
/// Base class for states held by StateMachine: RegisterState sets name and stateMachine and then
/// calls OnCreate, and the machine calls the virtual hooks on switch, push, pop and each frame.
/// isCurrentState reads stateMachine, so it throws until the state is registered.
/// </summary>
public class State
{
    private string m_name = "(not set)";
    private StateMachine m_stateMachine;

    public string name
    { 
        get { return m_name; } 
        set { m_name = value; } 
    }


    public StateMachine stateMachine
    {
        get { return m_stateMachine; }
        set { m_stateMachine = value; }
    }

        

    public bool isCurrentState
    {
        get { return (m_stateMachine.currentState == this); }
    }
    
    public virtual void OnCreate(params object[] args) { }
    public virtual void OnEnter(State previous, params object[] args) { }
    public virtual void OnExit(State next) { }
    public virtual void OnPush(State next) { }
    public virtual void OnPop(State previous) { }
    public virtual void OnUpdate() { }
    public virtual void OnFixedUpdate() { }
    public virtual void OnLateUpdate() { }
    public virtual void OnGUI() { }

    public virtual void OnApplicationFocus(bool pause) { }    
}
