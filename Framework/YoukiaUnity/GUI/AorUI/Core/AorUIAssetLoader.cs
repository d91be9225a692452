using UnityEngine;
using FrameWork;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.Audio;
using YoukiaUnity.Resource;

namespace YoukiaUnity.GUI.AorUI.Core
{
    /// <summary>
    /// Loads what the UI shows through the game's resource manager: prefabs (from its pool), assets, sprites and sounds.
    /// The refs handed back are the resource references that keep an asset loaded while they are held.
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

        public static void LoadUIAssetAsync(string path, CallBack<Object, object[]> callback)
        {
            YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(path, delegate (object obj)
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

        public static void LoadSprite(string path, CallBack<Sprite, object[]> callback)
        {
            LoadUIAssetAsync(path, delegate (Object asset, object[] refs)
            {
                callback(asset as Sprite, refs);
            });
        }

        /// <summary>Every sprite of an atlas; no refs: the sprites are held by the caller.</summary>
        public static void LoadAllSprites(string path, CallBack<Sprite[], object[]> callback)
        {
            callback(Resources.LoadAll<Sprite>(path), null);
        }

        public static void SoundPlay(string path)
        {
            YKApplication.Instance.GetManager<AudioManager>().PlaySound(path);
        }
    }
}
