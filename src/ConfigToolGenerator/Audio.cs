using System;

namespace ConfigToolGenerator
{
	/// <summary>
	/// Type 1 is background music and Type 2 a sound effect. MaxCount caps how many can play at
	/// once.
	/// </summary>
	public class Audio //音乐表
	{
		public int ID; //索引
		public string Name;//备注
		public int Type; //音频类型 1-背景音乐 2-音效
		public string Resource; //音频资源
		public int MaxCount; //最大播放个数
		public int OverRun; //顶掉方式
	}
}
