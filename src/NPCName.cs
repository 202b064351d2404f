/*
 * Name label above an NPC: both close hooks hide it, and setting a name shows it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class NPCName : UINPCUIItem
{
    public Text npcName;

    public override void Close()
    {
        base.Close();
        gameObject.SetActive(false);
    }

    public override void CloseFinish()
    {
        base.CloseFinish();
        gameObject.SetActive(false);
    }

    public void SetNPCName(string str)
    {
        gameObject.SetActive(true);
        npcName.text = str;
    }
}
