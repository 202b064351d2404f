namespace ConfigToolGenerator
{
	/// <summary>
	/// Constants are stored as text, and dataType says how dataValue is to be read.
	/// </summary>
	public class ConstConfig //静态数据表
	{
		public int Id; //唯一Id
		public string dataName; //静态数据名称
		public string dataType; //静态数据类型
		public string dataValue; //静态数据
	}
}
