using UnityEngine;
using YoukiaCore;
using YoukiaGame;
using YoukiaUnity.App;

namespace YoukiaUnity.GUI.AorUI.Core
{
    /// <summary>
    /// A UI that is opened and closed: a page or a window. StartArgs carry what its opener passes to it.
    /// Opening tells the game (GameEvent.UIOpened: hash, name, GameObject) before the UI's controllers start;
    /// closing destroys it and tells the game (GameEvent.UIClosed), then calls back.
    /// </summary>
    public class AorSwitchableUI : MonoBehaviour
    {
        public object[] StartArgs;
        public CallBack CloseCallBack;

        public void Open(CallBack finish)
        {
            gameObject.SetActive(true);
            YKApplication.Instance.GlobalEvent.DispatchEvent(GameEvent.UIOpened, gameObject.GetHashCode(), gameObject.name, gameObject);
            if (finish != null)
            {
                finish();
            }
        }

        public void Close(CallBack finish = null)
        {
            Destroy(gameObject);
            YKApplication.Instance.GlobalEvent.DispatchEvent(GameEvent.UIClosed, gameObject.GetHashCode(), gameObject.name, gameObject);
            if (finish != null)
            {
                finish();
            }
            if (CloseCallBack != null)
            {
                CloseCallBack();
            }
        }
    }
}
