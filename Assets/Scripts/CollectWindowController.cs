/*
 * Lets the player save a map position as a favorite. The window is prefilled from its start
 * arguments with coordinates, a name derived from the tile and one of three tag buttons. On
 * confirm it rejects a position that is already saved and names with denied words. It then fills
 * level and extra info by the tile's sprite type and sends the request.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.GUI.SampleWindow;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI.Global;

public class CollectWindowController : GuiTreeController
{
    AorButton m_close;
    AorButton sureBtn;
    List<AorButton> btns;
    /// <summary>
    /// nowTagType is the selected tag, 1 to 3, or 0 before the first selection; it is also the
    /// FavoriteType value sent to the server. posType is the clicked tile's sprite id.
    /// </summary>
    int nowTagType, posType;
    TileMapData45R info;
    InputField uF, vF;
    AorInputField nameF;
    MapTileView mapview;

    protected override void Initialization()
    {
        base.Initialization();
        Transform panel = transform.Find("Confirm");
        m_close = panel.Find("btn_close").GetComponent<AorButton>();
        m_close.onClick.AddListener(Close);
        sureBtn = panel.Find("Btn_Sure").GetComponent<AorButton>();
        sureBtn.onClick.AddListener(SureClick);
        btns = new List<AorButton>();
        for (int i = 0; i < 3; i++)
        {
            // index is declared inside the loop so each listener captures its own value 1, 2 or 3
            // rather than the shared loop counter.
            int index = i + 1;
            Transform tran = panel.Find("Panel/Btn" + index.ToString());
            AorButton btn = tran.GetComponent<AorButton>();
            btns.Add(btn);
            tran.Find("Select").gameObject.SetActive(false);
            tran.Find("Text").GetComponent<Text>().text = FavoriteWindowController.GetTypeName((FavoriteType)index);
            btn.onClick.AddListener(() =>
            {
                OnTypeClick(index);
            });
        }
        uF = panel.Find("X/XInput").GetComponent<InputField>();
        vF = panel.Find("Y/YInput").GetComponent<InputField>();
        nameF = panel.Find("NameInput").GetComponent<AorInputField>();

        AorWindowBase win = GetComponent<AorWindowBase>();
        // StartArgs must hold u and v as boxed ints at 0 and 1, the TileMapData45R at 2 and the
        // MapTileView at 3; mapview is set before GetTileDataName, which needs it for its fallback
        // lookup.
        uF.text = ((int)win.StartArgs[0]).ToString();
        vF.text = ((int)win.StartArgs[1]).ToString();
        info = win.StartArgs[2] as TileMapData45R;
        mapview = win.StartArgs[3] as MapTileView;
        nameF.text = GetTileDataName(info);
        posType = info.spriteId;
        // Selects the first tag; nowTagType is still 0 here, so OnTypeClick skips the deselect
        // step.
        OnTypeClick(1);
    }

    void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.CollectWindow);
    }

    void SureClick()
    {
        FavoriteMapPosData data = new FavoriteMapPosData();
        data.fType = (FavoriteType)nowTagType;
        // Coordinates come from the editable input fields, not from the tile, so the saved
        // position is whatever the player typed.
        data.u = GameUtils.Str2Int(uF.text);
        data.v = GameUtils.Str2Int(vF.text);
        data.name = nameF.text;
        data.posType = posType;

        if (FavoriteWindowModel.Inst.PosInFavorite(data.u, data.v))
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Map_Favorites_Have"), .5f);
            return;
        }

        // On a denied word the field is replaced with the masked text and nothing is sent, so
        // confirming again submits the cleaned name.
        if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(data.name))
        {
            KeyValuePair<string, string> replaceKeyValue = DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(nameF.text);
            nameF.text = replaceKeyValue.Key;
            PopViewManager.Instance.ShowPopView(Lang.get("Tips_HasDenyWord_SpecWord", replaceKeyValue.Value));
            return;
        }

        // At most one branch fills posLv and info; a sprite type matching none of them is sent
        // with whatever FavoriteMapPosData holds after construction.
        if (TileMapData.IsPlayerCity(data.posType) || TileMapData.IsMonstor(data.posType))
        {
            var t = data.GetPosInfo;
            data.posLv = t.Lv;
            if (t.Type == MapInfoType.monster)
            {
                data.info = t.InfoSid.ToString();
            }
        }
        else if (TileMapData.IsConfigResPoint(data.posType))
        {
            MapResourseConfig config = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(data.posType, null);
            data.posLv = config.Lv;
        }
        else if (TileMapData.IsMapTown(data.posType))
        {
            MapAreaTownConfig config = MapModel.Inst.GetMapAreaTownForUV(data.u, data.v);
            data.posLv = MapTownModel.Inst.TownDataS[config.id].Lv;
        }
        else if (TileMapData.IsMapBuilding(data.posType) || data.posType == 255)//建筑坑也加入县城收藏中
        {
            var t = data.GetPosInfo;
            data.info = (t as MapTileBuildingData).Config.id.ToString();
            data.posLv = t.Lv;
        }
        else if (data.posType == 93)
        {
            var t = data.GetPosInfo;
            data.info = (t as MapTileSpyStationData).buildingConfig.id.ToString();
            data.posLv = t.Lv;
        }

        // The entry is added to the local list and the window closed only inside the server
        // response callback.
        GameNetBase.getNet<MapNet>().SetFavoriteInfo(nowTagType, data.name, data.GetPosInt.ToString(), data.posType, data.posLv, data.info, (msg) =>
        {
            FavoriteWindowModel.Inst.FavoriteDataList.Add(data);
            Close();
        });
    }

    void OnTypeClick(int index)
    {
        // Tags are 1-based, so tag n maps to btns[n - 1]; the previous highlight is cleared before
        // the new one is shown.
        if (nowTagType > 0)
        {
            btns[nowTagType - 1].transform.Find("Select").gameObject.SetActive(false);
        }
        nowTagType = index;
        btns[nowTagType - 1].transform.Find("Select").gameObject.SetActive(true);
    }

    public string GetTileDataName(TileMapData45R _data)
    {
        string result = "";
        // A live map tile record at this position supplies the name directly; otherwise the name
        // is picked from the static tile's sprite type, ending with a localized empty-ground
        // label.
        var mapData = MapModel.Inst.GetMapTileData(MapUtils.UVToInt(_data.u, _data.v));
        if (mapData != null)
        {
            result = mapData.Name;
        }
        else
        {
            TileMapData45R data45r = MapModel.Inst.FindTileMapData(mapview, _data.u, _data.v);
            //主城
            if (data45r.spriteId == 238)
            {
                result = Lang.get("Map_StartPoint");
            }
            //固定资源点
            else if (TileMapData.IsConfigResPoint(data45r.spriteId))
            {
                var rc = TileMapData.GetResConfig(data45r.spriteId);
                result = rc.name;
            }
            //水体
            else if (TileMapData.IsWaterPoint(data45r.spriteId))
            {
                result = Lang.get("Map_shui");
            }
            //加入城池名字
            else if (TileMapData.IsMapTown(data45r.spriteId))
            {
                MapAreaTownConfig townConfig = MapModel.Inst.GetMapAreaTownForUV(data45r.u, data45r.v);
                // Town tiles append the diamond position name, computed from the clicked u and v,
                // to the town's configured name.
                result += townConfig.name + MapUtils.GetTownDiamondPosName(townConfig, _data.u, _data.v);
            }
            else
            {
                result = Lang.get("Map_kongdi");
            }
        }

        return result;
    }
}
