/*
 * Shows one town technology config, passed as the first start argument of the window, with a
 * scrollable list of the towns the model returns for that technology id. Initialization reads the
 * config, fetches and sorts those towns, and then calls RefreshView. RefreshView fills the icon,
 * name and description and gives the scroll list the town count and RefreshItem, which fills one
 * row per index. The close button and each row's position button go through ShowWindowManager.
 * RefreshView writes to the child components that OnAwake resolves, so OnAwake has to have run
 * first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI;
using System.Linq;

public class MapTownTechItemInfoWindow : GuiTreeController
{
    private MapTownTechConfig showConf;
    private List<MiniMapTownData> cityTowns;
    private ItemPref techIcon;
    private Text techName;
    private Text techDesc;
    private MyScrollList scrollList;

    private AorButton m_Close;

    public override void OnAwake()
    {
        base.OnAwake();
        // Child paths are fixed: if "Confirm" is missing, Find returns null and the chained Find
        // throws.
        Transform confirmTrans = transform.Find("Confirm");
        techIcon = confirmTrans.Find("ItemPref").GetComponent<ItemPref>();
        techName = confirmTrans.Find("Name").GetComponent<Text>();
        techDesc = confirmTrans.Find("desc").GetComponent<Text>();
        scrollList = confirmTrans.Find("ScrollList").GetComponent<MyScrollList>();
        m_Close = confirmTrans.Find("btn_close").GetComponent<AorButton>();
        m_Close.onClick.AddListener(() => { ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapTownTechItemInfoWindow); });
    }

    protected override void Initialization()
    {
        base.Initialization();
        object[] objs = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MapTownTechItemInfoWindow);
        // The cast uses as, so a first argument that is not a MapTownTechConfig gives null, and
        // showConf.id on the next line throws.
        showConf = objs[0] as MapTownTechConfig;
        cityTowns = MapTownModel.Inst.GetTownsTechId(showConf.id);
        // The list is sorted in place. Towns with a sociaty uid come before towns with an empty
        // one, and the player's own sociaty comes first when they have one. Ties then go to higher
        // config.type, then higher Lv, then higher Exp. Example: both towns belong to other
        // sociaties and data1 has type 2, data2 type 3; the comparer returns 3-2=1, so data1 goes
        // after data2.
        cityTowns.Sort(delegate(MiniMapTownData data1, MiniMapTownData data2)
        {
            if (data1.SociatyUid != data2.SociatyUid)
            {
                if (string.IsNullOrEmpty(data1.SociatyUid))
                    return 1;
                if (string.IsNullOrEmpty(data2.SociatyUid))
                    return -1;

                if (SociatySystemModel.Inst.HasSociaty())
                {
                    if (data1.SociatyUid.Equals(SociatySystemModel.Inst.GetMySociatyUid()))
                        return -1;
                    if (data2.SociatyUid.Equals(SociatySystemModel.Inst.GetMySociatyUid()))
                        return 1;
                }
            }
            if (data1.config.type != data2.config.type)
                return data2.config.type - data1.config.type;
            if (data1.Lv != data2.Lv)
                return data2.Lv - data1.Lv;
            if (data1.Exp != data2.Exp)
                return data2.Exp - data1.Exp;
            return 0;
        });
        RefreshView();
    }

    public void RefreshView()
    {
        techIcon.SetData(showConf, false);
        techName.text = showConf.name;
        techDesc.text = showConf.describe;

        // 显示当前属性
        List<MiniMapTownData> myMapTownDatas = MapTownModel.Inst.GetOccupyTownsForSociatyUid(SociatySystemModel.Inst.MySociatyData.Uid);
        List<long> activeTechIds = MapTownModel.Inst.GetTownsActiveTechIds(myMapTownDatas);
        // The static description is replaced by attribute text only when one of the towns held by
        // the player's sociaty has this technology active; that text is built from per-town
        // key/value pairs.
        if (activeTechIds.IndexOf(showConf.id) >= 0)
        {
            List<KeyValuePair<long, int>> kvList = MapTownModel.Inst.GetTownsTechKeyValueById(myMapTownDatas, showConf.id);
            string desc = AddAttrModel.Instance.GetAllAttrDescBySidAndLv(kvList);
            techDesc.text = desc;
        }

        // The scroll list calls RefreshItem with a row transform and an index into cityTowns, so
        // the sort order above is the display order.
        scrollList.StartUpdataDragInfo(cityTowns.Count, RefreshItem);
    }

    public void RefreshItem(Transform trans, int index)
    {
        MiniMapTownData itemdata = cityTowns[index];

        PlayerCountry country = (PlayerCountry)itemdata.Country;

        string lvTxt = ColorTools.HandlerTextAddColor(new Color32(219, 219, 219, 0), "Lv." + itemdata.Lv);
        Color32 nameColor = itemdata.GetNameColor();
        trans.Find("Icon").GetComponent<AorImage>().LoadImage("Ui/TagIcon/TagIcon2_RGB",itemdata.IconSpriteName,(_ret) =>
        {
        }, "Ui/TagIcon/TagIcon4");
        trans.Find("Info1").GetComponent<Text>().text = ColorTools.HandlerTextAddColor(nameColor, itemdata.config.name) + " " + lvTxt;
        string occupyName = "";
        // None and QunXiong show the localized tip text instead of a coloured country name in
        // brackets.
        if (country == PlayerCountry.None || country == PlayerCountry.QunXiong)
        {
            occupyName = Lang.get("Map_Town_Tip1");
        }
        else
        {
            Color32 c_nameColor = GameUtils.GetCountryNameColor(country);
            occupyName = ColorTools.HandlerTextAddColor(c_nameColor, string.Format("[{0}]", GameUtils.GetCountryName(country)));
        }
        trans.Find("Info2").GetComponent<Text>().text = itemdata.SociatyName + occupyName;
        AorButton BtnPoint = trans.Find("Point").GetComponent<AorButton>();
        BtnPoint.GetComponent<Text>().text = Lang.get("Common_PositionShow", itemdata.config.UVCoord[0], itemdata.config.UVCoord[1]);
        // Assigning a fresh event drops any earlier listener, so a transform refreshed more than
        // once holds only the jump for its current town.
        BtnPoint.onClick = new Button.ButtonClickedEvent();
        BtnPoint.onClick.AddListener(delegate
        {
            // CloseUI returns the closed view's GameObject or null. If the sociaty view was open,
            // its own close handler also runs before the map jumps to the town's UV coordinates.
            GameObject s_view = ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatySystemView);
            if (null != s_view)
            {
                SociatySystemView sview = s_view.GetComponent<SociatySystemView>();
                sview.OnClickCloseBtn();
            }
            FunctionGuide.Instance.GuideMapView_Pos(itemdata.config.UVCoord[0], itemdata.config.UVCoord[1], null, MapJumpType.JustShowSelect);
        });
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
