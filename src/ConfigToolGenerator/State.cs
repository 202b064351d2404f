using System;
using System.Collections.Generic;

namespace ConfigToolGenerator
{
	/// <summary>
	/// Order is the state's priority. Param1 to Param13 are float lists read according to Type.
	/// </summary>
	public class State
	{
		public int Id; //Id
		public string Note; //备注
		public int Type; //状态类型
		public int Order; //状态优先级
		public List<float> Param1; //状态参数1
		public List<float> Param2; //状态参数2
		public List<float> Param3; //状态参数3
		public List<float> Param4; //状态参数4
		public List<float> Param5; //状态参数5
		public List<float> Param6; //状态参数6
		public List<float> Param7; //状态参数7
		public List<float> Param8; //状态参数8
		public List<float> Param9; //状态参数9
		public List<float> Param10; //状态参数10
		public List<float> Param11; //状态参数11
		public List<float> Param12; //状态参数12
		public List<float> Param13; //状态参数13
	}
}
