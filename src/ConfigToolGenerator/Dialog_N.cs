namespace ConfigToolGenerator
{
	/// <summary>
	/// Same layout as Dialog, minus NPCResultValue, plus SelectSend1 and SelectSend2, the reply
	/// shown for each choice.
	/// </summary>
	public class Dialog_N
	{
		public int Id; //索引
		public int ItemId; //对话商品索引
		public float ShowTime; //显示时间
		public string DialogString; //对话描述
		public int NPCId; //NPCIndex
		public int NPCResult; //NPC触发事件
		public int NPCResultParam; //进入对话的方式
		public string CanSelect1; //玩家可选项1
        public string SelectSend1;  //可选项1回复对话
        public int Result1; //玩家选择可选项1产生的结果
		public int ResultParam1; //玩家选择可选项1产生的结果参数（如下一句对话，则ResultParam1等于下一句对话的Id）
		public string CanSelect2;	//玩家可选项2
        public string SelectSend2;  //可选项2回复对话
        public int Result2; //玩家选择可选项2产生的结果
		public int ResultParam2; //玩家选择可选项2产生的结果参数
    }
}
