namespace ZalvaNor.Game
{
    /// <summary>
    /// Two NPC config ids that may chat with each other. As a dictionary key the pair is ordered:
    /// (a, b) and (b, a) are different keys.
    /// </summary>
    public class EEChatPair
    {
        public int id1;
        public int id2;

        public EEChatPair()
        {
        }

        public EEChatPair(int a, int b)
        {
            Set(a, b);
        }

        public void Set(int a, int b)
        {
            id1 = a;
            id2 = b;
        }

        /// <summary>
        /// Same two NPCs, in either order.
        /// </summary>
        public bool IsNPCSame(EEChatPair other)
        {
            if (other == null)
            {
                return false;
            }
            return (id1 == other.id1 && id2 == other.id2) || (id1 == other.id2 && id2 == other.id1);
        }

        /// <summary>
        /// Swaps the ids of this pair in place and returns it, so a lookup of the swapped key and
        /// the indexing after it use the same pair.
        /// </summary>
        public EEChatPair SwapID()
        {
            int tmp = id1;
            id1 = id2;
            id2 = tmp;
            return this;
        }

        public override bool Equals(object obj)
        {
            EEChatPair other = obj as EEChatPair;
            return other != null && id1 == other.id1 && id2 == other.id2;
        }

        public override int GetHashCode()
        {
            return id1 * 397 ^ id2;
        }
    }
}
