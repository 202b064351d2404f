// Stand-in for the Unity engine (not the engine): ParticleSystem with its stop action. No particles are simulated.
namespace UnityEngine
{
    public enum ParticleSystemStopAction
    {
        None = 0,
        Disable = 1,
        Destroy = 2,
        Callback = 3,
    }

    public class ParticleSystem : Component
    {
        ParticleSystemStopAction m_StopAction;

        /// <summary>A view on this system: a copy of it still writes to the system.</summary>
        public MainModule main => new MainModule(this);

        public struct MainModule
        {
            readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system) { m_System = system; }

            public ParticleSystemStopAction stopAction
            {
                get => m_System.m_StopAction;
                set => m_System.m_StopAction = value;
            }
        }

        /// <summary>
        /// Stops at once. With the Callback stop action, every MonoBehaviour on this object gets
        /// OnParticleSystemStopped.
        /// </summary>
        public void Stop()
        {
            if (m_StopAction != ParticleSystemStopAction.Callback) return;
            foreach (var mb in gameObject.GetComponents<MonoBehaviour>())
                if (!mb.m_destroyed) EngineHost.Send(mb, "OnParticleSystemStopped");
        }
    }
}
