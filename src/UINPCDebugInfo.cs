using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug text above an NPC; UINPC switches it on and off.
/// </summary>
public class UINPCDebugInfo : MonoBehaviour
{
    public Text debugText;

    public void ShowDebugText(string str)
    {
        debugText.text = str;
    }
}
