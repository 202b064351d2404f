using System;

namespace ConfigToolGenerator
{
	/// <summary>
	/// Text row in which TID is the lookup key for Str and Desc is only a note.
	/// </summary>
	public class String //文字表
	{
		public int Id; //索引
		public string Desc; //备注
		public string TID; //文字索引
		public string Str; //文字信息
	}
}
