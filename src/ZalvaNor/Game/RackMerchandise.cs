/*
 * A clickable rack item: a click passes ItemID to MerchandiseModule, and several effects play on
 * its sprite. Highlight is a looping DOTween scale pulse, a valid click plays a short squash, and
 * the flash effect swaps in an ItemSelected shader material whose _lightFade Update moves back and
 * forth. MerchandiseSR must be assigned before these effects run, because its setter records the
 * original material and scale they restore.
 */
using ConfigToolGenerator;
using DG.Tweening;
using Game.Framework;
using UnityEngine;
namespace ZalvaNor.Game
{
    public class RackMerchandise : SceneObject
    {
        public int ItemID;

        SpriteRenderer m_sr;

        Item m_itemCfg;

        MerchandiseModule m_merchandiseModule;

        Sequence m_highLightSequence;

        Vector3 m_origScale;

        Sequence m_flashEffectSequence;
        Sequence m_clickSequence;

        /// <summary>
        /// Looked up on first use and then cached, so the lookup happens after Game has registered
        /// its modules.
        /// </summary>
        MerchandiseModule merchandiseModule
        {
            get
            {
                if (m_merchandiseModule == null)
                {
                    m_merchandiseModule = Game.Instance.GetModule<MerchandiseModule>();
                }
                return m_merchandiseModule;
            }
        }

        public SpriteRenderer MerchandiseSR
        {
            get { return m_sr; }
            // Records the sprite's current material and the local scale of its transform as the
            // values the effects reset to.
            set
            {
                m_sr = value;
                m_origMat = m_sr.material;
                m_origScale = m_sr.transform.localScale;
            }
        }

        /// <summary>
        /// Requires SetShowItem to have been called first.
        /// </summary>
        public int ShowOrder { get { return m_itemCfg.Order; } }

        private void Awake()
        {
            // Makes sure a 2D collider exists so physics and touch queries can pick this object.
            if (gameObject.GetComponent<BoxCollider2D>() == null)
            {
                gameObject.AddComponent<BoxCollider2D>();
            }
        }

        public void SetShowItem(Item item)
        {
            m_itemCfg = item;
            ItemID = m_itemCfg.Id;
        }

        /// <summary>
        /// On true, kills any running pulse, resets the scale, then loops forever: up to 115% over
        /// 1 s and back over 1 s (for example 1 → 1.15 → 1). On false, kills the pulse and restores
        /// the scale.
        /// </summary>
        public void ToggleMerchandiseHighLight(bool bHighLight)
        {
            if (bHighLight)
            {
                if (m_highLightSequence != null)
                {
                    m_highLightSequence.Kill();
                }
                m_highLightSequence = DOTween.Sequence();
                m_sr.transform.localScale = m_origScale;
                m_highLightSequence.Append(m_sr.transform.DOScale(m_origScale * 1.15f, 1));
                m_highLightSequence.Append(m_sr.transform.DOScale(m_origScale, 1));
                m_highLightSequence.SetLoops(-1);
                m_highLightSequence.Play();
            }
            else
            {
                m_highLightSequence.Kill();
                m_highLightSequence = null;
                m_sr.transform.localScale = m_origScale;
            }
        }

        private void Refresh()
        {
            if (m_itemCfg == null)
            {
                return;
            }

            // Loads the configured icon into the sprite asynchronously; does nothing without a
            // config.
            SetItemIcon.SetItemIconAsync(m_itemCfg.Icon, m_sr);
        }

        /// <summary>
        /// Goes straight to MerchandiseModule without calling base.OnClick.
        /// </summary>
        public override void OnClick(Vector2 pos)
        {
            merchandiseModule.OnRackMerchandiseClick(ItemID);
        }

        /// <summary>
        /// The first call adds an Animator with the controller loaded. Each call restarts the state
        /// from time 0 on layer 0.
        /// </summary>
        public void PlayBuyAnim()
        {
            Animator animator = gameObject.GetComponent<Animator>();
            if (animator == null)
            {
                animator = gameObject.AddComponent<Animator>();
                animator.runtimeAnimatorController = AssetLoaderUtil.LoadAsset<RuntimeAnimatorController>("Anim/city_wujian.controller");
            }
            animator.Play("Ani_ui_citywj", 0, 0);

        }

        public void ShowFlashLightEffect()
        {
            // Repeat calls return here, so only one runtime material is created per showing.
            if (m_bPlayLightAnim)
            {
                return;
            }
            var shader = AssetLoaderUtil.LoadAsset<Shader>("Shader/ItemSelected.shader");
            m_sr.material = new Material(shader);

            // Finds the sprite's UV bounds as (max u, min u, max v, min v). The start values -1
            // and 1 are beaten by any UV in 0–1. For example, u from 0.25 to 0.5 and v from 0 to
            // 0.5 gives (0.5, 0.25, 0.5, 0).
            var targetVec = new Vector4(-1, 1, -1, 1);
            for (var i = 0; i < m_sr.sprite.uv.Length; ++i)
            {
                if (m_sr.sprite.uv[i][0] > targetVec.x)
                {
                    targetVec.x = m_sr.sprite.uv[i][0];
                }
                if (m_sr.sprite.uv[i][0] < targetVec.y)
                {
                    targetVec.y = m_sr.sprite.uv[i][0];
                }

                if (m_sr.sprite.uv[i][1] > targetVec.z)
                {
                    targetVec.z = m_sr.sprite.uv[i][1];
                }
                if (m_sr.sprite.uv[i][1] < targetVec.w)
                {
                    targetVec.w = m_sr.sprite.uv[i][1];
                }
            }
            m_sr.material.SetVector("_SpriteBorder", targetVec);
            m_sr.material.SetFloat("_lightFade", 1);
            // The fade starts at 1 and falls first; Update then drives it.
            m_flashFadeValue = 1f;
            m_flashFadeSpeed = -1f;
            m_bPlayLightAnim = true;
        }

        /// <summary>
        /// Destroys the runtime material and puts back the material recorded by MerchandiseSR.
        /// </summary>
        public void StopFlashLightEffect()
        {
            if (!m_bPlayLightAnim)
            {
                return;
            }
            m_bPlayLightAnim = false;
            m_sr.material.SetFloat("_lightFade", 1);
            Destroy(m_sr.material);
            m_sr.material = m_origMat;
        }

        Material m_origMat;

        float m_flashFadeSpeed = 1f;
        GameObject m_starFxRef;
        /// <summary>
        /// Holds one star effect object. DestroyStarFx destroys it if present and clears the
        /// reference either way.
        /// </summary>
        public void SetStarFx(GameObject starFx)
        {
            m_starFxRef = starFx;
        }
        public void DestroyStarFx()
        {
            if (m_starFxRef != null)
            {
                GameObject.Destroy(m_starFxRef);
            }
            m_starFxRef = null;
        }

        bool m_bPlayLightAnim = false;
        float m_flashFadeValue = 0f;
        /// <summary>
        /// Kills any running squash, resets the scale, shrinks to 90% over 0.1 s and returns over
        /// 0.1 s. It scales this object's transform, using the scale recorded from the sprite's
        /// transform as the base.
        /// </summary>
        public void PlayValidClickAnim()
        {
            if (m_flashEffectSequence != null)
            {
                m_flashEffectSequence.Kill();
            }

            this.transform.localScale = m_origScale;
            m_flashEffectSequence = DOTween.Sequence();
            m_flashEffectSequence.Append(this.transform.DOScale(m_origScale * 0.9f, 0.1f));
            m_flashEffectSequence.Append(this.transform.DOScale(m_origScale, 0.1f));
            m_flashEffectSequence.Play();

        }

        /// <summary>
        /// While flashing, the fade moves 1 unit per second, reversing at 1 and at 0.3. One full
        /// cycle takes about 1.4 s, and the value can overshoot a limit by one frame's step.
        /// </summary>
        void Update()
        {
            if (m_bPlayLightAnim)
            {
                m_flashFadeValue = m_flashFadeValue + m_flashFadeSpeed * Time.deltaTime;
                m_sr.material.SetFloat("_lightFade", m_flashFadeValue);
                if ((m_flashFadeSpeed > 0 && m_flashFadeValue >= 1) ||
                    (m_flashFadeSpeed < 0 && m_flashFadeValue <= 0.3))
                {
                    m_flashFadeSpeed = m_flashFadeSpeed * -1;
                }
            }
        }
    }


}
