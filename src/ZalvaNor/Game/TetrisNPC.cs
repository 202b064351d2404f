namespace ZalvaNor.Game
{
    /// <summary>
    /// Special visitor that offers the Tetris mini-game: enters with a game icon; a tap starts the
    /// game, and it leaves once the result has been collected.
    /// </summary>
    public class TetrisNPC : NPCBase
    {
        protected override void InitNpcBehaviour()
        {
            NPCModule npcModule = Game.Instance.GetModule<NPCModule>();
            stateMachine = new NPCStateMachine(this);
            stateMachine.RegisterState("EnterAndPatrolState", new EnterAndPatrolState(), npcModule.GetNPCStateIdByType(orderId, 1));
            // The game state reads the Tetris state (type 7).
            stateMachine.RegisterState("PlayTetris", new PlayTetrisState(), GetOrderStateId(7));
            stateMachine.RegisterState("CommonLeaveState", new CommonLeaveState(), npcModule.GetNPCStateIdByType(orderId, 2));
            stateMachine.RegisterState("ParamLeaveState", new ParamLeaveState(), npcModule.GetNPCStateIdByType(orderId, 2));
            stateMachine.RegisterState("Pause", new NPCPauseState());
        }

        protected override void BeginNpcBehaviour()
        {
            stateMachine.SwitchState("EnterAndPatrolState");
        }
    }
}
