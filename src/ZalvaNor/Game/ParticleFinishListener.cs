/*
 * Passes Unity's particle-stopped message to onFinish when a handler is set.
 */
using System;
using UnityEngine;

namespace ZalvaNor.Game
{
    public class ParticleFinishListener : MonoBehaviour
    {
        [HideInInspector]
        public Action onFinish;

        void OnParticleSystemStopped()
        {
            if (onFinish != null)
            {
                onFinish();
            }
        }
    }
}
