/*
 * Shows a window listing formations: the player's own FormationData entries and other players'
 * OtherFormationData entries, which share one list as plain objects. For the selected entry it
 * shows stats, strategy icons, a seven-slot lineup and action buttons. OnAwake caches the fixed
 * stat widgets. Initialization loads four prefabs in a nested chain, and only inside the last
 * callback reads StartArgs, hooks the close button and two global events, and calls RefreshData.
 * RefreshData picks a selection and rebuilds the left list, which calls RefreshView to redraw the
 * right side and buttons. OnDestroy removes the two event listeners.
 */
using System;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.inflater;
using UnityEngine;
using YoukiaUnity.GUI;
using UnityEngine.UI;
using System.Collections.Generic;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;

/// <summary>
/// 出征队伍信息
/// </summary>
public class MapFormationInfoWindow : GuiTreeController
{
    private AorButton _closeBtn;

    private AorText _powerValue;

    private AorText _soldierCount;

    private AorText _weaponCount;

    private AorText _baggageCount;

    private Slider _buildingSlider;

    /// <summary>
    /// 左边队伍状态信息
    /// </summary>
    private GameObject _formationStateInfoItem;

    private GameObject _opBtnItem;

    /// <summary>
    /// 左边队伍状态信息
    /// </summary>
    private Transform _formationStateInfoRoot;

    /// <summary>
    /// 阵型
    /// </summary>
    private Transform _formationInfoRoot;

    /// <summary>
    /// 策略
    /// </summary>
    private Transform _strategyInfoRoot;

    /// <summary>
    /// 按钮
    /// </summary>
    private Transform _opRoot;

    /// <summary>
    /// 信息
    /// </summary>
    private Transform _infoRoot;

    /// <summary>
    /// The selected entry, held as object because it is either a FormationData or an
    /// OtherFormationData; every Refresh method branches on its runtime type. It is compared by
    /// reference against mCanUseFormationData and used as the key into _opList, so it must be the
    /// same instance as a list entry.
    /// </summary>
    private object mFormationData;

    /// <summary>
    /// Comes from StartArgs[0]; an entry of any other type gets a list row but leaves the
    /// right-hand panels unchanged.
    /// </summary>
    private List<object> mCanUseFormationData;

    /// <summary>
    /// Comes from StartArgs[3] and is keyed by the same object instances as mCanUseFormationData;
    /// each value holds the action buttons for that formation.
    /// </summary>
    private Dictionary<object, List<MapFormationInfoWindow_Op>> _opList;

    /// <summary>
    /// StartArgs[1] and StartArgs[2]; RefreshInfo shows their difference on the building slider.
    /// </summary>
    private int _maxBuildingValue;

    private int _costBuildingValue;

    /// <summary>
    /// 打开队列的唯一标志Id
    /// </summary>
    private long openArmyTipId;


    /// <summary>
    /// Each path must exist under the window prefab, since the result of Find is used directly.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();
    
        _closeBtn = this.transform.Find("CloseBtn").GetComponent<AorButton>();

        // Kept as a field because RefreshData hides this whole block when there are no formations.
        _infoRoot = this.transform.Find("Info");
        _powerValue = _infoRoot.Find("PowerValue").GetComponent<AorText>();
        _soldierCount = _infoRoot.Find("SoldierCount").GetComponent<AorText>();
        _weaponCount = _infoRoot.Find("WeaponCount").GetComponent<AorText>();
        _baggageCount = _infoRoot.Find("BaggageCount").GetComponent<AorText>();
        _buildingSlider = _infoRoot.Find("Building/Progress").GetComponent<Slider>();

    }

    /// <summary>
    /// Each prefab is requested only after the previous one has arrived, so by the innermost
    /// callback all four roots are set and RefreshData can use them. The window can be destroyed
    /// while a load is pending, so every callback checks for that first.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();

        //左侧
        AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/MapView/MapFormationInfoWindow_LeftPanel", (go) =>
        {
            // Unity's overloaded equality makes this true once the window has been destroyed; the
            // loaded instance is then destroyed instead of being attached to a dead parent.
            if (this == null)
            {
                GameObject.Destroy(go.gameObject);
                return;
            }

            // Passing false keeps the prefab's local layout instead of keeping its world position.
            go.transform.SetParent(this.transform, false);

            _formationStateInfoRoot = go.transform.Find("Content");
            // A template row that RefreshFormationsContent clones once for each formation.
            _formationStateInfoItem = go.transform.Find("FormationItemPref").gameObject;
            //阵型
            AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/MapView/MapFormationInfoWindow_Formation", (go1) =>
            {
                if (this == null)
                {
                    GameObject.Destroy(go1.gameObject);
                    return;
                }

                go1.transform.SetParent(this.transform, false);
                _formationInfoRoot = go1.transform;
                //策略
                AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/MapView/MapFormationInfoWindow_StrategyPanel", (go2) =>
                {
                    if (this == null)
                    {
                        GameObject.Destroy(go2.gameObject);
                        return;
                    }

                    go2.transform.SetParent(this.transform, false);
                    _strategyInfoRoot = go2.transform;

                    //右边按钮
                    AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/MapView/MapFormationInfoWindow_Op", (go3) =>
                    {
                        if (this == null)
                        {
                            GameObject.Destroy(go3.gameObject);
                            return;
                        }

                        // The op prefab holds both the button panel and btnItem, a template that
                        // RefreshButtonS clones once for each action.
                        go3.transform.SetParent(this.transform, false);
                        _opRoot = go3.transform.Find("Panel");
                        _opBtnItem = go3.transform.Find("btnItem").gameObject;


                        // StartArgs is read only here, once every panel exists. Index 0 must be a
                        // List<object>, indexes 1 and 2 boxed ints (unboxing anything else
                        // throws), and index 3 the op dictionary; the "as" casts give null for a
                        // wrong type.
                        AorWindowBase _Window = GetComponent<AorWindowBase>();
                        mCanUseFormationData = _Window.StartArgs[0] as List<object>;

                        _maxBuildingValue = (int)_Window.StartArgs[1];
                        _costBuildingValue = (int)_Window.StartArgs[2];

                        _opList = _Window.StartArgs[3] as Dictionary<object, List<MapFormationInfoWindow_Op>>;

                        // Handlers are attached only after loading, so queue events that fire
                        // before that are not seen and cannot reach unset panel roots.
                        _closeBtn.onClick.AddListener(OnCloseWindow);

                        //监听队列更改
                        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueChange, RefreshDataEvent);
                        //监听更新列表调用CloseMapCommTipWindow事件
                        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueDel, CloseArmyTipWindow);

                        // First fill of the window; it selects the first formation and builds the
                        // list.
                        RefreshData();
                    });
                });
            });

        });
    }

    /// <summary>
    /// 刷新队伍信息
    /// </summary>
    private void RefreshDataEvent(params object[] _Args)
    {
        // Index 2 of the event arguments must be a MapArmyData; if it is not, the event is
        // ignored.
        MapArmyData pMapArmyData = _Args[2] as MapArmyData;

        if (pMapArmyData != null)
        {
            // A refresh happens only if the changed army is one of the listed formations. Other
            // players' teams match on TeamId and RoleUid; the player's own teams match on id and
            // the local player's Uid. The loop stops at the first match, so one event triggers at
            // most one RefreshData.
            for (int i = 0; i < mCanUseFormationData.Count; i++)
            {
                if (mCanUseFormationData[i] is OtherFormationData)
                {
                    OtherFormationData pOtherFormationData = mCanUseFormationData[i] as OtherFormationData;

                    if (pOtherFormationData.TeamId == pMapArmyData.armySid && pOtherFormationData.RoleUid == pMapArmyData.userUid)
                    {
                        RefreshData();
                        break;
                    }
                }

                if (mCanUseFormationData[i] is FormationData)
                {
                    FormationData pFormationData = mCanUseFormationData[i] as FormationData;

                    if (pFormationData.id == pMapArmyData.armySid && PlayerModel.Inst.Uid == pMapArmyData.userUid)
                    {
                        RefreshData();
                        break;
                    }
                }
            }
        }
    }

    //关闭队列Tip
    private void CloseArmyTipWindow(params object[] _Args)
    {
        // Index 0 is the queue type and index 1 must be a boxed long, since unboxing to long
        // throws for any other boxed type.
        MSGQueueType actionEnum = (MSGQueueType)_Args[0];

        if (actionEnum != MSGQueueType.Formation)
        {
            return;
        }

        long openId = (long)_Args[1];

        // Only the tip whose id was stored in openArmyTipId is closed; setting it to -1 afterwards
        // means a repeated event for the same id does nothing.
        if (openArmyTipId != openId)
        {
            return;
        }

        MapFuncMenuManage.Inst.CloseMapCommTipWindow();
        openArmyTipId = -1;
    }

    /// <summary>
    /// When the list is non-empty, this always selects the first entry, replacing any earlier pick.
    /// For example, with [A, B] and B selected, a matching queue event leaves A selected. When the
    /// list is empty, the stat, lineup and strategy panels are hidden.
    /// </summary>
    private void RefreshData()
    {
        if (mCanUseFormationData != null && mCanUseFormationData.Count > 0)
        {
            mFormationData = mCanUseFormationData[0];
        }
        else
        {
            _formationInfoRoot.gameObject.SetActive(false);
            _strategyInfoRoot.gameObject.SetActive(false);
            _infoRoot.gameObject.SetActive(false);
        }

        // Clears the selection if it is no longer in the list; for an empty list this sets it to
        // null, so RefreshView draws nothing.
        this.ResetSelectedFormationData();
        this.RefreshFormationsContent();
    }

    /// <summary>
    /// 刷新界面
    /// </summary>
    private void RefreshView()
    {
        // With nothing selected the right side keeps whatever it last showed.
        if (mFormationData == null)
        {
            return;
        }

        // Stats, strategies and lineup are drawn first, then the action buttons for the same
        // selection.
        this.RefreshRightPanel();
        this.RefreshButtonS();
    }

    /// <summary>
    /// 刷新右边
    /// </summary>
    private void RefreshRightPanel()
    {
        this.RefreshInfo();
        this.RefreshStrategy();
        this.RefreshFormation();
    }

    /// <summary>
    /// 刷新信息
    /// </summary>
    private void RefreshInfo()
    {
        // Own formations compute their values through methods, while other players' teams carry
        // stored fields such as FightValue and AllSoliderCount. Each value is passed into a
        // localized format string.
        if (mFormationData is FormationData)
        {
            FormationData team = mFormationData as FormationData;
            this._powerValue.text = Lang.get("MapFormationInfoWindow_Info3", team.GetFighting());
            this._soldierCount.text = Lang.get("MapFormationInfoWindow_Info4", team.GetCurrentSoilderCount()); ;
            this._weaponCount.text = Lang.get("MapFormationInfoWindow_Info5", team.GetCurrentWeaponCount());
            this._baggageCount.text = Lang.get("MapFormationInfoWindow_Info6", team.GetBearLoad());
        }

        if (mFormationData is OtherFormationData)
        {
            OtherFormationData team = mFormationData as OtherFormationData;
            this._powerValue.text = Lang.get("MapFormationInfoWindow_Info3", team.FightValue);
            this._soldierCount.text = Lang.get("MapFormationInfoWindow_Info4", team.AllSoliderCount); ;
            this._weaponCount.text = Lang.get("MapFormationInfoWindow_Info5", team.GetWeaponCount());
            this._baggageCount.text = Lang.get("MapFormationInfoWindow_Info6", team.GetBearLoad());
        }

        // The slider shows what is left: with max 100 and cost 30 it is set to 70 out of 100. It
        // does not depend on the selection.
        this._buildingSlider.maxValue = _maxBuildingValue;
        this._buildingSlider.value = _maxBuildingValue - _costBuildingValue;
    }


    /// <summary>
    /// 刷新按钮
    /// </summary>
    private void RefreshButtonS()
    {
        // Old buttons are cleared before the key check, so a formation without actions ends with
        // an empty panel.
        GameUtils.ClearChildren(_opRoot);

        // Keys are object instances, so the lookup succeeds only for the same instance that was
        // passed in through StartArgs.
        if (this._opList.ContainsKey(mFormationData) == false || this._opList[mFormationData] == null)
        {
            return;
        }

        List<MapFormationInfoWindow_Op> list = this._opList[mFormationData];

        for (int i = 0; i < list.Count; i++)
        {
            // Each action receives its own clone of the template and sets it up through SetData.
            GameObject go = GameUtils.addChild(_opBtnItem, _opRoot, true);

            list[i].SetData(go);
        }
    }

    /// <summary>
    /// 刷新策略
    /// </summary>
    private void RefreshStrategy()
    {
        // Other players' teams list strategies in StrategyIdList; own teams keep them in
        // SkillArray. The count decides how many slots are filled.
        int count = 0;

        if (mFormationData is OtherFormationData)
        {
            count = (mFormationData as OtherFormationData).StrategyIdList.Count;
        }

        if (mFormationData is FormationData)
        {
            count = (mFormationData as FormationData).SkillArray.Length;
        }

        for (int i = 0; i < count; i++)
        {
            // Slots are children named "0", "1" and so on, so the count must not exceed the slots
            // in the strategy prefab. Slots at or past the count are not touched here.
            Transform strategyItem = _strategyInfoRoot.Find(i.ToString());

            long strategyId = 0;

            if (mFormationData is OtherFormationData)
            {
                strategyId = (mFormationData as OtherFormationData).StrategyIdList[i];
            }

            if (mFormationData is FormationData)
            {
                strategyId = (mFormationData as FormationData).SkillArray[i];
            }

            // An id with no config entry, such as 0, takes the empty branch.
            StrategyConfig pStrategyConfig = ConfigManager.Instance.GetConfigFromDic<StrategyConfig>(strategyId);

            if (pStrategyConfig != null)
            {
                strategyItem.Find("icon").GetComponent<AorRawImage>().LoadImage(pStrategyConfig.icon);
                strategyItem.Find("TextBG").gameObject.SetActive(false);
            }
            else
            {
                // Alpha 1/255 makes the icon nearly invisible while it stays enabled, and TextBG
                // is shown as the empty-slot look.
                strategyItem.Find("icon").GetComponent<AorRawImage>().color = new Color(1, 1, 1, 1f / 255f);
                strategyItem.Find("TextBG").gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    ///  刷新队伍
    /// </summary>
    private void RefreshFormation()
    {
        //其他队伍
        if (mFormationData is OtherFormationData)
        {
            //队员列表
            Dictionary<int, RoleSimpleData> simpledataes = (mFormationData as OtherFormationData).RoleList;
            // RoleList keys are 1-based lineup positions, so key - 1 gives the slot index: a role
            // under key 3 goes in slot "2".
            List<int> keyList = new List<int>((mFormationData as OtherFormationData).RoleList.Keys);
            //刷新阵型界面
            for (int i = 0; i < 7; i++)
            {
                int index = i;

                ItemPref _Script = _formationInfoRoot.Find(index.ToString()).GetComponent<ItemPref>();

                if (index == 6)
                {
                    ArmamentData pArmamentData = (mFormationData as OtherFormationData).CurrentArmamentData;
                    if (pArmamentData != null)
                    {
                        _Script.SetData(pArmamentData, true, false);
                        // A star value of 2 adds "+2" to the name; a star value of 0 adds nothing.
                        string _star = pArmamentData.Star == 0 ? "" : ("+" + pArmamentData.Star.ToString());

                        _Script.ShowName(true, true, pArmamentData.BaseData.name + _star);

                    }
                    else
                    {
                        _Script.SetData(null, true);
                        _Script.ShowName(true, false, Lang.get("QuickFormationQueuezEmptyArmant"));
                    }
                    _Script.ShowStar(false, 0);
                    _Script.ShowLevel(false);
                    _Script.ShowSoldierType(false);
                    _Script.ShowSlider(0, false, 0);

                }
                else
                {
                    // Each key that does not match writes the empty look, and the matching key
                    // writes the role and breaks. A filled slot therefore overrides the empty
                    // writes made before it, while a slot no key matches ends in the empty look.
                    for (int j = 0; j < keyList.Count; j++)
                    {
                        int _currentPositionIndex = keyList[j] - 1;
                        if (index == _currentPositionIndex)
                        {
                            RoleSimpleData _roleData = simpledataes[keyList[j]];
                            //基本信息
                            _Script.SetData(_roleData, false);
                            // The small icon is taken from the config icon name plus "_Small" and
                            // framed by the config quality.
                            _Script.GetComponentInChildren<ItemPrefBase>().SetData(_roleData.baseConfig.quality, _roleData.baseConfig.icon + "_Small", null);
                            _Script.ShowStar(true, 0);
                            _Script.ShowSoldierType(true);
                            _Script.ShowLevel(true);
                            _Script.ShowTroops(false);

                            int _roleStar = _roleData.Star;
                            _Script.ShowStar(true, _roleStar, true, 7);
                            // Shown as current over max, for example 300/500. The cast to float
                            // before dividing gives a slider ratio of 0.6; integer division would
                            // give 0. A max of 0 gives Infinity or NaN instead of an exception.
                            _Script.transform.Find("Slider/Text").GetComponent<Text>().text = _roleData.CurrentSoldierCount + "/" + _roleData.MaxSoldierCount;
                            _Script.transform.Find("quality/Text").GetComponent<Text>().text = _roleData.Lv.ToString();
                            // Weapon count is measured against the soldier maximum: 200 weapons
                            // with max 500 shows 200/500 and a ratio of 0.4.
                            _Script.transform.Find("WeaponSlider/Text").GetComponent<Text>().text = _roleData.CurrentEquipInfo.equip_count + "/" + _roleData.MaxSoldierCount;
                            _Script.ShowSlider((float)_roleData.CurrentSoldierCount / _roleData.MaxSoldierCount, true, 0);
                            _Script.ShowWeaponSlider((float)_roleData.CurrentEquipInfo.equip_count / _roleData.MaxSoldierCount, true, 0);

                            _Script.ShowName(true, true, _roleData.name);
                            // The stage shows as a "+n" suffix in a separate label tinted by the
                            // role's quality color; stage 0 leaves it blank.
                            string _roleStage = _roleData.Stage == 0 ? "" : "+" + _roleData.Stage.ToString();

                            Text _name = _Script.transform.Find("nameBG/Text/Text").GetComponent<Text>();
                            _name.color = GameUtils.GetColorByQuality(_roleData.Quality);
                            _name.text = _roleStage;

                            break;
                        }
                        else
                        {

                            // Empty slot look: no portrait, stars, level or troops; both sliders
                            // at zero; placeholder name and soldier text.
                            _Script.SetData(null, true);
                            _Script.ShowStar(false, 0);
                            _Script.ShowLevel(false);
                            _Script.ShowTroops(false);
                            _Script.ShowSoldierType(false);
                            _Script.ShowSlider(0, true, 0);
                            _Script.ShowWeaponSlider(0, true, 0);
                            _Script.ShowName(true, true, Lang.get("QuickFormationQueuezEmpty3"));

                            Text _name = _Script.transform.Find("nameBG/Text/Text").GetComponent<Text>();
                            _name.text = "";

                            _Script.transform.Find("WeaponSlider/Text").GetComponent<Text>().text = "";

                            _Script.transform.Find("Slider/Text").GetComponent<Text>().text = Lang.get("QuickFormationQueuezEmpty1");
                        }
                    }
                }


            }
        }

        //我的队伍
        if (mFormationData is FormationData)
        {
            //队员列表
            List<RoleData> _list = (mFormationData as FormationData).GetRoleList();
            //刷新阵型界面
            for (int i = 0; i < 7; i++)
            {
                int index = i;

                ItemPref _Script = _formationInfoRoot.Find(index.ToString()).GetComponent<ItemPref>();

                if (index == 6)
                {
                    // The armament slot works as it does for other players' teams: the name with a
                    // star suffix if one is set, otherwise the empty-armament text.
                    ArmamentData pArmamentData = (mFormationData as FormationData).CurrentArmamentData;
                    if (pArmamentData != null)
                    {
                        _Script.SetData(pArmamentData, true, false);
                        string _star = pArmamentData.Star == 0 ? "" : ("+" + pArmamentData.Star.ToString());

                        _Script.ShowName(true, true, pArmamentData.BaseData.name + _star);
                    }
                    else
                    {
                        _Script.SetData(null, true);
                        _Script.ShowName(true, false, Lang.get("QuickFormationQueuezEmptyArmant"));
                    }
                    _Script.ShowStar(false, 0);
                    _Script.ShowLevel(false);
                    _Script.ShowSoldierType(false);
                    _Script.ShowSlider(0, false, 0);

                }
                else
                {
                    // Own roles carry their slot in CurrentPositionIndex, which is already
                    // 0-based, so here there is no -1 as there is for RoleList keys.
                    for (int j = 0; j < _list.Count; j++)
                    {
                        if (index == _list[j].CurrentPositionIndex)
                        {
                            //基本信息
                            _Script.SetData(_list[j], false);
                            _Script.GetComponentInChildren<ItemPrefBase>().SetData(_list[j].baseConfig.quality, _list[j].baseConfig.icon + "_Small", null);
                            _Script.ShowStar(true, 0);
                            _Script.ShowSoldierType(true);
                            _Script.ShowLevel(true);
                            _Script.ShowTroops(false);

                            int _roleStar = _list[j].Star;
                            _Script.ShowStar(true, _roleStar, true, 7);
                            // Same current/max format and float ratios as for other players'
                            // roles; this branch does not write the level label "quality/Text".
                            _Script.transform.Find("Slider/Text").GetComponent<Text>().text = _list[j].CurrentSoldierCount + "/" + _list[j].MaxSoldierCount;
                            _Script.transform.Find("WeaponSlider/Text").GetComponent<Text>().text = _list[j].CurrentEquipInfo.equip_count + "/" + _list[j].MaxSoldierCount;
                            _Script.ShowSlider((float)_list[j].CurrentSoldierCount / _list[j].MaxSoldierCount, true, 0);
                            _Script.ShowWeaponSlider((float)_list[j].CurrentEquipInfo.equip_count / _list[j].MaxSoldierCount, true, 0);

                            _Script.ShowName(true, true, _list[j].name);

                            string _roleStage = _list[j].Stage == 0 ? "" : "+" + _list[j].Stage.ToString();

                            Text _name = _Script.transform.Find("nameBG/Text/Text").GetComponent<Text>();
                            _name.color = GameUtils.GetColorByQuality(_list[j].Quality);
                            _name.text = _roleStage;

                            break;
                        }
                        else
                        {
                            _Script.SetData(null, true);
                            _Script.ShowStar(false, 0);
                            _Script.ShowLevel(false);
                            _Script.ShowTroops(false);
                            _Script.ShowSoldierType(false);
                            _Script.ShowSlider(0, true, 0);
                            _Script.ShowWeaponSlider(0, true, 0);
                            _Script.ShowName(true, true, Lang.get("QuickFormationQueuezEmpty3"));

                            Text _name = _Script.transform.Find("nameBG/Text/Text").GetComponent<Text>();
                            _name.text = "";

                            _Script.transform.Find("WeaponSlider/Text").GetComponent<Text>().text = "";

                            _Script.transform.Find("Slider/Text").GetComponent<Text>().text = Lang.get("QuickFormationQueuezEmpty1");
                        }
                    }
                }
            }
        }
    }



    /// <summary>
    /// 重置FormationData
    /// </summary>
    void ResetSelectedFormationData()
    {
        // == on object-typed values compares references, so the selection survives only if that
        // same instance is still in the list; an equal-looking copy does not count.
        if (mFormationData == null)
        {
            return;
        }

        for (int i = 0; i < mCanUseFormationData.Count; i++)
        {
            if (mFormationData == mCanUseFormationData[i])
            {
                return;
            }
        }

        mFormationData = null;
    }

    /// <summary>
    /// 刷新队伍
    /// </summary>
    private void RefreshFormationsContent()
    {
        // The list is fully rebuilt on each call: old rows are removed and one clone is added per
        // formation, in list order.
        GameUtils.ClearChildren(_formationStateInfoRoot);

        // With no formations the lineup and button panels are hidden; RefreshData hides the rest.
        _formationInfoRoot.gameObject.SetActive(mCanUseFormationData.Count != 0);
        _opRoot.gameObject.SetActive(mCanUseFormationData.Count != 0);

        for (int i = 0; i < mCanUseFormationData.Count; i++)
        {
            int index = i;

            FormationQuickQueueItem itemScript = GameUtils.addChild(_formationStateInfoItem, _formationStateInfoRoot, true).GetComponent<FormationQuickQueueItem>();

            if (mCanUseFormationData[index] is OtherFormationData)
            {
                itemScript.InitOtherData(mCanUseFormationData[index] as OtherFormationData);
            }

            if (mCanUseFormationData[index] is FormationData)
            {
                itemScript.InitData(mCanUseFormationData[index] as FormationData);
            }

            AorButton _btn = itemScript.transform.Find("BG").GetComponent<AorButton>();
            // Every row starts unchecked; only the selected row is checked below.
            _btn.transform.parent.Find("Check").gameObject.SetActive(false);

            // A current selection checks its own row and redraws the right side. With no selection
            // the first row becomes the selection, taking its data from the row script and
            // preferring ThisFormationData.
            if (mFormationData != null)
            {
                if (mFormationData == mCanUseFormationData[index])
                {
                    _btn.transform.parent.Find("Check").gameObject.SetActive(true);
                    this.RefreshView();
                }
            }
            else
            {
                if (index == 0)
                {
                    _btn.transform.parent.Find("Check").gameObject.SetActive(true);

                    if (itemScript.ThisFormationData != null)
                    {
                        mFormationData = itemScript.ThisFormationData;
                    }
                    else if (itemScript.ThisOtherFormationData != null)
                    {
                        mFormationData = itemScript.ThisOtherFormationData;
                    }

                    this.RefreshView();
                }
            }


            // itemScript and _btn are declared inside the loop, so each closure keeps its own row.
            // A click unchecks every row under the root, checks this one, makes its data the
            // selection and redraws the right side without rebuilding the list.
            GameUtils.JustAddOneButtonEvent(_btn, () =>
            {
                for (int j = 0; j < _formationStateInfoRoot.childCount; j++)
                {
                    Transform item = _formationStateInfoRoot.GetChild(j);
                    Transform check = item.Find("Check");
                    check.gameObject.SetActive(false);
                }

                _btn.transform.parent.Find("Check").gameObject.SetActive(true);

                if (itemScript.ThisFormationData != null)
                {
                    mFormationData = itemScript.ThisFormationData;
                }
                else if (itemScript.ThisOtherFormationData != null)
                {
                    mFormationData = itemScript.ThisOtherFormationData;
                }

                this.RefreshView();
            });
        }
    }

    /// <summary>
    /// 关闭窗口
    /// </summary>
    private void OnCloseWindow()
    {
        // Closing goes through the window manager with this window's type, not by destroying the
        // object here.
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapFormationInfoWindow);
    }

    /// <summary>
    /// Removes the same two handlers that Initialization added, so the global event system stops
    /// calling this window once it is destroyed.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        //移除队列更改监听
        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, RefreshDataEvent);
        //移除更新列表调用CloseMapCommTipWindow事件的监听
        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueDel, CloseArmyTipWindow);
    }
}
