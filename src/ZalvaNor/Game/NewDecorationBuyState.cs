/*
 * Walks the shop keeper through buying a decoration. OnEnter reads the decoration's config, places
 * the NPC past the right edge of the NPC move area and walks it to the configured spot. On arrival
 * it faces the configured way, places the decoration and plays a work animation. After a short
 * wait, OnUpdate sends it back to its seat. OnExit advances the item-get process.
 */
using UnityEngine;

namespace ZalvaNor.Game
{
	public class NewDecorationBuyState : MoveState
	{
		private int m_decorationId;
		private ConfigToolGenerator.Decoration m_cfg;
		/// <summary>
		/// Set only by OnReachDest and reset in OnEnter; the countdown in OnUpdate runs only while
		/// this is true.
		/// </summary>
		private bool m_bReachDest;
		/// <summary>
		/// Seconds to linger after arriving. OnEnter resets it because the same state object is
		/// reused for each purchase.
		/// </summary>
		private float m_showTime = 2;
		private ShopKeeperNPC m_shopKeeper;

		public override void OnEnter(State previous, params object[] args)
		{
			m_shopKeeper = m_npc as ShopKeeperNPC;
			m_bReachDest = false;
			// args[0] must be a boxed int decoration id, as passed by
			// ShopKeeperNPC.PlayBuyDecorationAnim.
			m_decorationId = (int)args[0];
			m_cfg = MetaDataManager.instance.Decoration_Map[m_decorationId];
			Vector3 pos = m_npc.transform.localPosition;
			pos.x = m_cfg.ActParam[0];
			// ActType 2 takes the height from ActParam[1] as well; other types keep the current y.
			if (m_cfg.ActType == 2)
			{
				pos.y = m_cfg.ActParam[1];
			}
			float x = Game.Instance.GetModule<NPCModule>().NpcMoveArea.max.x;
			// The start point is 30% beyond the area's right bound, e.g. a max.x of 100 starts the
			// walk at x 130.
			x *= 1.3f;
			Vector3 initPos = m_npc.transform.localPosition;
			initPos.x = x;
			if (m_cfg.ActType == 2)
			{
				initPos.y = m_cfg.ActParam[1];
				initPos.z -= 30;
			}
			m_showTime = 2;
			m_npc.transform.localPosition = initPos;
			InitMoveParam(pos, 1);
			m_npc.UIRoot.CloseAllUI();
			m_npc.anim.Play("walk_kang");
		}

		protected override void OnReachDest()
		{
			// An ActTurn of 1 faces left; any other value faces right.
			if (m_cfg.ActTurn == 1)
			{
				m_npc.Direction = NPCDir.Left;
			}
			else
			{
				m_npc.Direction = NPCDir.Right;
			}
			Game.Instance.GetModule<DecorationsModule>().UseDecoration(m_decorationId, delegate
			{
				SceneDecoration decorationInst = Game.Instance.GetModule<DecorationsModule>().GetSceneDecoration(m_decorationId);
				if (decorationInst != null)
				{
					GameObject starFx = Game.Instance.GetModule<ItemGetProcessModule>().LoadStarFx(decorationInst.transform);
					// The star effect is rescaled only when at least two values are configured, as
					// x and y scale.
					if (m_cfg.UnlockFxParam.Count >= 2)
					{
						starFx.transform.localScale = new Vector3(m_cfg.UnlockFxParam[0], m_cfg.UnlockFxParam[1], 1);
					}
					decorationInst.PlayBuyAnim();
					decorationInst.SetStarFx(starFx);
				}
			});
			m_npc.anim.Play("cazhuozi");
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
					// origPos loses its z in the Vector2 cast; ActType is forwarded so MoveToSeat
					// can match this placement.
					stateMachine.SwitchState("MoveToSeat", (Vector2)m_shopKeeper.origPos, m_shopKeeper.GetBaseWalkSpeed(), m_cfg.ActType);
				}
			}
		}

		/// <summary>
		/// Keeps the shop keeper's current depth, so 2D move targets never change its z.
		/// </summary>
		protected override Vector3 ParseNPCPos(Vector2 pos)
		{
			return new Vector3(pos.x, pos.y, m_shopKeeper.transform.localPosition.z);
		}
    }
}
