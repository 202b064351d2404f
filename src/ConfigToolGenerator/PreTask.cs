using System;

namespace ConfigToolGenerator
{
	/// <summary>
	/// One task step. Num is the amount needed to complete it and RewardNum the reward.
	/// </summary>
	public class PreTask
	{
		public int Id; //ID
		public string Note; //备注
		public int Order; //任务Order
		public int Type; //任务点类型
		public int Param; //任务点参数
		public string Desc; //描述
		public int Num; //达成条件要求
		public int RewardNum; //奖励数
	}
}
