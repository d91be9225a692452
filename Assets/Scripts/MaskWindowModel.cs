/*
 * Lazily created singleton that holds the mask window's response callback and auto-close flag;
 * OpenPanel stores them, then asks the window manager to open that window.
 */
using YoukiaCore;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;

public class MaskWindowModel
{
    static MaskWindowModel instance;

    public CallBack EventUpcallback;    // 响应回调
    public bool autoClose;   // 是否自动关闭
    public CallBack closeCallback;   // MaskWindows关闭回调

    public static MaskWindowModel Inst
    {
        get
        {
            if (instance == null)
            {
                instance = new MaskWindowModel();
            }
            return instance;
        }
    }

    /// <summary>
    /// Stores the values before OpenUI so the window can read them as it starts.
    /// </summary>
    public void OpenPanel(CallBack _eventUpcallback, bool _autoClose = true)
    {
        EventUpcallback = _eventUpcallback;
        autoClose = _autoClose;
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MaskWindow);
    }
}
