/*
 * Logs this object's world-space up vector as an error entry.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZalvaNor.Game
{
    public class GetNormalUtil : MonoBehaviour
    {
        public void GetNormal()
        {
            Debug.LogError(transform.up);
        }
    }
}
