/*
 * References to the shopkeeper NPC and to the root transforms for NPCs, decorations and
 * merchandise, assigned in the Inspector.
 */
using UnityEngine;

namespace ZalvaNor.Game
{
    public class SceneRef : MonoBehaviour
    {
        public ShopKeeperNPC ShopKeeperRef;

        public Transform NPCRootRef;

        public Transform DecorationRootRef;

        public Transform MerchandiseRootRef;
    }
}
