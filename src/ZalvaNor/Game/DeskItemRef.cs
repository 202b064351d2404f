/*
 * Exposes a reference to the raffle box GameObject, assigned in the Inspector.
 */
using UnityEngine;
namespace ZalvaNor.Game
{
    public class DeskItemRef : MonoBehaviour
    {
        public GameObject RaffleBoxRef;
    }
}
