/*
 * Pairs a loaded asset with the path it was loaded from; both fields are fixed at construction.
 */
namespace FrameWork
{
    /// <summary>
    /// 对已加载资源的引用
    /// </summary>
    public class FResourceRef
    {
        public readonly string Path;
        public readonly UnityEngine.Object Asset;

        public FResourceRef(string path, UnityEngine.Object asset)
        {
            Path = path;
            Asset = asset;
        }
    }
}
