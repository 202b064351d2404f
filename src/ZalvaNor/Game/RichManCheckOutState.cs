/*
 * Runs a rich man's shopping spree at the counter. The rich man cycles through random items
 * already on sale, highlighting one at a time, and pays gold for each one clicked before an
 * overall countdown ends. A begin message on entry suspends normal customers, and a finish message
 * on timeout restores them. While a purchase animation runs, bPlayBuyAnim holds back both the item
 * switch and the timeout.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZalvaNor.Game
{
	public class RichManCheckOutState : NPCState
	{
		private MerchandiseModule m_merchandiseModule;
		private NPCModule m_npcModule;
		private PurchaseNPCData m_npcData;
		private float m_countDown;
		private float m_totalCountDown;
		private float m_nextItemCountDown;
		private float m_changeItemDuration;
		private ConfigToolGenerator.NPCOrder m_npcOrder;
		private List<int> m_candidateItems;
		private int m_curItemID = 0;
		private bool bPlayBuyAnim;
		/// <summary>
		/// bPlayBuyAnim is set by a valid click and cleared when the cash animation ends.
		/// </summary>
		private float m_leaveParam;
		/// <summary>
		/// The gold earned in this visit, sent with the BI report on leaving.
		/// </summary>
		private int m_totalReward = 0;

		public override void OnCreate(params object[] args)
		{
			base.OnCreate(args);
			m_merchandiseModule = Game.Instance.GetModule<MerchandiseModule>();
			m_npcModule = Game.Instance.GetModule<NPCModule>();
			m_npcData = m_npc.NpcData<PurchaseNPCData>();
		}

		public override void OnEnter(State previous, params object[] args)
		{
			m_npcOrder = MetaDataManager.instance.NPCOrder_Map[m_npc.orderId];
			m_npc.anim.Play("idle");
			m_npc.FaceNPC(m_npcModule.ShopKeeper);
			// Param2[0] is the whole visit in seconds; Param3[0] is how long each item is offered
			// before switching.
			m_countDown = m_stateCfg.Param2[0];
			m_totalCountDown = m_countDown;
			m_changeItemDuration = m_stateCfg.Param3[0];
			m_nextItemCountDown = m_changeItemDuration;
			m_npc.UIRoot.ShowProgress();
			m_npc.UIRoot.SetProgress(1);
			// A copy of the item list. If it is empty, the rich man leaves before the begin
			// message, so no finish message is needed.
			m_candidateItems = new List<int>(m_merchandiseModule.GetAllBuyItemId());
			if (m_candidateItems.Count == 0)
			{
				ADebug.LogE("RichMan", "No avaiable item");
				stateMachine.SwitchState("CommonLeaveState");
				return;
			}
			m_merchandiseModule.AddRackMerchandiseClickListener(OnMerchandiseClick);
			Messenger.Broadcast("MN_RichManBeginPurchase");
			ShowNextMerchandise();
			m_npc.UIRoot.uiNPCHeadItem.onItemClick += OnHeadClick;
		}

		public override void OnPop(State previous)
		{
			m_npc.anim.Play("idle");
			m_merchandiseModule.AddRackMerchandiseClickListener(OnMerchandiseClick);
			m_merchandiseModule.ToggleMerchandiseHighLight(m_curItemID, m_npc.uid, true);
		}

		public override void OnPush(State next)
		{
			base.OnPush(next);
			m_merchandiseModule.RemoveRackMerchandiseClickListener(OnMerchandiseClick);
			m_merchandiseModule.ToggleMerchandiseHighLight(m_curItemID, m_npc.uid, false);
		}

		public override void OnExit(State next)
		{
			m_npc.UIRoot.uiNPCHeadItem.onItemClick -= OnHeadClick;
			m_merchandiseModule.RemoveRackMerchandiseClickListener(OnMerchandiseClick);
			m_merchandiseModule.ToggleMerchandiseHighLight(m_curItemID, m_npc.uid, false);
		}

		public override void OnUpdate()
		{
			m_countDown -= Time.deltaTime;
			// The timeout waits for a running purchase. If time hits zero mid-animation, the leave
			// happens on the first frame after the flag clears.
			if (m_countDown <= 0 && !bPlayBuyAnim)
			{
				m_npc.UIRoot.HideProgress();
				stateMachine.SwitchState("CommonLeaveState");
				Messenger.Broadcast("MN_RichManFinishPurchase");
				BIHelper.instance.SpecialNPCReport(m_npc, true, m_totalReward, m_npcModule.GetTodaySpecialNPCCount(m_npcOrder.Type));
				return;
			}
			else
			{
				// The bar shows the fraction of time left, e.g. 6 of 20 seconds gives 0.3.
				m_npc.UIRoot.SetProgress(m_countDown / m_totalCountDown);
			}
			m_nextItemCountDown -= Time.deltaTime;
			if (m_nextItemCountDown <= 0 && !bPlayBuyAnim)
			{
				ShowNextMerchandise();
			}
		}

		private void ShowNextMerchandise()
		{
			// If the draw repeats the current item, the next index is taken with wrap-around. For
			// example, with 3 items and index 2 current, a repeat draw of 2 becomes 0. With one
			// candidate, the same item repeats.
			int index = Random.Range(0, m_candidateItems.Count);
			if (m_candidateItems[index] == m_curItemID)
			{
				index = (index + 1) % m_candidateItems.Count;
			}
			// An id of 0 means no item has been shown yet, so there is no highlight to clear.
			if (m_curItemID > 0)
			{
				m_merchandiseModule.ToggleMerchandiseHighLight(m_curItemID, m_npc.uid, false);
			}
			m_curItemID = m_candidateItems[index];
			// Writing ItemId lets other code reading the NPC data see the item on offer now.
			m_npcData.ItemId = m_curItemID;
			m_npc.UIRoot.ShowItem(m_curItemID, UINPCHeadItem.NPCHeadType.LocalTyrants, UINPCHeadItem.NPCHeadState.Wait);
			m_merchandiseModule.ToggleMerchandiseHighLight(m_curItemID, m_npc.uid, true);
			m_nextItemCountDown = m_changeItemDuration;
		}

		/// <summary>
		/// Only the item on offer counts, and only one purchase can be in flight at a time.
		/// </summary>
		private void OnMerchandiseClick(int itemId, int standPosIndex)
		{
			if (itemId != m_curItemID || bPlayBuyAnim)
			{
				return;
			}
			var module = Game.Instance.GetModule<MerchandiseModule>();
			module.PlayMerchandiseClickEffect(itemId);
			bPlayBuyAnim = true;
			MonoSingleton<BuyMerchandiseAnimPlayer>.Instance.PlayMerchandiseAnim(itemId, m_npc, delegate
			{
				ConfigToolGenerator.Item itemCfg = module.GetItemCfgByID(m_curItemID);
				if (itemCfg == null)
				{
					return;
				}
				BalanceModule balanceModule = Game.Instance.GetModule<BalanceModule>();
				CounterDesk counter = Game.Instance.GetModule<DecorationsModule>().GetCounterDesk();
				Cash cash = balanceModule.GenCashObject(BalanceModule.ECurrencyType.eCT_Gold, itemCfg.Price, counter.GetRandomCashPos(), 1, m_npcData.cfgId);
				AudioModule audio = Game.Instance.GetModule<AudioModule>();
				m_totalReward += itemCfg.Price;
				if (audio != null)
				{
					audio.PlayNPCSpecialSound(npcSM.m_npcID);
					audio.PlaySound(3005);
				}
				m_npc.UIRoot.uiNPCHeadItem.PlayItemEffect();
				MonoSingleton<BuyMerchandiseAnimPlayer>.Instance.PlayCashAnim(cash, m_npc.GetCashGenPos(), delegate
				{
					bPlayBuyAnim = false;
					// A new item is offered only if time remains; otherwise the next OnUpdate ends
					// the visit.
					if (m_countDown > 0)
					{
						ShowNextMerchandise();
					}
				});
			});
		}

		private void OnHeadClick()
		{
			m_npcData.biData.headClickTimes += 1;
			TopTip.ShowSysTip(OStringTable.GetString("TID_TAP_LIGUI_TIPS"));
		}
	}
}
