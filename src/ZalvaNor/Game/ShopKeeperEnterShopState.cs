using UnityEngine;

namespace ZalvaNor.Game
{
    /// <summary>
    /// The shopkeeper walks from off screen to the seat spot after the start tutorial, then sits.
    /// Arguments as MoveState: seat position and speed factor.
    /// </summary>
    public class ShopKeeperEnterShopState : MoveState
    {
        protected override void OnReachDest()
        {
            stateMachine.SwitchState("Seat");
        }

        /// <summary>
        /// Keeps the seat depth; the default depth from y would take the shopkeeper off its place in
        /// the scene.
        /// </summary>
        protected override Vector3 ParseNPCPos(Vector2 pos)
        {
            return new Vector3(pos.x, pos.y, ((ShopKeeperNPC)m_npc).origPos.z);
        }
    }
}
