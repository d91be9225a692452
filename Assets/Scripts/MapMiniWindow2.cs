/*
 * Runs a scrollable, diamond-shaped mini map window. On setup it places town, spawn point,
 * own-city and fight-effect markers by turning each map UV coordinate into a quad offset and then
 * into a diamond position through dmCore, and it centres the view on the tile view's current
 * position. A pointer press on the background goes the other way: screen to local diamond space,
 * then to quad, then to a rounded UV. It then picks a nearby town or spawn point, moves the
 * selection hint and fills the top panel fields. The GoTo button reads those fields back, closes
 * the window and jumps the big map there. Initialization builds dmCore and mMapTileView from the
 * nodes cached in OnAwake, and OnDestroy removes the timer and global event it registers.
 */
using UnityEngine;
using YoukiaUnity.GUI.AorUI;
using System;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.GUI.AorUI.events;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using YoukiaCore;
using YoukiaUnity.App;
using DG.Tweening;
using UnityEngine.UI;
public class MapMiniWindow2 : MonoSwitch
{
    AorUIManager mUIManager;

    private Color32 mShowColor = new Color32(0xE1, 0xD5, 0xC0, 0xff);
    public float mPressJudgeTime = 0.2f;
    public float mPressOpenSpeed = 1;

    /// <summary>
    /// Half-width, in UV units, of the square used by the two-argument IsInPositionNear. With 8, a
    /// town at (100,100) accepts points whose x and y both lie in 92..108.
    /// </summary>
    public float mNearThreshold = 8f;

    /// <summary>
    /// Town name font sizes chosen in InitTown by town type: SmallTown uses treFontSize, BigTown
    /// uses trdFontSize, and any other type uses frtFontSize.
    /// </summary>
    public int frtFontSize = 42;
    public int trdFontSize = 38;
    public int treFontSize = 34;

    ScrollView scrollView;
    AorUIEventListener mBGListener;
    RectTransform bg;
    DiamondMapping dmCore;
    CanvasGroup mThisCanvasGroup;

    RectTransform mScrollContent;
    RectTransform mScroll;
    RectTransform mClickJudgeRect;
    //TopPanel
    Transform mTopPanel;
    /// <summary>
    /// Top panel text fields. They are rewritten by whichever ShowClickInfo overload matches the
    /// current selection.
    /// </summary>
    Text mAreaName, mAreaLV, mAreaBelongTo, mOutput;
    /// <summary>
    /// Hold the selected UV as text. OnGoToBtn parses them back with int.Parse, so the
    /// ShowClickInfo overloads only write whole-number values into them.
    /// </summary>
    AorInputField mInputX, mInputY;
    AorButton mGoToBtn;

    Transform mAreaAndTownLVPanel;

    Transform mTownContent;
    Transform mAreaContent;

    GameObject mCityItemPref;
    GameObject mSelfItemPref;

    AorButton mCloseBtn;

    GameObject mBigClickHint;
    AorImage mPressCountDownCircle;
    bool mIsOnMapMouseDown = false;
    float mCurBeforPressed = 0;
    bool mIsHasTriggerPress = false;
    /// <summary>
    /// Last clicked UV, rounded to integers. It is set only after the click passes the IsInMap
    /// check, and OpenAreaInfoPanel reads it to find the area.
    /// </summary>
    Vector2 mCurrentClickUV;
    /// <summary>
    /// Flat row list for the town tech scroll list: one city row per town, followed by one row per
    /// tech of that town. It is replaced on each OpenAreaInfoPanel call and read by the row fill
    /// callback.
    /// </summary>
    List<MiniMapTownTechShowData> mCityShowDatas;

    RectTransform mBigClickRectTransform;
    GameObject mClickHint;

    Transform mSelfSociatyNode;

    MapTileView mMapTileView;

    /// <summary>
    /// Both dictionaries are keyed by town id and must contain every id that the click, fight and
    /// area code look up. The indexer throws KeyNotFoundException for a missing id.
    /// </summary>
    Dictionary<long, MiniMapAreaData> mAreaDataS;
    Dictionary<long, MiniMapTownData> mTownDataS;

    const float halfSize = 1140;
    const float totalIndexCount = 300;

    //NewEvent
    Transform mEventPanelNode;
    const float CPerEventItemHeight = 26;
    Transform mEventContent;
    GameObject mEventItemPref;
    AorButton mShowEventClickBtn;

    Transform mEventShowPanelNode;
    Transform mEventShowContent;
    AorButton mMaskBtn;

    /// <summary>
    /// Guards the two event panels so a show or hide click only acts when the state actually
    /// changes.
    /// </summary>
    bool IsEventPanelOpen = false;

    //TownTech
    GameObject mTownTechNode;
    AorButton mTownTechNodeHideBtn;
    Text mTownTechAreaName;
    Text mTownTechOccupyInfo;
    MyScrollList mTownTechScrollList;

    //按需求Town气泡下显示战斗状态Effect
    Transform mEffectNode;
    GameObject mEffect;
    /// <summary>
    /// Town ids currently in battle. The list is rebuilt from scratch on every RefreshFightEffect
    /// reply.
    /// </summary>
    List<long> mAllFightCityIDs;

    public override void OnAwake()
    {
        base.OnAwake();
        // On the IsIphoneX layout the whole scroll area is scaled by the model's factor before any
        // positions are computed.
        if (CommonModel.Inst.IsIphoneX )
        {
            transform.Find("ScrollRect").localScale = Vector3.one * CommonModel.Inst.IponeScale;
        }
        // Every node below is looked up by a fixed hierarchy path. Renaming or moving a child in
        // the prefab makes Find return null, and the following GetComponent call then throws.
        mThisCanvasGroup = GetComponent<CanvasGroup>();
        mTopPanel = transform.Find("TopPanel");
        mBigClickHint = transform.Find("ScrollRect/ScrollContent/bg/SelectHint").gameObject;
        mPressCountDownCircle = mBigClickHint.transform.Find("CircleProgress").GetComponent<AorImage>();
        mBigClickRectTransform = mBigClickHint.transform.GetComponent<RectTransform>();
        mAreaBelongTo = mTopPanel.Find("WritingSizeFitter/AreaBelongTo").GetComponent<Text>();
        mAreaLV = mTopPanel.Find("WritingSizeFitter/AreaLV").GetComponent<Text>();
        mAreaName = mTopPanel.Find("WritingSizeFitter/AreaName").GetComponent<Text>();
        mOutput = mTopPanel.Find("WritingSizeFitter/OutPut").GetComponent<Text>();
        mInputX = mTopPanel.Find("InputX").GetComponent<AorInputField>();
        mInputY = mTopPanel.Find("InputY").GetComponent<AorInputField>();
        mGoToBtn = mTopPanel.Find("GoToBtn").GetComponent<AorButton>();
        mAreaAndTownLVPanel = transform.Find("ScrollRect/ScrollContent/bg/lv");
        mTownContent = transform.Find("ScrollRect/ScrollContent/bg/town").transform;
        mAreaContent = transform.Find("ScrollRect/ScrollContent/bg/area").transform;
        mCityItemPref = transform.Find("CityItemPref").gameObject;
        mSelfItemPref = transform.Find("SelfItemPref").gameObject;
        mCloseBtn = transform.Find("CloseBtn").GetComponent<AorButton>();
        bg = transform.Find("ScrollRect/ScrollContent/bg").GetComponent<RectTransform>();
        mScroll = transform.Find("ScrollRect").GetComponent<RectTransform>();
        mScrollContent = transform.Find("ScrollRect/ScrollContent").GetComponent<RectTransform>();
        mBGListener = bg.GetComponent<AorUIEventListener>();
        // Clicks are converted into the town container's local space, the same space in which town
        // and spawn items are placed through localPosition.
        mClickJudgeRect = mTownContent.GetComponent<RectTransform>();
        mSelfSociatyNode = transform.Find("SociatyInfo");

        mEventPanelNode = transform.Find("NewEventPanel");
        mEventContent = mEventPanelNode.Find("ShowPanel/Content");
        mEventItemPref = mEventPanelNode.Find("EventItemPref").gameObject;
        mShowEventClickBtn = mEventPanelNode.Find("ShowClickBtn").GetComponent<AorButton>();
        mEventShowPanelNode = transform.Find("NewEventShowPanel");
        mEventShowContent = mEventShowPanelNode.Find("ShowPanel/Content");
        mMaskBtn = mEventShowPanelNode.Find("Mask").GetComponent<AorButton>();

        mTownTechNode = transform.Find("TownTechPanel").gameObject;
        mTownTechNodeHideBtn = mTownTechNode.transform.Find("HideBtn").GetComponent<AorButton>();
        mTownTechAreaName = mTownTechNode.transform.Find("Title/Writing").GetComponent<Text>();
        mTownTechOccupyInfo = mTownTechNode.transform.Find("Title/OcuppyInfo/RightWiting").GetComponent<Text>();
        mTownTechScrollList = mTownTechNode.transform.Find("ScrollRect").GetComponent<MyScrollList>();

        mEffectNode = transform.Find("ScrollRect/ScrollContent/EffectPanel");
        mEffect = transform.Find("Effect").gameObject;

        mUIManager = YKApplication.Instance.GetManager<AorUIManager>();

        // Dictionary is a reference type, so these fields share the model's live dictionaries
        // rather than holding snapshots.
        mAreaDataS = MapTownModel.Inst.AreaDataS;
        mTownDataS = MapTownModel.Inst.TownDataS;
    }

    protected override void Initialization()
    {
        base.Initialization();

        // The ParticleHideController is attached to the effect container here, before Init fills
        // it with fight effects.
        mEffectNode.gameObject.AddComponent<ParticleHideController>().UseActiveHandle();
        var _OriWindow = GetComponent<AorWindowBase>();
        // StartArgs[0] must be the MapTileView that opened the window. The as cast yields null for
        // any other type, and InitBigHintIcon and every click would then fail.
        mMapTileView = GetComponent<AorWindowBase>().StartArgs[0] as MapTileView;
        mShowEventClickBtn.onClick.AddListener(OnShowEventCLick);
        mTownTechNodeHideBtn.onClick.AddListener(() => { mTownTechNode.gameObject.SetActive(false); });
        mMaskBtn.onClick.AddListener(OnHideEventClick);
        // dmCore has to exist before Init runs, because every marker placement and click
        // conversion goes through it.
        dmCore = new DiamondMapping(new Vector2(7.6f, 3.8f));

        // Lets other code close this window through the global MiniMapWindowClose event. The
        // handler is removed again in OnDestroy.
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.MiniMapWindowClose, OnCloseEvent);
        Init();
    }

    void Init()
    {
        // Fetches fighting towns once right away, then again every 60 seconds through the timer.
        // The timer is removed in OnDestroy.
        RefreshFightEffect();
        TimerManager.AddTimer(60f, RefreshFightEffect);
        // InitTown and InitSpawn both add items to mTownContent and move each item's LV badge into
        // mAreaAndTownLVPanel.
        InitTown();
        InitSpawn();
        InitSelfCountryInfo();
        InitSelfPosition();
        InitBigHintIcon();
        // Requests the state event list with state index -1 and fills both event panels when the
        // reply arrives.
        ShowStateEvent(-1);
        mCloseBtn.onClick.AddListener(OnCloseBtn);
        mGoToBtn.onClick.AddListener(OnGoToBtn);
        // Only pointer-down on the background is wired, so a selection is made on press rather
        // than on release.
        mBGListener.onEventDown.AddListener(OnMapMouseDown);
    }

    void InitBigHintIcon()
    {
        // Starts from the tile view's logical centre. If a town lies within 2 UV units on both
        // axes, the hint snaps onto that town and shows its details; otherwise it shows the raw
        // position.
        Vector2 _CurCenterPos = new Vector2(mMapTileView.logicIndexU, mMapTileView.logicIndexV);

        MapAreaTownConfig _MapAreaTownConfig = MapModel.Inst.GetMapAreaTownForUV(mMapTileView.logicIndexU, mMapTileView.logicIndexV,true);
        var isTownNear = _MapAreaTownConfig != null && IsInPositionNear(new Vector2(_MapAreaTownConfig.UVCoord[0], _MapAreaTownConfig.UVCoord[1]), _CurCenterPos, 2);
        if (isTownNear)
        {
            _CurCenterPos = new Vector2(_MapAreaTownConfig.UVCoord[0], _MapAreaTownConfig.UVCoord[1]);
        }

        // UV to quad: x = u - 150 and y = -(v - 150), so UV (160,140) becomes quad (10,10). A
        // larger v therefore moves the point down.
        Vector2 _QuadPos = new Vector2(_CurCenterPos.x - 150, -(_CurCenterPos.y - 150));
        Vector2 _DiamondPos = dmCore.QuadToDiamond(_QuadPos);

        RectTransform _Select = mBigClickHint.GetComponent<RectTransform>();
        _Select.localPosition = _DiamondPos;
        // Scrolls the content by the negated hint position so the hint lands at the view centre,
        // then clamps so the content never scrolls past its edges.
        mScrollContent.anchoredPosition = ClampScrollPos(-_DiamondPos);
        mBigClickHint.SetActive(true);
        // Moving the hint to the last sibling draws it above the other children of bg.
        mBigClickHint.transform.SetAsLastSibling();
       

        if (isTownNear)
        {
            MiniMapTownData _MiniMapTownData = MapTownModel.Inst.TownDataS[_MapAreaTownConfig.id];
            ShowClickInfo(_MiniMapTownData);
        }
        else
        {
            ShowClickInfo(_CurCenterPos);
        }
    }

    /// <summary>
    /// Clamps each axis to plus or minus half the amount by which the content exceeds the viewport.
    /// For example, content width 2280 in a 1280 wide viewport allows x from -500 to 500.
    /// </summary>
    Vector2 ClampScrollPos(Vector2 _Pos)
    {
        return new Vector2(Mathf.Clamp(_Pos.x, -(mScrollContent.sizeDelta.x - mScroll.rect.width) / 2, (mScrollContent.sizeDelta.x - mScroll.rect.width) / 2),
            Mathf.Clamp(_Pos.y, -(mScrollContent.sizeDelta.y - mScroll.rect.height) / 2, (mScrollContent.sizeDelta.y - mScroll.rect.height) / 2));
    }

    void InitSelfCountryInfo()
    {
        // Unity's overloaded equality reports a destroyed component as null, so this stops work on
        // a window that is already gone.
        if (this == null)
            return;
        SociatyData.SetFlag(mSelfSociatyNode.Find("Flag"), SociatySystemModel.Inst.MySociatyData.Icon);
        List<MiniMapTownData> _AreaData;
        // The returned list's count fills the Town field, and the out list's count fills the Barn
        // field.
        mSelfSociatyNode.Find("Town/Writing").GetComponent<Text>().text = MapTownModel.Inst.GetOccupyTownBySociaty(SociatySystemModel.Inst.MySociatyData.Uid,out _AreaData).Count.ToString();
        mSelfSociatyNode.Find("Barn/Writing").GetComponent<Text>().text = _AreaData.Count.ToString();
        // Integral and rank arrive asynchronously from the server, as elements 0 and 1 of the
        // reply array.
        GameNetBase.getNet<CrossBattleNet>().GetCurGroundSociatyRankInfo((ErlArray _Ret) =>
        {
            mSelfSociatyNode.Find("Integral/Writing").GetComponent<Text>().text = _Ret.Value[0].getValueString();
            mSelfSociatyNode.Find("Rank/Writing").GetComponent<Text>().text = _Ret.Value[1].getValueString();
        });
    }

    void RefreshFightEffect()
    {
        GameNetBase.getNet<MapNet>().GetAllFightingCity((ErlArray ret) =>
         {
             // The reply can arrive after the window is destroyed, so the callback bails out early
             // in that case.
             if (this == null)
                 return;
             mAllFightCityIDs = new List<long>();
             // Clears the previous effects first, so each reply fully replaces the set of fight
             // markers.
             GameUtils.ClearChildren(mEffectNode);
             for (int i = 0; i < ret.Value.Length; i++)
             {
                 // Each reply element is a town id in string form. It must be a key of mTownDataS,
                 // or the indexer throws.
                 long _CityId = GameUtils.Str2Long(ret.Value[i].getValueString());
                 MiniMapTownData _MiniMapTownData = mTownDataS[_CityId];
                 Vector2 _QuadPos = new Vector2(_MiniMapTownData.config.UVCoord[0] - 150, -(_MiniMapTownData.config.UVCoord[1] - 150));
                 Vector2 _DiamondPos = dmCore.QuadToDiamond(_QuadPos);
                 // The effect is cloned under mEffectNode, which lives inside the scroll content
                 // so it moves with the map.
                 GameObject _ItemPrefObject = GameUtils.addChild(mEffect, mEffectNode, true);
                 _ItemPrefObject.transform.localPosition = _DiamondPos;
             }
         });
    }

    void InitTown()
    {
        List<MiniMapTownData> _TownList = new List<MiniMapTownData>(mTownDataS.Values);
        for (int i = 0; i < _TownList.Count; i++)
        {
            MiniMapTownData _MiniMapTownData = _TownList[i];
            MapAreaTownConfig _TownConfig = _MiniMapTownData.config;
            Vector2 _QuadPos = new Vector2(_TownConfig.UVCoord[0] - 150, -(_TownConfig.UVCoord[1] - 150));
            Vector2 _DiamondPos = dmCore.QuadToDiamond(_QuadPos);
            GameObject _ItemPrefObject = GameUtils.addChild(mCityItemPref, mTownContent, true);
            RectTransform _ItemRect = _ItemPrefObject.GetComponent<RectTransform>();
            _ItemRect.localPosition = _DiamondPos;
           // Each item is named after its config id, so it can be told apart from the spawn point
           // items in the same container.
           _ItemRect.name = _TownConfig.id.ToString();
            Color32 _NameColor = string.IsNullOrEmpty(_MiniMapTownData.SociatyUid) ? Def.WhiteColor : (_MiniMapTownData.SociatyUid == SociatySystemModel.Inst.MySociatyData.Uid ? Def.WeiHintColor : Def.WuHintColor);
            AorImage _IconImage = _ItemRect.Find("Icon").GetComponent<AorImage>();


            // The icon is resized to its sprite's native size only once the asynchronous load has
            // finished.
            _IconImage.LoadImage("Ui/TagIcon/TagIcon2_RGB", _MiniMapTownData.IconSpriteName, (AorImage _RetImg) =>
            {
                _IconImage.SetNativeSize();
            }, "");
        
            Text _CityName = _ItemRect.Find("Name").GetComponent<Text>();
            _CityName.text = _TownConfig.name;


            _CityName.fontSize = _MiniMapTownData.TownType == TownType.SmallTown ? treFontSize : _MiniMapTownData.TownType == TownType.BigTown ? trdFontSize : frtFontSize;

            // Small towns get no outline; every other town type keeps it.
            _CityName.GetComponent<Outline>().enabled = _MiniMapTownData.TownType == TownType.SmallTown ? false : true;

            // FstNameOffSet needs at least two entries (x, y). With fewer, the name falls back to
            // the offset (50,20).
            if (_MiniMapTownData.config.FstNameOffSet.Length < 2)
            {
                _CityName.GetComponent<RectTransform>().anchoredPosition = new Vector2(50, 20);
            }
            else
            {
                _CityName.GetComponent<RectTransform>().anchoredPosition = new Vector2(_MiniMapTownData.config.FstNameOffSet[0], _MiniMapTownData.config.FstNameOffSet[1]);
            }
            // Hides the name for a granary unless IsWuCao is true.
            if (_MiniMapTownData.IsGranary()&&!_MiniMapTownData.IsWuCao())
            {
                _CityName.gameObject.SetActive(false);
            }
            AorImage _ItemLvImage = _ItemRect.Find("LV").GetComponent<AorImage>();
            _ItemLvImage.LoadImage("Ui/MapView/MapView_RGB", "MiniMap_Event_LV_" + _MiniMapTownData.Country, (AorImage _RetImg) =>
            {
             
            }, "");
            // The LV badge offset depends on town type: SmallTown, BigTown, or any other type,
            // matching the icon sizes.
            _ItemLvImage.rectTransform.anchoredPosition = _MiniMapTownData.TownType == TownType.SmallTown ? new Vector2(-18.7f, -0.67f) : _MiniMapTownData.TownType == TownType.BigTown ? new Vector2(-36.3f, -11.7f) : new Vector2(-41f, -5.3f);

            Text _ItemLvText = _ItemRect.Find("LV/Writing").GetComponent<Text>();
            _ItemLvText.text = _MiniMapTownData.Lv.ToString();

            // Reparenting with worldPositionStays true keeps the badge where it is on screen while
            // moving it into the shared LV layer. That is why it is done only after the item has
            // been positioned.
            _ItemRect.Find("LV").SetParent(mAreaAndTownLVPanel, true);
        }
    }

    void InitSpawn()
    {
        var _ConfigDic = ConfigManager.Instance.GetConfigDic<MapSpawnPointConfig>();
        // Spawn points reuse the city item prefab. Their name and LV badge are hidden, so only the
        // icon shows on the map.
        for (int i = 0; i < _ConfigDic.Length; i++)
        {
            MapSpawnPointConfig _SpawnPointConfig = _ConfigDic[i];

            Vector2 _QuadPos = new Vector2(_SpawnPointConfig.UVCoord[0] - 150, -(_SpawnPointConfig.UVCoord[1] - 150));
            Vector2 _DiamondPos = dmCore.QuadToDiamond(_QuadPos);
            GameObject _ItemPrefObject = GameUtils.addChild(mCityItemPref, mTownContent, true);
            RectTransform _ItemRect = _ItemPrefObject.GetComponent<RectTransform>();
            _ItemRect.localPosition = _DiamondPos;
            _ItemRect.name = _SpawnPointConfig.id.ToString();
            // A spawn point counts as the player's own when its id equals OrderInGroup. The same
            // test picks the icon suffix here and the title text in ShowClickInfo.
            Color32 _NameColor = (_SpawnPointConfig.id == CrossBattleModel.Inst.OrderInGroup ? Def.WeiHintColor : Def.WuHintColor);
            AorImage _IconImage = _ItemRect.Find("Icon").GetComponent<AorImage>();
            _IconImage.LoadImage("Ui/TagIcon/TagIcon2_RGB", "MiniMap_Cross_Spawn_Point_" + (_SpawnPointConfig.id == CrossBattleModel.Inst.OrderInGroup ? 2 : 3), (AorImage _RetImg) =>
            {
                _IconImage.SetNativeSize();
            }, "");

            Text _CityName = _ItemRect.Find("Name").GetComponent<Text>();
            _CityName.text = _SpawnPointConfig.name;
            _CityName.fontSize = 38;
            _CityName.GetComponent<Outline>().enabled = true;
            if (_SpawnPointConfig.FstNameOffSet.Length < 2)
            {
                // Without a two-value FstNameOffSet, the hidden name is left at offset (0,0).
                _CityName.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            }
            else
            {
                _CityName.GetComponent<RectTransform>().anchoredPosition = new Vector2(_SpawnPointConfig.FstNameOffSet[0], _SpawnPointConfig.FstNameOffSet[1]);
            }
            _CityName.gameObject.SetActive(false);

            AorImage _ItemLvImage = _ItemRect.Find("LV").GetComponent<AorImage>();
            _ItemLvImage.gameObject.SetActive(false);

            _ItemRect.Find("LV").SetParent(mAreaAndTownLVPanel, true);
        }
    }

    void InitSelfPosition()
    {
        // The own-city marker uses the same UV to quad to diamond chain. It is parented to bg
        // instead of the town container and is given an empty name label.
        Vector2 _CurCenterPos = MapModel.Inst.myCityMapPos;
        _CurCenterPos = new Vector2(_CurCenterPos.x - 150, -(_CurCenterPos.y - 150));
        Vector2 _DiamondPos = dmCore.QuadToDiamond(_CurCenterPos);
        GameObject _ItemPrefObject = GameUtils.addChild(mSelfItemPref, bg, true);
        RectTransform _HeadRect = _ItemPrefObject.GetComponent<RectTransform>();
        _HeadRect.localPosition = _DiamondPos;
        _HeadRect.Find("Name").GetComponent<Text>().text = "";
        _HeadRect.name = "Self";
    }

    void OnClickMiniMapHelpPosition(GameObject _ClickGameObject, PointerEventData _EventData)
    {
        // Screen point, then world point through the UI camera, then local point in the town
        // container, then quad through dmCore. This is the exact reverse of how markers were
        // placed.
        Vector2 _ClickScreenPos = _EventData.position;
        Vector3 _ClickWorldPos = mUIManager.UICamera.ScreenToWorldPoint(_ClickScreenPos);
        Vector3 _ClickLocalPos = mClickJudgeRect.InverseTransformPoint(_ClickWorldPos);
        Vector2 _QuadPos = dmCore.DiamondToQuad(new Vector2(_ClickLocalPos.x, _ClickLocalPos.y));
        // The unrounded UV is kept for the distance tests, while the rounded UV drives map bounds,
        // area lookup and the displayed text. For example, quad (10.4, 9.6) gives raw UV (160.4,
        // 140.4) and rounded UV (160, 140).
        Vector2 _RawQuadPos = new Vector2(_QuadPos.x + 150, -_QuadPos.y + 150);
        _QuadPos.x = Mathf.RoundToInt(_QuadPos.x) + 150;
        _QuadPos.y = -Mathf.RoundToInt(_QuadPos.y) + 150;
        // Clicks that fall outside the tile map are ignored entirely and leave mCurrentClickUV
        // unchanged.
        if (!mMapTileView.IsInMap((int)_QuadPos.x, (int)_QuadPos.y))
            return;

        mCurrentClickUV = _QuadPos;
        MapAreaConfig _MapAreaConfig = MapModel.Inst.GetAreaForUV((int)_QuadPos.x, (int)_QuadPos.y);

        MiniMapTownData _MiniMapTownData = null;
        MapSpawnPointConfig _SpawnPointConfig = null;
        if (_MapAreaConfig != null)
        {
            // Only towns of the clicked area are tested, in ContainTown order, and the first one
            // within range wins. The range is 8 UV units for a SmallTown, 10 for a BigTown and 12
            // otherwise.
            for (int i = 0; i < _MapAreaConfig.ContainTown.Length; i++)
            {
                MiniMapTownData _MiniMapTownConfig = mTownDataS[_MapAreaConfig.ContainTown[i]];
                float _TownIndexOffSet = _MiniMapTownConfig.TownType == TownType.SmallTown ? 8 : _MiniMapTownConfig.TownType == TownType.BigTown ? 10 : 12;
                if (IsInPositionNear(new Vector2(_MiniMapTownConfig.config.UVCoord[0], _MiniMapTownConfig.config.UVCoord[1]), _RawQuadPos,_TownIndexOffSet))
                {
                    _MiniMapTownData = _MiniMapTownConfig;
                    break;
                }
            }
            // Spawn points of the same area are tested with a fixed range of 10, and again the
            // first match wins.
            for (int i = 0; i < _MapAreaConfig.ContainSpawnPoint.Length; i++)
            {
                MapSpawnPointConfig _SpawnConfig = ConfigManager.Instance.GetConfigFromDic<MapSpawnPointConfig>(_MapAreaConfig.ContainSpawnPoint[i],null);
                float _TownIndexOffSet =  10;
                if (IsInPositionNear(new Vector2(_SpawnConfig.UVCoord[0], _SpawnConfig.UVCoord[1]), _RawQuadPos, _TownIndexOffSet))
                {
                    _SpawnPointConfig = _SpawnConfig;
                    break;
                }
            }
        }

        // A town hit takes priority over a spawn point hit. On either hit, the hint snaps to the
        // marker's own UV rather than to the click point.
        if (_MiniMapTownData != null && _MapAreaConfig!=null)
        {
            Vector2 _QuadPosShow = new Vector2(_MiniMapTownData.config.UVCoord[0], _MiniMapTownData.config.UVCoord[1]);
            _QuadPosShow = new Vector2(_QuadPosShow.x - 150, -(_QuadPosShow.y - 150));
            Vector2 _DiamondPosShow = dmCore.QuadToDiamond(_QuadPosShow);
            mBigClickHint.transform.GetComponent<RectTransform>().localPosition = _DiamondPosShow;
            ShowClickInfo(_MiniMapTownData);
        }
        else if (_SpawnPointConfig != null)
        {
            Vector2 _QuadPosShow = new Vector2(_SpawnPointConfig.UVCoord[0], _SpawnPointConfig.UVCoord[1]);
            _QuadPosShow = new Vector2(_QuadPosShow.x - 150, -(_QuadPosShow.y - 150));
            Vector2 _DiamondPosShow = dmCore.QuadToDiamond(_QuadPosShow);
            mBigClickHint.transform.GetComponent<RectTransform>().localPosition = _DiamondPosShow;
            ShowClickInfo(_SpawnPointConfig);
        }
        else
        {
            // With no marker nearby, the top panel shows the rounded UV, and the hint is placed at
            // the raw click world position.
            ShowClickInfo(_QuadPos);
            ShowBigClickHintIcon(_ClickWorldPos);
        }
    }

    void OnMapMouseDown(GameObject _ClickGameObject, PointerEventData _EventData)
    {
        OnClickMiniMapHelpPosition(_ClickGameObject, _EventData);
    }

    void OpenAreaInfoPanel()
    {
        // Uses the UV stored by the last accepted click, so the panel always describes the area of
        // the current selection.
        MapAreaConfig _MapAreaConfig = MapModel.Inst.GetAreaForUV((int)mCurrentClickUV.x, (int)mCurrentClickUV.y);
        if (_MapAreaConfig != null)
        {
            mTownTechNode.gameObject.SetActive(true);
            mCityShowDatas = new List<MiniMapTownTechShowData>();
            List<MiniMapTownData> _TownDatas = new List<MiniMapTownData>();
            for (int i = 0; i < _MapAreaConfig.ContainTown.Length; i++)
            {
                _TownDatas.Add(mTownDataS[_MapAreaConfig.ContainTown[i]]);
            }
            // Sorts by config type descending, then by level descending. For example, type 3 comes
            // before type 1, and with equal types Lv 10 comes before Lv 4.
            _TownDatas.Sort((MiniMapTownData a, MiniMapTownData b) => {
                var p = 0;
                if (a.config.type != b.config.type)
                {
                    p = b.config.type - a.config.type;
                }
                else
                {
                    p = b.Lv - a.Lv;
                }
                return p;
            });
            for (int i = 0; i < _TownDatas.Count; i++)
            {
                MiniMapTownData _MiniMapTownData = _TownDatas[i];
                // Only the area's capital town sets the header occupy text: the unowned message
                // when it has no sociaty, otherwise the owner text.
                bool _IsCapital = _MiniMapTownData.SID == _MapAreaConfig.CapitalID;
                if (_IsCapital)
                {
                    if (string.IsNullOrEmpty(_MiniMapTownData.SociatyUid))
                    {
                        mTownTechOccupyInfo.text = Lang.get("MapMiniWindow_Belong_Desc_4");
                    }
                    else
                    {
                        mTownTechOccupyInfo.text = GetCityOccupyShowString(_MiniMapTownData.SociatyName, _MiniMapTownData.Country);
                    }
                }
                Dictionary<long, int> _TownTechDic = _MiniMapTownData.GetTownTechDicForLv(_MiniMapTownData.Lv);
                bool _IsShowLine = false;
                // A town without techs shows its separator line on its own city row, because no
                // tech rows follow it.
                if (_TownTechDic.Count == 0)
                {
                    _IsShowLine = true;
                }
               
                mCityShowDatas.Add(new MiniMapTownTechShowData(_IsShowLine, _IsCapital, _MiniMapTownData));
                List<long> _TechIDS = new List<long>(_TownTechDic.Keys);
                for (int j = 0; j < _TechIDS.Count; j++)
                {
                    MapTownTechConfig _TownTechConfig = ConfigManager.Instance.GetConfigFromDic<MapTownTechConfig>(_TechIDS[j],null);
                    // The last tech row of each town shows a separator, except for the town at the
                    // final sorted index. The index is compared against ContainTown.Length, which
                    // equals the sorted list's count.
                    mCityShowDatas.Add(new MiniMapTownTechShowData((i != _MapAreaConfig.ContainTown.Length - 1 && j == _TechIDS.Count - 1), _TownTechConfig));
                }
            }

            // The scroll list gets only the row count and a fill callback that builds each row
            // from mCityShowDatas by index.
            mTownTechScrollList.StartUpdataDragInfo(mCityShowDatas.Count, (Transform _Transform, int _Index) =>
            {
                MiniMapTownTechShowData _CurShowData = mCityShowDatas[_Index];
                _Transform.Find("Line").gameObject.SetActive(_CurShowData.IsShowLine);
                AorImage _IconImage = _Transform.Find("Icon").GetComponent<AorImage>();
                Text _LetfShowText = _Transform.Find("LeftWiting").GetComponent<Text>();
                Text _RightShowText = _Transform.Find("RightWiting").GetComponent<Text>();
                if (_CurShowData.IsCity)
                {
                    // City rows show the name and level in yellow along with the town icon. Tech
                    // rows hide the icon and show a fixed label plus the tech name.
                    _LetfShowText.text = ColorTools.HandlerTextAddColor(Def.YellowColor2, _CurShowData.mMapData.config.name + "Lv." + _CurShowData.mMapData.Lv);
                    _IconImage.gameObject.SetActive(true);
                    _IconImage.LoadImage("Ui/TagIcon/TagIcon2_RGB", _CurShowData.mMapData.IconSpriteName, (AorImage _ret) =>
                    {
                    },"Ui/TagIcon/TagIcon4");
                    if (!string.IsNullOrEmpty(_CurShowData.mMapData.SociatyUid))
                    {
                        _RightShowText.text = GetCityOccupyShowString(_CurShowData.mMapData.SociatyName, _CurShowData.mMapData.Country);
                    }
                    else
                    {
                        // Unowned towns show the town name, a title text, and the Qun country tag
                        // in yellow.
                        _RightShowText.text = _CurShowData.mMapData.config.name + Lang.get("MapMiniWindow_Titile1") + ColorTools.HandlerTextAddColor(Def.YellowColor2, "[" + Lang.get("Country_Qun") + "]");
                    }
                }
                else
                {
                    _LetfShowText.text = Lang.get("MapMiniWindow_Titile2");
                    _RightShowText.text = _CurShowData.mTechConfig.name;
                    _IconImage.gameObject.SetActive(false);
                }
            });
        }
    }

    string GetCityOccupyShowString(string _SociatyName,int _Country)
    {
        return "";
    }

    void OnDragMap(GameObject _ClickGameObject, PointerEventData _ClickData)
    {
        // Moves the hint by the pointer delta in screen space, converts the result back into bg
        // local space, and reruns the same UV conversion as a click.
        Vector2 _CurImagePos = mUIManager.UICamera.WorldToScreenPoint(mBigClickRectTransform.position);
        _CurImagePos += _ClickData.delta;
        Vector3 _CurWorldPos = mUIManager.UICamera.ScreenToWorldPoint(_CurImagePos);
        Vector2 _CurLocalPos = bg.transform.InverseTransformPoint(_CurWorldPos);
        Vector2 _QuadPos = dmCore.DiamondToQuad(new Vector2(_CurLocalPos.x, _CurLocalPos.y));
        Vector2 _RawQuadPos = new Vector2(_QuadPos.x + 150, -_QuadPos.y + 150);
        _QuadPos.x = Mathf.RoundToInt(_QuadPos.x) + 150;
        _QuadPos.y = -Mathf.RoundToInt(_QuadPos.y) + 150;
        if (mMapTileView.IsInMap((int)_QuadPos.x, (int)_QuadPos.y))
        {
            MapAreaTownConfig _TownConfig = MapModel.Inst.GetMapAreaTownForUV((int)_QuadPos.x, (int)_QuadPos.y,false);
            // A drag uses the default mNearThreshold range instead of the per-type ranges used by
            // clicks.
            if (_TownConfig != null && IsInPositionNear(new Vector2(_TownConfig.UVCoord[0], _TownConfig.UVCoord[1]), _RawQuadPos))
            {
                MiniMapTownData _MiniMapTownData = MapTownModel.Inst.TownDataS[_TownConfig.id];

                Vector2 _QuadPosShow = new Vector2(_TownConfig.UVCoord[0], _TownConfig.UVCoord[1]);
                _QuadPosShow = new Vector2(_QuadPosShow.x - 150, -(_QuadPosShow.y - 150));
                Vector2 _DiamondPosShow = dmCore.QuadToDiamond(_QuadPosShow);
                mBigClickHint.transform.GetComponent<RectTransform>().localPosition = _DiamondPosShow;
                ShowClickInfo(_MiniMapTownData);
            }
            else
            {
                ShowClickInfo(_QuadPos);
                ShowBigClickHintIcon(_CurWorldPos);
            }
        }
    }

    /// <summary>
    /// Square test with inclusive bounds on each axis: x outside [origin-t, origin+t] fails first,
    /// then y is checked the same way.
    /// </summary>
    bool IsInPositionNear(Vector2 _OriginPosition, Vector2 _ComparePosition)
    {
        var _Left = _OriginPosition.x - mNearThreshold;
        var _Down = _OriginPosition.y - mNearThreshold;
        var _Right = _OriginPosition.x + mNearThreshold;
        var _Up = _OriginPosition.y + mNearThreshold;
        if (_ComparePosition.x < _Left || _ComparePosition.x > _Right)
        {
            return false;
        }
        else
        {
            if (_ComparePosition.y < _Down || _ComparePosition.y > _Up)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Same inclusive square test as above, but the half-width comes from the caller.
    /// </summary>
    bool IsInPositionNear(Vector2 _OriginPosition, Vector2 _ComparePosition,float _NearThreashold)
    {
        var _Left = _OriginPosition.x - _NearThreashold;
        var _Down = _OriginPosition.y - _NearThreashold;
        var _Right = _OriginPosition.x + _NearThreashold;
        var _Up = _OriginPosition.y + _NearThreashold;
        if (_ComparePosition.x < _Left || _ComparePosition.x > _Right)
        {
            return false;
        }
        else
        {
            if (_ComparePosition.y < _Down || _ComparePosition.y > _Up)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    void ShowBigClickHintIcon(Vector3 _WorldPos)
    {
        mBigClickHint.SetActive(true);
        // Z is zeroed so the hint sits on the canvas plane whatever depth the camera conversion
        // produced.
        _WorldPos = new Vector3(_WorldPos.x, _WorldPos.y, 0);
        mBigClickHint.transform.position = _WorldPos;
    }

    void OnScrollScaleMap(float scale)
    {
        AorUIManager _UIManager = YKApplication.Instance.GetManager<AorUIManager>();
        // The lower scale limit keeps the content at least as tall as the screen in UI units. For
        // example, a screen 1140 units tall and content 2280 tall give a minimum scale of 0.5.
        float _MinHeight = Screen.height / _UIManager.StageScale.y / scrollView.content.rect.height;
        scale = Mathf.Clamp(scale, _MinHeight, scrollView.maxScale);
        // The world point under the zoom screen point is sampled before and after scaling. The
        // content is then shifted back by the difference so that point stays fixed under the
        // cursor.
        var _CurWorldPos = _UIManager.UICamera.ScreenToWorldPoint(new Vector3(scrollView.screenPoint.x, scrollView.screenPoint.y, 0));
        scrollView.content.localScale = new Vector3(scale, scale);
        scrollView.scaleZoom = scale;

        var _AfterWorldPos = _UIManager.UICamera.ScreenToWorldPoint(new Vector3(scrollView.screenPoint.x, scrollView.screenPoint.y, 0));
        var _DiffPos = _AfterWorldPos - _CurWorldPos;
        _DiffPos = scrollView.content.localPosition - _DiffPos;

        // After zooming, the position is clamped so that no content edge moves inside the screen
        // edge at the new scale.
        var _DiffWidth = scrollView.content.rect.width * scale / 2 - Screen.width / _UIManager.StageScale.x / 2;
        var _DiffHeight = scrollView.content.rect.height * scale / 2 - Screen.height / _UIManager.StageScale.y / 2;
        _DiffPos.x = Mathf.Clamp(_DiffPos.x, -_DiffWidth, _DiffWidth);
        _DiffPos.y = Mathf.Clamp(_DiffPos.y, -_DiffHeight, _DiffHeight);
        scrollView.content.localPosition = _DiffPos;
    }

    void ShowStateEvent(int _StateIndex)
    {
        // Both event lists are cleared before the request, so a reply never appends to old items.
        GameUtils.ClearChildren(mEventContent);
        GameUtils.ClearChildren(mEventShowContent);
        List<KeyValuePair<string, string>> showEventMSGs = new List<KeyValuePair<string, string>>();
        MapTownModel.Inst.GetStateEventyByStateID(_StateIndex, 0, (List<KeyValuePair<string, string>> _Ret) =>
        {
            showEventMSGs = _Ret;
            for (int i = 0; i < showEventMSGs.Count; i++)
            {
                GameObject _ItemPrefObject = GameUtils.addChild(mEventItemPref, mEventShowContent, true);
                _ItemPrefObject.transform.Find("Title").GetComponent<Text>().text = showEventMSGs[i].Key;
                Transform _WriteTrans = _ItemPrefObject.transform.Find("Writing");
                // The size callback is registered before the text is set, so the resize caused by
                // the new text updates the item's preferred layout height.
                _WriteTrans.GetComponent<ContentSizeFitter>().ChangeCallBack((Vector2 _Size) => {
                    _ItemPrefObject.transform.GetComponent<LayoutElement>().preferredHeight = _WriteTrans.GetComponent<RectTransform>().sizeDelta.y;
                });
                _WriteTrans.GetComponent<Text>().text = showEventMSGs[i].Value;
                
            }
            // The full panel lists every event, while the compact panel shows at most the first
            // three.
            int _EventCount = showEventMSGs.Count >= 3 ? 3 : showEventMSGs.Count;
            for (int i = 0; i < _EventCount; i++)
            {
                int _Num = i;
                GameObject _ItemPrefObject = GameUtils.addChild(mEventItemPref, mEventContent, true);
                _ItemPrefObject.transform.Find("Title").GetComponent<Text>().text = showEventMSGs[i].Key;
                Transform _WriteTrans = _ItemPrefObject.transform.Find("Writing");
                _WriteTrans.GetComponent<ContentSizeFitter>().ChangeCallBack((Vector2 _Size) => {
                    _ItemPrefObject.transform.GetComponent<LayoutElement>().preferredHeight = _WriteTrans.GetComponent<RectTransform>().sizeDelta.y;
                });
                _WriteTrans.GetComponent<Text>().text = showEventMSGs[i].Value;
            }
        });
    }

    void ShowClickHintIcon(Vector3 _WorldPos)
    {
        mClickHint.SetActive(true);
        _WorldPos = new Vector3(_WorldPos.x, _WorldPos.y, 0);
        mClickHint.transform.position = _WorldPos;
    }

    void ShowClickInfo(MiniMapTownData _MiniMapTownData)
    {
        mAreaName.text = _MiniMapTownData.config.name;
        mAreaLV.text = Lang.get("BuildingUpgrade_LV1") + _MiniMapTownData.Lv.ToString();
        mAreaBelongTo.text = _MiniMapTownData.SociatyName;
        // Output text is shown only for granaries; every other town clears it.
        mOutput.text = _MiniMapTownData.IsGranary() ? _MiniMapTownData.GetOutPutStr(_MiniMapTownData) : "";
        var _Cor = _MiniMapTownData.config.UVCoord;
        mInputX.text = _Cor[0].ToString();
        mInputY.text = _Cor[1].ToString();
    }
    void ShowClickInfo(MapSpawnPointConfig _SpawnPointConfig)
    {
        // Picks title key 3 for the player's own spawn point and key 4 for any other, both
        // formatted with the spawn point's name.
        mAreaName.text = CrossBattleModel.Inst.OrderInGroup == _SpawnPointConfig.id? Lang.get("CrossBattle_Seaon_Title_3", _SpawnPointConfig.name) : Lang.get("CrossBattle_Seaon_Title_4", _SpawnPointConfig.name);
        mAreaLV.text = "";
        mAreaBelongTo.text = "";
        mOutput.text = "";
        var _Cor = _SpawnPointConfig.UVCoord;
        mInputX.text = _Cor[0].ToString();
        mInputY.text = _Cor[1].ToString();
    }

    void ShowClickInfo(Vector2 _ClickUVPos)
    {
        mAreaName.text = "";
        mAreaLV.text = "";
        mAreaBelongTo.text = "";
        mOutput.text = "";
        // The caller passes a rounded UV, so these strings are whole numbers that OnGoToBtn can
        // parse back.
        mInputX.text = _ClickUVPos.x.ToString();
        mInputY.text = _ClickUVPos.y.ToString();
    }

    void OnGoToBtn()
    {
        // Both coordinates must be non-empty, otherwise a floating hint is shown. Non-numeric text
        // would make int.Parse throw FormatException.
        if (!string.IsNullOrEmpty(mInputX.text) && !string.IsNullOrEmpty(mInputY.text))
        {
            Vector2 _CurUVPos = new Vector2(int.Parse(mInputX.text), int.Parse(mInputY.text));
            // The window is closed before the guide call moves the big map to the chosen UV.
            OnCloseBtn();
            FunctionGuide.Instance.GuideMapView_Pos((int)_CurUVPos.x, (int)_CurUVPos.y, null, MapJumpType.JustShowSelect);
        }
        else
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("MapMiniWindow_2"), 0.5f, 0, false);
        }
    }

    void OnCountryDetailBtn()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.National_2Window);
    }

    //场景状态信息事件-----------------------------
    void OnShowEventCLick()
    {
        if (IsEventPanelOpen)
            return;
        // Opening the full event panel clears the model's AllCapitalHasEvent flag and swaps the
        // compact panel for the full one.
        MapTownModel.Inst.AllCapitalHasEvent = false;
        mEventShowPanelNode.gameObject.SetActive(true);
        mEventPanelNode.gameObject.SetActive(false);
        IsEventPanelOpen = true;
    }

    void OnHideEventClick()
    {
        if (!IsEventPanelOpen)
            return;
        // Hiding restores the compact panel. Both handlers return early if the panel is already in
        // the target state.
        mEventShowPanelNode.gameObject.SetActive(false);
        mEventPanelNode.gameObject.SetActive(true);
        IsEventPanelOpen = false;
    }
    //----------------------------------------------

    void OnCloseBtn()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapMiniWindow2);
    }

    /// <summary>
    /// Handler for the global close event; the arguments are ignored.
    /// </summary>
    void OnCloseEvent(params object[] _Args)
    {
        OnCloseBtn();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removes the same RefreshFightEffect timer and close event handler that Init and
        // Initialization registered, so neither outlives the window.
        TimerManager.RemoveTimer(RefreshFightEffect);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.MiniMapWindowClose, OnCloseEvent);
    }
}
