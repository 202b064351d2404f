using UnityEngine.UI;

namespace ZalvaNor.Game
{
    /// <summary>
    /// The scroll view of the decoration list.
    /// </summary>
    public class CustomScrollRect : ScrollRect
    {
    }
}
