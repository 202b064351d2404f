/*
 * Drives the shop keeper NPC. Awake collects the animator's child sprite renderers and records the
 * starting local position as the seat (origPos). The NPC starts seated. PlayBuyItemAnim and
 * PlayBuyDecorationAnim switch to the buy states with an id, and those states walk it back to
 * origPos. Until the start tutorial is finished, InitNPC moves it past the right edge so EnterShop
 * can walk it in.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZalvaNor.Game
{
	public class ShopKeeperNPC : NPCBase
	{
		private List<SpriteRenderer> m_npcSRs = new List<SpriteRenderer>();
		/// <summary>
		/// Returns the first renderer whose object is active in the hierarchy, or null if none are.
		/// </summary>
		public override SpriteRenderer NPCSpriteRenderer
		{
			get
			{
				for (int i = 0; i < m_npcSRs.Count; i++)
				{
					if (m_npcSRs[i].gameObject.activeInHierarchy)
					{
						return m_npcSRs[i];
					}
				}
				return null;
			}
		}

		public bool IsSeated ()
		{
			return stateMachine.currentState.name == "Seat";
		}

		[HideInInspector]
		public Vector3 origPos = Vector3.zero;

		private void Awake()
		{
			m_anim = GetComponentInChildren<Animator>();
			// Only direct children of the animator's transform are scanned.
			for (int i = 0; i < m_anim.transform.childCount; i++)
			{
				SpriteRenderer sr = m_anim.transform.GetChild(i).GetComponent<SpriteRenderer>();
				if (sr != null)
				{
					m_npcSRs.Add(sr);
				}
			}
			origPos = transform.localPosition;
		}

        protected override void InitNpcBehaviour()
        {
			stateMachine = new NPCStateMachine(this);
			stateMachine.RegisterState("ShopKeeperEnterShop", new ShopKeeperEnterShopState());
			stateMachine.RegisterState("Pause", new NPCPauseState());
			stateMachine.RegisterState("Chat", new ShopKeeperChatState());
			stateMachine.RegisterState("NewMerchandiseBuy", new NewMerchandiseBuyState());
			stateMachine.RegisterState("MoveToSeat", new ShopKeeperMoveToSeatState());
			stateMachine.RegisterState("Seat", new ShopKeeperSeatState());
			stateMachine.RegisterState("NewDecorationBuy", new NewDecorationBuyState());
		}

		protected override void BeginNpcBehaviour()
		{
			base.BeginNpcBehaviour();
			stateMachine.SwitchState("Seat");
		}

		protected override void InitNPC()
		{
			base.InitNPC();
			this.Direction = NPCDir.Left;
			var module = Game.Instance.GetModule<TutorialModule>();
			
			NPCModule npcModule = Game.Instance.GetModule<NPCModule>();

            // This is true when there is no tutorial data or the start tutorial is unfinished. It
            // sets world x to 1.5 times the area's max x, while the buy states use 1.3 times in
            // local space.
            if (module.tutorialData == null ||(module.tutorialData  != null && !module.tutorialData.IsFinished("tutorial_StartGame")))
            {
				float x = npcModule.NpcMoveArea.max.x;
				x *= 1.5f;
				var pos = this.transform.position;
				pos.x = x;
				this.transform.position = pos;
            }
		}

		public void EnterShop()
		{
			stateMachine.SwitchState("ShopKeeperEnterShop", (Vector2)origPos,1f);
		}

		public override NPCDir Direction
		{
			get
			{
				// The getter reads the base renderer's flipX, while the setter flips every
				// collected renderer; flipX true means facing left.
				if (!m_npcSR.flipX)
				{
					return NPCDir.Right;
				}
				return NPCDir.Left;
			}
			set
			{
				for (int i = 0; i < m_npcSRs.Count; i++)
				{
					if (value == NPCDir.Left)
					{
						m_npcSRs[i].flipX = true;
					}
					else
					{
						m_npcSRs[i].flipX = false;
					}
				}
			}
		}

		public void PlayBuyItemAnim(int itemId)
		{
			stateMachine.SwitchState("NewMerchandiseBuy", itemId);
		}

		public void PlayBuyDecorationAnim(int decorationId)
		{
			stateMachine.SwitchState("NewDecorationBuy", decorationId);
		}

		/// <summary>
		/// Broadcasts that the shop keeper has reached its seat.
		/// </summary>
		public void OnSeated()
        {
			Messenger.Broadcast("MN_ShopKeeperSeated");
        }
	}
}
