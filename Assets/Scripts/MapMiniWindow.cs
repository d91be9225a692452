using DG.Tweening;
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.Components;
using YoukiaUnity.GUI.AorUI.events;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaCore;
using YoukiaUnity.App;
public class MapMiniWindow : MonoSwitch 
{
    private AorUIManager mUIManager;


    private ScrollView scrollView;


    private AorUIEventListener mBGListener;


    private RectTransform bg;
    private AorRawImage AreaBG_L;
    private AorRawImage AreaBG_R;

    private DiamondMapping dmCore;
    //逻辑属性===================================


    //地图绝对界面的Canvas组件
    private CanvasGroup mThisCanvasGroup;

    //放入滑动区域内Content节点
    private RectTransform mScrollContent;
    //地图滑动区域
    private RectTransform mScroll;

    //设置用于判断地图点击的节点信息
    private RectTransform mClickJudgeRect;


    //地图信息
    private Transform mTopPanel;
    private Text mAreaName;
    private Text mAreaLV;
    private Text mAreaBelongTo;
    private AorInputField mInputX;
    private AorInputField mInputY;
    private AorButton mGoToBtn;
    private Toggle mIsShowMySociatyOccupy;
    private Sequence mShowOccupySequence;
    private Color32 mShowColor = new Color32(225, 213, 192, 255);
    private Toggle mIsShowMySociatyLV;
    private Dictionary<int, MiniMapCountryHintColor> mHintColorDic = new Dictionary<int, MiniMapCountryHintColor>();
    private List<AorImage> mAllNeedHintAorImage = new List<AorImage>();
    public float mPressJudgeTime = 0.2f;
    public float mPressOpenSpeed = 1f;

    private Transform mAreaAndTownLVPanel;
    private Transform mTownContent;
    private Transform mAreaContent;
    private GameObject mCityItemPref;
    private GameObject mSelfItemPref;
    private AorButton mCloseBtn;
    private List<GameObject> mSecondaryShowTown = new List<GameObject>();
    private List<MiniMapAreaData> mCurrentStateArea = new List<MiniMapAreaData>();
    private GameObject mBigClickHint;
    private AorImage mPressCountDownCircle;
    private bool mIsOnMapMouseDown = false;
    private float mCurBeforPressed = 0;
    private bool mIsHasTriggerPress = false;
    private const string mMiniMapHintAtlasPath = "Ui/MapView/MapMiniColor/MapMiniColorTxtPng_Alpha";
    private Vector2 mCurrentClickUV;
    private List<MiniMapTownTechShowData> mCityShowDatas;
    private RectTransform mBigClickRectTransform;
    private GameObject mClickHint;
    private Transform mSelfCountryNode;
    private ImageMapping mSelfCountry;
    private AorButton mCountryDetailBtn;
    private MapTileView mMapTileView;
    private Dictionary<long, MiniMapAreaData> mAreaDataS;
    private Dictionary<long, MiniMapTownData> mTownDataS;
    private bool IsFirstShowState = true;
    private int mLeftSelectedIndex = 0;
    public float mNearThreshold = 8;

    private const float halfSize = 1910f;
    private const float totalIndexCount = 1000f;

    public int frtFontSize = 42;
    public int trdFontSize = 38;
    public int treFontSize = 34;
    public object getRankData { get; private set; }

    //UI节点信息
    private Transform mEventPanelNode;
    private const float CPerEventItemHeight = 26;
    private Transform mEventContent;
    private GameObject mEventItemPref;
    private AorButton mShowEventClickBtn;
    private Transform mEventShowPanelNode;
    private Transform mEventShowContent;
    private AorButton mMaskBtn;
    private bool IsEventPanelOpen = false;


    private GameObject mTownTechNode;
    private AorButton mTownTechNodeHideBtn;
    private Text mTownTechAreaName;
    private Text mTownTechOccupyInfo;
    private MyScrollList mTownTechScrollList;
    private Transform mEffectNode;

    private GameObject mEffect;
    private List<long> mAllFightCityIDs;

    public override void OnAwake()
    {
        base.OnAwake();
        if (CommonModel.Inst.IsIphoneX)
        {
            transform.Find("ScrollRect").localScale = Vector3.one*CommonModel.Inst.IponeScale;
        }

        mThisCanvasGroup = transform.GetComponent<CanvasGroup>();
        mTopPanel = transform.Find("TopPanel");

        mBigClickHint = transform.Find("ScrollRect/ScrollContent/bg/SelectHint").gameObject;
        mPressCountDownCircle = mBigClickHint.transform.Find("CircleProgress").GetComponent<AorImage>();

        mBigClickRectTransform = mBigClickHint.transform.GetComponent<RectTransform>();
        mAreaBelongTo = mTopPanel.Find("WritingSizeFitter/AreaBelongTo").GetComponent<Text>();
        mAreaLV = mTopPanel.Find("WritingSizeFitter/AreaLV").GetComponent<Text>();
        mAreaName = mTopPanel.Find("WritingSizeFitter/AreaName").GetComponent<Text>();
        mInputX = mTopPanel.Find("InputX").GetComponent<AorInputField>();
        mInputY = mTopPanel.Find("InputY").GetComponent<AorInputField>();
        mGoToBtn = mTopPanel.Find("GoToBtn").GetComponent<AorButton>();
        mIsShowMySociatyOccupy = transform.Find("IsShowMySociatyOccupy/Toggle").GetComponent<Toggle>();
        mIsShowMySociatyLV = transform.Find("IsShowMySociatyLV/Toggle").GetComponent<Toggle>();
        mAreaAndTownLVPanel = transform.Find("ScrollRect/ScrollContent/bg/lv");
        mTownContent = transform.Find("ScrollRect/ScrollContent/bg/town").transform;
        mAreaContent = transform.Find("ScrollRect/ScrollContent/bg/area").transform;
        mCityItemPref = transform.Find("CityItemPref").gameObject;
        mSelfItemPref = transform.Find("SelfItemPref").gameObject;
        mCloseBtn = transform.Find("CloseBtn").GetComponent<AorButton>();
        bg = transform.Find("ScrollRect/ScrollContent/bg").GetComponent<RectTransform>();
        mScroll = transform.Find("ScrollRect").GetComponent<RectTransform>();
        mScrollContent = transform.Find("ScrollRect/ScrollContent").GetComponent<RectTransform>();
        AreaBG_L = transform.Find("ScrollRect/ScrollContent/AreaBG_L").GetComponent<AorRawImage>();
        AreaBG_R = transform.Find("ScrollRect/ScrollContent/AreaBG_R").GetComponent<AorRawImage>();
        mBGListener = bg.GetComponent<AorUIEventListener>();

        mClickJudgeRect = mTownContent.GetComponent<RectTransform>();
        mSelfCountryNode = transform.Find("NationalPower");
        mSelfCountry = mSelfCountryNode.Find("Country/InnerIcon").GetComponent<ImageMapping>();
        mCountryDetailBtn = mSelfCountryNode.Find("DetailBtn").GetComponent<AorButton>();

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

        mAreaDataS = MapTownModel.Inst.AreaDataS;
        mTownDataS = MapTownModel.Inst.TownDataS;
    }

	protected override void Initialization()
	{
        base.Initialization();
        mEffectNode.gameObject.AddComponent<ParticleHideController>().UseActiveHandle();

		AorWindowBase switchUI = this.transform.GetComponent<AorWindowBase>();
		mMapTileView = switchUI.StartArgs[0] as MapTileView;

        mCountryDetailBtn.onClick.AddListener(OnCountryDetailBtn);
        mShowEventClickBtn.onClick.AddListener(OnShowEventCLick);
        mTownTechNodeHideBtn.onClick.AddListener(() => mTownTechNode.gameObject.SetActive(false));
        mMaskBtn.onClick.AddListener(OnHideEventClick);


        mHintColorDic.Add(0, new MiniMapCountryHintColor(0, Def.NeutralColor, Lang.get("GeneralIllustrateClassify_Qun")));
        mHintColorDic.Add(1, new MiniMapCountryHintColor(1, Def.WeiHintColor, Lang.get("GeneralIllustrateClassify_Wei")));
        mHintColorDic.Add(2, new MiniMapCountryHintColor(2, Def.ShuHintColor, Lang.get("GeneralIllustrateClassify_Shu")));
        mHintColorDic.Add(3, new MiniMapCountryHintColor(3, Def.WuHintColor, Lang.get("GeneralIllustrateClassify_Wu")));
        dmCore = new DiamondMapping(new Vector2(3.82f, 1.91f));

        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.MiniMapWindowClose, OnCloseEvent, false, false);

        Init();
        InitSelfCountryInfo();
	}

    void Init()
    {
        RefreshFightEffect();
        TimerManager.AddTimer(60, RefreshFightEffect);
        InitArea();
        InitTown();
        InitSelfPosition();
        InitBigHintIcon();
        ShowStateEvent(-1);

        mCloseBtn.onClick.AddListener(OnCloseBtn);
        mGoToBtn.onClick.AddListener(OnGoToBtn);
        mBGListener.onEventDown.AddListener(OnMapMouseDown);
        mBGListener.onEventUp.AddListener(OnMapMouseUp);
        mIsShowMySociatyOccupy.onValueChanged.AddListener(OnShowMySociatyOccupy);
        mIsShowMySociatyLV.onValueChanged.AddListener(OnShowMySociatyLV);
    }

    void InitBigHintIcon()
    {
        Vector2 pos = new Vector2(mMapTileView.logicIndexU, mMapTileView.logicIndexV);
        MapAreaTownConfig mapAreaTownConfig = MapModel.Inst.GetMapAreaTownForUV(mMapTileView.logicIndexU, mMapTileView.logicIndexV, true);
        bool isNear = false;
        if (mapAreaTownConfig!=null)
        {
            isNear = IsInPositionNear(new Vector2(mapAreaTownConfig.UVCoord[0], mapAreaTownConfig.UVCoord[1]), pos, 2f);
        }
        if (isNear)
        {
            pos = new Vector2(mapAreaTownConfig.UVCoord[0], mapAreaTownConfig.UVCoord[1]);
        }
        Vector2 offsetUV = new Vector2(pos.x - 500, -(pos.y - 500));
        Vector2 diamondPos = dmCore.QuadToDiamond(offsetUV);
        RectTransform hintRectTrans = mBigClickHint.GetComponent<RectTransform>();
        hintRectTrans.localPosition = diamondPos;

        mScrollContent.anchoredPosition = ClampScrollPos(-diamondPos);

        mBigClickHint.SetActive(true);
        mBigClickHint.transform.SetAsLastSibling();

        if (isNear)
        {
            MiniMapTownData township = MapTownModel.Inst.TownDataS[mapAreaTownConfig.id];
            ShowClickInfo(township);
        }
        else
        {
            ShowClickInfo(pos);
        }
    }

    private Vector2 ClampScrollPos(Vector2 _Pos)
    {
        return new Vector2(Mathf.Clamp(_Pos.x, -(mScrollContent.sizeDelta.x - mScroll.rect.width) / 2, (mScrollContent.sizeDelta.x - mScroll.rect.width) / 2),
            Mathf.Clamp(_Pos.y, -(mScrollContent.sizeDelta.y - mScroll.rect.height) / 2, (mScrollContent.sizeDelta.y - mScroll.rect.height) / 2));
    }

    void InitSelfCountryInfo()
    {
        if (this == null)
        {
            return;
        }
        mSelfCountry.Index = (int)PlayerModel.Inst.Country - 1;

        SpecCountryInfo specCountryInfo = new SpecCountryInfo(mSelfCountryNode);
        specCountryInfo.UpdateData(PlayerModel.Inst.Country);
    }

    private void RefreshFightEffect()
    {
        GameNetBase.getNet<MapNet>().GetAllFightingCity(delegate(ErlArray ret)
        {
            if (this == null)
            {
                return;
            }
            mAllFightCityIDs = new List<long>();
            GameUtils.ClearChildren(mEffectNode);
            for(int i=0; i<ret.Value.Length; ++i)
            {
                long _cityID = GameUtils.Str2Long(ret.Value[i].getValueString());
                MiniMapTownData town = mTownDataS[_cityID];
                Vector2 offsetUv = new Vector2(town.config.UVCoord[0] - 500, -(town.config.UVCoord[1] - 500));
                Vector2 diamondPos = dmCore.QuadToDiamond(offsetUv);
                GameObject obj = GameUtils.addChild(mEffect, mEffectNode, true);
                obj.transform.localPosition = diamondPos;

            }
        });
    }

    void InitArea()
    {
        Transform areaPic = bg.transform.Find("areaPic");
        List<MiniMapAreaData> countrys = new List<MiniMapAreaData>(mAreaDataS.Values);
        for (int i = 0; i < countrys.Count; i++)
        {
            MiniMapAreaData miniMap = countrys[i];
            Color32 hintColor = mHintColorDic[miniMap.Country].Color;
            //需要刷颜色的区块节点
            Transform hintColorRectTrans = areaPic.Find("State_" + miniMap.MapAreaData.StateBelong + "/" + miniMap.MapAreaData.id);
            MiniMapTownData mapCapital = mTownDataS[miniMap.MapAreaData.CapitalID];
            Vector2 pos = new Vector2(mapCapital.config.UVCoord[0] - 500, -(mapCapital.config.UVCoord[1] - 500));
            Vector2 diamondPos = dmCore.QuadToDiamond(pos);
            RectTransform rt = GameUtils.addChild(mCityItemPref, mAreaContent, true).GetComponent<RectTransform>();
            rt.localPosition = diamondPos;
            rt.name = miniMap.MapAreaData.id.ToString();

            SetHintColorImage(hintColorRectTrans, miniMap);

            AorImage icon = rt.Find("Icon").GetComponent<AorImage>();
            icon.LoadImage("Ui/TagIcon/TagIcon2_RGB",mapCapital.IconSpriteName,delegate (AorImage _RetImg) { icon.SetNativeSize(); },"");

            Text nameText= rt.Find("Name").GetComponent<Text>();
            nameText.text = miniMap.MapAreaData.name; 
            nameText.fontSize = mapCapital.TownType == TownType.SmallTown ? treFontSize : mapCapital.TownType == TownType.BigTown ? trdFontSize : frtFontSize;
            nameText.GetComponent<Outline>().enabled = mapCapital.TownType != TownType.SmallTown;
            nameText.GetComponent<RectTransform>().anchoredPosition = new Vector2(mapCapital.config.FstNameOffSet[0], mapCapital.config.FstNameOffSet[1]);

            AorImage textLVBg = rt.Find("LV").GetComponent<AorImage>();
            textLVBg.LoadImage("Ui/MapView/MapView_RGB", "MiniMap_Event_LV_"+mapCapital.Country,delegate (AorImage _RetImg) { }, "");
            textLVBg.rectTransform.anchoredPosition = mapCapital.TownType == TownType.SmallTown ? new Vector2(-18.7f, -0.67f) : (mapCapital.TownType == TownType.BigTown ? new Vector2(-36.3f, -11.7f) : new Vector2(-41.0f, -5.3f));
            Text textLV = rt.Find("LV/Writing").GetComponent<Text>();
            textLV.text = mapCapital.Lv.ToString();
            rt.Find("LV").SetParent(mAreaAndTownLVPanel,true);
        }
    }

    void InitTown()
    {
        List<MiniMapTownData> towns = new List<MiniMapTownData>(mTownDataS.Values);
        for (int i = 0; i < towns.Count; i++)
        {
            MiniMapTownData mapTown = towns[i];

            if (!mapTown.config.IsCapital)
            {
                MapAreaTownConfig mapAreaTown = mapTown.config;
                Vector2 pos = new Vector2(mapAreaTown.UVCoord[0] - 500, -(mapAreaTown.UVCoord[1] - 500));
                Vector2 diamondPos = dmCore.QuadToDiamond(pos);
                RectTransform rt = GameUtils.addChild(mCityItemPref, mTownContent, true).GetComponent<RectTransform>();
                rt.localPosition = diamondPos;
                rt.name = mapAreaTown.id.ToString();
                Color32 hintColor = mHintColorDic[mapTown.Country].Color;


                AorImage icon = rt.Find("Icon").GetComponent<AorImage>();
                icon.LoadImage("Ui/TagIcon/TagIcon2_RGB", mapTown.IconSpriteName, delegate (AorImage _RetImg) { icon.SetNativeSize(); }, "");
                Text nameText = rt.Find("Name").GetComponent<Text>();
                nameText.text = mapAreaTown.name;
                nameText.fontSize = mapTown.TownType == TownType.SmallTown ? treFontSize : mapTown.TownType == TownType.BigTown ? trdFontSize : frtFontSize;
                nameText.GetComponent<Outline>().enabled = mapTown.TownType != TownType.SmallTown;
                nameText.GetComponent<RectTransform>().anchoredPosition = new Vector2(mapTown.config.FstNameOffSet[0], mapTown.config.FstNameOffSet[1]);


                AorImage textLVBg = rt.Find("LV").GetComponent<AorImage>();
                textLVBg.LoadImage("Ui/MapView/MapView_RGB", "MiniMap_Event_LV_" + mapTown.Country, delegate (AorImage _RetImg) { }, "");
                textLVBg.rectTransform.anchoredPosition = mapTown.TownType == TownType.SmallTown ? new Vector2(-18.7f, -0.67f) : (mapTown.TownType == TownType.BigTown ? new Vector2(-36.3f, -11.7f) : new Vector2(-41.0f, -5.3f));
                Text textLV = rt.Find("LV/Writing").GetComponent<Text>();
                textLV.text = mapTown.Lv.ToString();
                rt.Find("LV").SetParent(mAreaAndTownLVPanel, true);
            }
        }
    }

    void InitSelfPosition()
    {
        Vector2 pos = MapModel.Inst.myCityMapPos;
        pos = new Vector2(pos.x - 500, -(pos.y - 500));
        Vector2 diamondPos = dmCore.QuadToDiamond(pos);
        RectTransform rt = GameUtils.addChild(mSelfItemPref, bg, true).GetComponent<RectTransform>();
        rt.localPosition = diamondPos;
        rt.Find("Name").GetComponent<Text>().text = "";
        rt.name = "Self";
    }

    void OnClickMiniMapHelpPosition(GameObject _ClickGameObject, PointerEventData _EventData)
    {
        Vector2 screenPos = _EventData.position;
        Vector3 worldPos = mUIManager.UICamera.ScreenToWorldPoint(screenPos);
        Vector3 localPosition = mClickJudgeRect.InverseTransformPoint(worldPos);

        Vector2 clickPos = dmCore.DiamondToQuad(new Vector2(localPosition.x, localPosition.y));
        Vector2 originalPos = new Vector2((clickPos.x + 500), -clickPos.y + 500);
        clickPos.x = Mathf.RoundToInt(clickPos.x) + 500;
        clickPos.y = -Mathf.RoundToInt(clickPos.y) + 500;
        if (!mMapTileView.IsInMap((int)clickPos.x, (int)clickPos.y))
        {
            return;
        }
        mCurrentClickUV = clickPos;

        MapAreaConfig mapArea = MapModel.Inst.GetAreaForUV((int)clickPos.x, (int)clickPos.y);
        MiniMapTownData mapTown = null;
        if (mapArea != null)
        {
            for (int i = 0; i < mapArea.ContainTown.Length; i++)
            {
                MiniMapTownData miniMapTown=mTownDataS[mapArea.ContainTown[i]];
                float tresholdDis = miniMapTown.TownType == TownType.SmallTown ? 8 : miniMapTown.TownType == TownType.BigTown ? 10 : 12;
                if (IsInPositionNear(new Vector2(miniMapTown.config.UVCoord[0], miniMapTown.config.UVCoord[1]), originalPos, tresholdDis))
                {
                    mapTown = miniMapTown;
                    break;
                }
            }
        }

        //要显示小的
        if (mapTown != null)
        {
            Vector2 pos = new Vector2(mapTown.config.UVCoord[0], mapTown.config.UVCoord[1]);
            pos = new Vector2(pos.x - 500, -(pos.y - 500));
            Vector2 diamondPos = dmCore.QuadToDiamond(pos);
            RectTransform hintMapRRect = mBigClickHint.transform.GetComponent<RectTransform>();
            hintMapRRect.localPosition = diamondPos;

            ShowClickInfo(mapTown);
        }
        else
        {
            ShowClickInfo(clickPos);
            ShowBigClickHintIcon(worldPos);
        }
    }

    void OnMapMouseDown(GameObject _ClickGameObject, PointerEventData _EventData)
    {
        OnClickMiniMapHelpPosition(_ClickGameObject,_EventData);
        mPressCountDownCircle.gameObject.SetActive(true);
        mIsOnMapMouseDown = true;
        mPressCountDownCircle.fillAmount = 0;
        mIsHasTriggerPress = false;
        mCurBeforPressed = 0;
    }

    void OnMapMouseUp(GameObject _ClickGameObject, PointerEventData _EventData)
    {
        mPressCountDownCircle.gameObject.SetActive(false);
        mIsOnMapMouseDown = false;
    }



	protected override void OnUpdate()
	{
		base.OnUpdate();

        if (mIsOnMapMouseDown)
        {
            if (!mIsHasTriggerPress)
            {
                mCurBeforPressed += Time.deltaTime;
                if (mCurBeforPressed >= mPressJudgeTime)
                {
                    mIsHasTriggerPress = true;
                }
            }
            if (mIsHasTriggerPress)
            {
                mPressCountDownCircle.fillAmount += mPressOpenSpeed * Time.deltaTime;
                if (mPressCountDownCircle.fillAmount >= 1)
                {
                    mIsOnMapMouseDown = false;
                    mIsHasTriggerPress = false;
                    mCurBeforPressed = 0;
                    mPressCountDownCircle.gameObject.SetActive(false);
                    OpenAreaInfoPanel();
                }
            }
        }
	}

    void OpenAreaInfoPanel()
    {
        MapAreaConfig mapArea = MapModel.Inst.GetAreaForUV((int)mCurrentClickUV.x, (int)mCurrentClickUV.y);
        if (mapArea != null)
        {
            mTownTechNode.gameObject.SetActive(true);
            mCityShowDatas = new List<MiniMapTownTechShowData>();
            List<MiniMapTownData> mapTowns = new List<MiniMapTownData>();
            for (int i = 0; i < mapArea.ContainTown.Length; i++)
            {
                mapTowns.Add(mTownDataS[mapArea.ContainTown[i]]);
            }

            mapTowns.Sort(delegate (MiniMapTownData a, MiniMapTownData b)
            {
                int result = 0;
                if (a.config.type != b.config.type)
                {
                    result = b.config.type - a.config.type;
                }
                else
                {
                    result = b.Lv - a.Lv;
                }
                return result;
            });

            for (int i = 0; i < mapTowns.Count; i++)
            {
                MiniMapTownData town = mapTowns[i];

                bool isCapital = town.SID == mapArea.CapitalID;
                if (isCapital)
                {
                    mTownTechAreaName.text = ColorTools.HandlerTextAddColor(mHintColorDic[town.Country].Color, Lang.get("MapMiniWindow_Title_10", town.config.name));
                    if (string.IsNullOrEmpty(town.SociatyUid))
                    {
                        mTownTechOccupyInfo.text =Lang.get("MapMiniWindow_Belong_Desc_4");
                    }
                    else
                    {
                        mTownTechOccupyInfo.text = GetCityOccupyShowString(town.SociatyName, town.Country);
                    }
                }

                Dictionary<long, int> allTechsInCity = town.GetTownTechDicForLv(town.Lv);
                bool isShowLine = false;
                if (allTechsInCity.Count == 0)
                {
                    isShowLine = true;
                }
                mCityShowDatas.Add(new MiniMapTownTechShowData(isShowLine, isCapital, town));

                List<long> keys = new List<long>(allTechsInCity.Keys);
                for (int j = 0; j < keys.Count; j++)
                {
                    MapTownTechConfig mapTownTechConfig = ConfigManager.Instance.GetConfigFromDic<MapTownTechConfig>(keys[j]);

                    mCityShowDatas.Add(new MiniMapTownTechShowData(i != mapArea.ContainTown.Length - 1 && j == keys.Count - 1, mapTownTechConfig));
                }
            }

            mTownTechScrollList.StartUpdataDragInfo(mCityShowDatas.Count, OnInitDragItem);
        }
    }

    private void OnInitDragItem(Transform _Transform, int _Index)
    {
        MiniMapTownTechShowData mapData = mCityShowDatas[_Index];
        _Transform.Find("Line").gameObject.SetActive(mapData.IsShowLine);

        AorImage icon = _Transform.Find("Icon").GetComponent<AorImage>();
        Text leftText = _Transform.Find("LeftWiting").GetComponent<Text>();
        Text rightText = _Transform.Find("RightWiting").GetComponent<Text>();
        if (mapData.IsCity)
        {
            leftText.text = ColorTools.HandlerTextAddColor(Def.YellowColor2, mapData.mMapData.config.name + " Lv." + mapData.mMapData.Lv);
            icon.gameObject.SetActive(true);
            icon.LoadImage("Ui/TagIcon/TagIcon2_RGB", mapData.mMapData.IconSpriteName, delegate (AorImage _ret) { }, "Ui/TagIcon/TagIcon4");
            if (!string.IsNullOrEmpty(mapData.mMapData.SociatyUid))
            {
                rightText.text = GetCityOccupyShowString(mapData.mMapData.SociatyName, mapData.mMapData.Country);
            }
            else
            {
                rightText.text = mapData.mMapData.config.name+" "+Lang.get("MapMiniWindow_Titile1") + ColorTools.HandlerTextAddColor(Def.YellowColor2, "[" + Lang.get("Country_Qun") + "]");
            }
        }
        else
        {
            leftText.text = Lang.get("MapMiniWindow_Titile2");
            rightText.text = mapData.mTechConfig.name;
            icon.gameObject.SetActive(false);
        }
    }

    private string GetCityOccupyShowString(string _SociatyName, int _Country)
    {
        return ColorTools.HandlerTextAddColor(Def.WeiHintColor, _SociatyName) + ColorTools.HandlerTextAddColor(mHintColorDic[_Country].Color, "[" + GameUtils.GetCountryName((PlayerCountry)_Country) + "]");
    }

    void OnDragMap(GameObject _ClickGameObject, PointerEventData _ClickData)
    {
        Vector2 centerScreen = mUIManager.UICamera.WorldToScreenPoint(mBigClickRectTransform.position);
        centerScreen += _ClickData.delta;
        Vector3 worldPos = mUIManager.UICamera.ScreenToWorldPoint(centerScreen);
        Vector2 localPosition = bg.InverseTransformPoint(worldPos);

        Vector2 clickPos = dmCore.DiamondToQuad(new Vector2(localPosition.x, localPosition.y));
        Vector2 originalPos = new Vector2(clickPos.x + 500, -clickPos.y + 500);
        clickPos.x = Mathf.RoundToInt(clickPos.x) + 500;
        clickPos.y = -Mathf.RoundToInt(clickPos.y) + 500;
        if (mMapTileView.IsInMap((int)clickPos.x, (int)clickPos.y))
        {
            MapAreaTownConfig mapTown = MapModel.Inst.GetMapAreaTownForUV((int)clickPos.x, (int)clickPos.y, false);
            if (mapTown != null && IsInPositionNear(new Vector2(mapTown.UVCoord[0], mapTown.UVCoord[1]), originalPos))
            {
                MiniMapTownData township = MapTownModel.Inst.TownDataS[mapTown.id];
                Vector2 pos = new Vector2(mapTown.UVCoord[0], mapTown.UVCoord[1]);
                pos = new Vector2(pos.x - 500, -(pos.y - 500));
                Vector2 diamondPos = dmCore.QuadToDiamond(pos);
                RectTransform hintMapRRect = mBigClickHint.transform.GetComponent<RectTransform>();
                hintMapRRect.localPosition = diamondPos;
                ShowClickInfo(township);   
            }
            else
            {
                ShowClickInfo(clickPos);
                ShowBigClickHintIcon(worldPos);
            }
        }
    }

    bool IsInPositionNear(Vector2 _OriginPosition, Vector2 _ComparePosition)
    {
        float xMin = _OriginPosition.x - mNearThreshold;
        float yMin = _OriginPosition.y - mNearThreshold;
        float xMax = _OriginPosition.x + mNearThreshold;
        float yMax = _OriginPosition.y + mNearThreshold;
        if (_ComparePosition.x < xMin || _ComparePosition.x > xMax)
        {
            return false;
        }
        if (_ComparePosition.y < yMin || _ComparePosition.y > yMax)
        {
            return false;
        }
        return true;
    }

    bool IsInPositionNear( Vector2 _OriginPosition, Vector2 _ComparePosition,float _NearThreashold)
    {
        float xMin = _OriginPosition.x - _NearThreashold;
        float yMin = _OriginPosition.y - _NearThreashold;
        float xMax = _OriginPosition.x + _NearThreashold;
        float yMax = _OriginPosition.y + _NearThreashold;
        if (_ComparePosition.x < xMin || _ComparePosition.x > xMax)
        {
            return false;
        }
        if (_ComparePosition.y < yMin || _ComparePosition.y > yMax)
        {
            return false;
        }
        return true;
    }

    void ShowBigClickHintIcon(Vector3 _WorldPos)
    {
        mBigClickHint.SetActive(true);
        _WorldPos = new Vector3(_WorldPos.x, _WorldPos.y, 0);
        mBigClickHint.transform.position = _WorldPos;
    }

    void SetHintColorImage(Transform _NeedHintColorRect, MiniMapAreaData _MiniMapAreaData)
    {
        _NeedHintColorRect.gameObject.SetActive(_MiniMapAreaData.Country != 0);
        if (_MiniMapAreaData.Country != 0)
        {
            MiniMapTownData mapCapital = mTownDataS[_MiniMapAreaData.MapAreaData.CapitalID];
            string imageName = (_MiniMapAreaData.MapAreaData.id + 1).ToString();

            AorImage areaImage = _NeedHintColorRect.GetComponent<AorImage>();
            areaImage.LoadImage(mMiniMapHintAtlasPath, imageName,
                delegate (AorImage _Ret)
                {
                    areaImage.color = _MiniMapAreaData.Country== (int)PlayerCountry.Wei ? new Color(0,0.5f,1f,0.4f):(_MiniMapAreaData.Country == (int)PlayerCountry.Shu)? new Color(0f,1f,0.34f,0.35f):new Color(1f,0.0f,0.0f,0.35f);
                }, "");
        }
    }

    void OnScrollScaleMap(float scale)
    {
        AorUIManager manager = YKApplication.Instance.GetManager<AorUIManager>();

        float minScale = Screen.height / manager.StageScale.y / scrollView.content.rect.height;
        scale = Mathf.Clamp(scale, minScale, scrollView.maxScale);
        Vector3 preScaleViewPoint = manager.UICamera.ScreenToWorldPoint(new Vector3(scrollView.screenPoint.x, scrollView.screenPoint.y, 0));

        scrollView.content.localScale = new Vector3(scale, scale);
        scrollView.scaleZoom = scale;

        Vector3 curScaleViewPoint = manager.UICamera.ScreenToWorldPoint(new Vector3(scrollView.screenPoint.x, scrollView.screenPoint.y, 0));
        Vector3 offsetPoint = curScaleViewPoint - preScaleViewPoint;
        offsetPoint = scrollView.content.localPosition - offsetPoint;

        float halfExceedX = scrollView.content.rect.width * scale / 2 - Screen.width / manager.StageScale.x / 2;
        float halfExceedY = scrollView.content.rect.height * scale / 2 - Screen.height / manager.StageScale.y / 2;
        offsetPoint.x = Mathf.Clamp(offsetPoint.x, -halfExceedX, halfExceedX);
        offsetPoint.y = Mathf.Clamp(offsetPoint.y, -halfExceedY, halfExceedY);

        scrollView.content.localPosition = offsetPoint;
    }

    void ShowStateEvent(int _StateIndex)
    {
        GameUtils.ClearChildren(mEventContent);
        GameUtils.ClearChildren(mEventShowContent);
        List<KeyValuePair<string, string>> showEventMSGs = new List<KeyValuePair<string, string>>();
        MapTownModel.Inst.GetStateEventyByStateID(_StateIndex, 0, delegate (List<KeyValuePair<string, string>> _Ret)
        {
            showEventMSGs = _Ret;
            for (int i = 0; i < showEventMSGs.Count; i++)
            {
                GameObject itemPrefObject = GameUtils.addChild(mEventItemPref, mEventShowContent, true);
                itemPrefObject.transform.Find("Title").GetComponent<Text>().text = showEventMSGs[i].Key;
                Transform writingTrans = itemPrefObject.transform.Find("Writing");
                writingTrans.GetComponent<ContentSizeFitter>().ChangeCallBack(delegate (Vector2 _Size)
                {
                    itemPrefObject.transform.GetComponent<LayoutElement>().preferredHeight = writingTrans.GetComponent<RectTransform>().sizeDelta.y;
                });
                writingTrans.GetComponent<Text>().text = showEventMSGs[i].Value;
            }
            int leftShowCount = showEventMSGs.Count>3?3: showEventMSGs.Count;
            for (int i = 0; i < leftShowCount; i++)
            {
                GameObject itemPrefObject = GameUtils.addChild(mEventItemPref, mEventContent, true);
                itemPrefObject.transform.Find("Title").GetComponent<Text>().text = showEventMSGs[i].Key;
                Transform writingTrans = itemPrefObject.transform.Find("Writing");
                writingTrans.GetComponent<ContentSizeFitter>().ChangeCallBack(delegate (Vector2 _Size)
                {
                    itemPrefObject.transform.GetComponent<LayoutElement>().preferredHeight = writingTrans.GetComponent<RectTransform>().sizeDelta.y;
                });
                writingTrans.GetComponent<Text>().text = showEventMSGs[i].Value;
            }
        });
    }

    void OnShowMySociatyLV(bool _IsSelect)
    {
        mAreaAndTownLVPanel.gameObject.SetActive(_IsSelect);
    }

    void OnShowMySociatyOccupy(bool _IsSelect)
    {
        if (!_IsSelect)
        {
            DOTween.Kill("ShowOccupySequence");
            for (int i = 0; i < mAllNeedHintAorImage.Count; i++)
            {
                float _AlphaNew = PlayerModel.Inst.Country == PlayerCountry.Wei ? 0.4f : 0.35f;
                mAllNeedHintAorImage[i].Alpha = _AlphaNew;
            }
            mAllNeedHintAorImage.Clear();
        }
        else
        {
            List<MiniMapTownData> fathers =  MapTownModel.Inst.GetOccupyTownCapitalForSociatyUid(SociatySystemModel.Inst.GetMySociatyUid()); 
            for (int i = 0; i < fathers.Count; i++)
            {
                MapAreaConfig hintArea = MapModel.Inst.GetAreaForUV(fathers[i].config.UVCoord[0], fathers[i].config.UVCoord[1]);
                RectTransform containerRectTr = bg.transform.Find("areaPic/State_"+ hintArea.StateBelong+"/"+ hintArea.id).GetComponent<RectTransform>();
                AorImage icolm = containerRectTr.GetComponent<AorImage>();
                mAllNeedHintAorImage.Add(icolm);
            }
            if (mAllNeedHintAorImage.Count <=0)
            {
                return;
            }
            mShowOccupySequence = DOTween.Sequence();
            mShowOccupySequence.OnStart(delegate () {
            });
            mShowOccupySequence.OnComplete(delegate () {
            });
            for (int i = 0; i < mAllNeedHintAorImage.Count; i++)
            {
                mShowOccupySequence.Insert(0, mAllNeedHintAorImage[i].DOFade(0.5f, 0.8f));
               
            }
            mShowOccupySequence.SetEase(Ease.InOutCubic).SetLoops(-1, LoopType.Yoyo).SetId("ShowOccupySequence");
        }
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
        mAreaLV.text = Lang.get("BuildingUpgrade_LV1")+_MiniMapTownData.Lv.ToString();
        Color32 hintColor = mHintColorDic[_MiniMapTownData.Country].Color;
        string belongTxt = ColorTools.HandlerTextAddColor(hintColor, "(" + mHintColorDic[_MiniMapTownData.Country].ShowString + ")");
        mAreaBelongTo.text = _MiniMapTownData.SociatyName + belongTxt;
        int[] uv = _MiniMapTownData.config.UVCoord;
        mInputX.text = uv[0].ToString();
        mInputY.text = uv[1].ToString();
    }

    void ShowSecondaryClickSelfInfo(RectTransform _ClickRectTransform)
    {
        ShowClickHintIcon(_ClickRectTransform.position);
        mAreaName.text = Lang.get("MapMiniWindow_1");
        mAreaLV.text = Lang.get("BuildingUpgrade_LV1")+BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.LordMansion).LV.ToString();
        string countryHint = "Country_" + PlayerModel.Inst.Country.ToString();
        Color32 hintColor = mHintColorDic[(int)PlayerModel.Inst.Country].Color;
        mAreaBelongTo.text = ColorTools.HandlerTextAddColor(hintColor, mHintColorDic[(int)PlayerModel.Inst.Country].ShowString);
        Vector2 selfPosition = MapModel.Inst.myCityMapPos;
        mInputX.text = selfPosition.x.ToString();
        mInputY.text = selfPosition.y.ToString();
    }

    void ShowClickInfo(Vector2 _ClickUVPos)
    {
        MapAreaConfig mapArea = MapModel.Inst.GetAreaForUV((int)_ClickUVPos.x, (int)_ClickUVPos.y);
        if (mapArea == null)
        {
            mAreaName.text = "";
            mAreaLV.text = "";
            mAreaBelongTo.text = "";
        }
        else
        {
            MiniMapTownData capitalTown = mTownDataS[mapArea.CapitalID];
            mAreaName.text = capitalTown.config.name;
            mAreaLV.text = Lang.get("BuildingUpgrade_LV1")+capitalTown.Lv.ToString();
            if (!string.IsNullOrEmpty(capitalTown.SociatyUid))
            {
                Color32 hintColor = mHintColorDic[capitalTown.Country].Color;
                string belongTxt = ColorTools.HandlerTextAddColor(hintColor, "(" + mHintColorDic[capitalTown.Country].ShowString + ")");
                mAreaBelongTo.text = capitalTown.SociatyName + belongTxt;
            }
            else
            {
                mAreaBelongTo.text = "";
            }
        }
        mInputX.text = _ClickUVPos.x.ToString();
        mInputY.text = _ClickUVPos.y.ToString();
    }

    void OnGoToBtn()
    {
        if (string.IsNullOrEmpty(mInputX.text) || string.IsNullOrEmpty(mInputY.text))
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("MapMiniWindow_2"), 0.5f);
            return;
        }
        Vector2 pos = new Vector2(int.Parse(mInputX.text), int.Parse(mInputY.text));
        OnCloseBtn();
        FunctionGuide.Instance.GuideMapView_Pos((int)pos.x, (int)pos.y, null,MapJumpType.JustShowSelect);
    }

    void OnCountryDetailBtn()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.National_2Window);
    }

    void OnShowEventCLick()
    {
        if (IsEventPanelOpen)
        {
            return;
        }
        MapTownModel.Inst.AllCapitalHasEvent = false;
        mEventShowPanelNode.gameObject.SetActive(true);
        mEventPanelNode.gameObject.SetActive(false);
        IsEventPanelOpen = true;
    }

    void OnHideEventClick()
    {
        if (!IsEventPanelOpen)
        {
            return;
        }
        mEventShowPanelNode.gameObject.SetActive(false);
        mEventPanelNode.gameObject.SetActive(true);
        IsEventPanelOpen = false;
    }

    void OnCloseBtn()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapMiniWindow);
    }

    void OnCloseEvent(params object[] _Args)
    {
        OnCloseBtn();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        TimerManager.RemoveTimer(RefreshFightEffect);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.MiniMapWindowClose, OnCloseEvent);
    }
}

#if false // second copy of MiniMapCountryHintColor; the build uses the fuller one in Assets/Scripts/MiniMapCountryHintColor.cs
public class MiniMapCountryHintColor
{
    public int CountryIndex;
    public Color32 Color;
    public string ShowString;
    public MiniMapCountryHintColor(int _CountryIndex, Color32 _Color, string _ShowString)
    {
        CountryIndex = _CountryIndex;
        Color = _Color;
        ShowString = _ShowString;
    }
}
#endif
