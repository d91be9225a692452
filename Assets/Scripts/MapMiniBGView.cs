/*
 * Builds a mini-map background. It tints one image for each area that a country owns and places a
 * marker at the player's city. It relies on bg and mSelfItemPref, which OnAwake looks up, and on
 * dmCore, which Initialization creates just before calling Init.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI;

public class MapMiniBGView : MonoSwitch
{
    private AorUIManager mUIManager;
    private RectTransform bg;
    private DiamondMapping dmCore;

    private CanvasGroup mThisCanvasGroup;
    private RectTransform mReferRectTransform;
    private const float halfSize = 1910;
    private GameObject mSelfItemPref;
    private const string mMiniMapHintAtlasPath = "Ui/MapView/MapMiniColor/MapMiniColorTxtPng_Alpha";
    private Color32 mWeiHintColor = new Color32(129, 203, 255, 255);
    private Color32 mShuHintColor = new Color32(127, 176, 94, 255);
    private Color32 mWuHintColor = new Color32(250, 78, 78, 255);
    private Color32 mNeutralColor = new Color32(219, 219, 219, 255);
    /// <summary>
    /// Keyed by country number 0 to 3 and filled in Initialization; Dictionary.Add throws if a key
    /// is added twice.
    /// </summary>
    Dictionary<int, MiniMapCountryHintColor> mHintColorDic = new Dictionary<int, MiniMapCountryHintColor>();
    public override void OnAwake()
    {
        base.OnAwake();

        mThisCanvasGroup = transform.GetComponent<CanvasGroup>();
        mSelfItemPref = transform.Find("SelfItemPref").gameObject;

        this.bg = transform.Find("bg").GetComponent<RectTransform>();
        this.mUIManager = YKApplication.Instance.GetManager<AorUIManager>();
    }
    protected override void Initialization()
    {
        base.Initialization();
        mHintColorDic.Add(0, new MiniMapCountryHintColor(0, mNeutralColor, Lang.get("Country_None")));
        mHintColorDic.Add(1, new MiniMapCountryHintColor(1, mWeiHintColor, Lang.get("MapMiniBGView_1")));
        mHintColorDic.Add(2, new MiniMapCountryHintColor(2, mShuHintColor, Lang.get("MapMiniBGView_2")));
        mHintColorDic.Add(3, new MiniMapCountryHintColor(3, mWuHintColor, Lang.get("MapMiniBGView_3")));
        // InitSelfPosition reads dmCore through Init, so dmCore has to be created before Init
        // runs.
        dmCore = new DiamondMapping(new Vector2(3.82f, 1.91f));
        Init();
    }
    void Init()
    {
        InitArea();
        InitSelfPosition();
    }
    void InitArea()
    {
        /*areaData*/
        Transform rect_Cofrom = bg.transform.Find("area");
        List<MiniMapAreaData> areaDataList = new List<MiniMapAreaData>(MapTownModel.Inst.AreaDataS.Values);
        for(int i =0 ; i < areaDataList.Count ; i++)
        {
            MiniMapAreaData data = areaDataList[i];
            // Areas are grouped by state in the hierarchy; for example, StateBelong 2 and id 15
            // give the path "State_2/15".
            Transform areaTrans = rect_Cofrom.Find("State_" + data.MapAreaData.StateBelong + "/" + data.MapAreaData.id);
            SetHintColorImage(areaTrans, data);
        }
    }
    void InitSelfPosition()
    {
        Vector2 cityOriginPos_Aor = MapModel.Inst.myCityMapPos;
        // Shifts the origin by 500 and flips y; for example, (700, 300) becomes (200, 200) before
        // the diamond mapping.
        Vector2 cityOriginPos_UGUI = new Vector2(cityOriginPos_Aor.x - 500, -(cityOriginPos_Aor.y - 500));
        //从四方形映射到菱形坐标系中
        Vector3 cityOriginPos_InDiamond = (Vector3)dmCore.QuadToDiamond(cityOriginPos_UGUI);
        //添加，初始化显示
        RectTransform selfItem = GameUtils.addChild(mSelfItemPref, bg, true).GetComponent<RectTransform>();
        selfItem.localPosition = cityOriginPos_InDiamond;
        // The marker's label is cleared, so only the icon is shown.
        selfItem.Find("Name").GetComponent<Text>().text = "";
        selfItem.name = "Self";
    }
    void SetHintColorImage(Transform _NeedHintColorRect,MiniMapAreaData _MiniMapAreaData)
    {
        //param2 = 所有城池数据
        Dictionary<long, MiniMapTownData> townDataS = MapTownModel.Inst.TownDataS;
        // Areas with country 0 are hidden and get no image.
        _NeedHintColorRect.gameObject.SetActive(_MiniMapAreaData.Country == 0 ? false:true);
        if(_MiniMapAreaData.Country != 0)
        {
            MiniMapTownData capital = townDataS[_MiniMapAreaData.MapAreaData.CapitalID];
            // Sprite names are the area id plus one, so id 4 loads sprite "5" from the hint atlas.
            long an = (_MiniMapAreaData.MapAreaData.id + 1L);
            string spriteName = an.ToString();
            AorImage areaImage = _NeedHintColorRect.GetComponent<AorImage>();
            areaImage.LoadImage(mMiniMapHintAtlasPath, spriteName, (AorImage _Ret) =>
            {
                // The tint is applied when the image loads: country 1 gets blue, country 2 green,
                // and any other nonzero country red, each semi-transparent.
                areaImage.color = _MiniMapAreaData.Country == 1 ? new Color(0f, 0.5f, 1f, 0.4f) : (_MiniMapAreaData.Country == 2 ? new Color(0f, 1f, 0.34f, 0.35f) : new Color(1f, 0f, 0f, 0.35f));
            }, "");
        }
    }
}
