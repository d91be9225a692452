using System;
using UnityEngine;
using UnityEngine.UI;
using FrameWork;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.Audio;
using YoukiaUnity.Resource;
using Object = UnityEngine.Object;

namespace YoukiaUnity.GUI.AorUI.Core
{
    /// <summary>
    /// Loads what the UI shows through the game's resource manager: prefabs (from its pool), assets, sprites and sounds.
    /// The refs handed back are the resource references that keep an asset loaded while they are held (null: nothing
    /// was found). The sprites of an atlas stand under the atlas' path: atlas/spriteName.
    /// </summary>
    public class AorUIAssetLoader : MonoBehaviour
    {
        public static void LoadPrefabFromPool(string path, CallBack<GameObject> callback)
        {
            YKApplication.Instance.GetManager<ResourcesManager>().PoolMg.LoadObjectFromPool(path, delegate (object obj)
            {
                FResourceRefKeeper keeper = obj as FResourceRefKeeper;
                callback(keeper != null ? keeper.gameObject : null);
            });
        }

        public static void LoadUIAssetAsync(string path, CallBack<object, object[]> callback)
        {
            LoadAsset(path, typeof(Object), delegate (Object asset, object[] refs)
            {
                callback(asset, refs);
            });
        }

        public static void LoadSprite(string path, CallBack<Sprite, object[]> callback)
        {
            LoadAsset(path, typeof(Sprite), delegate (Object asset, object[] refs)
            {
                callback(asset as Sprite, refs);
            });
        }

        /// <summary>The sprites of the atlas at path (as many as the resource manager holds there).</summary>
        public static void LoadAllSprites(string path, CallBack<Sprite[], object[]> callback)
        {
            Sprite[] sprites = Resources.LoadAll<Sprite>(path);
            if (sprites.Length > 0)
            {
                callback(sprites, Array.ConvertAll(sprites, sprite => (object)new FResourceRef(path + "/" + sprite.name, sprite)));
                return;
            }
            LoadAsset(path, typeof(Sprite), delegate (Object asset, object[] refs)
            {
                callback(asset != null ? new Sprite[] { (Sprite)asset } : new Sprite[0], refs);
            });
        }

        public static void SoundPlay(string path)
        {
            YKApplication.Instance.GetManager<AudioManager>().PlaySound(path);
        }

        internal static void LoadAsset(string path, Type type, CallBack<Object, object[]> callback)
        {
            YKApplication.Instance.GetManager<ResourcesManager>().CacheObject(path, type, delegate (object obj)
            {
                FResourceRef resRef = obj as FResourceRef;
                if (resRef == null)
                {
                    callback(null, null);
                    return;
                }
                callback(resRef.Asset, new object[] { resRef });
            });
        }

        /// <summary>Gives the graphic the material at materialPath (when one is named), then calls back.</summary>
        internal static void LoadMaterial(Graphic graphic, string materialPath, CallBack done)
        {
            if (string.IsNullOrEmpty(materialPath))
            {
                done();
                return;
            }
            LoadAsset(materialPath, typeof(Material), delegate (Object asset, object[] refs)
            {
                if (graphic != null)
                {
                    graphic.material = asset as Material;
                    done();
                }
            });
        }
    }
}
