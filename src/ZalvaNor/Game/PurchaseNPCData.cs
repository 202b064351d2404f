/*
 * Purchase data per customer: the item wanted, and the counter slot index, which stays -1 until
 * assigned.
 */
using UnityEngine;

namespace ZalvaNor.Game
{
	public class PurchaseNPCData : NPCDataBase
	{
		public int ItemId;

		public int TargetCounterPosIndex = -1;

		public override string ToString()
		{
			return string.Format("uid:{0}\ncfgid:{1}\norderCfgId:{2}\nItemId:{3}", uid, cfgId, orderCfgId, ItemId);
		}
	}
}
