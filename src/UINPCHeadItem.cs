using System;
using UnityEngine;
using UnityEngine.UI;
using ZalvaNor.Game;

/// <summary>
/// Icon above an NPC's head: a requested item, a custom icon or an ellipsis, in a frame by head
/// type and with a mark by head state. The prefab's button calls OnClick; a tap on the NPC itself
/// does too (NPCBase.OnClick).
/// </summary>
public class UINPCHeadItem : UINPCUIItem
{
    public enum NPCHeadType
    {
        /// <summary>
        /// 普通
        /// </summary>
        Normal,
        /// <summary>
        /// 银框（富豪进店）
        /// </summary>
        Silver,
        /// <summary>
        /// 土豪（富豪购物中）
        /// </summary>
        LocalTyrants,
    }

    public enum NPCHeadState
    {
        Normal,
        /// <summary>
        /// 等待（转圈）
        /// </summary>
        Wait,
        /// <summary>
        /// 生气
        /// </summary>
        Angry,
    }

    public Image itemIcon;

    public GameObject ellipsis;

    public Image frame;

    /// <summary>
    /// Frame sprite per NPCHeadType, in the enum's order.
    /// </summary>
    public Sprite[] frameSprites;

    /// <summary>
    /// Spinner (UINPCHeadRoation) shown in the Wait state.
    /// </summary>
    public GameObject waitMark;

    public GameObject angryMark;

    /// <summary>
    /// Effect restarted by PlayItemEffect when the item is handed over.
    /// </summary>
    public GameObject itemEffect;

    public Action onItemClick;

    public Action onChatNPCSelectStart;

    private NPCBase m_npc;
    private bool m_bShowEllipsis = false;

    /// <summary>
    /// Shows the icon of a requested item. The tutorial waits for this ("NPC shows what it buys").
    /// </summary>
    public void ShowItem(int itemId, NPCHeadType headType, NPCHeadState headState, NPCBase npc)
    {
        ShowHead(headType, headState, npc, false);
        ConfigToolGenerator.Item itemCfg;
        if (Singleton<MetaDataManager>.instance.Item_Map.TryGetValue(itemId, out itemCfg))
        {
            SetItemIcon.SetItemIconAsync(itemCfg.Icon, itemIcon);
        }
        Messenger.Broadcast<NPCBase>(MessageName.MN_Tutorial_NPCBuy, npc);
    }

    public void ShowIcon(string atlasPath, string spriteName, NPCHeadType headType, NPCHeadState headState, NPCBase npc)
    {
        ShowHead(headType, headState, npc, false);
        SetItemIcon.SetIconAsync(atlasPath, spriteName, itemIcon);
    }

    /// <summary>
    /// Shows the "..." of an NPC that wants to chat; a tap then starts the chat. The talk tutorial
    /// starts from this.
    /// </summary>
    public void ShowEllipsis(bool start, NPCHeadType headType, NPCHeadState headState, NPCBase npc)
    {
        ShowHead(headType, headState, npc, true);
        Messenger.Broadcast<NPCBase>(MessageName.MN_Tutorial_Ellipsis, npc);
    }

    public void PlayItemEffect()
    {
        if (itemEffect != null)
        {
            // Deactivated first so an effect that is still playing starts again.
            itemEffect.SetActive(false);
            itemEffect.SetActive(true);
        }
    }

    /// <summary>
    /// A tap on the ellipsis starts the chat; a tap on an icon is an item click.
    /// </summary>
    public void OnClick()
    {
        Messenger.Broadcast<NPCBase>(MessageName.MN_Tutorial_ClickImage, m_npc);
        if (m_bShowEllipsis)
        {
            onChatNPCSelectStart?.Invoke();
        }
        else
        {
            onItemClick?.Invoke();
        }
    }

    public override void Close()
    {
        base.Close();
        m_bShowEllipsis = false;
        gameObject.SetActive(false);
    }

    private void ShowHead(NPCHeadType headType, NPCHeadState headState, NPCBase npc, bool showEllipsis)
    {
        m_npc = npc;
        m_bShowEllipsis = showEllipsis;
        gameObject.SetActive(true);
        itemIcon.gameObject.SetActive(!showEllipsis);
        SetActive(ellipsis, showEllipsis);
        SetActive(waitMark, headState == NPCHeadState.Wait);
        SetActive(angryMark, headState == NPCHeadState.Angry);
        if (frame != null && frameSprites != null && (int)headType < frameSprites.Length)
        {
            frame.sprite = frameSprites[(int)headType];
        }
    }

    private static void SetActive(GameObject go, bool active)
    {
        if (go != null)
        {
            go.SetActive(active);
        }
    }
}
