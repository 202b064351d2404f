/*
 * Walks the shop keeper through adding new merchandise to a rack. The NPC starts past the right
 * edge of the move area and walks to the configured x, keeping its height. On arrival it faces the
 * configured way and asks MerchandiseModule to add the item; the callback adds a star effect and a
 * buy animation. After a two-second pause it returns to its seat, and OnExit advances the item-get
 * process.
 */
using UnityEngine;

namespace ZalvaNor.Game
{
	public class NewMerchandiseBuyState : MoveState
	{
		private int m_merchandiseId;
		private ConfigToolGenerator.Item m_cfg;
		/// <summary>
		/// Set by OnReachDest; gates the post-arrival countdown.
		/// </summary>
		private bool m_bReachDest;
		private float m_showTime = 2;
		private ShopKeeperNPC m_shopKeeper;

		public override void OnEnter(State previous, params object[] args)
		{
			m_shopKeeper = m_npc as ShopKeeperNPC;
			m_bReachDest = false;
			// args[0] must be a boxed int item id, as sent by ShopKeeperNPC.PlayBuyItemAnim.
			m_merchandiseId = (int)args[0];
			m_cfg = MetaDataManager.instance.Item_Map[m_merchandiseId];
            Vector3 pos = m_npc.transform.localPosition;
			// Only x comes from config here; unlike decorations, y and z stay as they are.
			pos.x = m_cfg.ActParam[0];
            float x = Game.Instance.GetModule<NPCModule>().NpcMoveArea.max.x;
			// For example, a max.x of 80 gives a start x of 104.
			x *= 1.3f;
			Vector3 initPos = m_npc.transform.localPosition;
			initPos.x = x;
			m_npc.transform.localPosition = initPos;
			m_showTime = 2;
			InitMoveParam(pos, 1);
			m_npc.UIRoot.CloseAllUI();
			m_npc.anim.Play("walk_ban");
		}

		protected override void OnReachDest()
		{
			if (m_cfg.ActTurn == 1)
			{
				m_npc.Direction = NPCDir.Left;
			}
			else
			{
				m_npc.Direction = NPCDir.Right;
			}
			Game.Instance.GetModule<MerchandiseModule>().AddNewMerchandiseToRack(m_merchandiseId, delegate
			{
				RackMerchandise merchandiseInst = Game.Instance.GetModule<MerchandiseModule>().GetMerchandiseInst(m_merchandiseId);
				if (merchandiseInst != null)
				{
					GameObject starFx = Game.Instance.GetModule<ItemGetProcessModule>().LoadStarFx(merchandiseInst.transform);
					// The scale applies only with two or more configured values.
					if (m_cfg.UnlockFxParam.Count >= 2)
					{
						starFx.transform.localScale = new Vector3(m_cfg.UnlockFxParam[0], m_cfg.UnlockFxParam[1], 1);
					}
					merchandiseInst.PlayBuyAnim();
					merchandiseInst.SetStarFx(starFx);
				}
			});
			m_npc.anim.Play("idle2");
			m_bReachDest = true;
		}

		public override void OnExit(State next)
		{
			base.OnExit(next);
			Game.Instance.GetModule<ItemGetProcessModule>().MoveNext();
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			if (m_bReachDest)
			{
				m_showTime -= Time.deltaTime;
				if (m_showTime <= 0)
				{
					// Passes a fixed 1 as the last MoveToSeat argument, where the decoration state
					// passes its ActType.
					stateMachine.SwitchState("MoveToSeat", (Vector2)m_shopKeeper.origPos, m_shopKeeper.GetBaseWalkSpeed(), 1);
				}
			}
		}

		protected override Vector3 ParseNPCPos(Vector2 pos)
		{
			// Uses the seat's z rather than the current one.
			return new Vector3(pos.x, pos.y, m_shopKeeper.origPos.z);
    }
    }
}
