/*
 * On a tap, finds every Cash whose collider overlaps a 0.1-unit circle at the tapped world point.
 * It hands them all to BalanceModule in a single call, along with the screen tap position.
 */
using System.Collections.Generic;
using UnityEngine;
namespace ZalvaNor.Game
{
    public class CashTap : SceneObject
    {
        public override void OnClick(Vector2 pos)
        {
            base.OnClick(pos);
            // pos is in screen coordinates and must pass through the main camera before the
            // physics query.
            Collider2D[] colliders = Physics2D.OverlapCircleAll(Game.Instance.MainCamera.ScreenToWorldPoint(pos), 0.1f);
            List<Cash> cashes = new List<Cash>();
            foreach (var col in colliders)
            {
                var cash = col.GetComponent<Cash>();
                if (cash != null)
                {
                    cashes.Add(cash);
                }
            }

            if (cashes.Count == 0)
            {
                return;
            }

            BalanceModule balanceModule = Game.Instance.GetModule<BalanceModule>();
            if (balanceModule != null)
            {
                balanceModule.CollectCashObject(cashes, true, pos.x, pos.y);
            }
        }
    }
}
