/*
 * Walks a customer to a counter slot chosen by NPCModule and decides what happens on arrival. An
 * item already on sale leads to CheckOutState, and any other item to PurchaseAngryState. While a
 * rich man is buying, arrival holds in idle. The rich man's finish message replays the arrival
 * check once the walk is over.
 */
namespace ZalvaNor.Game
{
    public class PurchaseMoveToCounterState : MoveState
    {
        private MerchandiseModule m_merchandiseModule;
        private PurchaseNPCData m_npcData;
        /// <summary>
        /// True between the rich man's begin and finish messages; cleared on each entry.
        /// </summary>
        private bool m_bWaitingRichMan = false;

        public override void OnCreate(params object[] args)
        {
            base.OnCreate(args);
            m_merchandiseModule = Game.Instance.GetModule<MerchandiseModule>();
            m_npcData = m_npc.NpcData<PurchaseNPCData>();
        }

        public override void OnEnter(State previous, params object[] args)
        {
            // The out parameter stores the slot index that PurchaseCheckOutState later compares
            // with clicked slots.
            var destPos = m_npcModule.GetPurchaseNPCPos(out m_npcData.TargetCounterPosIndex);

            m_bWaitingRichMan = false;
            InitMoveParam(destPos, m_stateCfg.Param1[0]);
            m_npc.anim.Play("walk");
            m_npc.AdjustWalkAnimSpeed(m_moveSpeed.magnitude);
            Messenger.AddListener("MN_RichManBeginPurchase", OnRichManBeginPurchase);
            Messenger.AddListener("MN_RichManFinishPurchase", OnRichManFinishPurchase);
        }

        public override void OnExit(State next)
        {
            base.OnExit(next);
            Messenger.RemoveListener("MN_RichManBeginPurchase", OnRichManBeginPurchase);
            Messenger.RemoveListener("MN_RichManFinishPurchase", OnRichManFinishPurchase);
        }

        protected override void OnReachDest()
        {
            // The customer stands idle at the counter instead of checking out, until
            // OnRichManFinishPurchase clears the flag.
            if (m_bWaitingRichMan)
            {
                m_npc.anim.Play("idle");
                return;
            }
            if (m_merchandiseModule.IsItemBuy(m_npcData.ItemId))
            {
                stateMachine.SwitchState("CheckOutState");
            }
            else
            {
                stateMachine.SwitchState("PurchaseAngryState");
            }
        }

        private void OnRichManBeginPurchase()
        {
            m_bWaitingRichMan = true;
        }
        private void OnRichManFinishPurchase()
        {
            m_bWaitingRichMan = false;
            // A non-positive remaining move time is taken to mean the walk already ended, so the
            // arrival check is run again now that the wait flag is clear.
            if (m_moveNeedTime <= 0)
            {
                OnReachDest();
            }
        }
    }
}
