using System;
using System.Collections.Generic;

namespace ConfigToolGenerator
{
	/// <summary>
	/// One customer NPC. The chat and audio fields are lists, so an NPC can have several entries of
	/// each kind.
	/// </summary>
	public class NPCConfig //NPC配置表
	{
		public int Id; //Id
		public string Name; //名称
		public string Path; //NPC资源
		public int Type; //NPC类型
		public float BaseSpeed; //NPC基础速度
		public List<int> PreChat; //进门对话
		public List<int> BuyChat; //购买商品对话
		public List<int> AngryChat; //愤怒对话
		public List<int> QuitChat; //离开商店对话
		public List<int> IntoAudio; //进店语音
		public List<int> leaveAudio; //离店语音
		public List<int> ShopAudio; //购买语音
		public List<int> ChatAudio; //对话语音
		/// <summary>
		/// Used when reputation is below 30, when the NPC comes over to provoke and starts a
		/// dialogue.
		/// </summary>
		public List<int> OwerChatTo; //声望小于30,NPC会过来挑衅，触发对话
		public List<int> SpecialAudio; //特殊语音
		public string HeadIcon; //头像资源
		/// <summary>
		/// BuyList1 to BuyList27 hold the goods this NPC buys from shelves 1 to 27, one fixed
		/// column per shelf.
		/// </summary>
		public List<int> BuyList1; //置物架1商品
		public List<int> BuyList2; //置物架2商品
		public List<int> BuyList3; //置物架3商品
		public List<int> BuyList4; //置物架4商品
		public List<int> BuyList5; //置物架5商品
		public List<int> BuyList6; //置物架6商品
		public List<int> BuyList7; //置物架7商品
		public List<int> BuyList8; //置物架8商品
		public List<int> BuyList9; //置物架9商品
		public List<int> BuyList10; //置物架10商品
		public List<int> BuyList11; //置物架11商品
		public List<int> BuyList12; //置物架12商品
		public List<int> BuyList13; //置物架13商品
		public List<int> BuyList14; //置物架14商品
		public List<int> BuyList15; //置物架15商品
		public List<int> BuyList16; //置物架16商品
		public List<int> BuyList17; //置物架17商品
		public List<int> BuyList18; //置物架18商品
		public List<int> BuyList19; //置物架19商品
		public List<int> BuyList20; //置物架20商品
		public List<int> BuyList21; //置物架21商品
		public List<int> BuyList22; //置物架22商品
		public List<int> BuyList23; //置物架23商品
		public List<int> BuyList24; //置物架24商品
		public List<int> BuyList25; //置物架25商品
		public List<int> BuyList26; //置物架26商品
		public List<int> BuyList27; //置物架27商品
	}
}
