/*
 * Loads sprites through the AAS loader, either picked by name out of a SpriteAtlas or loaded
 * directly, in asynchronous and synchronous forms. Each AAS-based method returns the AAS handle
 * and, when given a callback, passes it that handle with the sprite, so the caller holds the
 * handle for the loaded asset. GetSprite goes through AssetLoaderUtil instead and yields only the
 * sprite.
 */
using System;
using DalneFen.AASAssets;
using UnityEngine;
using UnityEngine.U2D;
using Object = System.Object;

namespace DalneFen
{
    public static class AtlasManager
    {
        static AtlasManager()
        {
        }

        /// <summary>
        /// 异步加载图集里的Sprite
        /// </summary>
        public static int LoadImageSpriteAtlasAsync(string atlasPath, string imageName,
            Action<int, Sprite> callback = null)
        {
            // The handle comes back at once. The sprite lookup and callback run only when the
            // loader calls back with the atlas.
            return AAS.LoadAssetAsync<SpriteAtlas>(atlasPath, (handle, sa) =>
            {
                // 从图集中获取图片
                Sprite image = sa.GetSprite(imageName);
                callback?.Invoke(handle, image);
            }, false);
        }

        /// <summary>
        /// 加载图集里的Sprite
        /// </summary>
        public static int LoadImageSpriteAtlasSync(string atlasPath, string imageName,
            Action<int, Sprite> callback = null)
        {
            int handle = AAS.LoadAssetSync<SpriteAtlas>(atlasPath);
            SpriteAtlas sa = AAS.GetLoadedAsset<SpriteAtlas>(handle);
            // A missing atlas yields a null sprite rather than an exception. The callback still
            // runs and the handle is still returned.
            Sprite sprite = sa != null ? sa.GetSprite(imageName) : null;
            if (callback != null)
            {
                callback.Invoke(handle, sprite);
            }

            return handle;
        }

        /// <summary>
        /// 异步加载Sprite
        /// </summary>
        public static int LoadImageSpriteAsync(string spritePath, Action<int, Sprite> callback = null)
        {
            return AAS.LoadAssetAsync<Sprite>(spritePath, (handle, sprite) => { callback?.Invoke(handle, sprite); },
                false);
        }

        /// <summary>
        /// 加载Sprite
        /// </summary>
        public static int LoadImageSpriteSync(string spritePath, Action<int, Sprite> callback = null)
        {
            int handle = AAS.LoadAssetSync<Sprite>(spritePath);
            Sprite sprite = AAS.GetLoadedAsset<Sprite>(handle);
            if (callback != null)
            {
                callback.Invoke(handle, sprite);
            }

            return handle;
        }

        public static Sprite GetSprite(string path, string name)
        {
            // No handle is kept here, so the caller gets nothing to release through AAS.
            SpriteAtlas sa = Game.Framework.AssetLoaderUtil.LoadAsset<SpriteAtlas>(path);
            if (sa != null)
            {
                return sa.GetSprite(name);
            }
            else
            {
                return null;
            }
        }
    }
}
