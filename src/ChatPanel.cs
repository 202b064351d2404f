/*
 * Shows the choice buttons of a dialogue and passes player input to DialogueModule. On open it
 * takes the conversation id from the module's windowGuid and sets the title. When the window's "_"
 * user data holds a Dictionary<int, DialogueTree>, it fills one ChatItem per entry. A picked
 * ChatItem reports its id and this conversation id back to the module.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Ohayoo.RDCenter.uGUI;
using UnityEngine;
using UnityEngine.UI;
using ZalvaNor.Game;

public class ChatPanel : UIViewBase
{
    public GameObject bottom;
    public List<ChatItem> chatItems;
    public Text title;

    DialogueModule m_dialogueModule = null;
    long chatId = 0;

    protected override void OnViewClose()
    {
        bottom.SetActive(false);
    }

    protected override void OnViewOpen()
    {
        m_dialogueModule = ZalvaNor.Game.Game.Instance.GetModule<DialogueModule>();
        bottom.SetActive(false);
        chatId = m_dialogueModule.windowGuid;
        UpdateTitle();
        if (base.uiWindow.GetUserData("_").userObject!=null)
        {
            Dictionary<int, DialogueTree> map = base.uiWindow.GetUserData("_").userObject as Dictionary<int, DialogueTree>;
            if (map != null)
            {
                ShowChat(map);
            }
        }
    }

    void UpdateTitle()
    {
        if (!string.IsNullOrEmpty(m_dialogueModule.Title))
        {
            // chatId is refreshed only when a title is present; otherwise the value read in
            // OnViewOpen stays.
            chatId = m_dialogueModule.windowGuid;
            SetTitle(m_dialogueModule.Title);
        }
    }

    /// <summary>
    /// 播放下一段对话
    /// </summary>
    public void OnButtonClick()
    {
        m_dialogueModule.MoveNext(chatId);
    }

    /// <summary>
    /// 设置对话窗口标题
    /// </summary>
    /// <param name="titleStr"></param>
    public void SetTitle(string titleStr)
    {
        title.text = titleStr;
    }

    /// <summary>
    /// 设置选项对话
    /// </summary>
    /// <param name="dialogueTrees_Map"></param>
    public void ShowChat(Dictionary<int, DialogueTree> dialogueTrees_Map)
    {
        bottom.SetActive(true);
        foreach (var item in chatItems)
        {
            item.gameObject.SetActive(false);
        }

        // index advances for every entry, null ones too, so entries map to buttons by enumeration
        // order and a null entry leaves its button hidden.
        int index = 0;
        foreach (var item in dialogueTrees_Map)
        {
            if (item.Value != null)
            {
				chatItems[index].gameObject.SetActive(true);
                // The tree's first nextId is the id that ChatItem.OnSelect sends back to the
                // module.
                chatItems[index].SetText(item.Value.currentDialogueData.dialogueStr, item.Value.nextId[0], chatId);
			}
            ++index;
        }
    }

    /// <summary>
    /// 关闭窗口
    /// </summary>
    public void CloseChat()
    {
        bottom.SetActive(false);
    }
}
