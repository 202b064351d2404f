// Stand-in for the TextMesh Pro text package (not that package): its TMP_Text and its UI component TextMeshProUGUI, which store their text; nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        public string text { get; set; } = "";
    }

    /// <summary>The text component a UI prefab holds (TMP_Text is abstract).</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
