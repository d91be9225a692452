/*
 * Window listing the towns the player can choose from: unowned towns and towns held by the
 * player's own legion. Initialization copies the model's towns into a list, filters it, sorts it
 * and hands the count to the scroll list. The scroll list calls RefreshItem per visible row. Each
 * row shows icon, name with level, owner with country, and a coordinate button that closes the
 * legion view and moves the map to the town.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using YoukiaUnity.GUI;
using UnityEngine.EventSystems;
using YoukiaUnity.App;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaBridge;
using YoukiaGame.Def;

public class MapTownSelectWindow : GuiTreeController
{
    MapTownTechConfig showConf;
    List<MiniMapTownData> cityTowns;

    UnityEngine.UI.Text title;
    MyScrollList scrollList;
    AorButton m_Close;

    public override void OnAwake()
    {
        base.OnAwake();

        Transform confirm = transform.Find("Confirm");
        title = confirm.Find("Title").GetComponent<Text>();
        scrollList = confirm.Find("ScrollList").GetComponent<MyScrollList>();
        m_Close  = confirm.Find("btn_close").GetComponent<AorButton>();

        // The close button closes this window through the window manager.
        m_Close.onClick.AddListener(delegate { ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapTownSelectWindow); });
    }

    protected override void Initialization()
    {
        base.Initialization();
        // A new list, so filtering and sorting leave the model's dictionary alone.
        cityTowns = new List<MiniMapTownData>(MapTownModel.Inst.TownDataS.Values);
        string socUid = SociatySystemModel.Inst.GetMySociatyUid();
        // Towns with no owner are always kept; owned towns only when the owner matches the
        // player's legion uid.
        cityTowns = cityTowns.FindAll(_data =>
        {
            if (!string.IsNullOrEmpty(_data.SociatyUid))
            {
                return (_data.SociatyUid.Equals(socUid));
            }
            return true;
        });
        // Order: owned towns before unowned ones, then the player's legion first, then type, level
        // and experience, each descending. For example, two same-type towns at Lv 5 and Lv 3 give
        // data2.Lv - data1.Lv = -2, so Lv 5 comes first.
        cityTowns.Sort((data1, data2) =>
        {
            // Equal owners skip the ownership rules and fall through to type.
            if (data1.SociatyUid != data2.SociatyUid)
            {
                if (string.IsNullOrEmpty(data1.SociatyUid))
                {
                    return 1;
                }
                if (string.IsNullOrEmpty(data2.SociatyUid))
                {
                    return -1;
                }
                //我所在的军团
                if (SociatySystemModel.Inst.HasSociaty())
                {
                    if (data1.SociatyUid.Equals(SociatySystemModel.Inst.GetMySociatyUid()))
                    {
                        return -1;
                    }
                    if (data2.SociatyUid.Equals(SociatySystemModel.Inst.GetMySociatyUid()))
                    {
                        return 1;
                    }
                }
            }
            //城池类型
            if (data1.config.type != data2.config.type)
            {
                return data2.config.type - data1.config.type;
            }
            //城池等级
            if (data1.Lv != data2.Lv)
            {
                return data2.Lv - data1.Lv;
            }
            //城池经验
            if (data1.Exp != data2.Exp)
            {
                return data2.Exp - data1.Exp;
            }
            return 0;
        });
        RefreshView();
    }

    public void RefreshView()
    {
        scrollList.StartUpdataDragInfo(cityTowns.Count, RefreshItem);
    }

    public void RefreshItem(Transform trans, int index)
    {
        // Index comes from the scroll list and maps directly into the sorted list.
        MiniMapTownData itemdata = cityTowns[index];
        PlayerCountry country = (PlayerCountry)itemdata.Country;
        string lvText = ColorTools.HandlerTextAddColor(new Color32(219, 219, 219, 0), "Lv." + itemdata.Lv);
        Color32 namecolor = itemdata.GetNameColor();
        //图标
        trans.Find("Icon").GetComponent<AorImage>().LoadImage("Ui/TagIcon/TagIcon2_RGB", itemdata.IconSpriteName, (_ret) => { _ret.SetNativeSize(); }, "Ui/TagIcon/TagIcon4");
        //等级
        trans.Find("Info1").GetComponent<Text>().text = ColorTools.HandlerTextAddColor(namecolor, itemdata.config.name) + lvText;
        string countryText = "";
        // Country 0 or QunXiong shows the Map_Town_Tip1 text instead of a coloured bracketed
        // country name.
        if (country == 0 || PlayerCountry.QunXiong == country)
        {
            countryText = Lang.get("Map_Town_Tip1");
        }
        else
        {
            Color32 countryColor = GameUtils.GetCountryNameColor(country);
            countryText = ColorTools.HandlerTextAddColor(countryColor, string.Format("[{0}]", GameUtils.GetCountryName(country)));
        }
        trans.Find("Info2").GetComponent<Text>().text = itemdata.SociatyName + countryText;
        var btnPoint = trans.Find("Point").GetComponent<AorButton>();
        btnPoint.GetComponent<Text>().text = Lang.get("Common_PositionShow", itemdata.config.UVCoord[0], itemdata.config.UVCoord[1]);
        // A fresh event drops any listener added by an earlier call for this row, so a click runs
        // only the handler for the town now shown.
        btnPoint.onClick = new Button.ButtonClickedEvent();
        btnPoint.onClick.AddListener(delegate
        {
            // CloseUI returns the closed view's object, or null when it was not open. When open,
            // its own close routine also runs before the map jumps.
            GameObject socView = ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatySystemView);
            if (null != socView)
            {
                SociatySystemView _TempUI = socView.GetComponent<SociatySystemView>();
                _TempUI.OnClickCloseBtn();
            }
            FunctionGuide.Instance.GuideMapView_Pos(itemdata.config.UVCoord[0], itemdata.config.UVCoord[1], null, MapJumpType.JustShowSelect);
        });
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
