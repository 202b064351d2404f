/*
 * Fills one decoration category row with an entry for each decoration of the given type that
 * StartInRoom rejects. Entries made on earlier calls are reused and spare ones are hidden. After
 * the layout is rebuilt, the row title comes from the config of the last listed item, and the
 * scroll view is centred on the last entry whose state is UnLock. A selectId other than -1 marks
 * the entry with that id with its handle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZalvaNor.Game
{
    /// <summary>
    /// 家具布置中的类别 
    /// </summary>
    public class DecorationGroup : MonoBehaviour
    {
        public DecorationItem decorationItem;
        public Transform itemParent;
        public Text titleName;
        public LocationScrollRect locationScrollRect;
        /// <summary>
        /// Pool of created entries, reused by index across calls; entries are only hidden here,
        /// never destroyed.
        /// </summary>
        private List<DecorationItem> list = new List<DecorationItem>();
        private int groupId;
        public void ShowGroupInit(int groupId,int selectId = -1)
        {
            this.groupId = groupId;
            DecorationsModule decorationsModule = Game.Instance.GetModule<DecorationsModule>();
            var dic = decorationsModule.GetDecorationDataMapFromTypeByType(groupId);
            // Ends as the id of the last listed item and stays 0 when nothing is listed; the title
            // is cleared when no config is found for it.
            int itemId = 0;

            RectTransform select = null;
            int i = 0;
            foreach (var item in dic)
            {
                if (!decorationsModule.StartInRoom(item.Key))
                {
                    itemId = item.Value.id;
                    DecorationItem decoration = null;
                    // Example: with three pooled entries and five items to list, the three are
                    // reused and two more are instantiated.
                    if (list.Count > i)
                    {

                        decoration = list[i];
                    }
                    else
                    {
                        decoration = GameObject.Instantiate(decorationItem, itemParent);
                        list.Add(decoration);
                    }
                    decoration.gameObject.SetActive(true);
                    decoration.Init(item.Value);
                    decoration.name = i + "_" + item.Key;
                    if(selectId != -1 && itemId == selectId)
                    {
                        decoration.ShowHandle(true);
                    }
                    if (item.Value.decorationState == DecorationsModule.DecorationState.UnLock)
                    {
                        // Overwritten on each match, so the last unlocked entry in iteration order
                        // is the one centred.
                        select = decoration.GetComponent<RectTransform>();
                    }
                    i++;
                }
            }
            // Pooled items beyond the ones shown now are hidden.
            for (int j = i; j < list.Count; j++)
            {
                list[j].gameObject.SetActive(false);
            }
            // The layout is rebuilt before centring so that the entry positions read by
            // CenterPoint match the new content.
            LayoutRebuilder.ForceRebuildLayoutImmediate(itemParent as RectTransform);
            var configitem = decorationsModule.GetDecorationFromConfigById(itemId);
            if (configitem != null)
            {
                titleName.text = configitem.ClassName;
            }
            else
            {
                titleName.text = string.Empty;
            }
            if (select)
            {
                locationScrollRect.SetRectToPos(locationScrollRect.CenterPoint(select));

            }
        }
    }
}
