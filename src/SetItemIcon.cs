/*
 * Static helpers that load a SpriteAtlas asynchronously through AssetLoaderUtil and assign a named
 * sprite to an Image or SpriteRenderer. Each callback assigns the sprite only when the load
 * succeeded and both the atlas and the target still exist, because the target can be destroyed
 * before the load finishes. The item variants use ItemAtlasPath, SetIconAsync takes a full atlas
 * path, and SetIconAutoPathAsync adds an atlas name to AtlasPath.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using System;

public class SetItemIcon
    {
        public static string ItemAtlasPath = "ABAsset/Art/Atlas/Item.spriteatlas";

        public static string AtlasPath = "ABAsset/Art/Atlas/";
        
        /// <summary>
        /// 设置物品图标(Item.spriteatlas)
        /// </summary>
        /// <param name="itemIcon"></param>
        /// <param name="image"></param>
        public static void SetItemIconAsync(string itemIcon, Image image,bool setNativeSize= true)
        {
            // Only the two item variants return early on an empty icon name or a missing target;
            // the other methods always request the load.
            if (string.IsNullOrEmpty(itemIcon) || !image)
                return;

            Game.Framework.AssetLoaderUtil.LoadAssetAsync<SpriteAtlas>(ItemAtlasPath,
                delegate(SpriteAtlas atlas, bool succ, string path)
                {
                    if (succ && atlas&& image)
                    {
                        image.sprite = atlas.GetSprite(itemIcon);
                        if (setNativeSize)
                        {
                            // SetNativeSize resizes the image rect to the sprite's pixel size;
                            // pass false to keep the layout's size.
                            image.SetNativeSize();    
                        }
                    }
                });
        }

        public static void SetItemIconAsync(string itemIcon, SpriteRenderer sr)
        {
            if(string.IsNullOrEmpty(itemIcon) || !sr)
                return;
            Game.Framework.AssetLoaderUtil.LoadAssetAsync<SpriteAtlas>(ItemAtlasPath,
                delegate(SpriteAtlas atlas, bool succ, string path)
                {
                    if (succ && atlas&&sr)
                    {
                        sr.sprite = atlas.GetSprite(itemIcon);
                    }
                });
        }

        /// <summary>
        /// 设置用户自定义路径的图标
        /// </summary>
        /// <param name="atlasPath"></param>
        /// <param name="iconPath"></param>
        public static void SetIconAsync(string atlasPath, string iconPath, Image image,bool setNativeSize = true,bool onLoadTransparent = false, Action loadFinish = null)
        {
            // This default is never used: the restore paths below run only with onLoadTransparent
            // and a living image, and in that case the real colour was captured here.
            Color preColor = Color.white;
            // With onLoadTransparent, the image's alpha is zeroed until the sprite arrives. The
            // colour captured here is restored in the callback, also when the load fails.
            if (onLoadTransparent && image)
            {
                preColor = image.color;
                var fadeColor = image.color;
                fadeColor.a = 0;
                image.color = fadeColor;
            }
            Game.Framework.AssetLoaderUtil.LoadAssetAsync<SpriteAtlas>(atlasPath,
                delegate (SpriteAtlas atlas, bool succ, string path)
                {
                    if (succ && atlas&& image)
                    {
                        if (onLoadTransparent)
                        {
                            // The colour is restored before the sprite is set, so the icon appears
                            // at full alpha at once.
                            image.color = preColor;    
                        }
                        image.sprite = atlas.GetSprite(iconPath);
                        if (setNativeSize)
                        {
                            image.SetNativeSize();    
                        }
                        // loadFinish runs only on success; a failed load restores the colour but
                        // never calls it.
                        loadFinish?.Invoke();
                    }
                    else if (onLoadTransparent && image)
                    {
                        image.color = preColor;
                    }
                });
        }

        public static void SetIconAsync(string atlasPath, string iconPath, SpriteRenderer sr)
        {
            // This method has no early checks; a null renderer is dropped by the callback's check.
            Game.Framework.AssetLoaderUtil.LoadAssetAsync<SpriteAtlas>(atlasPath,
                delegate(SpriteAtlas atlas, bool succ, string path)
                {
                    if (succ && atlas&& sr)
                    {
                        sr.sprite = atlas.GetSprite(iconPath);
                    }
                });
        }
        
        public static void SetIconAutoPathAsync(string atlasName, string iconPath, Image image,bool setNativeSize = true)
        {
            // Example: an atlasName of "Head.spriteatlas" loads
            // "ABAsset/Art/Atlas/Head.spriteatlas".
            Game.Framework.AssetLoaderUtil.LoadAssetAsync<SpriteAtlas>(AtlasPath + atlasName,
                delegate (SpriteAtlas atlas, bool succ, string path)
                {
                    if (succ && atlas&& image)
                    {
                        image.sprite = atlas.GetSprite(iconPath);
                        if (setNativeSize)
                        {
                            image.SetNativeSize();    
                        }
                    }
                });
        }
}
