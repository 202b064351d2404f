/*
 * Shows one dialogue line as a left or right bubble, together with the icon and name of a
 * decoration or item. OnViewOpen reads the line from the window's user data and calls ShowText.
 * ShowText spawns a bubble, fills it through DialogueItem.Show and records the conversation guid
 * that MoveNext later hands to DialogueModule. Bubbles from earlier opens are destroyed on both
 * open and close.
 */
using System.Collections.Generic;
using Ohayoo.RDCenter.uGUI;
using UnityEngine;
using UnityEngine.UI;
using ZalvaNor.Game;

public class DialoguePanel : UIViewBase
{
    public DialogueItem rightItem;
    public DialogueItem leftItem;
    public Transform itemParent;
    public Image itemIcon;
    public Text itemName;
    public HorizontalLayoutGroup layoutGroup;
    long guid;
    bool isDecoration;
    int itemId;

    /// <summary>
    /// Owns the bubbles cloned by ShowText; they are scene objects, so they have to be destroyed
    /// and not just removed from the list.
    /// </summary>
    List<DialogueItem> dialogueItems = new List<DialogueItem>();
    protected override void OnViewClose()
    {
        if (dialogueItems.Count > 0)
        {
            for (int i = dialogueItems.Count - 1; i >= 0; --i)
            {
                // Unity's null check skips entries whose object is already destroyed.
                if (dialogueItems[i])
                {
                    Destroy(dialogueItems[i].gameObject);
                }
            }
            dialogueItems.Clear();
        }
        // Sent after the bubbles are removed, so listeners find the panel already emptied.
        Messenger.Broadcast("MN_DialogueClose");
    }

    protected override void OnViewOpen()
    {
        if (dialogueItems.Count > 0)
        {
            for (int i = dialogueItems.Count - 1; i >= 0; --i)
            {
                if (dialogueItems[i])
                {
                    Destroy(dialogueItems[i].gameObject);
                }
            }
            dialogueItems.Clear();
        }

        // Nothing is shown without DialogueModuleUIData. userNumber 0 means isLeft, and an
        // item-type userID of 1 means decoration.
        if (base.uiWindow.GetUserData("DialogueModuleUIData", false) != null)
        {
            ShowText(base.uiWindow.GetUserData("DialogueModuleUIData").userLong,
                base.uiWindow.GetUserData("DialogueModuleUIData").userString,
                base.uiWindow.GetUserData("DialogueModuleUIData").userID,
                base.uiWindow.GetUserData("DialogueModuleUIData").userNumber == 0,
                base.uiWindow.GetUserData("DialogueModuleUIDataItemType").userID == 1,//道具/装饰
                base.uiWindow.GetUserData("DialogueModuleUIDataItemId").userID);//获得烙印道具Id
            
            // Forces the layout group to recompute now, so the new bubble and text are placed this
            // frame; icons load asynchronously and arrive later.
            LayoutRebuilder.ForceRebuildLayoutImmediate(layoutGroup.transform as RectTransform);
        }
    }
    /// <summary>
    /// 显示文本
    /// </summary>
    /// <param name="text"></param>
    public void ShowText(long guid, string text,int npcId, bool isLeft = true,bool isDecoration = false,int itemId = -1)
    {
        this.isDecoration = isDecoration;
        this.itemId = itemId;
        this.guid = guid;
        DialogueItem newItem=null;
        // isLeft false spawns rightItem, and true spawns leftItem.
        if (!isLeft)
        {
            //右侧（玩家本人）
            newItem = ShowRight(text, npcId);
        }
        else
        {
            //左侧（NPC）
            newItem = ShowLeft(text, npcId);
        }
        if (newItem)
        {
            newItem.gameObject.SetActive(true);
            // ShowLeft and ShowRight only clone the prefab; text, icon and name are filled here.
            newItem.Show(npcId, text);
            dialogueItems.Add(newItem);
        }

        if (isDecoration)//装饰
        {
            // Unlike DialogueItem.Show, this lookup has no ContainsKey check, so itemId must be a
            // key of the chosen map.
            var config = Singleton<MetaDataManager>.instance.Decoration_Map[itemId];
            SetItemIcon.SetIconAsync(ZalvaNor.Game.Game.Instance.GetModule<DecorationsModule>().GetItemAtlas(true),config.IconPic,itemIcon);
            itemName.text = config.Name;
        }
        else//道具
        {
            // Both branches get their atlas from a module's GetItemAtlas(true); the icon arrives
            // asynchronously, while itemName is set at once.
            var config = Singleton<MetaDataManager>.instance.Item_Map[itemId];
            SetItemIcon.SetIconAsync(ZalvaNor.Game.Game.Instance.GetModule<MerchandiseModule>().GetItemAtlas(true),config.Icon,itemIcon);
            itemName.text = config.Name;
        }
    }

    /// <summary>
    /// 文本偏向左侧
    /// </summary>
    /// <param name="text"></param>
    DialogueItem ShowLeft(string text, int npcId)
    {
        return Instantiate<DialogueItem>(leftItem, itemParent);
    }
    /// <summary>
    /// 文本偏向右侧
    /// </summary>
    /// <param name="text"></param>
    DialogueItem ShowRight(string text, int npcId)
    {
        return Instantiate<DialogueItem>(rightItem, itemParent);
    }

    /// <summary>
    /// 播放下一段对话
    /// </summary>
    public void MoveNext()
    {
        // Uses the guid stored by the last ShowText call.
        ZalvaNor.Game.Game.Instance.GetModule<DialogueModule>().MoveNext(guid);
    }
}
