using System.Collections.Generic;

namespace ConfigToolGenerator
{
	/// <summary>
	/// One decoration. ActParam is read according to ActType, Dialog names a dialogue row and
	/// DialogNPC lists its speakers.
	/// </summary>
	public class Decoration //装饰表
	{
		public int Id; //Id
		public string Note; //备注
		public string Name; //名称
		public string Desc; //描述
		public int Classtype; //种类
		public int ClassNum; //种类值
		public string ClassName; //种类名称
		public int InClassOrder; //种类内排序
		public int IsChange; //是否有变化
		public int ActType; //效果类型
		public List<float> ActParam; //效果参数
		public string ActIdle; //玩家空闲时动作名
		public int Dialog; //触发对话Id
		public List<int> DialogNPC; //对话人物
		public int ActTurn; //转场特效
		public List<float> UnlockFxParam; //解锁特效参数
		public int UnlockNum; //解锁条件
		public int CloutNum; //炫耀数量
		public int PreDecID; //可替换的前置装饰品
		public int Clout; //解锁所需声望值
		/// <summary>
		/// OffLineAdd and OffLineMax set the offline accumulation interval and its cap.
		/// </summary>
		public int OffLineAdd; //离线累积间隔
		public int OffLineMax; //离线累积最大值
		public int LGameBaseReward1; //离线收益
		public string IconPic; //商店Icon图片
		public string ShowPic1; //展示图1
	}
}
