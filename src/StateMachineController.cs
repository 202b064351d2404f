/*
 * Unity component that forwards its Update, FixedUpdate, LateUpdate, OnGUI and OnApplicationFocus
 * calls to an assigned StateMachine, skipping each while no machine is set or while paused.
 */
using UnityEngine;

public class StateMachineController : MonoBehaviour 
{
    private StateMachine m_stateMachine;
    /// <summary>
    /// new bool() is false, so the controller starts unpaused.
    /// </summary>
    private bool m_isPaused = new bool();

    [SerializeField]
    private string m_currentStateName = "";

    public string currentStateName
    {
        get { return m_currentStateName; }
    }
    public StateMachine stateMachine
    {
        get { return m_stateMachine; }
        set { m_stateMachine = value; }
    }

    public bool paused
    {
        get { return m_isPaused; }
        set { m_isPaused = value; }
    }

    protected virtual void Update()
    {
        if (m_stateMachine != null && !m_isPaused)
        {
            m_stateMachine.Update();
        }
    }

    protected virtual void FixedUpdate()
    {
        if (m_stateMachine != null && !m_isPaused)
        {
            m_stateMachine.FixedUpdate();
        }
    }

    protected virtual void LateUpdate()
    {
        if (m_stateMachine != null && !m_isPaused)
        {
            m_stateMachine.LateUpdate();

            // Shown in the Inspector as "(none)" followed by each stacked state's name, top first;
            // it keeps its last value while paused.
            m_currentStateName = m_stateMachine.StateStackToString();
        }
    }

    protected virtual void OnGUI()
    {
        if (m_stateMachine != null && !m_isPaused)
        {
            m_stateMachine.OnGUI();
        }
    }

    protected virtual void OnApplicationFocus(bool focus)
    {
        if (m_stateMachine != null && !m_isPaused)
        {
            m_stateMachine.OnApplicationFocus(focus);
        }
    }

}
