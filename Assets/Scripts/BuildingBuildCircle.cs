/*
 * Shows a ring of build-type buttons floating over a clicked city building area and drives its
 * fade and scale animations. PassClickEvent is the entry point: it stores the caller's callback,
 * then either toggles the ring for a buildable area or shows a requirement tip and hides the ring.
 * RefreshBtnS rebuilds one button per build type from the area's config. ShowFuncitonCircle then
 * positions the ring on the area before ShowCircleEffect fades it in. Hiding goes through
 * HideFunctionCircle, and both animations end by setting the final active state and running the
 * stored callback. mSelectBuildingAreaSID and the object's active state together tell whether the
 * ring is open for a given area.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using YoukiaUnity.Resource;
using DG.Tweening;
 
public class BuildingBuildCircle : YoukiaUnity.App.MonoSwitch
{
    private GameObject mBtnItemPref;
    private CanvasGroup mBackGround;
    private CircleLayout mCircleLayout;
    /// <summary>
    /// Fetched lazily on the first show and reused afterwards.
    /// </summary>
    private YoukiaUnity.GUI.AorUI.Components.FloatingItemHandler mFloatingHandler;
    /// <summary>
    /// SID of the area from the most recent click, updated at the end of every PassClickEvent
    /// whether or not the ring opened.
    /// </summary>
    private long mSelectBuildingAreaSID;
    private MajorCityBuildingItemData mMajorCityItemData;
    /// <summary>
    /// Callback passed in with PassClickEvent. It is handed to the show or hide animation and runs
    /// when that animation completes, or it runs directly when an already hidden ring is hidden.
    /// </summary>
    private YoukiaCore.CallBack mCallBack; 
    public override void OnAwake()
    {
        base.OnAwake();
        mBackGround = this.transform.Find("BackGround").GetComponent<CanvasGroup>();
        mCircleLayout = this.transform.Find("BtnS").GetComponent<CircleLayout>();
        mBtnItemPref = this.transform.Find("BtnItemPref").gameObject;
        // Starts hidden, so the first PassClickEvent for a buildable area always takes the show
        // branch.
        this.gameObject.SetActive(false);
    }

    protected override void Initialization()
    {
        base.Initialization();
    }
    public void PassClickEvent(MajorCityBuildingItemData _MajorCityBuildingData, YoukiaCore.CallBack _CallBack)
    {
        // Input is switched off through the global event dispatcher before any branch runs, so
        // every path below, including the tip path, starts with the event system disabled.
        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(eName.DisableEventSystem);
        mCallBack = _CallBack;

        mMajorCityItemData = _MajorCityBuildingData;
        BuildingAreaItemData _BuildingAreaItemData =
            _MajorCityBuildingData.BuildingAreaItemData;
        if (_BuildingAreaItemData.IsCanBuild())
        {
            // The comparison uses the SID from the previous click, because mSelectBuildingAreaSID
            // is only updated at the end. Clicking the same open area again closes the ring, while
            // clicking a different area rebuilds the ring and moves it.
            if (this.gameObject.activeSelf && mSelectBuildingAreaSID == _MajorCityBuildingData.BuildingAreaSID)
            {
                HideFunctionCircle();
            }
            else
            {
                RefreshBtnS();
                ShowFuncitonCircle(_MajorCityBuildingData);
            }
           
        }
        else
        {
            // Not buildable yet: the tip is filled with the area's precondition value, the ring is
            // closed and a configured sound plays.
            string _Tips = Lang.get("BuildingUpgrade_LordMansionRequest",
                _BuildingAreaItemData.BaseConfig.Precondition.ToString());
            HideFunctionCircle(); 
            PopViewManager.Instance.ShowFloatView(_Tips, 0.5f, 0, false);
            GameAudioManager.Inst.PlaySoundWithConfigID(10005);
        }
        mSelectBuildingAreaSID = _MajorCityBuildingData.BuildingAreaSID;
    }
    public void PassClickNoThing()
    {
        HideFunctionCircle();
    }
    public bool IsCurrentBuildingAreaAndShow(long _BuildingSID)
    {
        return (_BuildingSID == mSelectBuildingAreaSID && this.gameObject.activeSelf);
    }
    /// <summary>
    ///刷新BtnS
    /// </summary>
    private void RefreshBtnS()
    {
        // Old buttons are cleared first so the ring only holds buttons for this area's build
        // types. The prefab sits outside BtnS and is not touched.
        SafeClearChidren(mCircleLayout.transform);
        var buildTypes = mMajorCityItemData.BuildingAreaItemData.BaseConfig.BuildType;
        for (int i = 0; i < buildTypes.Length; i++)
        {
            AddOneBuildingTypeBtn(buildTypes[i]);
        }
         // Layout runs after all buttons are added, so it sees the final count.
         mCircleLayout.SetPosition();
    }
    /// <summary>
    /// 清理字物体
    /// </summary>
    /// <param name="_Parent"></param>
    private void SafeClearChidren(Transform _Parent)
    {
        // Children are deactivated as they are collected because Destroy only takes effect at the
        // end of the frame. Deactivating them keeps them out of the layout and out of
        // GetActiveChildren, which run later in the same frame.
        List<GameObject> _NeedDestroyBuildingTypeBtn = GetNeedDestroyActiveChildren(_Parent);
        int _Count = _NeedDestroyBuildingTypeBtn.Count;
        for (int i = 0; i < _Count; i++)
        {
            Destroy(_NeedDestroyBuildingTypeBtn[i]);
        }
    }

    /// <summary>
    /// Adds one button for a build type, captioned with its built and allowed counts. The built
    /// count and the list of buildable SIDs are read once here and captured by the click handler,
    /// so they stay as they were when the ring was rebuilt.
    /// </summary>
    private void AddOneBuildingTypeBtn(int _BuildingType)
    {
        int _HasBuildCount;
        BuildingType buildingType = (BuildingType)_BuildingType;
        int _TotalCanBuildingCount = BuildingManager.Inst.GetTotalCanBuildCountBy(buildingType);
        List<BuildingSID> _NowCanBuildingSIDs =
            BuildingManager.Inst.GetAreaNowCanBuildingSIDByBuildingType(buildingType, out _HasBuildCount);
        GameObject _ChildBtn = GameUtils.addChild(mBtnItemPref, mCircleLayout.transform, true);
        _ChildBtn.name = _BuildingType.ToString();
        _ChildBtn.transform.Find("Icon").GetComponent<AorRawImage>().LoadImage(GameUtils.GetBuildingBuildCircleIconPath(buildingType));
        // Below the limit the count shows plainly, e.g. 2 built of 3 gives 2/3. At or over the
        // limit, e.g. 3 of 3, the same text is wrapped in the red color.
        _ChildBtn.transform.Find("Num").GetComponent<Text>().text = _HasBuildCount < _TotalCanBuildingCount ? _HasBuildCount + "/" + _TotalCanBuildingCount : ColorTools.HandlerTextAddColor(Def.RedColor, _HasBuildCount + "/" + _TotalCanBuildingCount);
        _ChildBtn.transform.Find("Writing").GetComponent<Text>().text =  Lang.get("BuildingType_" + buildingType.ToString());
        _ChildBtn.transform.Find("Num").GetComponent<Text>().fontSize = 18;
        _ChildBtn.transform.Find("Writing").GetComponent<Text>().fontSize = 18;
        _ChildBtn.GetComponent<AorButton>().onClick.AddListener(() =>
        {
            // All buttons are blocked at the start of the click, and the limit branch unblocks
            // them before it returns.
            AorButton.IsDisableAllBtn = true;
            if (_HasBuildCount >= _TotalCanBuildingCount)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("BuildingType_" + buildingType.ToString()) + Lang.get("BuildingUpgradeBar_ReachCurrentBuildLimit"), 0.5f, 0);
                AorButton.IsDisableAllBtn = false;
                return;
            }
            // Takes the first SID in the list returned for this type and writes it into the area's
            // building data before the upgrade view opens.
            BuildingSID _MinBuildingSID = _NowCanBuildingSIDs[0];
            mMajorCityItemData.BuildingAreaItemData. BuildingItemData.SID = (int)_MinBuildingSID;
            mMajorCityItemData.BuildingAreaItemData.BuildingItemData.IsFake = true;//初始化为假的，即显示 修建、拆除、取消 和详情按钮
            mMajorCityItemData.BuildingShowItem.InitBuildingBubble();
            YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.StartBuild, this.mMajorCityItemData.BuildingAreaSID);
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.BuildingUpgradeView, this.mMajorCityItemData.BuildingAreaSID, this.mMajorCityItemData.BuildingAreaItemData.BuildingAreaSID);//打开修建详情

            // Uses mSelectBuildingAreaSID, which already holds this area's SID because
            // PassClickEvent stored it after opening the ring.
            YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(MainGame.GotoBuilding, mSelectBuildingAreaSID, BuildingLocateType.UpgradeView);

            // The ring closes last, after the view is opened and the events are sent.
            HideFunctionCircle();
        });
    }
    private void ShowFuncitonCircle(MajorCityBuildingItemData _ItemData)
    {
        // Deactivated first so that the show sequence's OnStart turns it back on, after scale and
        // alpha have been reset to the start value.
        this.gameObject.SetActive(false);
        mFloatingHandler = mFloatingHandler ?? this.transform.GetComponent<YoukiaUnity.GUI.AorUI.Components.FloatingItemHandler>();
        mFloatingHandler.ItemScaleDef = _ItemData.BuildingAreaItemData.BuildingItemData.GetFunctionShowScale();
        int[] _posAdd = _ItemData.BuildingAreaItemData.BuildingItemData.GetFunctionShowOffset();
        // The offset comes from a two-element array, with index 0 as x and index 1 as y.
        mFloatingHandler.SrceenOffset = new Vector2(_posAdd[0], _posAdd[1]);
        mFloatingHandler.FloatingTarget = _ItemData.BuildingPosReferCollider;
        // As last sibling it draws over the other UI under the same parent.
        this.transform.SetAsLastSibling();
        MainSceneView.IsMainSceneCanClick = true;
        // Fades and grows from 0.2 to 1 over 0.2 seconds and leaves the ring active.
        ShowCircleEffect(0.2f, 1, 0.2f, true, mCallBack);
    }
    private void HideFunctionCircleEvent(params object[] _Args)
    {
        HideFunctionCircle();
    }
    private void HideFunctionCircle()
    {
        MainSceneView.IsMainSceneCanClick = true;
        // An already hidden ring skips the animation but still runs the pending callback once,
        // then clears the field.
        if (this.gameObject.activeSelf)
        {
            // Shrinks from 1 to 0.01 over 0.2 seconds and deactivates the ring on completion.
            HideCircleEffect(1, 0.01f, 0.2f, false, mCallBack); 
        }
        else
        {
            if (mCallBack != null)
            {
                mCallBack();
                mCallBack = null;
            }
        }
    }

    /// <summary>
    /// The button list is taken when the sequence is built, so buttons added later are not
    /// animated. Each button starts 0.05 seconds after the previous one. With four buttons they
    /// start at 0, 0.05, 0.1 and 0.15 seconds and, at 0.2 seconds each, the sequence ends at 0.35.
    /// The background fade runs from time 0 alongside them.
    /// </summary>
    private void ShowCircleEffect(float _StartValue, float _EndValue, float _Duration, bool _IsActive, YoukiaCore.CallBack _OnCompelete = null)
    {
        List<RectTransform> ChildrenBtnS = GetActiveChildren(mCircleLayout.transform);
        Sequence _Sequence = DOTween.Sequence();
        _Sequence.OnStart(delegate
        {
            mBackGround.alpha = _StartValue;
            for (int i = 0; i < ChildrenBtnS.Count; i++)
            {
                ChildrenBtnS[i].transform.localScale = new Vector3(_StartValue, _StartValue, _StartValue);
            }
            mBackGround.interactable = false;
            string AudioPath = mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetCircleFunctionAudioPath();
            if (!string.IsNullOrEmpty(AudioPath))
            {
                YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Audio.AudioManager>().PlaySound(AudioPath, null);
            }
            // Activated inside OnStart, after alpha and scales are reset, so the first visible
            // frame already shows the start values.
            this.gameObject.SetActive(true);
        });
        _Sequence.OnComplete(delegate
        {
            mBackGround.interactable = true;
            // The final active state comes from _IsActive. The background is made interactable
            // again even when the ring is being hidden.
            this.gameObject.SetActive(_IsActive);
            if (_OnCompelete != null)
            {
                _OnCompelete();
                _OnCompelete = null;
            }
        });
        _Sequence.Append(mBackGround.DOFade(_EndValue, _Duration));
        for (int i = 0; i < ChildrenBtnS.Count; i++)
        {
            _Sequence.Insert(i * 0.05f, ChildrenBtnS[i].transform.DOScale(_EndValue, _Duration));
        }
    }

    /// <summary>
    /// Same shape as ShowCircleEffect, but every button is inserted at time 0, so all of them
    /// shrink together and the sequence lasts one duration.
    /// </summary>
    private void HideCircleEffect(float _StartValue, float _EndValue, float _Duration, bool _IsActive, YoukiaCore.CallBack _OnCompelete = null)
    {
        List<RectTransform> ChildrenBtnS = GetActiveChildren(mCircleLayout.transform);
        Sequence _Sequence = DOTween.Sequence();
        _Sequence.OnStart(delegate
        {
            mBackGround.alpha = _StartValue;
            mBackGround.interactable = false;
            for (int i = 0; i < ChildrenBtnS.Count; i++)
            {
                ChildrenBtnS[i].transform.localScale = new Vector3(_StartValue, _StartValue, _StartValue);
            }
            this.gameObject.SetActive(true);
        });
        _Sequence.OnComplete(delegate
        {
            mBackGround.interactable = true;
            this.gameObject.SetActive(_IsActive);
            if (_OnCompelete != null)
            {
                _OnCompelete();
                _OnCompelete = null;
            }
        });
        _Sequence.Append(mBackGround.DOFade(_EndValue, _Duration));
        for (int i = 0; i < ChildrenBtnS.Count; i++)
        {
            _Sequence.Insert(0, ChildrenBtnS[i].transform.DOScale(_EndValue, _Duration));
        }
    }

    /// <summary>
    /// Only active children count, which skips buttons that SafeClearChidren has already queued for
    /// destruction.
    /// </summary>
    private List<RectTransform> GetActiveChildren(Transform _Parent)
    {
        List<RectTransform> _Children = new List<RectTransform>();
        foreach (Transform _ChildTransform in _Parent)
        {
            if (_ChildTransform.gameObject.activeSelf)
            {
                _Children.Add(_ChildTransform.GetComponent<RectTransform>());
            }

        }
        return _Children;
    }

    /// <summary>
    /// Deactivates each active child as it collects it, and inactive children are left in place.
    /// </summary>
    private List<GameObject> GetNeedDestroyActiveChildren(Transform _Parent)
    {
        List<GameObject> _Children = new List<GameObject>();
        foreach (Transform _ChildTransform in _Parent)
        {
            if (_ChildTransform.gameObject.activeSelf)
            {
                _ChildTransform.gameObject.SetActive(false);
                _Children.Add(_ChildTransform.gameObject);
            }

        }
        return _Children;

    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
