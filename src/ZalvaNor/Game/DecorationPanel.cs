/*
 * Builds the vertical list of decoration groups and positions the scroll view. Both Init overloads
 * wait 0.1 s through SuperInvoke and then call InitItem. InitItem walks module.decorationTypeList,
 * reuses pooled DecorationGroup instances by position or instantiates new ones, and hides any
 * pooled groups left over. The selected-id overload then rebuilds the content rect and centres the
 * view on the group that holds that id. The plain overload resets the content to position zero.
 */
using Ohayoo.RDCenter.uGUI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static DecorationsModule;

namespace ZalvaNor.Game
{
    public class DecorationPanel : MonoBehaviour
    {
        public DecorationGroup decorationGroup;

        public Transform groupParent;
        public LocationScrollRect locationScrollRect;

        private CustomScrollRect scrollRect;

        private List<DecorationGroup> groupList = new List<DecorationGroup>();

        public void Init(int selectItem)
        {
            if (!scrollRect)
            {
                scrollRect = GetComponent<CustomScrollRect>();
            }
            // The `!this` check ends the delayed callback if the panel's object was destroyed
            // during the 0.1 s wait.
            JacobGames.SuperInvoke.SuperInvoke.Run(0.1f, delegate()
            {
                if (!this) return;
                RectTransform targetRectTransform=InitItem(selectItem);
                //redraw frame
                (locationScrollRect.worldMap.content.transform as RectTransform).ForceUpdateRectTransforms();
                // targetRectTransform is null when no shown group contains selectItem.
                Vector2 p = locationScrollRect.CenterPoint(targetRectTransform);
                Debug.Log("DecorationPanel" + p.x + " , " + p.y);
                locationScrollRect.SetRectToPos(p);
            });
        }

        public void Init()
        {
            if (!scrollRect)
            {
                scrollRect = GetComponent<CustomScrollRect>();
            }

            JacobGames.SuperInvoke.SuperInvoke.Run(0.1f, delegate () {
                if (!this) return;
                InitItem();
                scrollRect.content.anchoredPosition = Vector2.zero;
            });
        }

        /// <summary>
        /// 生成各个group内Item
        /// </summary>
        private RectTransform InitItem(int selectId=-1)
        {
            // Returns the first shown group whose type map contains selectId, or null. A selectId
            // of -1 means no selection. Example: with types [1, 2, 3] where only 1 and 3 pass the
            // room check, group_1 takes pool slot 0, group_3 takes slot 1, and slots from 2 upward
            // are hidden.
            var module= Game.Instance.GetModule<DecorationsModule>();
            RectTransform targetRectTransform=null;
            int index = 0;
            foreach (int type in module.decorationTypeList)
            {
                //判断是否检查group内是否全隐藏
                if (module.CheckGroupHaveNoStartInRoom(type))
                {
                    DecorationGroup group=null;
                    // index counts only the groups shown, so pooled groups are reused in list
                    // order and a new one is instantiated only when the pool runs out.
                    if (groupList.Count > index)
                    {
                        group = groupList[index];
                    }
                    else
                    {
                        group = Instantiate(decorationGroup, groupParent);
                        groupList.Add(group);
                    }
                    group.name = "group_" + type;
                    group.gameObject.SetActive(true);
                    group.ShowGroupInit(type,selectId);
                    // The targetRectTransform == null test keeps the first matching group if the
                    // id appears under more than one type.
                    if (selectId != -1 && targetRectTransform == null &&
                        module.decorationDataMapByType[type].TryGetValue(selectId, out _))
                    {
                        targetRectTransform = group.transform as RectTransform;
                    }
                    index++;
                }
            }
            // Pooled groups beyond the ones shown now are hidden.
            for (int i = index; i < groupList.Count; i++)
            {
                groupList[i].gameObject.SetActive(false);
            }
            return targetRectTransform;
        }
    }
}
