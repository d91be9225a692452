/*
 * Floating info panel for a resource tile: name, level, resource icon, a list of collection bonus
 * lines and the overall collect rate. The panel stays hidden during cross-server battle and for
 * any tile that does not resolve to resource data. Bonus lines are built at once but handed to the
 * scroll list one frame later.
 */
using System.Collections.Generic;
using UnityEngine;
using YoukiaUnity.App;
using UnityEngine.UI;
using YoukiaBridge;
using YoukiaGame.Def;

public class MapResPointFloatingInfoPanel : MonoSwitch
{
    AorText _resPointName;
    AorText _resPointLevel;
    AorImage _resTypeIcon;
    AorText _resCollectRate;
    MyScrollList _scrollList;

    public override void OnAwake()
    {
        base.OnAwake();
        _resPointName = transform.Find("Txt_resPointName").GetComponent<AorText>();
        _resPointLevel = _resPointName.transform.Find("Txt_resPointLevel").GetComponent<AorText>();
        _resTypeIcon = transform.Find("resTypeIcon").GetComponent<AorImage>();
        _resCollectRate = transform.Find("Txt_resCollectRate").GetComponent<AorText>();
        _scrollList = transform.Find("ScrollList").GetComponent<MyScrollList>();
    }

    /// <summary>
    /// Shared green used for every numeric value on the panel.
    /// </summary>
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
        // With no live data for the tile, data is built from the tile's coordinates and sprite,
        // but only when the sprite is a configured resource point.
        if (dataRes == null && TileMapData.IsConfigResPoint(_dataTile.spriteId))
        {
            dataRes = MapTileData.CreateData(_dataTile.u, _dataTile.v, _dataTile.spriteId, true) as MapTileResourceData;
        }
        // The panel is shown only when the data exists and is of resource type. The check below
        // returns before any text is touched otherwise.
        gameObject.SetActive(dataRes != null && dataRes.Type == MapInfoType.resource);
        if (dataRes == null || dataRes.Type != MapInfoType.resource)
        {
            return;
        }

        _resPointName.text = dataRes.Name;
        _resPointLevel.text = string.Format("Lv.{0}", dataRes.Lv);
        // Config.output[0] holds the resource type (cast to ResType for the icon) and output[1]
        // the base output shown in the first line.
        _resTypeIcon.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2((ResType)(int)dataRes.Config.output[0]));
        var addAttr = dataRes.GetArmyCollectAddAttr();
        var infos = new List<string>();
        // The base-rate line is always the first entry, even when there are no bonuses.
        infos.Add(Lang.get("ResPointInfoPanel_baseRate", ColorTools.HandlerTextAddColor(_numColor, string.Format("+{0}", dataRes.Config.output[1]))));
        for (int i = 0; i < addAttr.Count; ++i)
        {
            // A bonus source can add a percent line, a constant line, or both, each only when
            // positive. Each line is keyed "ResPointInfoPanel_" plus the source. An AddPercent of
            // 0.5 shows as "+50%".
            if (addAttr[i].AddPercent > 0)
            {
                infos.Add(Lang.get("ResPointInfoPanel_" + addAttr[i].source, ColorTools.HandlerTextAddColor(_numColor, string.Format("+{0}%", addAttr[i].AddPercent * 100))));
            }
            if (addAttr[i].AddConstant > 0)
            {
                infos.Add(Lang.get("ResPointInfoPanel_" + addAttr[i].source, ColorTools.HandlerTextAddColor(_numColor, string.Format("+{0}", addAttr[i].AddConstant))));
            }
        }
        // Filling waits one frame, and is skipped if the panel was hidden in the meantime. The
        // closure keeps the infos list built above.
        GameUtils.DelayFrameExcute(1, () =>
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            _scrollList.StartUpdataDragInfo(infos.Count, (trans, index) =>
           {
               trans.GetComponent<AorText>().text = infos[index];
           });
        });
        // The collect rate uses the addition for type 0.
        _resCollectRate.text = Lang.get("ResPointInfoPanel_CollectRate", ColorTools.HandlerTextAddColor(_numColor, string.Format("+{0}", dataRes.GetLocalAmryCollectSpeedAdditionFortype(0))));
    }
}
