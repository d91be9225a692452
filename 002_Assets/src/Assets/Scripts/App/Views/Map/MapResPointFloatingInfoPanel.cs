using System.Collections.Generic;
using UnityEngine;
using LorbebexUnity.App;
using UnityEngine.UI;
using LorbebexBridge;
using LorbebexGame.Def;

public class MapResPointFloatingInfoPanel : MonoSwitch
{
    PrisatroText _resPointName;
    PrisatroText _resPointLevel;
    PrisatroImage _resTypeIcon;
    PrisatroText _resCollectRate;
    MyScrollList _scrollList;

    public override void OnAwake()
    {
        base.OnAwake();
        _resPointName = transform.Find("Txt_resPointName").GetComponent<PrisatroText>();
        _resPointLevel = _resPointName.transform.Find("Txt_resPointLevel").GetComponent<PrisatroText>();
        _resTypeIcon = transform.Find("resTypeIcon").GetComponent<PrisatroImage>();
        _resCollectRate = transform.Find("Txt_resCollectRate").GetComponent<PrisatroText>();
        _scrollList = transform.Find("ScrollList").GetComponent<MyScrollList>();
    }

    static Color32 _numColor = new Color32(144, 213, 100, 255);

    public void SetPanel(TileMapData45R _dataTile)
    {
        if (CrossBattleModel.Inst.IsInServer)
        {
            gameObject.SetActive(false);
            return;
        }
        MapTileResourceData dataRes = null;
        dataRes = MapModel.Inst.GetMapTileData(_dataTile.GetPosInt, true) as MapTileResourceData;
        if (dataRes == null && TileMapData.IsConfigResPoint(_dataTile.spriteId))
        {
            dataRes = MapTileData.CreateData(_dataTile.u, _dataTile.v, _dataTile.spriteId, true) as MapTileResourceData;
        }
        gameObject.SetActive(dataRes != null && dataRes.Type == MapInfoType.resource);
        if (dataRes == null || dataRes.Type != MapInfoType.resource)
        {
            return;
        }

        _resPointName.text = dataRes.Name;
        _resPointLevel.text = string.Format("Lv.{0}", dataRes.Lv);
        _resTypeIcon.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2((ResType)(int)dataRes.Config.output[0]));
        var addAttr = dataRes.GetArmyCollectAddAttr();
        var infos = new List<string>();
        infos.Add(Lang.get("ResPointInfoPanel_baseRate", ColorTools.HandlerTextAddColor(_numColor, string.Format("+{0}", dataRes.Config.output[1]))));
        for (int i = 0; i < addAttr.Count; ++i)
        {
            if (addAttr[i].AddPercent > 0)
            {
                infos.Add(Lang.get("ResPointInfoPanel_" + addAttr[i].source, ColorTools.HandlerTextAddColor(_numColor, string.Format("+{0}%", addAttr[i].AddPercent * 100))));
            }
            if (addAttr[i].AddConstant > 0)
            {
                infos.Add(Lang.get("ResPointInfoPanel_" + addAttr[i].source, ColorTools.HandlerTextAddColor(_numColor, string.Format("+{0}", addAttr[i].AddConstant))));
            }
        }
        GameUtils.DelayFrameExcute(1, () =>
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            _scrollList.StartUpdataDragInfo(infos.Count, (trans, index) =>
           {
               trans.GetComponent<PrisatroText>().text = infos[index];
           });
        });
        _resCollectRate.text = Lang.get("ResPointInfoPanel_CollectRate", ColorTools.HandlerTextAddColor(_numColor, string.Format("+{0}", dataRes.GetLocalAmryCollectSpeedAdditionFortype(0))));
    }
}
