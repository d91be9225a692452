/*
 * A window that promotes weapons of one soldier type from one level to the next. The start
 * arguments give the type, the current level and a callback. Each of the two panels renders a
 * level's model through its own camera into a render texture and lists that level's attributes as
 * sliders. The slider and the input field both feed mCurChooseCount, which drives the cost items,
 * the time and the instant price. The left button promotes immediately and then refreshes or
 * closes. The right button starts a normal promotion, runs the callback and closes.
 */
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.GUI;
using UnityEngine.UI;
using DG.Tweening;
using YoukiaUnity.App;
using YoukiaUnity.Resource;
using YoukiaUnity.Resource.Core;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.GUI.AorUI.Core;
using Obscured;
using YoukiaCore.Bridge;
using FrameWork;
public class WeaponPromoteWindow : GuiTreeController
{
    /// <summary>
    /// The level being promoted from; the right panel shows mCurSelectLV + 1.
    /// </summary>
    int mCurSelectLV = 1;
    SoldierType mCurSelectedType;

    Transform mDownPanel;
    Slider mPromoteSlider;
    AorInputField mChooseCount;
    AorButton mPromoteLeftBtn;
    Text mPromoteLeftBtnCost;
    AorButton mPromoteRightBtn;
    Text mPromoteRightBtnCost;
    Transform mPromoteCostContent;
    GameObject mPromoteCostItemPref;
    GameObject mPropertyItemPref;
    /// <summary>
    /// Set only by SliderValueChange; both promote buttons reject values of zero or less.
    /// </summary>
    int mCurChooseCount;
    //Other
    Transform mUpLeftPanel;
    Transform mUpRightPanel;
    AorButton mCloseBtn;

    int mLoadCount = 0;
    private bool InLoadModel = false;
    CallBack mCallBack;
    /// <summary>
    /// Filled by InitOneModelEnv, one texture per panel; OnDestroy releases and destroys each one.
    /// </summary>
    List<RenderTexture> mRenderTextures = new List<RenderTexture>();

    public override void OnAwake()
    {
        base.OnAwake();
        mCloseBtn = transform.Find("CloseBtn").GetComponent<AorButton>();
        mDownPanel = transform.Find("DownPanel");
        mPropertyItemPref = transform.Find("ProPertyItemPref").gameObject;

        mPromoteSlider = mDownPanel.Find("Slider").GetComponent<Slider>();
        mChooseCount = mDownPanel.Find("ChooseCount").GetComponent<AorInputField>();
        mPromoteLeftBtn = mDownPanel.Find("LeftBtn").GetComponent<AorButton>();
        mPromoteLeftBtnCost = mPromoteLeftBtn.transform.Find("Cost").GetComponent<Text>();
        mPromoteRightBtn = mDownPanel.Find("RightBtn").GetComponent<AorButton>();
        mPromoteRightBtnCost = mPromoteRightBtn.transform.Find("Cost").GetComponent<Text>();
        mPromoteCostContent = mDownPanel.Find("CostPanel");
        mPromoteCostItemPref = mDownPanel.Find("CostItem").gameObject;

        mUpLeftPanel = transform.Find("LeftPanel");
        mUpRightPanel = transform.Find("RightPanel");
    }

    protected override void Initialization()
    {
        base.Initialization();

        // The start arguments are, in order: SoldierType, the int level and a CallBack.
        object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.WeaponPromoteWindow) as object[];
        mCurSelectedType = (SoldierType)args[0];
        mCurSelectLV = (int)args[1];
        mCallBack = (CallBack)args[2];

        mCloseBtn.onClick.AddListener(OnCloseBtn);
        // Assigning a new SliderEvent drops any listeners already on the slider, so initializing
        // again does not stack handlers.
        mPromoteSlider.onValueChanged = new Slider.SliderEvent();
        mPromoteSlider.onValueChanged.AddListener(SliderValueChange);
        mChooseCount.onEndEdit.RemoveAllListeners();
        mChooseCount.onEndEdit.AddListener(OnChooseCount);
        mPromoteLeftBtn.onClick.AddListener(ImmediatelyPromote);
        mPromoteRightBtn.onClick.AddListener(NorMalPromote);
        InitModelEnv();
        RefreshView();
    }

    void InitModelEnv()
    {
        InitOneModelEnv(mUpLeftPanel);
        InitOneModelEnv(mUpRightPanel);
    }

    void InitOneModelEnv(Transform _Transform)
    {
        // A 1024x1024 ARGB32 target with a 24-bit depth buffer, point filtering and no MSAA,
        // shared by the panel's camera and its RawImage.
        RenderTexture mRenderTexture = new RenderTexture(1024, 1024, 24, RenderTextureFormat.ARGB32);
        mRenderTexture.filterMode = FilterMode.Point;
        mRenderTexture.antiAliasing = 1;
        mRenderTextures.Add(mRenderTexture);
        RawImage InnerIcon = _Transform.Find("BG/InnerIcon").GetComponent<RawImage>();
        Camera mCamera_UI = _Transform.Find("BG/Model/LookAt/Camera").GetComponent<Camera>();
        mCamera_UI.targetTexture = mRenderTexture;
        InnerIcon.texture = mRenderTexture;
    }

    void OnCloseBtn()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.WeaponPromoteWindow);
    }

    void RefreshView()
    {
        RefreshUpShowView();
        RefreshDownPanel();
    }

    void RefreshUpShowView()
    {
        RefreshUpShowPic(mUpLeftPanel, mCurSelectLV);
        RefreshUpShowPic(mUpRightPanel, mCurSelectLV + 1);
    }

    void RefreshUpShowPic(Transform _Transform, int _ShowLV)
    {
        Transform ModelRoot = _Transform.Find("BG/Model/ModelRoot");
        WeaponConfig curWeaponConfig = WeaponModel.Inst.GetWeaponConfig(mCurSelectedType, _ShowLV);
        string Model = curWeaponConfig.Model;
        Vector3 ModelRotation = new Vector3(curWeaponConfig.ModelOffset[0], curWeaponConfig.ModelOffset[1], curWeaponConfig.ModelOffset[2]);
        InitRoleModel(Model, ModelRotation, ModelRoot, delegate ()
        {
            // InitRoleModel runs this after a successful load, after a failed load, and when the
            // window is gone, so the icon turns opaque white in each case unless the panel itself
            // has been destroyed.
            if (_Transform == null) return;
            _Transform.Find("BG/InnerIcon").GetComponent<RawImage>().color = new Color(1, 1, 1, 1);
        });

        int Level;
        SoldierType mType;
        // Splits the config id back into type and level; the level picks the quality color of the
        // name.
        WeaponModel.Inst.KeyConvertBack((int)curWeaponConfig.id, out mType, out Level);
        _Transform.Find("BG/Name/Writing").GetComponent<Text>().text = ColorTools.HandlerTextAddColorForquality(Level, curWeaponConfig.name);

        Transform PropertyPanel = _Transform.Find("PropertyPanel");
        GameUtils.ClearChildren(PropertyPanel);
        string[][] Attribute = curWeaponConfig.Attribute;
        // Walks every Attribute row except the last. Each row holds a name key at [0] and a value
        // at [1], and MaxAttribute[i] sets that slider's maximum.
        for (int i = 0; i < Attribute.Length - 1; i++)
        {
            GameObject obj = GameUtils.addChild(mPropertyItemPref, PropertyPanel, true);
            Slider ProSlider = obj.transform.GetComponent<Slider>();
            ProSlider.maxValue = (float)curWeaponConfig.MaxAttribute[i];
            string[] curAttribute = Attribute[i];
            int curValue = GameUtils.Str2Int(curAttribute[1]);
            ProSlider.value = curValue;
            obj.transform.Find("Name").GetComponent<Text>().text = Lang.get("WeaponFactory_" + curAttribute[0]) + " " + curValue;
        }
    }

    void InitRoleModel(string _ModelPath, Vector3 _ModelRotation, Transform _ModelRoot, CallBack callBack = null)
    {
        // The old model is cleared first so that repeated refreshes don't stack models under the
        // root.
        GameUtils.ClearChildren(_ModelRoot);
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(_ModelPath, delegate (object obj) {
            if (obj == null)
            {
                if (callBack != null)
                {
                    callBack();
                }
                return;
            }
            if (this == null)
            {
                if (callBack != null)
                {
                    callBack();
                }
                UnityEngine.GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }
            FResourceRefKeeper Mymodel = obj as FResourceRefKeeper;
            Mymodel.transform.SetParent(_ModelRoot.transform, false);
            // ModelOffset is applied as Euler angles for the local rotation, not as a position.
            Mymodel.transform.localRotation = Quaternion.Euler(_ModelRotation);
            if (callBack != null)
            {
                callBack();
            }
        });
    }

    void RefreshDownPanel()
    {
        int CurrentUseItemCanMakeOrPromoteCount = WeaponModel.Inst.GetCurrentUseItemCanMakeOrPromoteCount(mCurSelectedType, mCurSelectLV, 1);
        int CurCanPromoteNum = WeaponModel.Inst.GetCurCanPromoteNum();
        int CurWeaponCount = WeaponModel.Inst.GetCount(mCurSelectedType, mCurSelectLV);
        // The maximum is min(promotable number, owned count). For example, 5 promotable and 3
        // owned gives a maximum of 3.
        int CanUseMaxCount = CurCanPromoteNum > CurWeaponCount ? CurWeaponCount : CurCanPromoteNum;
        mPromoteSlider.minValue = 0;
        mPromoteSlider.maxValue = CanUseMaxCount;
        mPromoteSlider.wholeNumbers = true;
        // The default is the affordable count capped at the maximum, with a floor of 1. For
        // example, 2 affordable with a maximum of 3 gives 2, and 0 affordable gives 1.
        float CurFixCount = CurrentUseItemCanMakeOrPromoteCount >= CanUseMaxCount ? CanUseMaxCount : CurrentUseItemCanMakeOrPromoteCount;
        CurFixCount = CurFixCount > 0 ? CurFixCount : 1;
        mPromoteSlider.value = CurFixCount;
        // Called directly because setting the slider to its current value raises no change event,
        // which would leave the count and costs stale.
        SliderValueChange(CurFixCount);
    }

    void ImmediatelyPromote()
    {
        if (mCurChooseCount <= 0)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("WeaponFactory_Tip22"), 0.5f, 0);
            return;
        }
        // Same call as NorMalPromote except the fourth argument, which is 1 here and 0 there.
        WeaponModel.Inst.MakeOrPromoteWeapon(mCurSelectedType, mCurSelectLV, mCurChooseCount, 1, 1, delegate ()
        {
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.WeaponQueueFinish);
            // If no weapons of this level remain after promotion, the window closes; otherwise
            // both panels and the costs are rebuilt.
            if (WeaponModel.Inst.GetCount(mCurSelectedType, mCurSelectLV) <= 0)
            {
                OnCloseBtn();
            }
            else
            {
                RefreshView();
            }
        });
    }

    void NorMalPromote()
    {
        if (mCurChooseCount <= 0)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("WeaponFactory_Tip22"), 0.5f, 0);
            return;
        }
        WeaponModel.Inst.MakeOrPromoteWeapon(mCurSelectedType, mCurSelectLV, mCurChooseCount, 0, 1, delegate ()
        {
            // mCallBack is the third start argument and may be null.
            if (mCallBack != null)
            {
                mCallBack();
            }
            OnCloseBtn();
        });
    }

    void SliderValueChange(float value)
    {
        // The slider uses whole numbers, so the cast keeps the exact count.
        mCurChooseCount = (int)value;
        RefreshMakeCost();
    }

    void OnChooseCount(string _InputString)
    {
        // Empty input counts as 0. The value is then clamped to [0, maximum]; for example, typing
        // 10 with a maximum of 3 shows 3.
        int InputValue = string.IsNullOrEmpty(_InputString) ? 0 : GameUtils.Str2Int(_InputString);
        int CurCanPromoteNum = WeaponModel.Inst.GetCurCanPromoteNum();
        int CurWeaponCount = WeaponModel.Inst.GetCount(mCurSelectedType, mCurSelectLV);
        int CanUseMaxCount = CurCanPromoteNum > CurWeaponCount ? CurWeaponCount : CurCanPromoteNum;
        int FixInput = Mathf.Clamp(InputValue, 0, CanUseMaxCount);
        mChooseCount.text = FixInput.ToString();
        // Setting a different slider value fires SliderValueChange, which updates mCurChooseCount
        // and the costs.
        if (mPromoteSlider.value != FixInput)
        {
            mPromoteSlider.value = FixInput;
        }
    }

    public void RefreshMakeCost()
    {
        mChooseCount.text = mCurChooseCount.ToString();
        int CurCanPromoteNum = WeaponModel.Inst.GetCurCanPromoteNum();
        // The input is limited to the digit count of the promotable number; for example, 120
        // allows 3 characters.
        mChooseCount.characterLimit = CurCanPromoteNum.ToString().Length;
        List<ItemData> CostItemWithNum = WeaponModel.Inst.CalcCostItemWithNum(mCurSelectedType, mCurSelectLV, 1, mCurChooseCount);
        long CostTime = WeaponModel.Inst.GetUpgradeCostTimeAterBuff(mCurSelectedType, mCurSelectLV, mCurChooseCount, 1);
        RefreshMakeCostIconPanel(CostItemWithNum);
        mPromoteRightBtnCost.text = Lang.get("Common_CostTime", new object[] { GameUtils.ConvertSecondSTo_h_m_s(CostTime) });
        // The instant price comes from GetTimeAndResChangeRmb, using both the buffed time and the
        // item costs.
        mPromoteLeftBtnCost.text = GameUtils.GetTimeAndResChangeRmb(CostTime, CostItemWithNum).ToString();
    }

    void RefreshMakeCostIconPanel(List<ItemData> _AllItems)
    {
        GameUtils.ClearChildren(mPromoteCostContent);
        for (int i = 0; i < _AllItems.Count; i++)
        {
            GameObject mGameObj = GameUtils.addChild(mPromoteCostItemPref, mPromoteCostContent, true);
            // The item's sid is cast to ResType to pick the sprite and to check the player's
            // funds.
            mGameObj.transform.Find("Image").GetComponent<AorImage>().LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2((ResType)(int)_AllItems[i].sid));
            string CostValueString = _AllItems[i].count.ToString();
            if (!PlayerModel.Inst.CheckCoinEnough((ResType)(int)_AllItems[i].sid, _AllItems[i].count))
            {
                // Counts the player cannot cover are shown in red.
                CostValueString = ColorTools.HandlerTextAddColor(ColorTools.Qulity_red, CostValueString);
            }
            mGameObj.transform.GetComponent<Text>().text = CostValueString;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        for (int i = 0; i < mRenderTextures.Count; i++)
        {
            if (mRenderTextures[i] != null)
            {
                // Each texture is released before its object is destroyed, and the list is then
                // cleared.
                mRenderTextures[i].Release();
                UnityEngine.Object.Destroy(mRenderTextures[i]);
            }
        }
        mRenderTextures.Clear();
    }
}
