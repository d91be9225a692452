/*
 * Monster map tile. It parses the monster uid from server data, derives its config sid from that
 * uid, and lazily loads the config behind Name, Lv and Icon. It offers inspect and attack. On the
 * local map, attacking a common monster requires that the previous level was killed; attacking an
 * elite requires holding its item cost. Both then open formation selection. OnGongJi sends the
 * march request, and on reply it closes the selection window, marks the formation as marching and
 * runs the caller's cost callback; MapTileMonster2Data reuses it.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

public class MapTileMonsterData : MapTileData
{
    /// <summary>
    /// Loaded from InfoSid on first access and kept afterwards, so InfoSid must be set before
    /// Config is first read.
    /// </summary>
    private MapMonsterConfig config;
    public MapMonsterConfig Config
    {
        get
        {
            if (config == null)
            {
                config = ConfigManager.Instance.GetConfigFromDic<MapMonsterConfig>(InfoSid);
            }
            return config;
        }
    }
    public long InfoUid;
    /// <summary>
    /// Cached on first access with the season path current at that time; a later season change does
    /// not rebuild it.
    /// </summary>
    private string icon;
    public override MapInfoType Type
    {
        get { return MapInfoType.monster; }
    }
    public override string Name
    {
        get
        {
            return Config.name;
        }
    }
    public override int Lv
    {
        get
        {
            return Config.Lv;
        }
    }

    public override string Icon
    {
        get
        {
            if (icon == null)
            {
                SeasonConfig seasonConfig = SeasonModel.Instance.GetCurSeasonConfig();
                icon = seasonConfig.mapIconPath + Config.icon;
            }
            return icon;
        }
    }

    public override void HandleServceData(ErlArray arr)
    {
        base.HandleServceData(arr);
        spriteId = 100;
        ErlArray arr2 = arr.Value[1] as ErlArray;
        InfoUid = GameUtils.Str2Long(arr2.Value[1].getValueString());
        // The config sid is derived from the uid rather than sent separately, then narrowed to
        // int.
        InfoSid = (int)GameUtils.GetMonsterSidForUid(InfoUid);
    }

    public override List<PlayerMapFunc> GetTileFuncList(int _u, int _v)
    {
        List<PlayerMapFunc> list = new List<PlayerMapFunc>();
        list.Add(PlayerMapFunc.ChaKan);
        list.Add(PlayerMapFunc.GongJi);
        return list;
    }

    public override string GetMapTileFuncIcon(PlayerMapFunc type)
    {
        // Unlisted action types keep the collect icon and log a warning.
        string icon = "MapView_Collect";
        switch (type)
        {
            case PlayerMapFunc.GongJi:
                icon = "MapView_Attack";
                break;
            case PlayerMapFunc.ChaKan:
                icon = "MapView_Check";
                break;
            default:
                Log.Warning("未定义操作Icon:" + type);
                break;
        }
        return icon;
    }

    public override bool UseMapTileFunction(MapTileView mapView, PlayerMapFunc type, int _u, int _v, params object[] args)
    {
        // The army-out key is built from the tile's own u and v members.
        var _key = MapUtils.UVToInt(u, v);
        switch (type)
        {
            case PlayerMapFunc.GongJi:
                if (Config.IsCommon && MapModel.Inst.currMapType == MapType.Local)
                {
                    // Example: a level-5 common monster needs a level-4 kill of the same type; the
                    // tip shows 4, the name and 5.
                    if (!MapModel.Inst.IsKilledMonsterLv(Config.type, Config.Lv - 1))
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Map_MonsterKill_Tip", Config.Lv - 1, Config.name, Config.Lv));
                        return false;
                    }
                    else if (!MapFuncMenuManage.Inst.CheckLocalArmyOutPvpEnough())
                    {
                        return false;
                    }
                }
                else if (Config.IsElite)
                {
                    // cost[0] is the item sid and cost[1] is its count.
                    ItemData _cost = ItemData.GetNewItemData(Config.cost[0], null, (int)Config.cost[1]);
                    if (!BagManager.Inst.CheckItemCountEoungh(_cost, !_cost.IsRes, Lang.get("Map_Army_Tip20")))
                    {
                        // When the cost is a resource, ResNotEought is also called with that
                        // resource type.
                        if (_cost.IsRes)
                        {
                            CommonModel.Inst.ResNotEought((ResType)_cost.sid, Lang.get("Map_Army_Tip3"));
                        }
                        return false;
                    }
                }
                string funcName = Lang.get("Map_Func_Name_5");
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SelectFormationWindow, true, new CallBack<int>((int formationIndex) =>
                {
					if (MapModel.Inst.DummyMap)
						return;
                    FormationData data = FormationManager.Instance.FormationDic[formationIndex];
                    if (!MapFuncMenuManage.Inst.CheckCrossServerArmyOutCost(MapModel.Inst.MyCityPosInt, _key, data.GetSoldierInFormation(false)))
                        return;
                    MapFuncMenuManage.Inst.ForamtionStateCheck(data, type, delegate ()
                    {
                        if (MapModel.Inst.GetMapTileData(GetPosInt, true) == null)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("SelectFormtion_Tip_1"));
                            return;
                        }
                        // Elite attacks ask for confirmation, and the item is removed only after
                        // the server accepts the march. Other attacks charge army-out cost
                        // instead.
                        if (Config.IsElite)
                        {
                            ItemData _cost = ItemData.GetNewItemData(Config.cost[0], null, (int)Config.cost[1]);
                            PopViewManager.Instance.ShowConfirmView(Lang.get("Map_Army_Tip19", Name, _cost.count, _cost.name), "", "", (obj) =>
                            {
                                OnGongJi(formationIndex, GetPosInt.ToString(), delegate
                                {
                                    BagManager.Inst.RemoveItemData(_cost, _cost.count);
                                });
                            });
                        }
                        else
                        {
                            OnGongJi(formationIndex, GetPosInt.ToString(), delegate
                            {
                                MapFuncMenuManage.Inst.UseArmyOutCost(MapModel.Inst.MyCityPosInt, _key, data.GetSoldierInFormation(false));
                            });
                        }
                    });
                }), this, mapView, funcName, type);
                break;
            case PlayerMapFunc.ChaKan:
                // Opens the info window with this tile.
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapMonsterInfoWindow, this);
                break;
        }
        return true;
    }

    protected void OnGongJi(int formationIndex, string pos, CallBack _callback)
    {
        GameNetBase.getNet<MapNet>().ArmyToMonsterRes(formationIndex, pos, delegate (object msg)
        {
            // Order on reply: close the selection window, set the formation to March, then run the
            // optional cost callback.
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
            FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
            if (_callback != null) _callback();
        });
    }
}
