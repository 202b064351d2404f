namespace ZalvaNor.Game
{
    /// <summary>
    /// Data of an NPC that only chats with the shopkeeper; nothing beyond the base data.
    /// </summary>
    public class OnlyChatNPCData : NPCDataBase
    {
    }
}
