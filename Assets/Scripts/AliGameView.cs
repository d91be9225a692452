/*
 * Loads a fixed background texture into the "Image" child and closes the ALiGameView window
 * through ShowWindowManager when the button taken from that same "Image" child is clicked.
 */
using LuaInterface;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.GUI.SampleWindow;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI.Global;

public class AliGameView : GuiTreeController
{
    AorRawImage m_imgBg;
    AorButton m_btnHide;

    protected override void Initialization()
    {
        base.Initialization();
        this.m_imgBg = GameUtils.GetChild<AorRawImage>(base.gameObject, "Image", true);
        this.m_imgBg.LoadImage("Textures/bg/bg_ALiGame", null);
        this.m_btnHide = GameUtils.GetChild<AorButton>(base.gameObject, "Image", true);
        this.m_btnHide.onClick.AddListener(OnBtnHideClick);
    }

    void OnBtnHideClick()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.ALiGameView);
    }
}
