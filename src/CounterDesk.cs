/*
 * Gives the counter object two jobs. It picks random points inside a collider's area where cash
 * can be placed. It also shows or hides an icon for the item an NPC is chatting about, based on
 * the item table.
 */
using UnityEngine;
using Game;

public class CounterDesk : SceneDecoration
{
    public Transform[] PurchaseNpcPos;
    public Transform ChatNpcPos;

    public BoxCollider2D CashBounds;

    public GameObject ChatTargetGo;
    public SpriteRenderer ChatTargetIcon;

    public Vector3 GetRandomCashPos()
    {
        // Picks x and y uniformly inside the collider's world-space box. For example, min (2,1),
        // size (4,2) and both random values 0.5 give x 4 and y 2. The z is then pushed back by 0
        // to 1 from the collider's own z.
        float minX = CashBounds.bounds.min.x;
        float minY = CashBounds.bounds.min.y;

        float x = minX + Random.value * CashBounds.bounds.size.x;
        float y = minY + Random.value * CashBounds.bounds.size.y;
        float z = Random.Range(-1.0f, 0.0f);

        return new Vector3(x, y, CashBounds.transform.position.z + z);
    }

    public void ShowChatTargetIcon(int id)
    {
        if (ChatTargetIcon == null)
            return;
        
        ConfigToolGenerator.Item _item;
        // An id with no entry, or a null entry, hides the icon's object instead of leaving a stale
        // icon.
        if (Singleton<MetaDataManager>.instance.Item_Map.TryGetValue(id,out _item) && _item != null)
        {
            ChatTargetGo.SetActive(true);
            SetItemIcon.SetItemIconAsync(_item.Icon, ChatTargetIcon);
        }

        else
        {
            ChatTargetGo.SetActive(false);
        }
    }

    public void HideChatTargetIcon()
    {
        if (ChatTargetGo != null)
            ChatTargetGo.SetActive(false);
    }
}
