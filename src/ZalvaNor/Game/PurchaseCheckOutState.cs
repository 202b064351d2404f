/*
 * Handles a customer waiting at the counter for the item it asked for. The requested item is
 * highlighted on the rack and clicks are matched against it. A correct click plays the item's
 * flight, creates gold cash for the item's price at the counter and records the sale. Then the
 * cash animation plays, and the NPC leaves or waits to chat. Rack hooks are added on enter and pop
 * and removed on push and exit. A rich man's purchase messages hide and restore them. OnEnter and
 * OnExit stamp begin and click times for the BI report.
 */
using UnityEngine;

namespace ZalvaNor.Game
{
    public class PurchaseCheckOutState : NPCState
    {
        private PurchaseNPCData m_npcData;
        private MerchandiseModule m_merchandiseModule;
        private NPCModule m_npcModule;
        private float m_stateTimer;
        private int m_bubbleChatID;
        private bool m_bBeginBubbleChat;
        private ConfigToolGenerator.NPCOrder m_npcOrder;
        private float m_beginBubbleChatTime = -1;
        /// <summary>
        /// Latches the first matching click so repeat clicks during the animations are ignored;
        /// OnEnter clears it.
        /// </summary>
        bool m_bTargetItemClick = false;
        public override void OnCreate(params object[] args)
        {
            base.OnCreate(args);
            m_npcData = m_npc.NpcData<PurchaseNPCData>();
            m_merchandiseModule = Game.Instance.GetModule<MerchandiseModule>();
            m_npcModule = Game.Instance.GetModule<NPCModule>();
        }

        public override void OnEnter(State previous, params object[] args)
        {
            m_bTargetItemClick = false;
            // OnEnter reads the order each time; its Type and OverChat decide how the customer
            // leaves.
            m_npcOrder = MetaDataManager.instance.NPCOrder_Map[m_npc.orderId];
            m_npc.anim.Play("idle");
            m_npc.FaceNPC(m_npcModule.ShopKeeper);
            m_npc.UIRoot.ShowItem(m_npcData.ItemId,
                                  UINPCHeadItem.NPCHeadType.Normal,
                                  UINPCHeadItem.NPCHeadState.Wait);
            m_merchandiseModule.AddRackMerchandiseClickListener(OnMerchandiseClick);
            m_merchandiseModule.ToggleMerchandiseHighLight(m_npcData.ItemId, m_npc.uid,
                                                           true);
            // The head click handler is attached only here and detached only in OnExit, so head
            // taps still count while another state is pushed on top.
            m_npc.UIRoot.uiNPCHeadItem.onItemClick += OnHeadClick;
            m_npcData.biData.beginTime = GameTimeUtil.GetUnixTime();
            // These listeners also stay on across push and pop, so a rich man's purchase can hide
            // or restore hooks even while this state is covered.
            Messenger.AddListener("MN_RichManBeginPurchase", OnRichManBeginPurchase);
            Messenger.AddListener("MN_RichManFinishPurchase", OnRichManFinishPurchase);
        }

        /// <summary>
        /// Undoes OnPush by reattaching the rack click listener and highlight.
        /// </summary>
        public override void OnPop(State previous)
        {
            m_npc.anim.Play("idle");
            m_merchandiseModule.AddRackMerchandiseClickListener(OnMerchandiseClick);
            m_merchandiseModule.ToggleMerchandiseHighLight(m_npcData.ItemId, m_npc.uid,
                                                           true);
        }

        public override void OnPush(State next)
        {
            base.OnPush(next);
            m_merchandiseModule.RemoveRackMerchandiseClickListener(OnMerchandiseClick);
            m_merchandiseModule.ToggleMerchandiseHighLight(m_npcData.ItemId, m_npc.uid,
                                                           false);
        }

        /// <summary>
        /// Removes everything OnEnter added. It also stamps clickTime, so the BI report covers the
        /// span from beginTime to leaving.
        /// </summary>
        public override void OnExit(State next)
        {
            m_npc.UIRoot.uiNPCHeadItem.onItemClick -= OnHeadClick;
            m_merchandiseModule.RemoveRackMerchandiseClickListener(OnMerchandiseClick);
            m_merchandiseModule.ToggleMerchandiseHighLight(m_npcData.ItemId, m_npc.uid, false);
            m_npcData.biData.clickTime = GameTimeUtil.GetUnixTime();
            BIHelper.instance.PurchaseNPCReport(m_npc);
            Messenger.RemoveListener("MN_RichManBeginPurchase", OnRichManBeginPurchase);
            Messenger.RemoveListener("MN_RichManFinishPurchase", OnRichManFinishPurchase);
        }

        /// <summary>
        /// A click counts only for the requested item at the counter slot chosen by
        /// PurchaseMoveToCounterState. For example, if the customer wants item 12 at slot 1, a
        /// click on item 12 at slot 0 is ignored.
        /// </summary>
        private void OnMerchandiseClick(int itemId, int standPosIndex)
        {
            if (m_bTargetItemClick) return;
            if (itemId != m_npcData.ItemId) return;
            if (standPosIndex != m_npcData.TargetCounterPosIndex) return;
            m_bTargetItemClick = true;
            Game.Instance.GetModule<AudioModule>().PlaySound(3005);
            Game.Instance.GetModule<MerchandiseModule>().PlayMerchandiseClickEffect(itemId);
            MonoSingleton<BuyMerchandiseAnimPlayer>.Instance.PlayMerchandiseAnim(
                itemId, m_npc, delegate
                {
                    ConfigToolGenerator.Item itemCfg =
                        Game.Instance.GetModule<MerchandiseModule>().GetItemCfgByID(m_npcData.ItemId);
                    // With no item config, nothing further happens: no cash and no state change.
                    // The click latch stays set, so later clicks are ignored too.
                    if (itemCfg == null)
                    {
                        return;
                    }

                    BalanceModule balanceModule = Game.Instance.GetModule<BalanceModule>();
                    CounterDesk counter =
                        Game.Instance.GetModule<DecorationsModule>().GetCounterDesk();
                    // The cash value is the item's configured price, placed at a random spot on
                    // the counter; the normal checkout passes 0 where the rich man's checkout
                    // passes 1.
                    Cash cash = balanceModule.GenCashObject(
                        BalanceModule.ECurrencyType.eCT_Gold, itemCfg.Price,
                        counter.GetRandomCashPos(), 0,
                        m_npcData.cfgId);
                    Game.Instance.GetModule<MerchandiseModule>().RecordItemBuy(m_npcData.ItemId);

                    m_npc.UIRoot.uiNPCHeadItem.PlayItemEffect();
                    // The rack stops reacting as soon as payment is made, before the cash
                    // animation and the state switch.
                    m_merchandiseModule.RemoveRackMerchandiseClickListener(OnMerchandiseClick);
                    m_merchandiseModule.ToggleMerchandiseHighLight(m_npcData.ItemId, m_npc.uid, false);
                    MonoSingleton<BuyMerchandiseAnimPlayer>.Instance.PlayCashAnim(
                        cash, m_npc.GetCashGenPos(),
                        delegate
                        {
                            // Angry-type orders leave straight away, without being recorded as
                            // served and without a parting chat.
                            if (m_npcOrder.Type == (int)ConstDefine.OrderType.ANGRY_NPC)
                            {
                                stateMachine.SwitchState(
                                "ParamLeaveState",
                                m_npcModule.GetNPCLeavePos(m_npc.transform.position),
                                m_stateCfg.Param2[0]);
                            }
                            else
                            {
                                m_npcModule.RecordServedPurchaseNPC(m_npc);
                                // A chat order with a positive MainChat sends the customer to
                                // WaitChat; otherwise it leaves with the order's OverChat.
                                if (m_npcData.ChatOrder != null &&
                                    m_npcData.ChatOrder.MainChat > 0)
                                {
                                    stateMachine.SwitchState("WaitChat");
                                }
                                else
                                {
                                    stateMachine.SwitchState(
                                    "ParamLeaveState",
                                    m_npcModule.GetNPCLeavePos(m_npc.transform.position),
                                    m_stateCfg.Param2[0],
                                    m_npcOrder.OverChat,
                                    m_stateCfg.Param3[0]);
                                }
                            }
                        });
                });
        }

        /// <summary>
        /// While a rich man buys, this customer's UI, highlight and rack listener are withdrawn so
        /// rack clicks reach only the rich man.
        /// </summary>
        private void OnRichManBeginPurchase()
        {
            if (m_npc.UIRoot != null)
            {
                m_npc.UIRoot.CloseAllUI();
            }
            m_merchandiseModule.ToggleMerchandiseHighLight(m_npcData.ItemId, m_npc.uid, false);
            m_merchandiseModule.RemoveRackMerchandiseClickListener(OnMerchandiseClick);
        }

        /// <summary>
        /// Restores the waiting head icon, highlight and listener once the rich man is done. The
        /// UIRoot null check guards only the icon.
        /// </summary>
        private void OnRichManFinishPurchase()
        {
            if (m_npc.UIRoot != null)
            {
                m_npc.UIRoot.ShowItem(m_npcData.ItemId,
                                  UINPCHeadItem.NPCHeadType.Normal,
                                  UINPCHeadItem.NPCHeadState.Wait);
            }
            m_merchandiseModule.ToggleMerchandiseHighLight(m_npcData.ItemId, m_npc.uid, true);
            m_merchandiseModule.AddRackMerchandiseClickListener(OnMerchandiseClick);
        }

        /// <summary>
        /// Counts head taps for the BI report and shows a tip pointing to the rack.
        /// </summary>
        private void OnHeadClick()
        {
            m_npcData.biData.headClickTimes += 1;
            TopTip.ShowSysTip(OStringTable.GetString("TID_TAP_LIGUI_TIPS"));
        }
    }
}
