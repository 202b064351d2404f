using System.Collections.Generic;

namespace ConfigToolGenerator
{
	/// <summary>
	/// Note is never used at runtime. ChatWithNPC is 1 or 0.
	/// </summary>
	public class EEDialog //对话表
	{
		public int Id; //索引
		public string Note; //备注（不会使用到游戏运行数据中）
		public int ChatWithNPC; //是否进入侠庄对话（1可以 0不可以）
		/// <summary>
		/// ChatNPC1 to ChatNPC14 are fixed columns, each listing linked NPCs for one slot.
		/// </summary>
		public List<int> ChatNPC1; //关联NPC1
		public List<int> ChatNPC2; //关联NPC2
		public List<int> ChatNPC3; //关联NPC3
		public List<int> ChatNPC4; //关联NPC4
		public List<int> ChatNPC5; //关联NPC5
		public List<int> ChatNPC6; //关联NPC6
		public List<int> ChatNPC7; //关联NPC7
		public List<int> ChatNPC8; //关联NPC8
		public List<int> ChatNPC9; //关联NPC9
		public List<int> ChatNPC10; //关联NPC10
		public List<int> ChatNPC11; //关联NPC11
		public List<int> ChatNPC12; //关联NPC12
		public List<int> ChatNPC13; //关联NPC13
		public List<int> ChatNPC14; //关联NPC14
	}
}
