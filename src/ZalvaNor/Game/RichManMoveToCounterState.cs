/*
 * Walks the rich man to a counter slot from NPCModule, storing the slot index. The walk animation
 * is scaled to the move speed, and the start time is stamped for BI. Arrival always switches to
 * CheckOutState.
 */
using UnityEngine;

namespace ZalvaNor.Game
{
	public class RichManMoveToCounterState : MoveState
	{
		private MerchandiseModule m_merchandiseModule;

		private PurchaseNPCData m_npcData;

		public override void OnCreate(params object[] args)
		{
			base.OnCreate(args);
			m_merchandiseModule = Game.Instance.GetModule<MerchandiseModule>();
			m_npcData = m_npc.NpcData<PurchaseNPCData>();
		}

		public override void OnEnter(State previous, params object[] args)
		{
			var destPos = m_npcModule.GetPurchaseNPCPos(out m_npcData.TargetCounterPosIndex);

			InitMoveParam(destPos, m_stateCfg.Param1[0]);
			m_npc.anim.Play("walk");
			m_npc.AdjustWalkAnimSpeed(m_moveSpeed.magnitude);
			m_npcData.biData.clickTime = GameTimeUtil.GetUnixTime();
		}

		protected override void OnReachDest()
		{
			stateMachine.SwitchState("CheckOutState");
		}
	}
}
