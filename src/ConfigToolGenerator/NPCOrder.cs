using System;

namespace ConfigToolGenerator
{
	/// <summary>
	/// One scripted NPC visit. AIModel selects the AI behaviour model used for it.
	/// </summary>
	public class NPCOrder
	{
		public int Id; //Id
		public string Note; //备注
		public int Type; //NPC类型
		public int NPC; //NPC
		public int NPCChat; //NPC对话
		public int NPCTrigger; //触发条件
		public int PreChat; //进门对话
		public int OverChat; //结束对话
		public int QuitChat; //离开商店对话
		public string MainChatTitle; //对话标题
		public int MainChat; //对话内容
		public int AIModel; //AI行为模型
	}
}
