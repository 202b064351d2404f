/*
 * Fills one speech bubble with text and, when the NPC id is in NPCConfig_Map, with that NPC's head
 * icon and name; an unknown id leaves the icon and name as they were.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogueItem : MonoBehaviour
{
    public Image headIcon;
    public Text dialogueText;
    public Text npcName;

    public void Show(int npcId, string text)
    {
        dialogueText.text = text;
        if (Singleton<MetaDataManager>.instance.NPCConfig_Map.ContainsKey(npcId))
        {
            var config = Singleton<MetaDataManager>.instance.NPCConfig_Map[npcId];
            SetItemIcon.SetIconAsync("ABAsset/UI/Atlas/Head.spriteatlas",config.HeadIcon,headIcon);
            npcName.text = config.Name;
        }
    }
}
