/*
 * Spawns collectable garbage sprites from a config asset, skipping those whose guid is already in
 * the saved set of collected guids. Init must run before Inited: it restores the collected set
 * that CreateAllGarbageObject filters on. CollectGarbage spawns a cleaner effect and hands it a
 * callback; that callback pays the gold reward, saves the guid under the "GarbageData" key,
 * destroys the object and runs CheckGarbageState. CheckGarbageState broadcasts
 * "MN_AllGarbageCollected" once every configured guid is in the set.
 */
using Game.Framework;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZalvaNor.Game
{
    /// <summary>
    /// 垃圾管理器
    /// </summary>
    public class GarbageModule : GameModuleBase
    {
        // 初始垃圾配置数据路径
        public const string InitialGarbageCfgPath = "ABAsset/ConfigData/InitialGarbageCfg.asset";
        // 垃圾图集路径
        private const string GARBAGE_ATLAS_PATH = "ABAsset/Art/Atlas/Garbage.spriteatlas";
        // 垃圾清除特效
        private const string GARBAGE_EFFECT_PATH = "ABAsset/MainScene/Fx/FX_ui_saozhou.prefab";

        //记录以收集的垃圾数据
        private HashSet<string> m_collectedGarbage;
        //垃圾配置数据
        private InitialGarbageCfg m_initialGarbageCfg;
        /// <summary>
        /// Holds the SceneGarbage component of each object created by CreateAllGarbageObject.
        /// </summary>
        private List<SceneGarbage> m_sceneGarbage = new List<SceneGarbage>();
        /// <summary>
        /// Caches the cleaner effect prefab once its first asynchronous load completes, so later
        /// PlayCleanerAnim calls instantiate it directly.
        /// </summary>
        private GameObject m_cleanerObj;

        public override void Init()
        {
            base.Init();
            // Restores the guids that CollectGarbage saves under the same key; the as-cast gives
            // null when nothing is stored or the stored object is another type, and the module
            // then starts from an empty set.
            m_collectedGarbage = ZBS.PPE.GetObject("GarbageData") as HashSet<string>;
            if (m_collectedGarbage == null)
            {
                m_collectedGarbage = new HashSet<string>();
            }
        }

        public override void Inited()
        {
            base.Inited();
            // 读取初始配置数据
            m_initialGarbageCfg = AssetLoaderUtil.LoadAsset<InitialGarbageCfg>(InitialGarbageCfgPath);
            CreateAllGarbageObject();
        }

        /// <summary>
        /// 创建场景垃圾对象
        /// </summary>
        private void CreateAllGarbageObject()
        {
            // With no config nothing is spawned, and CheckGarbageState also returns early, so the
            // all-collected message is not sent.
            if (m_initialGarbageCfg == null)
            {
                return;
            }

            GameObject root = GameObject.Find("Garbage");
            for (int i = 0; i < m_initialGarbageCfg.garbageData.Count; i++)
            {
                // Collected entries are not recreated after a restart; the name still uses the
                // config index, so names can skip numbers, e.g. garbage_0 then garbage_2 when
                // entry 1 was collected.
                if (!m_collectedGarbage.Contains(m_initialGarbageCfg.garbageData[i].guid))
                {
                    GameObject go = new GameObject();
                    go.layer = LayerMask.NameToLayer("Garbage");
                    go.name = "garbage_" + i;
                    go.transform.parent = root.transform;
                    go.transform.position = m_initialGarbageCfg.garbageData[i].pos;
                    SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
                    SceneGarbage sceneGarbage = go.AddComponent<SceneGarbage>();
                    sceneGarbage.Data = m_initialGarbageCfg.garbageData[i];

                    // Sprite and collider are set only if the atlas load succeeds; until then the
                    // object has a SpriteRenderer with no sprite and no collider. The sprite is
                    // looked up by the entry's icon name.
                    AssetLoaderUtil.LoadAssetAsync<UnityEngine.U2D.SpriteAtlas>(GARBAGE_ATLAS_PATH, (atlas, succ, path) =>
                    {
                        if (succ && atlas)
                        {
                            sr.sprite = atlas.GetSprite(sceneGarbage.Data.icon);
                            // Added after the sprite is assigned so Unity sizes the BoxCollider2D
                            // to the sprite bounds; the next line doubles both axes, e.g. 1 x 0.5
                            // becomes 2 x 1.
                            BoxCollider2D collider = go.AddComponent<BoxCollider2D>();
                            collider.size = Vector2.Scale(collider.size, new Vector2(2, 2));
                        }
                    });

                    m_sceneGarbage.Add(sceneGarbage);
                }
            }
        }

        /// <summary>
        /// 玩家收集垃圾的行为
        /// </summary>
        /// <param name="sg"></param>
        /// <param name="activateTheAnimation"> 是否激活动画 </param>
        /// <param name="screenPosX"> 屏幕X坐标 </param>
        /// <param name="screenPosY"> 屏幕Y坐标 </param>
        public void CollectGarbage(SceneGarbage sg, bool activateTheAnimation = false, float screenPosX = 0, float screenPosY = 0)
        {
            // isCleaning stops a second call on the same object while its cleaner effect is still
            // running, and the guid check stops paying for garbage already collected.
            if (sg.isCleaning || m_collectedGarbage.Contains(sg.Data.guid))
            {
                return;
            }

            var pos = sg.transform.position;
            sg.isCleaning = true;
            // Reward, saving and destruction are deferred to the callback given to the spawned
            // cleaner; only the flag and the sound take effect immediately.
            PlayCleanerAnim(pos, () => {
                // 执行垃圾清除逻辑（如加分、销毁物体等）
                FloatingWorldItemStruct floatingWorldItem = new FloatingWorldItemStruct();
                floatingWorldItem.showFloatingWorldItem = true;
                Game.Instance.GetModule<BalanceModule>().AddCurrency(BalanceModule.ECurrencyType.eCT_Gold, sg.Data.reward, true, activateTheAnimation, screenPosX, screenPosY, floatingWorldItem, "垃圾奖励", sg.name);
                // The guid is added before saving so the stored set includes this item, and before
                // CheckGarbageState so the final item counts.
                m_collectedGarbage.Add(sg.Data.guid);
                ZBS.PPE.SetObject("GarbageData", m_collectedGarbage);
                GameObject.Destroy(sg.gameObject);
                CheckGarbageState();
            });

            // 播放清扫音效
            Game.Instance.GetModule<AudioModule>().PlaySound(3004);
        }

        //检查是否收集所有垃圾
        private void CheckGarbageState()
        {
            // An empty config returns here and never broadcasts the all-collected message.
            if (m_initialGarbageCfg == null || m_initialGarbageCfg.garbageData.Count == 0)
            {
                return;
            }

            foreach (var data in m_initialGarbageCfg.garbageData)
            {
                if (!m_collectedGarbage.Contains(data.guid))
                {
                    return;
                }
            }

            // Reached only when the loop found every configured guid in the collected set.
            Messenger.Broadcast("MN_AllGarbageCollected");
        }

        /// <summary>
        /// 播放清扫动画
        /// </summary>
        /// <param name="pos">清扫位置</param>
        /// <param name="onCleanTakeEffect">奖励领取回调</param>
        public void PlayCleanerAnim(Vector3 pos, Action onCleanTakeEffect)
        {
            // The first call loads the prefab asynchronously and caches it in the callback; both
            // branches place a clone at pos and attach the callback to the first GarbageCleaner
            // found in the clone's hierarchy.
            if(m_cleanerObj == null)
            {
                AssetLoaderUtil.LoadAssetAsync<GameObject>(GARBAGE_EFFECT_PATH, (obj, succ, path) => 
                {
                    m_cleanerObj = obj;
                    GameObject clone = GameObject.Instantiate(m_cleanerObj);
                    clone.transform.position = pos;
                    var cleaner = clone.GetComponentInChildren<GarbageCleaner>();
                    cleaner.cleanTakeEffect = onCleanTakeEffect;
                });
            }
            else
            {
                GameObject clone = GameObject.Instantiate(m_cleanerObj);
                clone.transform.position = pos;
                var cleaner = clone.GetComponentInChildren<GarbageCleaner>();
                cleaner.cleanTakeEffect = onCleanTakeEffect;
            }
        }
    }
}
