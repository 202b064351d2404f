/*
 * Serializable record of one cash drop: currency type, amount, drop position as three floats, and
 * the owning NPC's type and Id.
 */
using System;
using UnityEngine;

namespace ZalvaNor.Game
{
    /// <summary>
    /// 记录现金掉落信息
    /// </summary>
    [Serializable]
    public class CashData
    {
        //掉落类型
        public BalanceModule.ECurrencyType type;

        //掉落数量
        public int amount;

        //掉落点位置
        public float x;
        public float y;
        public float z;

        //物体的NPC信息
        public int npcType;
        public int npcId;

        /// <summary>
        /// 掉落点
        /// </summary>
        public Vector3 pos
        {
            // Each get builds a new Vector3, so editing the returned value leaves x, y and z
            // unchanged; assign pos to update them.
            get { return new Vector3(x, y, z); }
            set
            {
                x = value.x;
                y = value.y;
                z = value.z;
            }
        }
    }
}
