/*
 * A physics-step hook, OnFixedUpdate, for view controllers that need one.
 */
namespace YoukiaUnity.Misc
{
    /// <summary>
    /// 需要在物理帧更新的表现控制器
    /// </summary>
    public interface IFixedUpdateViewController
    {
        void OnFixedUpdate();
    }
}
