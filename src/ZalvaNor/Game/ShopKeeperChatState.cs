using System.Collections.Generic;

namespace ZalvaNor.Game
{
	/// <summary>
	/// A state that waits for the chat-end message and pops itself off the stack when the finished
	/// chat's NPC group contains this NPC's uid. The listener exists only between entry and exit.
	/// </summary>
	public class ShopKeeperChatState : NPCState
	{
		private NPCModule m_npcModule;

		public override void OnCreate(params object[] args)
		{
			base.OnCreate(args);
			m_npcModule = Game.Instance.GetModule<NPCModule>();
		}

		public override void OnEnter(State previous, params object[] args)
		{
			Messenger.AddListener<int, List<string>, int, int>("MN_OnChatEnd", OnChatFinish);
		}

		public override void OnExit(State next)
		{
			Messenger.RemoveListener<int, List<string>, int, int>("MN_OnChatEnd", OnChatFinish);
		}

		private void OnChatFinish(int id, List<string> npcGroup, int result, int r2)
		{
			if (!npcGroup.Contains(m_npc.uid))
			{
				return;
			}
			stateMachine.Pop();
		}
	}
}
