namespace ConfigToolGenerator
{
	/// <summary>
	/// Up to three AI states, each paired with how long it runs.
	/// </summary>
	public class AIModel
	{
		public int Id;
		public string Note; //备注
		public int State1; //AI运行状态1
		public int Time1; //运行状态1时间
		public int State2; //AI运行状态2
		public int Time2; //运行状态2时间
		public int State3; //AI运行状态3
		public int Time3; //运行状态3时间
	}
}
