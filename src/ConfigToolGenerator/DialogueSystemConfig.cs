using System.Collections.Generic;

namespace ConfigToolGenerator
{
	/// <summary>
	/// Groups a dialogue round around an item. NPC_ID lists every speaker taking part.
	/// </summary>
	public class DialogueSystemConfig
	{
		public int Id; //索引
		public string Title; //对话描述
		public int AroundItemId; //对话商品索引
		public int DialogueId; //产品对话
		public int Reward; //限时对话奖励
		public int Endcount; //对话次数
		public List<int> NPC_ID; //所有对话的NPC
	}
}
