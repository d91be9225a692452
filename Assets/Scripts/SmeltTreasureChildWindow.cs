/*
 * A popup that raises a treasure's enhancement level by one, paid in treasure coins. It receives
 * an EquipData and an optional close callback as start arguments. RefreshView compares two panels,
 * the current level and the next level, or the previous level and the current one at max level. It
 * also shows the coin cost and binds the enhance button. A successful server reply goes through
 * StrengthCallback, which deducts costs, applies the new level, announces the gain and refreshes
 * the view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.GUI.AorUI.Components;

public class SmeltTreasureChildWindow : GuiTreeController
{
    private AorWindowBase mThisWindow;
    private AorButton mCloseBtn;

    private EquipData mData;
    /// <summary>
    /// Optional callback taken from the second start argument, invoked when the popup closes.
    /// </summary>
    private CallBack mCallBack;

    private Transform mLeftPanel;
    private Transform mRightPanel;

    private AorButton mSmeltTreasureBtn;
    private Text mNeedCostName;
    private Text mNeedCost;
    private GameObject mMaxLevelIcon;

    protected override void Initialization()
    {
        base.Initialization();

        mThisWindow = transform.GetComponent<AorWindowBase>();
        mCloseBtn = transform.Find("CloseBtn").GetComponent<AorButton>();

        mSmeltTreasureBtn = transform.Find("SmeltTreasureBtn").GetComponent<AorButton>();
        mMaxLevelIcon = transform.Find("MaxLevel").gameObject;
        mLeftPanel = transform.Find("LeftPanel");
        mRightPanel = transform.Find("RightPanel");

        mNeedCostName = mSmeltTreasureBtn.transform.Find("UpDescription/Name").GetComponent<Text>();
        mNeedCost = mSmeltTreasureBtn.transform.Find("UpDescription/Name/Writing").GetComponent<Text>();

        mData = mThisWindow.StartArgs[0] as EquipData;
        // The callback argument is optional, so it is read only when at least two start arguments
        // were passed.
        if (mThisWindow.StartArgs.Length >= 2)
        {
            mCallBack = mThisWindow.StartArgs[1] as CallBack;
        }
        mCloseBtn.onClick.AddListener(OnCloseBtn);
        RefreshView();
    }

    private void OnCloseBtn()
    {
        // The caller's callback runs before the window closes and before the close event is
        // dispatched.
        if (mCallBack != null)
        {
            mCallBack();
        }
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.SmeltTreasureChildWindow);
        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.SmeltTreasureChildWindowClose);
    }

    public void RefreshView()
    {
        // At max level the panels show level-1 on the left and the current level on the right, and
        // the button is greyed out. Otherwise they show the current level and level+1.
        if (mData.IsReachMaxLevel())
        {
            mMaxLevelIcon.SetActive(true);
            mRightPanel.gameObject.SetActive(true);
            mSmeltTreasureBtn.gameObject.SetActive(true);
            mSmeltTreasureBtn.SetGrayWithInteractable(true);
            //左边一级，右边自己
            InitPanel(mLeftPanel, mData.intersify - 1);
            InitPanel(mRightPanel, mData.intersify);
        }
        else
        {
            mMaxLevelIcon.SetActive(false);
            mRightPanel.gameObject.SetActive(true);
            mSmeltTreasureBtn.gameObject.SetActive(true);
            mSmeltTreasureBtn.SetGrayWithInteractable(false);
            //左边自己，右边+1
            InitPanel(mLeftPanel, mData.intersify);
            InitPanel(mRightPanel, mData.intersify + 1);
        }

        // The cost is looked up for the current level, and only its treasure-coin entry is
        // displayed.
        List<NeedItem> _CostList = mData.GetStrengthCost(mData.intersify);
        int _NeedCount = _CostList.Find( v => { return v.sid == (int)ResType.Res_TreasureCoin; } ).NeedCount;
        long _MyCount = PlayerModel.Inst.GetCoinCount(ResType.Res_TreasureCoin);

        // Red when the requirement exceeds the coins owned. For example, needing 500 with 300
        // owned gives a red "300" followed by "/500".
        Color32 _Color = _NeedCount > _MyCount ? Def.RedColor : Def.GreenColor;
        ItemConfig treasureCoinConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(90006L);
        mNeedCostName.text = ColorTools.HandlerTextAddColorForquality(treasureCoinConfig.quality, treasureCoinConfig.name);
        mNeedCost.text = ColorTools.HandlerTextAddColor(_Color, _MyCount.ToString()) + "/" + _NeedCount.ToString();
        GameUtils.JustAddOneButtonEvent(mSmeltTreasureBtn, () =>
        {
            // Only when CanStrength passes is the server asked for a single enhancement; otherwise
            // a popup offers a route to where treasure coins can be obtained.
            if (mData.CanStrength() == true)
            {
                GameNetBase.getNet<EquipmentNet>().StrengthTreasure("0", mData.uid, 1, (object array) =>
                {
                    // The times value of 1 must match the count sent in the request, because
                    // StrengthCallback uses it to compute the deduction.
                    StrengthCallback(array, 1);
                    //强化音效
                    GameAudioManager.Inst.PlaySoundWithConfigID(26);
                });
            }
            else
            {
                PopViewManager.Instance.ShowPopView(Lang.get("Treasury_MakeTreasure_Tip26"), Lang.get("Common_Title"), "", Lang.get("DropSourceWindow_1"), (object[] _Ret) =>
                {
                    DropSourceModel.Instance.ShowDropSourceInfo(treasureCoinConfig);
                });
            }
        });
    }

    /// <summary>
    /// Applies a successful enhancement of the given number of times. times 1 shows a
    /// single-success float; any other value shows the all-success float with the combined gains.
    /// </summary>
    private void StrengthCallback(object array, int times)
    {
        // Costs are computed before intersify is overwritten, so they are priced from the level
        // the enhancement started at.
        List<NeedItem> _CostList = mData.GetStrengthCost(mData.intersify, times);
        for (int i = 0; i < _CostList.Count; i++)
        {
            PlayerModel.Inst.UseCoinResource((ResType)_CostList[i].sid, _CostList[i].NeedCount);
        }

        ErlArray _GetData = array as ErlArray;
        // The new level is taken from the server reply's first value rather than incremented
        // locally.
        mData.intersify = GameUtils.Str2Int(_GetData.Value[0].getValueString());
        YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);

        List<string> desList = new List<string>();
        if (times == 1)
        {
            string _StrDes = string.Format("{0}", Lang.get("Treasury_Tips_StrengthSucceed"));
            desList.Add(_StrDes);
            desList.AddRange(EquipmentModel.Instance.GetTreasureIntensifyValueByLevel(mData, 1));
            PopViewManager.Instance.ShowFloatView(desList);
        }
        else
        {
            desList.Add(Lang.get("Treasury_Tips_AllStrengthSucceed"));
            desList.AddRange(EquipmentModel.Instance.GetTreasureIntensifyValueByLevel(mData, times));
            PopViewManager.Instance.ShowFloatView_Alone(desList, false, true);
        }
        // Rebuilds both panels and the cost line for the new level; at max level this also greys
        // out the button.
        RefreshView();
    }

    /// <summary>
    /// Fills one comparison panel for level _LV: the item with a green "+LV" badge, the
    /// level-specific description, and one row per intensify attribute.
    /// </summary>
    private void InitPanel(Transform _Panel, int _LV)
    {
        _Panel.Find("CurItem").GetComponent<ItemPref>().SetData(mData, true);
        _Panel.Find("CurItem").GetComponent<ItemPref>().SetCount(string.Format("<color=#90D564>+{0}</color>", _LV),TextAnchor.MiddleCenter);
        _Panel.Find("DescRoot/Desc").GetComponent<Text>().text = GameUtils.ParseDesByLevel(mData.baseConfig.describe, mData.baseConfig.lvDescValue, _LV);

        GameObject _ItemPref = _Panel.Find("DescRoot/ItemPref").gameObject;
        Transform _Content = _Panel.Find("DescRoot/Grid_Attr").transform;
        // Old attribute rows are removed so repeated refreshes do not accumulate them.
        GameUtils.ClearChildren(_Content);

        List<KeyValuePair<string, string>> _AttrList = EquipmentModel.Instance.GetIntensifyAttr(mData, _LV);
        for (int i = 0; i < _AttrList.Count; i++)
        {
            GameObject _Item = GameUtils.addChild(_ItemPref, _Content);
            _Item.transform.Find("Value").GetComponent<Text>().text = _AttrList[i].Value;
            _Item.transform.Find("Name").GetComponent<Text>().text = Lang.get(_AttrList[i].Key);
            // The attribute icon is resized to its sprite's native size only after the
            // asynchronous load finishes.
            _Item.transform.Find("icon/Title").GetComponent<AorImage>().LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetPropSpriteName(_AttrList[i].Key),(image)=> {
                _Item.transform.Find("icon/Title").GetComponent<AorImage>().SetNativeSize();
            });
        }

    }
}
