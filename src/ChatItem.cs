using UnityEngine;
using UnityEngine.UI;

public class ChatItem : MonoBehaviour
{
    public Text text;
    int id = 0;
    long chatId = 0;

    // Start is called before the first frame update
    void Start()
    {
        
    }
   /// <summary>
   /// 改变选项文本和id
   /// </summary>
   /// <param name="str"></param>
   /// <param name="index"></param>
   /// <param name="chatId"></param>
    public void SetText(string str,int index,long chatId)
    {
        this.text.text = str;
        this.id = index;
        this.chatId = chatId;
    }

    /// <summary>
    /// 当被选中时执行
    /// </summary>
    public void OnSelect()
    {
        var module=ZalvaNor.Game.Game.Instance.GetModule<DialogueModule>();
        if (module!=null)
        {
            module.OnSelectItemId(id,chatId);
        }
    }
}
