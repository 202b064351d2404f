/*
 * One dialogue config row: its text, NPC, choice, result and list of next Ids.
 */
using System.Collections.Generic;

namespace ConfigToolGenerator
{
	public class DialogueSystem
	{
		public int Id; //索引
		public string DialogueString; //对话描述
        public int NPC_Id;//对话NPC
        public int CanSelect;//玩家可选项
		public int Result;//玩家选择可选项1产生的结果
        public List<int> Next_Id;
	}
}
