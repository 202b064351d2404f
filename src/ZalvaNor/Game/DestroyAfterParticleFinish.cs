/*
 * Destroys this GameObject when ps stops. Start sets the system's stop action to Callback and adds
 * a ParticleFinishListener to the system's object, which calls back here.
 */
using UnityEngine;

namespace ZalvaNor.Game
{
    public class DestroyAfterParticleFinish : MonoBehaviour
    {
        public ParticleSystem ps;
        private ParticleSystem.MainModule mainModule;
        private ParticleFinishListener listener;

        void Start()
        {
            mainModule = ps.main;
            mainModule.stopAction = ParticleSystemStopAction.Callback;

            // 添加自定义组件到目标粒子系统
            listener = ps.gameObject.AddComponent<ParticleFinishListener>();
            listener.onFinish = OnParticleSystemFinished;
        }

        private void OnParticleSystemFinished()
        {
            // 这里是粒子系统达到Callback时的执行代码
            Destroy(gameObject);
        }
    }
}
