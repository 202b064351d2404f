namespace ConfigToolGenerator
{
	/// <summary>
	/// Each row is one line. ResultParam1 and ResultParam2 carry the follow-up for each player
	/// choice, such as the next row's Id.
	/// </summary>
	public class Dialog //对话表
	{
		public int Id; //索引
		public int ItemId; //对话商品索引
		public float ShowTime; //显示时间
		public string DialogString; //对话描述
		public int NPCId; //NPCIndex
		public int NPCResult; //NPC触发事件
		public int NPCResultValue; //NPC事件参数,备用
		public int NPCResultParam; //进入对话的方式
		public string CanSelect1; //玩家可选项1
		public int Result1; //玩家选择可选项1产生的结果
		public int ResultParam1; //玩家选择可选项1产生的结果参数（如下一句对话，则ResultParam1等于下一句对话的Id）
		public string CanSelect2;	//玩家可选项2
		public int Result2; //玩家选择可选项2产生的结果
		public int ResultParam2; //玩家选择可选项2产生的结果参数
	}
}
