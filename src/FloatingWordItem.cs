/*
 * Sets a floating "+N" label and picks the text and outline colours for the normal or doubled
 * case.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FloatingWordItem : MonoBehaviour
{
    public Text text;
    public Color normalText;
    public Color normalOutText;
    public Color doubleText;
    public Color doubleOutText;
    public CanvasGroup canvasGroup;

    public void SetValue(int value,bool isDouble = true)
    {
        text.text = $"+{value}";
        // Needs an Outline on the same object as the text.
        Outline outline = text.GetComponent<Outline>();
        text.color = isDouble ? doubleText : normalText;
        outline.effectColor = isDouble ? doubleOutText : normalOutText;
    }
}
