/*
 * Splits the player's Res_Rmb coin total between a kept amount and a removal amount, and passes
 * the removal amount to a confirm callback taken from StartArgs[0]. Opening the window dispatches
 * the MoneyTitle4BuyBtn global event only while the stored PlayerPrefs flag is unset. The showView
 * delegate sets the slider's range and wires every control for a given total. In cross-server mode
 * that total arrives from CrossBattleNet; otherwise it is the local coin count.
 */
using UnityEngine;
using UnityEngine.UI;

using FrameWork;
using YoukiaCore;
using YoukiaUnity.GUI;
using YoukiaUnity.App;

public class RmbRemovalViewController : YoukiaUnity.GUI.GuiTreeController
{
    private AorInputField _localCount;
    private AorInputField _removalCount;
    private Slider _slider;
    private AorButton _closeBtn;
    private AorButton _removalBtn;

    protected override void Initialization()
    {
        base.OnAwake(); 

        // Setting the flag before dispatching means later openings skip the event.
        if (!PlayerPrefsManager.Instance.GetMoneyTitle4BuyBtnHasLooked())
        {
            PlayerPrefsManager.Instance.SetMoneyTitle4BuyBtnHasLooked();
            YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.MoneyTitle4BuyBtn);
        }

        _localCount = this.transform.Find("localCount").GetComponent<AorInputField>();
        _removalCount = this.transform.Find("removalCount").GetComponent<AorInputField>();
        _removalBtn = this.transform.Find("BtnOK").GetComponent<AorButton>();
        _closeBtn = this.transform.Find("Btn_Close").GetComponent<AorButton>();
        _slider = this.transform.Find("Slider").GetComponent<Slider>();

        // A direct cast is used here, so a start argument of the wrong type throws
        // InvalidCastException instead of yielding null.
        YoukiaCore.CallBack<int> sureAction = (YoukiaCore.CallBack<int>)this.GetComponent<YoukiaUnity.GUI.AorUI.layout.AorWindowBase>().StartArgs[0];

        YoukiaCore.CallBack<int> showView  = new YoukiaCore.CallBack<int>((int count) =>
        {
            _slider.maxValue = count;
            _slider.value = 0;
            _localCount.text = count.ToString();
            _removalCount.text = "0";
            _removalBtn.SetGrayWithInteractable(true);

            _slider.onValueChanged.AddListener((value) =>
            {
                // For example, with a maximum of 10, a slider value of 3 shows "7" kept and "3" to
                // remove.
                _localCount.text = ((int)_slider.maxValue - (int)value).ToString();
                _removalCount.text = ((int)value).ToString();
                _removalBtn.SetGrayWithInteractable(value == 0);
            });

            _localCount.onEndEdit.AddListener((str) =>
            {
                int data = 0;
                if (int.TryParse(str, out data))
                {
                    // Typing into the kept field moves the slider to the maximum minus the clamped
                    // value. That slider change fires the handler above, which updates the button.
                    data = (int)Mathf.Clamp(data, 0, _slider.maxValue);
                    _slider.value = (int)_slider.maxValue - data;
                    _localCount.text = data.ToString();
                    _removalCount.text = ((int)_slider.maxValue - data).ToString();
                }
            });

            _removalCount.onEndEdit.AddListener((str) => 
            {
                int data = 0;
                if (int.TryParse(str, out data))
                {
                    // Out-of-range input is clamped to between 0 and the slider's maximum, and
                    // unparsable text is ignored.
                    data = (int)Mathf.Clamp(data, 0, _slider.maxValue);
                    _slider.value = data;
                    _localCount.text = ((int)_slider.maxValue - data).ToString();
                    _removalCount.text = data.ToString();
                    _removalBtn.SetGrayWithInteractable(data == 0);
                }
            });

            _closeBtn.onClick.AddListener(() =>
            {
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.RmbRemovalWindow);
            });

            _removalBtn.onClick.AddListener(() =>
            {
                // The float slider value is truncated to an int before it is passed on.
                sureAction((int)_slider.value);
            });
            
        });

        if (CrossBattleModel.Inst.IsInServer)
        {
            CrossBattleNet net = GameNetBase.getNet<CrossBattleNet>();
            // The goods id "0" is passed where the item variant passes an item sid.
            net.GetRemovableGoodsCount("0", showView);
        }
        else
        {
            // The coin count is cast to int before it is used as the slider maximum.
            showView((int)PlayerModel.Inst.GetCoinCount(ResType.Res_Rmb));
        }
    }   
}
