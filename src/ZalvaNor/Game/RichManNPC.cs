/*
 * Builds the rich man's state machine: entry and patrol, moving to the counter, checkout, two
 * leave states, pause and chat. It starts in EnterAndPatrolState. IsPurchasing is true only while
 * RichManCheckOutState is current.
 */
using UnityEngine;

namespace ZalvaNor.Game
{
	public class RichManNPC : NPCBase
	{
		protected override void InitNpcBehaviour()
		{
			NPCModule npcModule = Game.Instance.GetModule<NPCModule>();
			stateMachine = new NPCStateMachine(this);
			// MoveToCounter and CheckOutState share the first state id of type 6. The patrol and
			// leave states use this order's state ids for types 1 and 2.
			int stateId = npcModule.GetFirstStateIDByType(6);
			stateMachine.RegisterState("EnterAndPatrolState", new EnterAndPatrolState(), npcModule.GetNPCStateIdByType(orderId, 1));
			stateMachine.RegisterState("MoveToCounter", new RichManMoveToCounterState(), stateId);
			stateMachine.RegisterState("CheckOutState", new RichManCheckOutState(), stateId);
			stateMachine.RegisterState("CommonLeaveState", new CommonLeaveState(), npcModule.GetNPCStateIdByType(orderId, 2));
			stateMachine.RegisterState("ParamLeaveState", new ParamLeaveState(), npcModule.GetNPCStateIdByType(orderId, 2));
			stateMachine.RegisterState("Pause", new NPCPauseState());
			stateMachine.RegisterState("EEChat", new EEChatState());
		}

		protected override void BeginNpcBehaviour()
		{
			stateMachine.SwitchState("EnterAndPatrolState");
		}

		public bool IsPurchasing()
		{
			return stateMachine.currentState is RichManCheckOutState;
		}
	}
}
