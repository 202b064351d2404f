/*
 * World-space UI above an NPC that switches between a dialogue box, a head icon, a name label, a
 * progress bar and debug text. The dialogue and head-icon Show methods first call CloseAllUI,
 * which asks every UINPCUIItem child, including inactive ones, to close. They then activate and
 * fill their own element, so only one of these is showing at a time. The item array is cached
 * once, and the owning NPCBase is looked up among the parents when first needed and handed to the
 * head item.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ZalvaNor.Game;

public class UINPC : MonoBehaviour
{
    public UINPCDialogue uiNPCDialogue;

    public UINPCHeadItem uiNPCHeadItem;

    public NPCName pCName;

    public Slider uiNPCProgressBar;

    public Canvas canvas;

    public UINPCDebugInfo uiDebugInfo;
    
    private NPCBase npcBase;

    UINPCUIItem[] uINPCUIItems;

    void OnEnable()
    {
        Transform tParent = transform.parent;
        if (tParent)
        {
            Vector3 tScale = tParent.localScale;
            // Cancels the parent's scale and applies a fixed 0.01, so the UI keeps the same world
            // size; for a parent scale of 2 the local scale becomes 0.5 × 0.01 = 0.005.
            Vector3 tInvScale = new Vector3(1 / tScale.x, 1 / tScale.y, 1 / tScale.z);
            Vector3 tCorrectScale = new Vector3(0.01f, 0.01f, 0.01f);
            transform.localScale = new Vector3(tInvScale.x * tCorrectScale.x, tInvScale.y * tCorrectScale.y, tInvScale.z * tCorrectScale.z);
        }
    }

    void Start()
    {
        // Includes inactive children so hidden items can still be closed. A Show call in the
        // frame of the instantiation comes before Start; CloseAllUI then fills the array itself.
        uINPCUIItems = GetComponentsInChildren<UINPCUIItem>(true);
    }

    public void ShowDialogue(string text, bool Start = false, bool isStory = false)
    {
        // Closing first hides the head icon and any other UINPCUIItem children before the dialogue
        // box is shown.
        CloseAllUI();
        uiNPCDialogue.gameObject.SetActive(true);
        uiNPCDialogue.SetText(text, canvas, Start, isStory);
    }

    /// <summary>
    /// 关闭对话框
    /// </summary>
    public void CloseDialogue()
    {
        uiNPCDialogue.Close();
    }

    public void ShowClosedDialogue()
    {
        // Reactivates the dialogue object without calling SetText, so the text it last held shows
        // again.
        uiNPCDialogue.gameObject.SetActive(true);
    }

    /// <summary>
    /// 展示NPC上面的Icon
    /// </summary>
    public void ShowItem(int itemId, UINPCHeadItem.NPCHeadType nPCHeadType = UINPCHeadItem.NPCHeadType.Normal, UINPCHeadItem.NPCHeadState nPCHeadState = UINPCHeadItem.NPCHeadState.Normal)
    {
        // Unity's overloaded bool check is false once this component has been destroyed, so a call
        // on a destroyed NPC UI does nothing.
        if (!this)
        {
            return;
        }

        GetNPCBase();
        
        CloseAllUI();
        uiNPCHeadItem.gameObject.SetActive(true);
        
        uiNPCHeadItem.ShowItem(itemId, nPCHeadType, nPCHeadState, npcBase);
    }

    public void ShowIcon(string atlasPath, string path, UINPCHeadItem.NPCHeadType nPCHeadType = UINPCHeadItem.NPCHeadType.Normal, UINPCHeadItem.NPCHeadState nPCHeadState = UINPCHeadItem.NPCHeadState.Normal)
    {
        if (!this)
        {
            return;
        }
        
        GetNPCBase();
        
        CloseAllUI();
        uiNPCHeadItem.gameObject.SetActive(true);
        uiNPCHeadItem.ShowIcon(atlasPath, path, nPCHeadType, nPCHeadState, npcBase);
    }

    private void GetNPCBase()
    {
        if (gameObject && npcBase == null)
        {
            // Searches this object and its parents; the result is cached, so later calls skip the
            // search once an NPCBase has been found.
            npcBase = gameObject.GetComponentInParent<NPCBase>();
        }
    }
    
    /// <summary>
    /// 展示气泡
    /// </summary>
    public void ShowEllipsis(bool Start = true, UINPCHeadItem.NPCHeadType nPCHeadType = UINPCHeadItem.NPCHeadType.Normal, UINPCHeadItem.NPCHeadState nPCHeadState = UINPCHeadItem.NPCHeadState.Normal)
    {
        if (!this)
        {
            return;
        }
        
        GetNPCBase();
        
        CloseAllUI();
        uiNPCHeadItem.gameObject.SetActive(true);
        uiNPCHeadItem.ShowEllipsis(Start, nPCHeadType, nPCHeadState, npcBase);
    }

    /// <summary>
    /// 展示进度条
    /// </summary>
    public void ShowProgress()
    {
        uiNPCProgressBar.gameObject.SetActive(true);
    }

    /// <summary>
    /// 关闭进度条
    /// </summary>
    public void HideProgress()
    {
        uiNPCProgressBar.gameObject.SetActive(false);
    }
    
    public void SetProgress(float value)
    {
        uiNPCProgressBar.value = value;
    }

    public void SetDebugInfoActive(bool bActive)
    {
        uiDebugInfo.gameObject.SetActive(bActive);
    }

    public void SetDebugText(string str)
    {
        uiDebugInfo.ShowDebugText(str);
    }

    public void SetNPCName(string str)
    {
        pCName.SetNPCName(str);
    }
    
    /// <summary>
    /// 关闭所有的UI
    /// </summary>
    public void CloseAllUI()
    {
        if (uINPCUIItems == null)
        {
            uINPCUIItems = GetComponentsInChildren<UINPCUIItem>(true);
        }
        foreach (var item in uINPCUIItems)
        {
            item.Close();
        }
    }

    public void CloseAllFinish()
    {
        foreach (var item in uINPCUIItems)
        {
            // Only items whose own object is active get CloseFinish; inactive ones are skipped.
            if (item.gameObject.activeSelf)
            {
                item.CloseFinish();
            }
        }
    }
}
