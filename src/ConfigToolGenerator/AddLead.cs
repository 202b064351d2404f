using System;

namespace ConfigToolGenerator
{
	/// <summary>
	/// One trail entry. TypeParam is read according to Type, and Prefab names the asset.
	/// </summary>
	public class AddLead
	{
		public int Id; //ID
		public string Note; //备注
		public int Type; //拖尾类型
		public int TypeParam; //拖尾参数
		public string Prefab; //预制物
	}
}
