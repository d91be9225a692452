/*
 * Holds the map-tile data for a player's city. It parses the owner's details out of the server
 * array, picks the tile sprite from the city level, and keeps the protection timer in the shared
 * message queue in step. It lists the actions a tap on the tile may offer and their icons, and
 * runs the chosen action. Actions that send troops or spend resources open a window or popup and
 * finish only in nested callbacks. In those callbacks the cost is checked before the network
 * request and deducted only when the server replies.
 */
using UnityEngine;
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.Stage;
using static Def;

public class MapTileRoleData : MapTileData
{
    /// <summary>
    /// Set only at the end of HandleServceData; Name, Lv and the action code read it without a null
    /// check, so server data must be parsed before they are used.
    /// </summary>
    public OtherPlayerInfoData OtherplayerInfo;
    /// <summary>
    /// Backing cache for CurrMapCityConfig, replaced whenever its id no longer matches Lv.
    /// </summary>
    private MapPlayerCityConfig currMapCityConfig;

    public override MapInfoType Type
    {
        get
        {
            return MapInfoType.role_show;
        }
    }

    public override string Name
    {
        get
        {
            return OtherplayerInfo.Nickname;
        }
    }

    public override int Lv
    {
        get
        {
            return OtherplayerInfo.cityLv;
        }
    }

    public override string Icon
    {
        get
        {
            // The city level is first mapped to a sprite id, and the icon is looked up by that id
            // rather than by the level.
            int id = TileMapData.GetIdForCityLv(Lv);
            return TileMapData.GetPalyerCityIcon(id);
        }
    }

    /// <summary>
    /// Fields are read in a fixed order from arr.Value[1], starting at index 1, so every idx++ must
    /// match the server layout; moving or removing one read shifts all later fields.
    /// </summary>
    public override void HandleServceData(ErlArray arr)
    {
        base.HandleServceData(arr);
        ErlArray data = arr.Value[1] as ErlArray;
        int idx = 1;
        OtherPlayerInfoData playerInfo = new OtherPlayerInfoData();
        playerInfo.uid = data.Value[idx++].getValueString();
        playerInfo.Nickname = data.Value[idx++].getValueString();
        playerInfo.cityLv = GameUtils.Str2Int(data.Value[idx++].getValueString());
        playerInfo.armyGroupUid = data.Value[idx++].getValueString();
        playerInfo.armyGroupflag = GameUtils.Str2Int(data.Value[idx++].getValueString());

        // Nested array: element 0 is the protection flag and element 1 the protection end time in
        // seconds.
        ErlArray timesinfo = (data.Value[idx++] as ErlArray);
        // Sprite comes from the city level here and may still be overridden below by the city skin
        // check.
        spriteId = TileMapData.GetIdForCityLv(playerInfo.cityLv);

        int isProtect = GameUtils.Str2Int(timesinfo.Value[0].getValueString());
        long uId = GameUtils.Str2Long(playerInfo.uid);
        if (isProtect == 1)
        {
            int times = GameUtils.Str2Int(timesinfo.Value[1].getValueString());
            int currTime = TimeKit.GetSecondTime();
            // Remaining protection in seconds, e.g. end time 1000 and current time 900 give 100;
            // an end time already passed adds nothing to the queue.
            int remain = times - currTime;
            if (remain > 0)
            {
                MSGQueueItemData queueItem = new MSGQueueItemData(MSGQueueType.Protect, uId, currTime, remain);
                queueItem.Arg = GetPosInt;
                // Updates the existing protection entry for this player and adds a new one only
                // when the update reports no entry to change, so there are no duplicates.
                if (!MSGQuequeManager.Inst.UpdateMSGQueueData(MSGQueueType.Protect, uId, queueItem))
                {
                    MSGQuequeManager.Inst.AddToMSGQueue(queueItem);
                }
            }
        }
        else if (isProtect == 0)
        {
            MSGQuequeManager.Inst.RemoveFromMSGQueue(uId, MSGQueueType.Protect);
        }

        // Reading resumes after the protection array, so these indices depend on it having been
        // consumed first.
        playerInfo.Country = (PlayerCountry)GameUtils.Str2Int(data.Value[idx++].getValueString());
        playerInfo.armyGroupName = data.Value[idx++].getValueString();
        playerInfo.chamberlainId = GameUtils.Str2Long(data.Value[idx++].getValueString());
        playerInfo.mpaCitySkinId = GameUtils.Str2Long(data.Value[idx++].getValueString());
        if(playerInfo.MpaCitySkinConfig != null && playerInfo.MpaCitySkinConfig.unclock[0] != 0)
        {
            spriteId = 244;
        }
        // Assigned last, so if parsing throws partway the previous player info stays in place.
        OtherplayerInfo = playerInfo;
    }

    /// <summary>
    /// Own city on the local map offers GengGaiWaiGuan (unless DummyMap) and JingRuZhuCheng; on any
    /// other map type it offers only ChengQiang. A friend's city offers ChaKan, ZhuFangZhaoHui when
    /// one of our garrisons is already on this tile, and XieFang. Every other city offers ChaKan,
    /// ZhengCha and ChuZheng.
    /// </summary>
    public override System.Collections.Generic.List<PlayerMapFunc> GetTileFuncList(int _u, int _v)
    {
        List<PlayerMapFunc> result = new List<PlayerMapFunc>();
        if (OtherplayerInfo.IsMe)
        {
            if (MapModel.Inst.currMapType == MapType.Local)
            {
                if (!MapModel.Inst.DummyMap)
                {
                    result.Add(PlayerMapFunc.GengGaiWaiGuan);
                }
                result.Add(PlayerMapFunc.JingRuZhuCheng);
            }
            else
            {
                result.Add(PlayerMapFunc.ChengQiang);
            }
            return result;
        }
        if (OtherplayerInfo.IsFriend)
        {
            result.Add(PlayerMapFunc.ChaKan);
            if (MapFuncMenuManage.Inst.IsAarrisonDispatched(GetPosInt.ToString(), FormationState.HelpDefense))
            {
                result.Add(PlayerMapFunc.ZhuFangZhaoHui);
            }
            result.Add(PlayerMapFunc.XieFang);
        }
        else
        {
            result.Add(PlayerMapFunc.ChaKan);
            result.Add(PlayerMapFunc.ZhengCha);
            result.Add(PlayerMapFunc.ChuZheng);
        }
        return result;
    }

    public override string GetMapTileFuncIcon(PlayerMapFunc type)
    {
        // Unknown actions log a warning and fall back to this default icon.
        string iconName = "MapView_Collect";
        switch (type)
        {
            case PlayerMapFunc.GengGaiWaiGuan:
                iconName = "ChangCitySkin";
                break;
            case PlayerMapFunc.JingRuZhuCheng:
                iconName = "MapView_Enter";
                break;
            case PlayerMapFunc.ChengQiang:
                // Returns directly rather than breaking, with the same outcome as the other cases.
                return "Map_Def";
            case PlayerMapFunc.ChaKan:
                iconName = "MapView_Check";
                break;
            case PlayerMapFunc.ZhuFangZhaoHui:
                iconName = "MapView_Retreat";
                break;
            case PlayerMapFunc.XieFang:
                iconName = "MapView_UnGarrison";
                break;
            case PlayerMapFunc.ZhengCha:
                iconName = "MapView_SpyOn";
                break;
            case PlayerMapFunc.ChuZheng:
                iconName = "MapView_Attack";
                break;
            default:
                Log.Warning("未定义操作Icon:" + type.ToString());
                break;
        }
        return iconName;
    }

    /// <summary>
    /// Returns false only when a check fails right away; cases that open a window or popup return
    /// true before the action itself has run, since the real work happens in callbacks.
    /// </summary>
    public override bool UseMapTileFunction(MapTileView mapView, PlayerMapFunc type, int _u, int _v, params object[] args)
    {
        // Tile key from this tile's own u and v, captured by the dispatch callbacks for the
        // cross-server cost check and deduction.
        int _key = MapUtils.UVToInt(u, v);
        CallBack<int> chooseFormationCallBack = null;
        switch (type)
        {
            case PlayerMapFunc.GengGaiWaiGuan:
                ResSkinModel.Inst.OpenView(ResSkinType.MapCity);
                break;
            case PlayerMapFunc.JingRuZhuCheng:
                Main.Inst.GetManager<StageManager>().CurrentStage.ShowMapLoading(
                    new CallBack(() =>
                    {
                        ShowWindowManager.Instance.OpenUI("TS_MainPage", true, (CallBack)null);
                    })
                );
                break;
            case PlayerMapFunc.ChaKan:
                CommonModel.Inst.SendFindUserDataAndShowView(GameUtils.Str2Long(OtherplayerInfo.uid));
                break;
            case PlayerMapFunc.ZhuFangZhaoHui:
                List<MapArmyData> armys = new List<MapArmyData>();
                // Our own armies defending this tile; their ids go to the recall view, which calls
                // back into MapModel to recall the chosen one.
                armys = MapFuncMenuManage.Inst.GetMineArmyData(GetPosInt.ToString(), FormationState.HelpDefense);
                if (armys.Count <= 0)
                {
                    Log.Warning("没有找到驻防部队");
                    break;
                }
                List<int> armyList = new List<int>();
                for (int i = 0; i < armys.Count; i++)
                {
                    armyList.Add(armys[i].armySid);
                }
                FormationRecallModel.Instance.ShowRecallView(armyList, new CallBack<int>(MapModel.Inst.RecallFormation_HelpDefence),
                                                            MapModel.Inst.GetHelpDefence_Desc1, MapModel.Inst.GetHelpDefence_Desc2);
                break;
            case PlayerMapFunc.XieFang:
                // A non-friend shows a tip and breaks, so this path still returns true.
                if (!OtherplayerInfo.IsFriend)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Map_Army_Tip8"));
                    break;
                }

                if (!MapFuncMenuManage.Inst.CheckLocalArmyOutPvpEnough())
                {
                    return false;
                }

                // Runs after a formation is picked: state check, then cross-server cost check,
                // then the dispatch request. The cost is deducted and the formation marked as
                // marching only when the server replies.
                chooseFormationCallBack = new CallBack<int>((formationIndex) =>
                {
                    FormationData data = FormationManager.Instance.FormationDic[formationIndex];
                    MapFuncMenuManage.Inst.ForamtionStateCheck(data, type, () =>
                    {
                        if (!MapFuncMenuManage.Inst.CheckCrossServerArmyOutCost(MapModel.Inst.MyCityPosInt, _key, data.GetSoldierInFormation()))
                        {
                            return;
                        }
                        GameNetBase.getNet<MapNet>().AarrisonDispatch(GetPosInt.ToString(), formationIndex, (object msg) =>
                        {
                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
                            MapFuncMenuManage.Inst.UseArmyOutCost(MapModel.Inst.MyCityPosInt, _key, data.GetSoldierInFormation());
                            FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
                        });
                    });
                });

                // Opens the formation picker with the callback above; nothing is sent until a
                // formation is chosen.
                ShowWindowManager.Instance.OpenUI(eWindowType.SelectFormationWindow, true, chooseFormationCallBack, this, mapView, MapFuncMenuManage.Inst.GetFuncNameWithType(type));
                break;
            case PlayerMapFunc.ZhengCha:
                if (OtherplayerInfo.IsProtect)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Map_Func_Tip1"));
                    return false;
                }
                else
                {
                    string content = Lang.get("Map_Func_Tip2", new object[] { ColorTools.HandlerTextAddColor(ColorTools.Qulity_red, Name) });
                    string cost;
                    if (CrossBattleModel.Inst.IsInServer)
                    {
                        // Cross-battle servers use their own spy cost setting.
                        cost = GameUtils.GetGlobalDef(GlobalDef.CB_SpyOnCost);
                    }
                    else
                    {
                        cost = GameUtils.GetGlobalDef(GlobalDef.SpyOnCost);
                    }
                    // Cost setting has the form "type+amount", e.g. "3+500" gives resource type 3
                    // and amount 500; a string with no '+' would fail on tmp[1].
                    string[] tmp = cost.Split('+');
                    ResType resType = (ResType)GameUtils.Str2Int(tmp[0]);
                    int cost1 = GameUtils.Str2Int(tmp[1]);
                    // Coins are checked only when the player confirms, and spent only after the
                    // server reply, which also plays the spy effect on this tile and raises the
                    // spy success event.
                    PopViewManager.Instance.ShowPopView(content, MapFuncMenuManage.Inst.GetFuncNameWithType(type), null, Lang.get("Common_Sure"), (object[] obj) =>
                    {
                        if (!PlayerModel.Inst.CheckCoinEnough(resType, cost1))
                        {
                            return;
                        }
                        GameNetBase.getNet<MapNet>().SpyCity(OtherplayerInfo.uid, "-1", (object msg) =>
                        {
                            PlayerModel.Inst.UseCoinResource(resType, cost1);
                            PopViewManager.Instance.ShowFloatView(Lang.get("Map_Func_Tip4"));
                            MapEffectManage.Inst.ShowSpyEffect(u, v);

                            Main.Inst.GlobalEvent.DispatchEvent(eName.SpySuccess);
                        });
                    }, null, resType, cost1);
                }
                break;
            case PlayerMapFunc.ChuZheng:
                // Sending troops against one's own city position is refused before any window
                // opens.
                if (GetPosInt == MapModel.Inst.MyCityPosInt)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Map_Army_Tip11"));
                    return false;
                }
                if (OtherplayerInfo.IsProtect)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Map_Army_Tip2"));
                    return false;
                }

                if (!MapFuncMenuManage.Inst.CheckLocalArmyOutPvpEnough())
                {
                    return false;
                }

                // Checks are repeated inside the callback because the tile may be gone or newly
                // protected by the time a formation has been picked.
                chooseFormationCallBack = new CallBack<int>((formationIndex) =>
                {
                    FormationData data = FormationManager.Instance.FormationDic[formationIndex];
                    MapFuncMenuManage.Inst.ForamtionStateCheck(data, type, () =>
                    {
                        if (MapModel.Inst.GetMapTileData(GetPosInt, true) == null)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("SelectFormtion_Tip_1"));
                            return;
                        }
                        if (OtherplayerInfo.IsProtect)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Map_Army_Tip2"));
                            return;
                        }

                        // Builds a list of the localized names of overflowing warehouse resources
                        // joined with "、", e.g. forage and iron overflowing give "Forage、Iron"; an
                        // empty result skips the confirmation.
                        string res = "";
                        if (WarehouseModel.Inst.IsNeedOverflowCheck(ResType.Res_Forage) && WarehouseModel.Inst.IsOverflow(ResType.Res_Forage))
                        {
                            res = Lang.get(ResType.Res_Forage.ToString());
                        }
                        if (WarehouseModel.Inst.IsNeedOverflowCheck(ResType.Res_Mineral) && WarehouseModel.Inst.IsOverflow(ResType.Res_Mineral))
                        {
                            if (!string.IsNullOrEmpty(res))
                            {
                                res += "、";
                            }
                            res += Lang.get(ResType.Res_Mineral.ToString());
                        }
                        if (WarehouseModel.Inst.IsNeedOverflowCheck(ResType.Res_Iron) && WarehouseModel.Inst.IsOverflow(ResType.Res_Iron))
                        {
                            if (!string.IsNullOrEmpty(res))
                            {
                                res += "、";
                            }
                            res += Lang.get(ResType.Res_Iron.ToString());
                        }
                        if (WarehouseModel.Inst.IsNeedOverflowCheck(ResType.Res_Wood) && WarehouseModel.Inst.IsOverflow(ResType.Res_Wood))
                        {
                            if (!string.IsNullOrEmpty(res))
                            {
                                res += "、";
                            }
                            res += Lang.get(ResType.Res_Wood.ToString());
                        }
                        if (!string.IsNullOrEmpty(res))
                        {
                            // With overflow the player must confirm first; both branches then run
                            // the same own-protection check before sending the army and hiding the
                            // menu.
                            PopViewManager.Instance.ShowConfirmView(Lang.get("Map_Army_Tip24", new object[] { res })
                                , string.Empty, string.Empty, Lang.get("Map_Army_Tip25")
                                , Lang.get("Common_Cancel"), (object[] infos) =>
                                {
                                    MapFuncMenuManage.Inst.CheckMineProtect(new System.Func<bool>(PlayerModel.Inst.CheckIsProtectedState), () =>
                                    {
                                        OnChuZhengNet(formationIndex, GetPosInt.ToString());

                                        MapFuncMenuManage.Inst.HideFuncMenu();
                                    });
                                }, null);
                        }
                        else
                        {
                            MapFuncMenuManage.Inst.CheckMineProtect(new System.Func<bool>(PlayerModel.Inst.CheckIsProtectedState), () =>
                            {
                                OnChuZhengNet(formationIndex, GetPosInt.ToString());

                                MapFuncMenuManage.Inst.HideFuncMenu();
                            });
                        }
                    });
                });

                ShowWindowManager.Instance.OpenUI(eWindowType.SelectFormationWindow, true, chooseFormationCallBack, this, mapView, MapFuncMenuManage.Inst.GetFuncNameWithType(type));
                break;
            case PlayerMapFunc.ChengQiang:
                CityDefenceModel.Instance.OpenPanel(CityDefenceTag.CityDefenceUpgrade);
                break;
        }
        return true;
    }

    /// <summary>
    /// Final send step for ChuZheng: the position string is parsed back to an int for the cost
    /// check and for the deduction made on reply.
    /// </summary>
    void OnChuZhengNet(int formationIndex, string pos)
    {
        FormationData data = FormationManager.Instance.FormationDic[formationIndex];
        if (!MapFuncMenuManage.Inst.CheckCrossServerArmyOutCost(MapModel.Inst.MyCityPosInt, GameUtils.Str2Int(pos), data.GetSoldierInFormation()))
        {
            return;
        }
        GameNetBase.getNet<MapNet>().ArmyToPlayer(formationIndex, pos, (object msg) =>
        {
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
            // On success the player's own protected state is ended, the cost deducted and the
            // formation set to marching.
            PlayerModel.Inst.QuiteProtectedState();
            MapFuncMenuManage.Inst.UseArmyOutCost(MapModel.Inst.MyCityPosInt, GameUtils.Str2Int(pos), data.GetSoldierInFormation());
            FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
        });
    }

    /// <summary>
    /// Only the five city tile types listed below have a night light sprite; any other sprite id
    /// yields an empty string.
    /// </summary>
    public override string GetNightLightSpriteName()
    {
        string nightLightSpriteName = "";
        switch((TileDataType)spriteId)
        {
            case TileDataType.city_1x1_1:
                nightLightSpriteName = "playerCity_1x1_1_Light";
                break;
            case TileDataType.city_2x2_1:
                nightLightSpriteName = "playerCity_2x2_1_Light";
                break;
            case TileDataType.city_2x2_2:
                nightLightSpriteName = "playerCity_2x2_2_Light";
                break;
            case TileDataType.city_2x2_3:
                nightLightSpriteName = "playerCity_2x2_3_Light";
                break;
            case TileDataType.city_2x2_4:
                nightLightSpriteName = "playerCity_2x2_4_Light";
                break;
            default:
                break;
        }
        return nightLightSpriteName;
    }

    public override bool IsMySociatyData
    {
        get
        {
            // Without a guild of our own the tile can never be ours, so the uid comparison is
            // skipped.
            if (!SociatySystemModel.Inst.HasSociaty()) return false;
            return OtherplayerInfo.armyGroupUid == SociatySystemModel.Inst.GetMySociatyUid();
        }
    }

    public MapPlayerCityConfig CurrMapCityConfig
    {
        get
        {
            // Reloaded when the cached config's id differs from the current level, so a level
            // change from new server data picks up the right config; this relies on the config id
            // being equal to the city level.
            if (currMapCityConfig == null || currMapCityConfig.id != Lv)
            {
                currMapCityConfig = GetMapCityConfig(Lv);
            }
            return currMapCityConfig;
        }
    }

    /// <summary>
    /// Config table is keyed by city level; the cross-server subclass uses this to read capacities
    /// for arbitrary levels.
    /// </summary>
    public MapPlayerCityConfig GetMapCityConfig(int _lv)
    {
        return ConfigManager.Instance.GetConfigFromDic<MapPlayerCityConfig>(_lv);
    }
}
