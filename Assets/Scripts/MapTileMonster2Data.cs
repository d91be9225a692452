/*
 * Activity monster tile. It reuses the base monster parsing, then reads a max count, a current
 * count and an activity sid. The attack action is blocked once the player's level reaches a
 * configured limit. Otherwise it opens formation selection, and the selection callback checks the
 * dummy map, cross-server cost, formation state and tile existence before calling the inherited
 * OnGongJi. Army-out cost is charged only in the server reply. The inspect action fetches activity
 * extra info and opens the boss window only for a non-empty reply.
 */
using System;
using YoukiaCore;

public class MapTileMonster2Data : MapTileMonsterData
{
    public long activeSid;
    public long maxNum;
    public long currNum;
    public override MapInfoType Type
    {
        get { return MapInfoType.monster2; }
    }

    public override void HandleServceData(ErlArray arr)
    {
        base.HandleServceData(arr);
        // Replaces the sprite id 100 that base.HandleServceData assigns.
        spriteId = 105;
        ErlArray arr2 = arr.Value[1] as ErlArray;
        // The third element of the second entry is a nested array of max, current and activity
        // sid, in that order.
        ErlArray inArr = arr2.Value[2] as ErlArray;
        maxNum = GameUtils.Str2Int(inArr.Value[0].getValueString());
        currNum = GameUtils.Str2Int(inArr.Value[1].getValueString());
        activeSid = GameUtils.Str2Int(inArr.Value[2].getValueString());
    }

    public override bool UseMapTileFunction(MapTileView mapView, PlayerMapFunc type, int u, int v, params object[] args)
    {
        var _key = MapUtils.UVToInt(u, v);
        switch (type)
        {
            case PlayerMapFunc.GongJi:
                // A limit of 0 turns the check off. Example: with a limit of 30, a level-30 player
                // is refused with a tip naming 30.
                if(PlayerModel.Inst.Lv >= Config.AttackLimitLv && Config.AttackLimitLv != 0)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("ActivitySouthMonster", Config.AttackLimitLv));
                    return false;
                }
                else if (!MapFuncMenuManage.Inst.CheckLocalArmyOutPvpEnough())
                {
                    return false;
                }

                string funcName = Lang.get("Map_Func_Name_5");
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SelectFormationWindow, true, new CallBack<int>((int formationIndex) =>
                {
					// On a dummy map the selection does nothing, and no request is sent.
					if (MapModel.Inst.DummyMap)
						return;
                    FormationData data = FormationManager.Instance.FormationDic[formationIndex];
                    if (!MapFuncMenuManage.Inst.CheckCrossServerArmyOutCost(MapModel.Inst.MyCityPosInt, _key, data.GetSoldierInFormation(false)))
                        return;
                    MapFuncMenuManage.Inst.ForamtionStateCheck(data, type, delegate ()
                    {
                        // The window may have stayed open for a while, so the tile is checked
                        // again before marching.
                        if (MapModel.Inst.GetMapTileData(GetPosInt, true) == null)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("SelectFormtion_Tip_1"));
                            return;
                        }

                        OnGongJi(formationIndex, GetPosInt.ToString(), delegate
                        {
                            MapFuncMenuManage.Inst.UseArmyOutCost(MapModel.Inst.MyCityPosInt, _key, data.GetSoldierInFormation(false));
                        });
                    });
                }), this, mapView, funcName, type);
                break;
            case PlayerMapFunc.ChaKan:
                // activeSid is narrowed to int for the request, and InfoUid identifies this
                // monster.
                GameNetBase.getNet<ActivityNet>().GetActivityEctraInfo((int)activeSid, 1, InfoUid, delegate(ErlArray _erlArr)
                {
                    if (_erlArr == null || _erlArr.Value.Length == 0)
                        return;
                    
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapMonsterBossInfoWindow, this, _erlArr);
                });
                break;
        }
        // Returns true for both handled actions and for any other type.
        return true;
    }
}
