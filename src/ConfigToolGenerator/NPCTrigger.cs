using System;
using System.Collections.Generic;

namespace ConfigToolGenerator
{
	/// <summary>
	/// One trigger condition. Param1 to Param6 are read according to Type.
	/// </summary>
	public class NPCTrigger
	{
		public int Id; //Id
		public string Note; //备注
		public int Type; //触发类型
		public List<int> Param1; //参数1
		public List<int> Param2; //参数2
		public List<int> Param3; //参数3
		public List<int> Param4; //参数4
		public List<int> Param5; //参数5
		public List<int> Param6; //参数6
	}
}
