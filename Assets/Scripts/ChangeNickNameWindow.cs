/*
 * Lets the player type a new nickname, checks it on every edit, and passes it to a callback
 * supplied by the caller when they confirm. Initialization reads the start arguments from
 * ShowWindowManager: hint text, cost item, ingot cost, next allowed change time and callback.
 * RefreshInfo then puts the window in either editable mode or a locked countdown mode. While
 * locked, a one-second timer writes the remaining time into the placeholder and calls RefreshInfo
 * again once it reaches zero; OnDestroy removes that timer. OnCheckInvalid sets mIsValid on every
 * edit, and OnEnsureBtn reads that flag to either submit the name or clean up the text and show a
 * tip.
 */
using UnityEngine;
using UnityEngine.UI;



public class ChangeNickNameWindow : YoukiaUnity.GUI.GuiTreeController 
{
    private YoukiaUnity.GUI.AorUI.layout.AorWindowBase mThisWindowBase = null;
    private AorInputField mInputField = null;
    private Text mInputPlaceHolder = null;
    private AorButton mEnsureBtn = null;
    private Text mCostNum = null;
    private AorButton mCloseBtn = null;
    private Text mHintTip = null;

    /// <summary>
    /// Written only by OnCheckInvalid, so it stays false until the player edits the field;
    /// confirming untouched input takes the invalid path.
    /// </summary>
    private bool mIsValid = false;
    /// <summary>
    /// False during the cooldown; OnEnsureBtn then just closes the window instead of submitting.
    /// </summary>
    private bool mIsCanChange = true;
    private string mHintString = null;
    private ItemConfig mCostItemConfig = null;
    private int mCostIngot = 0;
    /// <summary>
    /// Compared directly with TimeKit.GetSecondTime(), so it is an absolute time in the same
    /// seconds unit.
    /// </summary>
    private int mNextChangeTime = -1;
    private YoukiaCore.CallBack<string> SureCallBack = null;

    public override void OnAwake()
    {
        base.OnAwake();
        mThisWindowBase = transform.GetComponent<YoukiaUnity.GUI.AorUI.layout.AorWindowBase>();
        mInputField = transform.Find("Confirm/InputField").GetComponent<AorInputField>();
        mInputPlaceHolder = mInputField.transform.Find("Placeholder").GetComponent<Text>();
        mEnsureBtn = transform.Find("Confirm/EnsureBtn").GetComponent<AorButton>();
        mCostNum = mEnsureBtn.transform.Find("UpDescription/Writing").GetComponent<Text>();
        mCloseBtn = transform.Find("Confirm/CloseBtn").GetComponent<AorButton>();
        mHintTip = transform.Find("Confirm/HintTip").GetComponent<Text>();

        // Converts the configured interval from hours to seconds, for example 24 becomes 86400;
        // Initialization later overwrites this field with start argument 3.
        mNextChangeTime = GameUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.ChangeNickInterval)) * 3600;
    }

    protected override void Initialization()
    {
        base.Initialization();

        // Expected order is hint string, cost ItemConfig, ingot cost, next change time, callback;
        // the unboxing casts at indices 2 and 3 throw if those slots are missing or not ints.
        object[] tObjArray = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.ChangeNickNameWindow);
        mHintString = (string)tObjArray[0];
        mCostItemConfig = tObjArray[1] as ItemConfig;
        mCostIngot = (int)tObjArray[2];
        mNextChangeTime = (int)tObjArray[3];
        SureCallBack = tObjArray[4] as YoukiaCore.CallBack<string>;
        mEnsureBtn.onClick.AddListener(OnEnsureBtn);
        mInputField.onValueChange.AddListener(OnCheckInvalid);
        mCloseBtn.onClick.AddListener(OnCloseBtn);

        // Must run after the start arguments are stored, because it reads mNextChangeTime,
        // mHintString and mCostItemConfig.
        RefreshInfo();
    }

    void RefreshInfo()
    {
        if (YoukiaCore.TimeKit.GetSecondTime() >= mNextChangeTime)
        {
            mIsCanChange = true;
            mInputField.interactable = true;
            mInputPlaceHolder.text = mHintString;
            mCostNum.transform.parent.gameObject.SetActive(true);

            // With no cost item in the bag the label shows ingots; otherwise it shows the item
            // name and "1/count", so holding 3 gives "name 1/3".
            if (CheckIsUseIngot())
            {
                // The icon comes from a fixed item config entry, not from mCostItemConfig, while
                // the amount is mCostIngot.
                ItemConfig tConfig = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<ItemConfig>(90101L);
                string picString = BriefTextPicHandler.GetPicString(tConfig);
                mCostNum.text = picString + " " + mCostIngot;
            }
            else
            {
                string picString = BriefTextPicHandler.GetPicString(mCostItemConfig);
                int count = BagManager.Inst.GetItemDataCountBySid(mCostItemConfig.id);
                mCostNum.text = picString + mCostItemConfig.name + " 1/" + count;
            }
            BriefTextPicHandler.ShowLabel(mCostNum);
        }
        else
        {
            mIsCanChange = false;
            mInputField.interactable = false;
            // Called once right away so the countdown text appears without waiting for the first
            // tick.
            OnTimer();
            YoukiaCore.TimerManager.AddTimer(1f, OnTimer);
        }
    }

    void OnTimer()
    {
        // For example, next change at 1000 and now at 940 leaves 60 seconds, which is formatted
        // into the Tip8 text.
        int leftTime = mNextChangeTime - YoukiaCore.TimeKit.GetSecondTime();

        if (leftTime <= 0)
        {
            // The timer is removed before RefreshInfo; if RefreshInfo takes the locked branch
            // again, it adds a fresh timer.
            YoukiaCore.TimerManager.RemoveTimer(OnTimer);
            RefreshInfo();
        }
        else
        {

            mInputPlaceHolder.text = Lang.get("ChangeNickName_Tip8", GameUtils.GetTimeFormatExtra(leftTime));
        }
    }

    void OnCheckInvalid(string _InputString)
    {
        // Rules are checked in order and the first failure sets the tip; deny words, spaces and
        // special characters all share the Tip2 text.
        if (string.IsNullOrEmpty(_InputString))
        {
            mIsValid = false;
            mHintTip.text = Lang.get("ChangeNickName_Tip1");
        }
        else if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(_InputString))
        {
            mIsValid = false;
            mHintTip.text = Lang.get("ChangeNickName_Tip2");
        }
        else if (DenyWordModel.Instance.IsExistSpace(_InputString))
        {
            mIsValid = false;
            mHintTip.text = Lang.get("ChangeNickName_Tip2");
        }
        else if (DenyWordModel.Instance.HasSpecialCharcter(_InputString))
        {
            mIsValid = false;
            mHintTip.text = Lang.get("ChangeNickName_Tip2");
        }
        else if (_InputString == PlayerModel.Inst.Nickname)
        {
            mIsValid = false;
            mHintTip.text = Lang.get("ChangeNickName_Tip3");
        }
        else
        {
            mIsValid = true;
            mHintTip.text = "";
        }
    }


    /// <summary>
    /// Returns true, meaning pay with ingots, when the bag does not hold at least one of the cost
    /// item.
    /// </summary>
    bool CheckIsUseIngot()
    {
        if (BagManager.Inst.CheckItemCountEnough(mCostItemConfig.id, 1, false))
            return false;
        return true;
    }

    void OnEnsureBtn()
    {
        if (mIsCanChange == false)
        {
            OnCloseBtn();
            return;
        }

        // For invalid input, only the first matching cleanup runs, in the order space, special
        // character, deny word; empty text or the current nickname falls through to the Tip7
        // message.
        if (mIsValid == false)
        {
            if (DenyWordModel.Instance.IsExistSpace(mInputField.text))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HasDenyWord_SpecialCharcter"), 0.5f, 0f, false);
                mInputField.text = DenyWordModel.Instance.ReplaceSpace(mInputField.text);
            }
            else if (DenyWordModel.Instance.HasSpecialCharcter(mInputField.text))
            {
                mInputField.text = DenyWordModel.Instance.ReplaceSpecialCharcter(mInputField.text);
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HasDenyWord_SpecialCharcter"), 0.5f, 0f, false);
            }
            else if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(mInputField.text))
            {
                // Key is the masked text written back into the field; Value is passed to the popup
                // text.
                var resultPair = DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(mInputField.text);
                mInputField.text = resultPair.Key;
                PopViewManager.Instance.ShowPopView(Lang.get("Tips_HasDenyWord_SpecWord", resultPair.Value));
            }
            else
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("ChangeNickName_Tip7"), 0.5f, 0f, false);
            }
        }
        else
        {
            // Submits the text as typed; this method does not close the window itself.
            if (SureCallBack != null)
                SureCallBack(mInputField.text);
        }
    }

    void OnCloseBtn()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.ChangeNickNameWindow);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Stops the countdown so OnTimer does not run after the window is gone.
        YoukiaCore.TimerManager.RemoveTimer(OnTimer);
    }
}
