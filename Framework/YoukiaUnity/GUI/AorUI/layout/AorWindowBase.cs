using YoukiaCore;
using YoukiaUnity.GUI.AorUI.Core;

namespace YoukiaUnity.GUI.AorUI.layout
{
    /// <summary>A window opened over a page. onEventInit is called once it has started (isStarted).</summary>
    public class AorWindowBase : AorSwitchableUI
    {
        public bool isStarted;
        public CallBack onEventInit;

        private void Start()
        {
            isStarted = true;
            if (onEventInit != null)
            {
                onEventInit();
            }
        }
    }
}
