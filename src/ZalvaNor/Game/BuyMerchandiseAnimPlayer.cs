/*
 * Runs sprite flights for purchases. PlayMerchandiseAnim and PlayCashAnim each make a child
 * GameObject that copies a sprite, store its start, end and sideways direction in a
 * BuyMerchandiseAnimData, and add it to a shared list. Each frame Update moves every entry along
 * its path using posAnimCurve and bows it sideways using offsetAnimCurve; merchandise entries are
 * also scaled by scaleAnimCurve. When an entry's time reaches the end of posAnimCurve, Update runs
 * its callback, destroys its object and removes the entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace ZalvaNor.Game
{

    public class BuyMerchandiseAnimPlayer : MonoSingleton<BuyMerchandiseAnimPlayer>
    {
        public AnimationCurve posAnimCurve;
        public AnimationCurve offsetAnimCurve;
        public AnimationCurve scaleAnimCurve;

        /// <summary>
        /// Length of every flight, read once in Start. It stays 0 if posAnimCurve has no keys, and
        /// then each entry finishes on its first Update.
        /// </summary>
        float animLength;

        /// <summary>
        /// Flights in progress. Both Play methods add to this list, and Update removes each entry
        /// when it finishes.
        /// </summary>
        List<BuyMerchandiseAnimData> m_animList = new List<BuyMerchandiseAnimData>();

        private void Start()
        {
            if (posAnimCurve.keys.Length == 0)
            {
                ADebug.LogE("BuyMerchandiseAnimPlayer", "Invalid Anim Curve");
                return;
            }
            // AnimationCurve keys are kept in time order, so the last key's time is where the
            // curve ends.
            animLength = posAnimCurve.keys[posAnimCurve.keys.Length - 1].time;
        }

        /// <summary>
        /// Returns without doing anything if MerchandiseModule has no instance for itemID.
        /// Otherwise it plays the rack item's click bounce and flies a copy of its sprite from the
        /// rack item to the target NPC's head item icon. targetNPC and its UI chain must be set.
        /// </summary>
        public void PlayMerchandiseAnim(int itemID, NPCBase targetNPC, Action cb = null)
        {
            var merchandiseModule = Game.Instance.GetModule<MerchandiseModule>();
            var rackMerchandise = merchandiseModule.GetMerchandiseInst(itemID);
            if (rackMerchandise == null)
            {
                return;
            }
            rackMerchandise.PlayValidClickAnim();
            var animGo = new GameObject();
            animGo.transform.parent = transform;
            animGo.name = "BuyMerchandiseAnim";
            SpriteRenderer sr = animGo.AddComponent<SpriteRenderer>();
            sr.sprite = rackMerchandise.MerchandiseSR.sprite;
            // Order 1 draws the copy above sprites left at the default order 0 in the same sorting
            // layer.
            sr.sortingOrder = 1;
            var animData = new BuyMerchandiseAnimData();
            animData.targetGO = animGo;
            animData.cb = cb;
            animData.time = 0f;
            animData.origPos = rackMerchandise.transform.position;
            animData.targetPos = targetNPC.UIRoot.uiNPCHeadItem.itemIcon.transform.position;
            animData.dir = animData.targetPos - animData.origPos;
            // (x, y) becomes (y, -x), a quarter turn of dir. For example, dir (2, 0) gives (0,
            // -2), which normalizes to (0, -1).
            animData.offset = new Vector3(animData.dir.y, -animData.dir.x, 0f);
            animData.offset = animData.offset.normalized;
            animData.bScaleAnim = true;
            m_animList.Add(animData);

            // Without this the copy would stay where new GameObject() put it until the next Update
            // moves it.
            sr.transform.position = animData.origPos;
        }

        /// <summary>
        /// Hides the cash object and flies an unscaled copy of its sprite from startPos to the
        /// cash's own position. It shows the cash again when the flight ends.
        /// </summary>
        public void PlayCashAnim(Cash cash, Vector3 startPos, Action cb = null)
        {
            cash.gameObject.SetActive(false);
            var animGo = new GameObject();
            animGo.transform.parent = transform;
            animGo.name = "CashAnim";
            SpriteRenderer sr = animGo.AddComponent<SpriteRenderer>();
            sr.sprite = cash.sr.sprite;
            sr.sortingOrder = 1;
            var animData = new BuyMerchandiseAnimData();
            animData.targetGO = animGo;
            animData.cb = cb;
            animData.time = 0f;
            animData.origPos = startPos;
            animData.targetPos = cash.transform.position;
            animData.dir = animData.targetPos - animData.origPos;
            animData.offset = new Vector3(animData.dir.y, -animData.dir.x, 0f);
            animData.offset = animData.offset.normalized;
            animData.bScaleAnim = false;
            m_animList.Add(animData);
            sr.transform.position = animData.origPos;
            // BuyMerchandiseAnimData is a class, so changing cb here still affects the entry
            // already in the list. The reactivation is appended, so it runs after the caller's
            // callback.
            animData.cb += () =>
            {
                cash.gameObject.SetActive(true);
            };
        }

        void Update()
        {
            // Going backwards lets RemoveAt(i) drop a finished entry without skipping the one
            // after it.
            for (var i = m_animList.Count - 1; i >= 0; --i)
            {
                m_animList[i].time += Time.deltaTime;
                // posAnimCurve gives the fraction of the path covered. For example, 0.5 puts the
                // sprite halfway along dir.
                var targetPos = m_animList[i].origPos + m_animList[i].dir * posAnimCurve.Evaluate(m_animList[i].time);
                // The sign makes the bow point toward +y. Offset (0, -1) becomes (0, 1). An offset
                // with y exactly 0, such as (1, 0) from dir (0, 2), is flipped to (-1, 0).
                targetPos += offsetAnimCurve.Evaluate(m_animList[i].time) * m_animList[i].offset * (m_animList[i].offset.y > 0 ? 1 : -1);
                m_animList[i].targetGO.transform.position = targetPos;
                if (m_animList[i].bScaleAnim)
                {
                    var targetScale = scaleAnimCurve.Evaluate(m_animList[i].time);
                    m_animList[i].targetGO.transform.localScale = new Vector3(targetScale, targetScale, 1);
                }

                if (m_animList[i].time >= animLength)
                {
                    // The callback runs before the sprite copy is destroyed.
                    m_animList[i].cb?.Invoke();
                    GameObject.Destroy(m_animList[i].targetGO);
                    m_animList.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// A mutable class so that Update's in-place time += changes the stored entry. A struct in a
    /// List would not allow that.
    /// </summary>
    public class BuyMerchandiseAnimData
    {
        public GameObject targetGO;
        public Action cb;
        public float time;
        public Vector3 origPos;
        /// <summary>
        /// Only used to compute dir; Update moves the sprite by dir, not by this field.
        /// </summary>
        public Vector3 targetPos;
        public Vector3 dir;
        public Vector3 offset;
        public bool bScaleAnim;
    }
}
