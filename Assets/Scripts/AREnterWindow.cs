/*
 * Entry menu for the AR feature: Initialization finds four buttons under the "Panel" child and
 * wires each to a handler. The single button asks the window manager to open the AR single window,
 * and the close button asks it to close this window by its window type.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI;

public class AREnterWindow : GuiTreeController
{

    private AorButton mBtnSingle;
    private AorButton mBtnEvent;
    private AorButton mBtnGame;

    private AorButton mBtnClose;

    /// <summary>
    /// Runs the base setup first, then looks up each button by its child name beneath "Panel", so
    /// renaming those children in the prefab breaks these lookups.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();

        Transform panel = transform.Find("Panel");
        mBtnSingle = GameUtils.GetChild<AorButton>(panel, "btn_single");
        mBtnSingle.onClick.AddListener(OnClickSingleBtn);

        mBtnEvent = GameUtils.GetChild<AorButton>(panel, "btn_event");
        mBtnEvent.onClick.AddListener(OnClickEventBtn);

        mBtnGame = GameUtils.GetChild<AorButton>(panel, "btn_game");
        mBtnGame.onClick.AddListener(OnClickGameBtn);

        mBtnClose = GameUtils.GetChild<AorButton>(panel, "btn_close");
        mBtnClose.onClick.AddListener(OnClickCloseBtn);
    }

    private void OnClickSingleBtn()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.ARSingleWindow);
    }

    private void OnClickEventBtn()
    {
    }

    private void OnClickGameBtn()
    {
    }

    private void OnClickCloseBtn()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.AREnterWindow);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

}
