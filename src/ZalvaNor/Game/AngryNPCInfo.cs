using System;
using System.Collections.Generic;

namespace ZalvaNor.Game
{
    /// <summary>
    /// Cycle of angry customers, saved under "AngryInfo". An angry customer asks for an item that is
    /// unlocked but not bought; its orders are the angry orders whose trigger Param1[0] is that
    /// item, visited in id order. One pass through them is a round.
    /// </summary>
    [Serializable]
    public class AngryNPCInfo
    {
        /// <summary>
        /// Item of the running cycle; -1 or 0 when there is none.
        /// </summary>
        public int itemId = 0;

        /// <summary>
        /// Item asked for at the last check. It differs from itemId when that item has no angry
        /// order, so the cycle is not set up again on every check.
        /// </summary>
        public int needItemId = 0;

        /// <summary>
        /// Unix seconds from which the customer of orderId may come.
        /// </summary>
        public long nextTime = 0;

        public int orderId = 0;

        public void Reset(int id)
        {
            itemId = id;
            needItemId = id;
            orderId = 0;
            nextTime = 0;
        }

        /// <summary>
        /// Starts the cycle of an item at its first angry order.
        /// </summary>
        public void SetItemID(int itemId)
        {
            needItemId = itemId;
            List<int> orders = GetAngryOrders(itemId);
            if (orders.Count == 0)
            {
                this.itemId = -1;
                orderId = 0;
                nextTime = 0;
                return;
            }
            this.itemId = itemId;
            SetOrder(orders[0]);
        }

        /// <summary>
        /// After an angry customer left: the next order of the item comes next. True when the
        /// cycle wrapped around, i.e. a new round starts.
        /// </summary>
        public bool MoveNext()
        {
            List<int> orders = GetAngryOrders(itemId);
            if (orders.Count == 0)
            {
                return false;
            }
            int index = orders.IndexOf(orderId) + 1;
            bool newRound = false;
            if (index >= orders.Count)
            {
                index = 0;
                newRound = true;
            }
            SetOrder(orders[index]);
            return newRound;
        }

        /// <summary>
        /// The trigger's Param2[0] is the wait in seconds before the customer comes.
        /// </summary>
        private void SetOrder(int id)
        {
            orderId = id;
            long delay = 0;
            ConfigToolGenerator.NPCOrder order = Singleton<MetaDataManager>.instance.NPCOrder_Map[id];
            ConfigToolGenerator.NPCTrigger trigger = Singleton<MetaDataManager>.instance.NPCTrigger_Map[order.NPCTrigger];
            if (trigger.Param2.Count > 0)
            {
                delay = trigger.Param2[0];
            }
            nextTime = GameTimeUtil.GetUnixTime() + delay;
        }

        private static List<int> GetAngryOrders(int itemId)
        {
            List<int> orders = new List<int>();
            foreach (var item in Singleton<MetaDataManager>.instance.NPCOrder_Map)
            {
                if (item.Value.Type != (int)ConstDefine.OrderType.ANGRY_NPC)
                {
                    continue;
                }
                ConfigToolGenerator.NPCTrigger trigger;
                if (!Singleton<MetaDataManager>.instance.NPCTrigger_Map.TryGetValue(item.Value.NPCTrigger, out trigger))
                {
                    continue;
                }
                if (trigger.Param1.Count > 0 && trigger.Param1[0] == itemId)
                {
                    orders.Add(item.Key);
                }
            }
            orders.Sort();
            return orders;
        }
    }
}
