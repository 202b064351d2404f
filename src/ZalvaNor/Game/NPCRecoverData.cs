using UnityEngine;

namespace ZalvaNor.Game
{
    /// <summary>
    /// How to place an NPC recreated after a restart. Not saved.
    /// </summary>
    public class NPCRecoverData
    {
        public Vector3 initPos;
    }
}
