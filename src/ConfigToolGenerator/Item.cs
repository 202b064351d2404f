using System.Collections.Generic;

namespace ConfigToolGenerator
{
	/// <summary>
	/// One sellable product. Unlocking needs MoneyNum, CloutNum materials and Clout influence.
	/// </summary>
	public class Item //产品表
	{
		public int Id; //Id
		public string Name; //名称
		public int Order; //排序位置
		public string Desc; //描述
		public int ActType; //效果类型
		public List<float> ActParam; //效果参数
		public int Dialog; //触发对话Id
		public List<int> DialogNPC; //对话人物
		public int ActTurn; //转场特效
		public List<float> UnlockFxParam; //解锁特效参数
		public int Popular; //人气
		public int MoneyNum; //解锁金额
		public int CloutNum; //解锁材料数量
		public int PreDecID; //可替换的前置装饰品
		public int TriggerDialogue; //交互后触发对话
		public string Icon; //Icon
		public int Clout; //解锁所需影响力
		public int Price; //售价
		public int OffLineAdd; //离线累积间隔
		public int OffLineMax; //离线累积最大值
		public int LGameBaseReward1; //离线收益
		/// <summary>
		/// ShowPic1 to ShowPic15 are fixed columns, so adding an image means adding a field here.
		/// </summary>
		public string ShowPic1; //展示图1
		public string ShowPic2; //展示图2
		public string ShowPic3; //展示图3
		public string ShowPic4; //展示图4
		public string ShowPic5; //展示图5
		public string ShowPic6; //展示图6
		public string ShowPic7; //展示图7
		public string ShowPic8; //展示图8
		public string ShowPic9; //展示图9
		public string ShowPic10; //展示图10
		public string ShowPic11; //展示图11
		public string ShowPic12; //展示图12
		public string ShowPic13; //展示图13
		public string ShowPic14; //展示图14
		public string ShowPic15; //展示图15
	}
}
