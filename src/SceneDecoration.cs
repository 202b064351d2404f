/*
 * Base for placeable scene objects. A decoration's config comes either from SetDecorationCfg,
 * which also copies its Id, or from InitFromID, which looks the existing ID up in the decoration
 * table. The class also plays a purchase animation and owns one star effect object, which it can
 * destroy.
 */
using UnityEngine;
using Game;

public class SceneDecoration : SceneObject
{
    public int ID;

    private ConfigToolGenerator.Decoration m_cfg = null;

    private GameObject m_starFxRef = null;


    public void SetDecorationCfg(ConfigToolGenerator.Decoration cfg)
    {
        m_cfg = cfg;
        // A null cfg throws NullReferenceException here, after m_cfg has already been set to null.
        ID = m_cfg.Id;
    }

    public void InitFromID()
    {
        // An ID of 0 logs an error and keeps the previous config.
        if (ID == 0)
        {
            ADebug.LogE("SceneDecoration", string.Format("Invalid ID for decoration [{0}])", gameObject.name));
            return;
        }

        m_cfg = Singleton<MetaDataManager>.instance.Decoration_Map[ID];
    }

    public void PlayBuyAnim()
    {
        // The animator is created and given its controller only on first use. Playing from
        // normalized time 0 on layer 0 restarts the clip on every purchase.
        Animator _anim = gameObject.GetComponent<Animator>();
        if (_anim == null)
        {
            _anim = gameObject.AddComponent<Animator>();
            _anim.runtimeAnimatorController = Game.Framework.AssetLoaderUtil.LoadAsset<RuntimeAnimatorController>("Anim/city_wujian.controller");
        }
        _anim.Play("Ani_ui_citywj", 0, 0);
    }

    public void SetStarFx(GameObject starFx)
    {
        m_starFxRef = starFx;
    }

    public void DestroyStarFx()
    {
        // The Unity null check also covers an effect object that was already destroyed elsewhere.
        if (m_starFxRef != null)
        {
            Destroy(m_starFxRef);
        }
        m_starFxRef = null;
    }

    public virtual void Init()
    {

    }
}
