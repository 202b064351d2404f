/*
 * Garbage types. GarbageData is a serializable record of position, reward, icon and guid, and
 * InitialGarbageCfg is an asset holding a list of them. Clicking a SceneGarbage hands the object
 * to GarbageModule with the garbage's own screen position. GarbageCleaner's OnCleanTakeEffect
 * calls cleanTakeEffect when it is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace ZalvaNor.Game
{
    public class GarbageCleaner : MonoBehaviour
    {
        public Action cleanTakeEffect;
        public void OnCleanTakeEffect()
        {
            cleanTakeEffect?.Invoke();
        }
    }

    [Serializable]
    public class GarbageData
    {
        public float posX;
        public float posY;
        public float posZ;
        public int reward;
        public string icon;
        public string guid;

        /// <summary>
        /// Builds a new Vector3 from the three stored floats each time it is read.
        /// </summary>
        public Vector3 pos
        {
            get
            {
                return new Vector3(posX, posY, posZ);
            }
        }
    }

    [CreateAssetMenu(menuName = "垃圾/创建垃圾配置")]
    public class InitialGarbageCfg : ScriptableObject
    {
        public List<GarbageData> garbageData = new List<GarbageData>();
    }

    public class SceneGarbage : SceneObject
    {
        public GarbageData Data { get; set; }
        public int reward;

        public string guid;
        [HideInInspector]
        public bool isCleaning;

        public override void OnClick(Vector2 pos)
        {
            base.OnClick(pos);

            // Uses the garbage's world position converted to screen space, not the tap position
            // that CashTap passes on.
            var screenPos = Game.Instance.MainCamera.WorldToScreenPoint(transform.position);
            var garbageModule = Game.Instance.GetModule<GarbageModule>();

            garbageModule.CollectGarbage(this, true, screenPos.x, screenPos.y);
        }
    }
}
