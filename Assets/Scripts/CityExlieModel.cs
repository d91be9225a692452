/*
 * Replays a saved notice that the player's city was taken, then lets the player move on the map to
 * strike back. OnCityExlie reads a '+'-separated record from PlayerPrefsManager and sets a busy
 * flag. For type 1 it plays a story and then opens the exile window; for type 2 it opens the
 * window at once. The busy flag is cleared only when the window calls back. MapRevenge moves the
 * view to a position and, for a role on the local map, waits for one map update of that block to
 * decide whether to offer a revenge item.
 */
using System;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.ResourceDepot;
using YoukiaCore.Equation;


public class CityExlieModel : ModelBase
{
    #region instance
    private static CityExlieModel instance = null;
    public static CityExlieModel Inst
    {
        get
        {
            if (instance == null)
            {
                instance = new CityExlieModel();
            }
            return instance;
        }
    }
    #endregion

    /// <summary>
    /// The values match the numeric type stored in the saved record: Role is 1 and Sociaty is 2,
    /// the two cases OnCityExlie branches on.
    /// </summary>
    public enum CityExlieType {
        Role = 1,
        Sociaty
    };

    /// <summary>
    /// 剧情ID
    /// </summary>
    const long StorySid = 920110;

    /// <summary>
    /// 是否正在播放
    /// </summary>
    bool IsInShowCityExlie = false;
    /// <summary>
    /// 设置播放
    /// </summary>
    public bool SetInShowCityExlie
    {
        // This setter is write-only: outside code uses it to set or clear the busy flag that makes
        // OnCityExlie return early.
        set
        {
            this.IsInShowCityExlie = value;
        }
    }


    /// <summary>
    /// 城池被占领通知
    /// </summary>
    public void OnCityExlie(CallBack callback)
    {
        // When nothing is stored or a notice is already showing, the method returns at once but
        // still runs the callback, so a caller waiting on this step continues either way.
        if (!PlayerPrefsManager.Instance.HasCityExlieInfo() || IsInShowCityExlie)
        {
            if (callback != null)
                callback();
            return;
        }


        string cityExlieInfo = PlayerPrefsManager.Instance.GetCityExlieInfo();
        // The record needs at least four fields in order: attacker position, attacker name,
        // attacker uid, then type. For example "pos+name+uid+1" gives type 1. A record with fewer
        // fields throws on indexing.
        string[] info = cityExlieInfo.Split(new Char[] { '+' });
        string atkPos = info[0];
        string atkname = info[1];
        string atkuid = info[2];
        int type = GameUtils.Str2Int(info[3]);

        // The flag is set before any UI work, so a second call during playback takes the
        // early-return path.
        IsInShowCityExlie = true;

        // When the map page is current, it is reopened and centred on the player's own city before
        // the notice appears.
        if (ShowWindowManager.Instance.CurrentStage == Def.eWindowType.MapViewPage)
        {
            ShowWindowManager.Instance.GotoUI(Def.eWindowType.MapViewPage);

            FunctionGuide.Instance.GuideMapView_Pos(MapModel.Inst.MyCityPosX, MapModel.Inst.MyCityPosY);
        }

        // This wraps the caller's callback so the busy flag clears only when the exile window
        // finishes. It is handed to the window, not run here.
        CallBack _callback = () =>
        {
            IsInShowCityExlie = false;
            if (callback != null)
                callback();
        };

        //玩家
        if (type == 1)
        {

            // Type 1 plays the story first. The stored record is cleared and the window opened
            // only after playback ends.
            GameStoryManager.s_instanc.PlayGameStoty(StorySid, () =>
            {
                PlayerPrefsManager.Instance.ClearCityExlieInfo();

                ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapExlieWindow, atkname, atkPos, atkuid, type, _callback);
            });
        }
        else if (type == 2)
        {
            // Type 2 skips the story and opens the window straight away.
            PlayerPrefsManager.Instance.ClearCityExlieInfo();
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapExlieWindow, atkname, atkPos, atkuid, type, _callback);
        }


    }


    /// <summary>
    /// 地图复仇
    /// </summary>
    public void MapRevenge(Vector2 _pos, string _name, string _uid, CityExlieModel.CityExlieType type, CallBack _callBack = null)
    {
        // This is the packed index of the target tile, used later to look up that tile's data.
        int _posInt = MapUtils.UVToInt(_pos);
        // The variable is declared null first so the lambda can refer to itself when it
        // unregisters.
        EventCallBack _CheckAtt = null;

        _CheckAtt = (object[] _infos) =>
        {
            // The third event argument is the logical position of the block just updated. Updates
            // for other blocks return early and leave the listener registered.
            Vector2 _nowLogic = (Vector2)_infos[2];

            if (_nowLogic != MapUtils.GetLogicPos((int)_pos.x, (int)_pos.y, 5))
                return;

            // The listener is removed on the first matching update, so the tile check runs only
            // once.
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.OnMapInfoUpdate, _CheckAtt);

            // 街区有该玩家
            MapTileData _data = MapModel.Inst.GetMapTileData(_posInt, true);

            // The offer appears only if the tile is empty, is not a role tile, or holds a
            // different uid, i.e. the attacker is no longer found there. If the attacker is still
            // on the tile, nothing is shown.
            if (_data == null || !(_data is MapTileRoleData) || (_data as MapTileRoleData).OtherplayerInfo.uid != _uid)
            {
                // On a cross-server map only a tip is shown and no item is offered.
                if (MapModel.Inst.currMapType == MapType.CrossServer)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Map_Revenge_Tip4"));
                }
                else
                {
                    // The prompt names the revenge item and shows how many the bag holds.
                    ItemConfig _itemConfig = BagManager.GetItemConfigByChildType(ItemChildType.revenge);

                    string _prompt = Lang.get("Map_Revenge_Tip1", _itemConfig.name, BagManager.Inst.GetItemDataCountBySid(_itemConfig.id));

                    PopViewManager.Instance.ShowConfirmView(Lang.get("Map_Revenge_Tip2", _name, _itemConfig.name), "", _prompt, (object[] _param) =>
                    {
                        // The count is checked again on confirm, because the bag can change while
                        // the dialog is open.
                        if (!BagManager.Inst.CheckItemCountEnough(_itemConfig.id, 1))
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Map_Revenge_Tip3"));
                            return;
                        }
                        // When the server replies, the view jumps to the returned position and one
                        // item is removed locally.
                        GameNetBase.getNet<MapNet>().MapRevenge(_uid, (object _callBackPos) =>
                        {
                            Vector2 _newPos = (Vector2)_callBackPos;
                            FunctionGuide.Instance.GuideMapView_Pos((int)_newPos.x, (int)_newPos.y);
                            BagManager.Inst.RemoveItemData(_itemConfig.id, 1);
                        });
                    });
                }
            }

        };

        // Only role targets on the local map get the tile check; every other case just moves the
        // view.
        if (type == CityExlieModel.CityExlieType.Role && MapModel.Inst.currMapType == MapType.Local)
        {
            // 角色类型，且为普通地图，则只寻找街区
            Main.Inst.GlobalEvent.AddEvent(eNameUI.OnMapInfoUpdate, _CheckAtt);
        }

        // _callBack goes to the view move, not to the tile check.
        FunctionGuide.Instance.GuideMapView_Pos((int)_pos.x, (int)_pos.y, _callBack);
    }
}
