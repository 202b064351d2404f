/*
 * Leaves like ParamLeaveState but plays the touch animation while moving instead of walk.
 */
using UnityEngine;

namespace ZalvaNor.Game
{
    public class GooseLeaveState : ParamLeaveState
    {
        protected override void PlayMoveAnim()
        {
            m_npc.anim.Play("touch");
        }
    }
}
