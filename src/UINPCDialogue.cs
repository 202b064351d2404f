using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Speech bubble above an NPC. Close hides it and keeps the line (UINPC.ShowClosedDialogue shows
/// it again); CloseFinish, at the end of a chat, also clears the line.
/// </summary>
public class UINPCDialogue : UINPCUIItem
{
    public Text dialogueText;

    /// <summary>
    /// Background used for lines of a story chat instead of a bubble chat.
    /// </summary>
    public GameObject storyBg;

    public void SetText(string text, Canvas canvas, bool start, bool isStory)
    {
        gameObject.SetActive(true);
        dialogueText.text = text;
        if (storyBg != null)
        {
            storyBg.SetActive(isStory);
        }
    }

    public override void Close()
    {
        base.Close();
        gameObject.SetActive(false);
    }

    public override void CloseFinish()
    {
        base.CloseFinish();
        dialogueText.text = string.Empty;
        gameObject.SetActive(false);
    }
}
