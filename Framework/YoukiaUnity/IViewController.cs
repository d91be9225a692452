/*
 * Contract for a controller that drives an ObjectView: it is bound through View, then gets update,
 * enable and disable calls.
 */
using YoukiaUnity.View;

namespace YoukiaUnity
{
    /// <summary>
    /// 表现对象（ObjectView）的控制器，同一时刻只有一个处于激活状态
    /// </summary>
    public interface IViewController
    {
        ObjectView View { get; set; }

        void Update();

        void OnEnable();

        void OnDisable();
    }
}
