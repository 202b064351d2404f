using UnityEngine;

namespace ZalvaNor.Game
{
    /// <summary>
    /// The shopkeeper walks back to the seat after putting new goods or a decoration in place.
    /// Arguments: seat position, walk speed and the item's action type (the walk back is the same
    /// for every type).
    /// </summary>
    public class ShopKeeperMoveToSeatState : MoveState
    {
        private ShopKeeperNPC m_shopKeeper;
        private float m_moveZ;

        public override void OnEnter(State previous, params object[] args)
        {
            m_shopKeeper = m_npc as ShopKeeperNPC;
            // The walk keeps the depth it starts at (a decoration of action type 2 is carried in 30
            // units in front of the seat); the seat depth is restored on arrival.
            m_moveZ = m_npc.transform.localPosition.z;
            PlayMoveAnim();
            var dest = (Vector2)args[0];
            float speed = (float)args[1];
            // args[1] is the walk speed itself (the callers pass GetBaseWalkSpeed()). InitMoveParam
            // reads a value >= 0 as a factor of the base speed, so it gets the arrival time instead
            // (a negative value), which makes it walk at exactly this speed.
            float distance = (dest - (Vector2)m_npc.transform.position).magnitude;
            InitMoveParam(dest, speed > 0 && distance > 0 ? -distance / speed : 0);
            m_npc.AdjustWalkAnimSpeed(m_moveSpeed.magnitude);
        }

        protected override void OnReachDest()
        {
            m_npc.transform.localPosition = m_shopKeeper.origPos;
            stateMachine.SwitchState("Seat");
        }

        protected override Vector3 ParseNPCPos(Vector2 pos)
        {
            return new Vector3(pos.x, pos.y, m_moveZ);
        }
    }
}
