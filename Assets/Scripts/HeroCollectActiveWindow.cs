/*
 * Shows a hero collection's attribute bonuses in a popup that closes itself two seconds after it
 * opens. Initialization reads the config and a close callback from the window's start arguments,
 * then calls RefreshView. RefreshView fills the text, plays a sound and starts the close timer.
 */
using UnityEngine;
using YoukiaUnity.GUI;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI.layout;
using UnityEngine.UI;
public class HeroCollectActiveWindow : GuiTreeController
{
    private AorWindowBase mThisWindow;
    HeroCollectConfig mNowShowConfig;
    YoukiaCore.CallBack mCloseCallBack;
    Text mShowContent;
    RectTransform mBGTransform;
    /// <summary>
    /// Extra height added under the content text when the background is sized. For example, content
    /// 100 tall gives a background 125 tall.
    /// </summary>
    const float mAddHeightReferContent = 25f;
    protected override void Initialization()
    {
        base.Initialization();
        mThisWindow = transform.GetComponent<AorWindowBase>();
        mBGTransform = transform.Find("StretchNode/Bg").GetComponent<RectTransform>();
        mShowContent = transform.Find("StretchNode/UnlockPanel/Content").GetComponent<Text>();
        // StartArgs must hold the config at index 0 and the close callback at index 1. If either
        // has another type, `as` leaves that field null.
        object[] objs = base.gameObject.GetComponent<AorWindowBase>().StartArgs;
        mNowShowConfig = objs[0] as HeroCollectConfig;
        mCloseCallBack = objs[1] as YoukiaCore.CallBack;
        RefreshView();
    }
    void OnCloseBtn()
    {
        // Closes without the stored callback, unlike the timed close in DelayCloseWindow.
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.HeroCollectActiveWindow);
    }
    void DelayCloseWindow()
    {
        // Unity reports a destroyed component as equal to null. If the window was already closed
        // before the two-second timer fires, this returns instead of closing a second time.
        if (this == null)
            return;
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.HeroCollectActiveWindow, mCloseCallBack);
    }
    public void RefreshView()
    {
        RefreshAttrs();
        GameAudioManager.Inst.PlaySoundWithConfigID(6);
        YoukiaCore.TimerManager.AddTimer(2.0f, DelayCloseWindow);
    }
    public void RefreshAttrs()
    {
        // The resize handler is registered before the text is assigned, so a resize caused by the
        // new text can update the background. The background keeps its width and takes the content
        // height plus mAddHeightReferContent.
        mShowContent.transform.GetComponent<ContentSizeFitter>().ChangeCallBack(
            (Vector2 _Size) => {
                mBGTransform.sizeDelta = new Vector2(mBGTransform.sizeDelta.x, mShowContent.GetComponent<RectTransform>().sizeDelta.y + mAddHeightReferContent);
            });
        mShowContent.text = AddAttrModel.Instance.GetAllAttrDesc(mNowShowConfig.Attrs);
    }
}
