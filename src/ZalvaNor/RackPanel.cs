/*
 * Drives a two-tab shelf panel. Tab 0 hands off to a DecorationPanel. Tab 1 lists merchandise
 * items as RackCell clones sorted by their configured Order, and those items unlock strictly in
 * that order. Opening the view subscribes to the item-unlock message and, after a 0.1 s delay,
 * picks the starting tab from user data; closing unsubscribes and destroys every cell. Selecting
 * tab 1 rebuilds the sorted id list, the next unlockable id and the cell pool, binds the cells,
 * and scrolls to a chosen item or to the first locked one. Cells call back into CanItemUnlock and
 * OnItemClick, which gate the RackUnlockPanel to that single next id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ohayoo.RDCenter.uGUI;
using System.Linq;
using DG.Tweening;
using JacobGames.SuperInvoke;

namespace ZalvaNor
{
    namespace Game
    {

        public class RackPanel : UIViewBase
        {
            /// <summary>
            /// Cloned once per item under the template's own parent, so every clone lands in the
            /// same container as the template.
            /// </summary>
            public RackCell RackCellTemplate;
            public RackUnlockPanel UnlockPanel;
            public LocationScrollRect locationScroll;
            public GameObject RightArrow;
            public DecorationPanel decorationPanel;
            public Button tap1, tap2;
            public GameObject group1, group1Bg0, group1Bg1, group2, group2Bg0, group2Bg1;

            /// <summary>
            /// Pool of cloned cells, index-aligned with m_sortedItemIds; cells beyond the id count
            /// stay hidden.
            /// </summary>
            List<RackCell> m_cells = new List<RackCell>();
            MerchandiseModule m_merchandiseModule;
            /// <summary>
            /// -1 means nothing can be unlocked (everything is unlocked or the list is empty);
            /// otherwise it holds the first locked id in sort order.
            /// </summary>
            int m_nextCanUnlockedID = -1;

            /// <summary>
            /// Item ids in ascending configured Order; every index-based method here reads this
            /// list.
            /// </summary>
            List<int> m_sortedItemIds = new List<int>();

            protected override void OnViewOpen()
            {
                Messenger.AddListener<int>("MN_Merchandise_ItemUnlock", OnMerchandiseUnlock);
                SuperInvoke.Run(0.1f, () =>
                {
                    // Unity's bool check skips InitView if the panel was destroyed during the 0.1
                    // s delay.
                    if (this)
                    {
                        this.InitView();
                    }
                });
            }

            public void InitView()
            {
                //根据UserData更新界面
                // The "_" user data's userID picks the starting tab: 0 is furniture, 1 is
                // merchandise.
                SelectGroupOne(uiWindow.GetUserData("_").userID);
            }

            protected override void OnViewClose()
            {
                Messenger.RemoveListener<int>("MN_Merchandise_ItemUnlock", OnMerchandiseUnlock);
                // Cells are destroyed rather than hidden, and the list is cleared, so the next
                // open builds a fresh pool.
                for (int i = 0; i < m_cells.Count; ++i)
                {
                    Destroy(m_cells[i].gameObject);
                }
                m_cells.Clear();
            }

            /// <summary>
            /// Binds the first min(ids, cells) cells to ids in sorted order, hides the rest, and
            /// returns the cell to scroll to. With selectId -1 that is the first locked item;
            /// otherwise it is the cell whose id matches; it is null when nothing qualifies.
            /// Example: ids [4,7,9] with only 4 unlocked and selectId -1 returns cell 1 (id 7).
            /// </summary>
            RectTransform UpdateMerchandiseList(int selectId = -1)
            {
                RectTransform rtn = null;
                int i = 0;

                for (; i < m_sortedItemIds.Count; ++i)
                {
                    // If there are more ids than cells, binding stops here, and the shared index i
                    // carries into the hiding loop below.
                    if (i >= m_cells.Count)
                    {
                        break;
                    }
                    // Only the first match is kept, so later matches never move the scroll target.
                    if (rtn == null)
                    {
                        if (selectId == -1 && !m_merchandiseModule.IsItemUnlock(m_sortedItemIds[i]))
                        {
                            rtn = m_cells[i].transform as RectTransform;
                        }
                        else if (m_sortedItemIds[i] == selectId)
                        {
                            rtn = m_cells[i].transform as RectTransform;
                        }
                    }

                    m_cells[i].SetID(m_sortedItemIds[i], this);
                    m_cells[i].gameObject.SetActive(true);
                }

                for (; i < m_cells.Count; ++i)
                {
                    m_cells[i].gameObject.SetActive(false);
                }

                return rtn;
            }

            void InitItemIDList()
            {
                m_sortedItemIds = m_merchandiseModule.GetItemMap().Keys.ToList();
                m_sortedItemIds.Sort((int id1, int id2) =>
                {
                    var item1 = Singleton<MetaDataManager>.instance.Item_Map[id1];
                    var item2 = Singleton<MetaDataManager>.instance.Item_Map[id2];

                    // Subtracting the Orders sorts ascending: Order 3 against 5 gives -2, which
                    // puts the first id ahead.
                    return item1.Order - item2.Order;
                });
            }

            /// <summary>
            /// Adds one inactive clone per sorted id; UpdateMerchandiseList activates the ones it
            /// binds.
            /// </summary>
            void PreCreateCells()
            {
                for (int i = 0; i < m_sortedItemIds.Count; ++i)
                {
                    RackCell cell = GameObject.Instantiate(RackCellTemplate, RackCellTemplate.transform.parent);
                    cell.gameObject.SetActive(false);
                    m_cells.Add(cell);
                }
            }

            /// <summary>
            /// Walks the sorted ids up to the first locked one and records that id as the only
            /// unlockable one. Example: ids [4,7,9] with 4 and 7 unlocked give lastUnlockItemIndex
            /// 1, so the id is 9. If all are unlocked, the index equals Count-1 and the id stays
            /// -1; if none are, it is the first id.
            /// </summary>
            void ReCalNextCanUnlockItem()
            {
                m_nextCanUnlockedID = -1;
                int lastUnlockItemIndex = -1;
                for (int i = 0; i < m_sortedItemIds.Count; ++i)
                {
                    if (!m_merchandiseModule.IsItemUnlock(m_sortedItemIds[i]))
                    {
                        break;
                    }
                    lastUnlockItemIndex = i;
                }

                // An empty list makes this test -1 < -1, which is false, so the id stays -1.
                if (lastUnlockItemIndex < m_sortedItemIds.Count - 1)
                {
                    m_nextCanUnlockedID = m_sortedItemIds[lastUnlockItemIndex + 1];
                }
            }

            void OnMerchandiseUnlock(int id)
            {
                // The next id is recomputed before rebinding, so cells asking CanItemUnlock during
                // SetID see the new value.
                ReCalNextCanUnlockItem();
                UpdateMerchandiseList();
            }

            public bool CanItemUnlock(int id)
            {
                return id == m_nextCanUnlockedID;
            }

            public void OnItemClick(int id)
            {
                // Clicks on any other item, locked or unlocked, are ignored; this enforces the
                // sort-order unlock sequence.
                if (id != m_nextCanUnlockedID)
                {
                    return;
                }
                UnlockPanel.ShowPanel(id);
            }




            public void OnCloseClick()
            {
                OhayooUGUI.ClosePanelUIWindow("RackPanel", -1, "Normal");
            }

            public void OnItemListScroll(Vector2 pos)
            {
                // The arrow shows while pos.x is under 0.8: 0.5 shows it and 0.9 hides it.
                RightArrow.SetActive(pos.x < 0.8f);
            }


            public void OpenGroup1()
            {
                BIHelper.instance.OnButtonClick("装修家具页签按钮");
                SelectGroupOne(0);
            }
            public void OpenGroup2()
            {
                BIHelper.instance.OnButtonClick("装修货品页签按钮");
                SelectGroupOne(1);
            }

            /// <summary>
            /// Broadcasts the hide message first, then shows one group and flips each tab's Bg0/Bg1
            /// pair so the two tabs always show opposite backgrounds. Any typeId other than 0 or 1
            /// only broadcasts.
            /// </summary>
            public  void SelectGroupOne(int typeId)
            {
                Messenger.Broadcast("MN_Hide_AllDecorationHandle");
                switch (typeId)
                {
                    case 0:
                        group1.gameObject.SetActive(true);
                        group2.gameObject.SetActive(false);
                        group1Bg0.gameObject.SetActive(false);
                        group1Bg1.gameObject.SetActive(true);
                        group2Bg0.gameObject.SetActive(true);
                        group2Bg1.gameObject.SetActive(false);

                        // The selection hint is used once and removed, so a later switch back to
                        // this tab opens without it.
                        if (uiWindow.GetUserData("DecorationPanelSelectItem") != null)
                        {
                            decorationPanel.Init(uiWindow.GetUserData("DecorationPanelSelectItem").userID);
                            uiWindow.RemoveUserData("DecorationPanelSelectItem");
                        }
                        else
                        {
                            decorationPanel.Init();
                        }
                        break;
                    case 1:
                        group1.gameObject.SetActive(false);
                        group2.gameObject.SetActive(true);
                        group1Bg0.gameObject.SetActive(true);
                        group1Bg1.gameObject.SetActive(false);
                        group2Bg0.gameObject.SetActive(false);
                        group2Bg1.gameObject.SetActive(true);

                        UnlockPanel.HidePanel();

                        // Order matters: ids must be sorted before the next id is computed and the
                        // cells are created, and the cells must exist before UpdateMerchandiseList
                        // binds them.
                        m_merchandiseModule = Game.Instance.GetModule<MerchandiseModule>();
                        InitItemIDList();
                        ReCalNextCanUnlockItem();
                        PreCreateCells();

                        RectTransform rect = null;
                        int selectId = -1;
                        // ItemSelectItem is read once and removed; without it selectId stays -1
                        // and the first locked item becomes the target.
                        if (uiWindow.GetUserData("ItemSelectItem") != null)
                        {
                            selectId = uiWindow.GetUserData("ItemSelectItem").userID;
                            uiWindow.RemoveUserData("ItemSelectItem");
                        }

                        rect = UpdateMerchandiseList(selectId);
      
                        SelectItem(rect);
                        break;
                        }

            }


            void SelectItem(RectTransform rect)
            {
                // Does nothing for a null or destroyed rect.
                if (!rect)
                {
                    return;
                }
                // The layout is rebuilt before measuring so the cell's position reflects the
                // freshly activated cells, then rebuilt again after the content moves.
                LayoutRebuilder.ForceRebuildLayoutImmediate(locationScroll.worldMap.content.transform as RectTransform);
                rect.ForceUpdateRectTransforms();
                locationScroll.SetRectToPos(locationScroll.CenterPoint(rect));
                LayoutRebuilder.ForceRebuildLayoutImmediate(locationScroll.worldMap.content.transform as RectTransform);
            }


        }

    }
}
