using YoukiaGame;
using YoukiaUnity.App;

namespace YoukiaUnity.GUI
{
    /// <summary>
    /// Base of the window controllers: the steps of a MonoSwitch (Awake -> OnAwake, Start -> Initialization,
    /// Update -> OnUpdate), and the node of the GUI tree the window was opened from.
    /// </summary>
    public class GuiTreeController : MonoSwitch
    {
        private GUITreeComponent _component;

        public void Init(GUITreeComponent component)
        {
            _component = component;
        }
    }
}
