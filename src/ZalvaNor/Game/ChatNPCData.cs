using System.Collections.Generic;

namespace ZalvaNor.Game
{
    /// <summary>
    /// Data of an NPC that comes in to chat. NPCGroup is shared by every NPC of the order: the
    /// shopkeeper's uid, then the first NPC, then the optional second one.
    /// </summary>
    public class ChatNPCData : NPCDataBase
    {
        public List<string> NPCGroup;

        public int npcIndex;

        /// <summary>
        /// uid of the first NPC for the second one, which follows it; null for the first NPC.
        /// </summary>
        public string followUID;
    }
}
