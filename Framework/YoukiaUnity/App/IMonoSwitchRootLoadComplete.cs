/*
 * Declares one method with no parameters and no return value.
 */
namespace YoukiaUnity.App
{
    /// <summary>
    /// 界面根物体上的组件：界面已加载过、再次作为舞台主界面使用时收到通知
    /// </summary>
    public interface IMonoSwitchRootLoadComplete
    {
        void onMonoSwitchRootLoadComplete();
    }
}
