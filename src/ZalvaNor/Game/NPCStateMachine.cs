namespace ZalvaNor.Game
{
    /// <summary>
    /// State machine of one NPC. It knows its NPC, plays the NPC's state sounds on every switch and
    /// can switch to a state by the config id it was registered with.
    /// </summary>
    public class NPCStateMachine : StateMachine
    {
        public NPCBase npc { get; private set; }

        public NPCStateMachine(NPCBase npc)
        {
            this.npc = npc;
            // The audio module looks up the NPC's voices by its config id.
            m_npcID = npc.cfgId;
        }

        public override void SwitchState(string name, params object[] args)
        {
            base.SwitchState(name, args);

            AudioModule audio = Game.Instance.GetModule<AudioModule>();
            if (audio != null)
            {
                audio.PlayNPCSound(m_npcID, name);
            }
        }

        /// <summary>
        /// Switches to the state registered with this config id. Several names can share one row
        /// (both leave states use the order's type-2 row); a switch by id comes with the state's
        /// parameters, so the state that reads them, ParamLeaveState, wins over one that ignores
        /// them. An id no state carries falls back to "(none)" like an unknown name.
        /// </summary>
        public void SwitchState(int stateCfgId, params object[] args)
        {
            string target = string.Empty;
            foreach (var item in m_states)
            {
                NPCState state = item.Value as NPCState;
                if (state == null || state.StateCfgId != stateCfgId)
                {
                    continue;
                }
                if (string.IsNullOrEmpty(target))
                {
                    target = item.Key;
                }
                if (state is ParamLeaveState && args.Length > 0)
                {
                    target = item.Key;
                    break;
                }
            }
            SwitchState(target, args);
        }
    }
}
