// Stand-in for the Unity engine (not the engine): TextMesh Pro's TMP_Text, which stores its text; nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        public string text { get; set; } = "";
    }
}
