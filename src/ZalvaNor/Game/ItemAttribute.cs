using UnityEngine;
using UnityEngine.UI;

namespace ZalvaNor.Game
{
    public enum ItemAttributeEnum
    {
        /// <summary>A bonus of the item.</summary>
        Normal,
        /// <summary>An unlock condition that is met.</summary>
        Awarded,
        /// <summary>An unlock condition that is not met yet.</summary>
        Notobtained,
    }

    /// <summary>
    /// Text colours ("#RRGGBB") of the attribute rows.
    /// </summary>
    public static class ItemAttributeColor
    {
        public const string colorAddition = "#5C9A2E";
        public const string colorUnLockConditions = "#5C9A2E";
        public const string colorLockConditions = "#D8483A";
    }

    /// <summary>
    /// One row of an item's attributes: a bonus, or an unlock condition with its state.
    /// </summary>
    public class ItemAttribute : MonoBehaviour
    {
        public Text text;
        public ItemAttributeEnum state;

        public void SetText(ItemAttributeEnum state, string content, Color color)
        {
            this.state = state;
            text.text = content;
            text.color = color;
        }
    }
}
