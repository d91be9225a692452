/*
 * Floating panel over a map city that shows wall HP, a fight countdown, an abandon countdown and
 * flags for defender refresh waves. LoadAndSetPref either loads the panel from the pool under a
 * parent or reuses the child already there, then calls ShowStatePanel to bind MapTileTownData and
 * redraw. Each countdown rereads its message-queue entry every second through a timer that re-adds
 * itself, and it hides its section once the entry is gone. Handlers for global queue-change and
 * wall-HP events redraw only for the bound city; they read data, so ShowStatePanel must run before
 * those events arrive.
 */
using UnityEngine;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.events;
using YoukiaUnity.GUI.AorUI.Core.DataBinding;
using YoukiaCore;
using UnityEngine.UI;
using System.Collections.Generic;
using BattleSystem;
using YoukiaUnity.App;

public class MapCityFightFloatPanel : MonoSwitch
{
    GameObject objFighting;
    GameObject objAbandoning;
    Text tipAbandonText;
    Text tipText;
    Text wallInfo;
    Slider slider_yellow;

    Transform sliderEffectPiont;
    Transform fightEffectPiont;

    RectTransform RefreshGrid;
    GameObject refreshFlagPref;

    const string thisItemPath = "TSUprefabs/MapView/CityFightingFloatPanel";

    MapTileTownData data;
    bool isInit = false;
    List<AorImage> refreshFlags;

    #region 属性
    private Slider currSilder
    {
        get
        {
            return slider_yellow;
        }
    }

    /// <summary>
    /// The fight queue entry is looked up by the city's position int, while the abandon entry below
    /// uses the config id.
    /// </summary>
    MSGQueueItemData msgFightingQueData
    {
        get
        {
            if (data == null)
                return null;

            return MSGQuequeManager.Inst.GetMSGQueue(data.GetPosInt, MSGQueueType.MapCityState);
        }
    }

    MSGQueueItemData msgAbandonQueData
    {
        get
        {
            if (data == null)
                return null;

            return MSGQuequeManager.Inst.GetMSGQueue(data.Config.id, MSGQueueType.GivingUpCity);
        }
    }

    #endregion

    public override void OnAwake()
    {
        base.OnAwake();

        objFighting = transform.Find("ObjFighing").gameObject;
        tipText = objFighting.transform.Find("TipsBG/tip").GetComponent<Text>();
        wallInfo = objFighting.transform.Find("Info").GetComponent<Text>();
        slider_yellow = objFighting.transform.Find("Slider_y").GetComponent<Slider>();
        sliderEffectPiont = objFighting.transform.Find("SliderEffectPoint");
        fightEffectPiont = objFighting.transform.Find("FightingEffectPoint");
        RefreshGrid = objFighting.transform.Find("RefreshGrid").GetComponent<RectTransform>();
        refreshFlagPref = RefreshGrid.transform.Find("Pref").gameObject;
        refreshFlags = new List<AorImage>();

        objAbandoning = transform.Find("ObjAbandoning").gameObject;
        tipAbandonText = objAbandoning.transform.Find("TipsBG/tip").GetComponent<Text>();
    }

    protected override void Initialization()
    {
        base.Initialization();
        
        Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, UpdateCityState);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.OnMapCityWallHpChange, OnCityHpChange);
    }

    void UpdateCityState(params object[] args)
    {
        // Event args: [0] queue type, [1] city position as a boxed long, [2] the new town data for
        // state changes.
        int mapCityPosInt = (int)((long)args[1]);

        // Only a state change replaces the bound data; a refresh-army change just redraws the
        // flags from the current data.
        if (args[0].Equals(MSGQueueType.MapCityState) && mapCityPosInt == data.GetPosInt)
        {
            data = args[2] as MapTileTownData;
            ShowStatePanel(data);
        }
        else if (args[0].Equals(MSGQueueType.MapCityRefreshArmy) && mapCityPosInt == data.GetPosInt)
        {
            UpdateRefreshFlagPanel();
        }
    }

    void OnCityHpChange(params object[] args)
    {
        MapTileTownData cData = args[0] as MapTileTownData;

        // Matches by config id; the incoming data is rebound only when it belongs to this city.
        if(cData.Config.id == data.Config.id)
        {
            ShowStatePanel(cData);
        }
    }

    public void ShowStatePanel(MapTileTownData _data)
    {
        data = _data;
        int totalWallHp = data.MaxWallHp;
        wallInfo.text = string.Format("{0}/{1}", data.NowWallHp, totalWallHp);

        int fightTime = data.stateTimeEnd - data.stateTimeStart;
        int currFightTime = data.Config.OnceFightingTime == 0 ? fightTime : data.Config.OnceFightingTime;

        slider_yellow.gameObject.SetActive(true);
        slider_yellow.maxValue = totalWallHp;
        slider_yellow.value = _data.NowWallHp;

        // Effects are created only when their anchor has no children, so repeated binds do not
        // stack effects.
        LoadEffect();

        InitTimer();

        UpdateRefreshFlagPanel();
    }

    void LoadEffect()
    {
        if (fightEffectPiont.childCount == 0)
        {
            MapEffectManage.Inst.CreateMapCityFightEffect(fightEffectPiont, true);
        }

        if (sliderEffectPiont.childCount == 0)
        {
            MapEffectManage.Inst.CreateMapCityFightSliderEffect(sliderEffectPiont, true);
        }
    }

    void InitTimer()
    { 
        currSilder.maxValue = data.MaxWallHp;

        // Drops any pending tick of the previous chain before starting a new one from the newly
        // bound data.
        TimerManager.RemoveTimer(CityStateTimer);
        CityStateTimer();

        TimerManager.RemoveTimer(CityAbandonTimer);
        CityAbandonTimer();
    }

    void CityStateTimer()
    {
        MSGQueueItemData stateData = msgFightingQueData;
        if (stateData == null || this == null)
        {
            objFighting.SetActive(false);
            return;
        }

        MapTileTownData loadData = stateData.Arg as MapTileTownData;
        // An entry whose city is no longer Fighting hides the section and does not re-add the
        // timer, which ends the chain.
        if (loadData.State != MapCityState.Fighting)
        {
            objFighting.SetActive(false);
            return;
        }

        objFighting.SetActive(true);
        // Remaining seconds equal StartTime plus NeedTime minus now. For example, 1000 + 600 −
        // 1300 gives 300.
        string time = GameUtils.GetTimeFormatForChinese(stateData.StartTime + stateData.NeedTime - TimeKit.GetSecondTime(), 4, 1);
        tipText.text = Lang.get("Map_CityFightTimerTip", time);
        TimerManager.AddTimer(1, CityStateTimer, true);
    }

    void CityAbandonTimer()
    {
        MSGQueueItemData _data = msgAbandonQueData;
        if (_data == null || this == null )
        {
            objAbandoning.SetActive(false);
            return;
        }

        // The abandon section shows whenever a GivingUpCity entry exists, whatever the city state.
        objAbandoning.SetActive(true);
        string time = GameUtils.GetTimeFormatForChinese(_data.StartTime + _data.NeedTime - TimeKit.GetSecondTime(), 4, 1);
        tipAbandonText.text = Lang.get("Map_CityAbandonTimerTip", time);
        TimerManager.AddTimer(1, CityAbandonTimer, true);
    }

    void UpdateRefreshFlagPanel()
    {
        // A refreshDefArmyTime of 0 means there are no refresh waves; returning here also keeps
        // the divisions below from using zero.
        if (data.Config.refreshDefArmyTime == 0)
        {
            return;
        }

        RefreshGrid.gameObject.SetActive(data.State == MapCityState.Fighting);

        if (data.State != MapCityState.Fighting)
        {
            return;
        }

        MSGQueueItemData queueItemData = msgFightingQueData;
        if (queueItemData == null)
        {
            return;
        }

        // Example: with fightTime 600 and refreshDefArmyTime 120, flagf is 5.0, flagNum is 5,
        // spacef is 1 and space is a fifth of the grid width. Flags 1 to 4 are then placed at x =
        // −space·i + 5.
        int fightTime = data.Config.OnceFightingTime == 0 ? queueItemData.NeedTime : data.Config.OnceFightingTime;
        float flagf = fightTime / (data.Config.refreshDefArmyTime * 1.0f);
        int flagNum = (int)flagf;
        float spacef = flagf / flagNum;
        float width = RefreshGrid.rect.width;
        float space = width / flagNum;

        //出兵了几次，如果为0则证明2秒内就打死，不存在需要刷新
        int shownum = (queueItemData.LeftTime - 2) / data.Config.refreshDefArmyTime + 1;

        for (int i = 1; i < flagNum; i++)
        {
            // Child 0 of the grid is the hidden Pref template, so flag i needs at least i + 1
            // children; flag i is stored at refreshFlags[i − 1].
            if (i + 1 > RefreshGrid.childCount)
            {
                GameObject flagGo = GameObject.Instantiate(refreshFlagPref);
                flagGo.SetActive(true);
                flagGo.name = i.ToString();
                flagGo.transform.SetParent(RefreshGrid);
                flagGo.transform.localScale = Vector3.one;
                refreshFlags.Add(flagGo.GetComponent<AorImage>());
                refreshFlags[i - 1].Alpha = 1f;
            }
            
            Vector3 pos = Vector3.zero;
            pos.x = space * -1f * i * spacef + 5f;
            refreshFlags[i - 1].transform.localPosition = pos;
            refreshFlags[i - 1].gameObject.SetActive(true);
            refreshFlags[i - 1].LoadImage("Ui/MapView/MapView_RGB", "CityFight_Flag_Red");
            refreshFlags[i - 1].SetGray(i <= flagNum - shownum);
        }

        // Hides the flags left over from an earlier bind that needed more of them.
        for (int i = flagNum; i < RefreshGrid.childCount; i++)
        {
            RefreshGrid.GetChild(i).gameObject.SetActive(false);
        }

    }

    public static void LoadAndSetPref(Transform parent, MapTileTownData _data, CallBack<GameObject> callback = null)
    {
        if (parent.childCount == 0)
        {
            AorUIAssetLoader.LoadPrefabFromPool(thisItemPath, (go) =>
            {
                // The parent can be destroyed while the prefab loads; Unity's null check catches
                // this, and the loaded instance is then destroyed.
                if (parent == null)
                {
                    GameObject.Destroy(go);
                    return;
                }

                go.SetActive(true);
                go.transform.SetParent(parent);
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
                go.GetComponent<MapCityFightFloatPanel>().ShowStatePanel(_data);

                if (callback != null)
                {
                    callback(go);
                }
            });
        }
        else
        {
            // Reuse path: the parent's first child is taken to be a panel made by an earlier call.
            parent.GetChild(0).gameObject.SetActive(true);

            MapCityFightFloatPanel panel = parent.GetChild(0).GetComponent<MapCityFightFloatPanel>();
            panel.transform.localPosition = Vector3.zero;
            panel.ShowStatePanel(_data);
            if (callback != null)
            {
                callback(panel.gameObject);
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Stops both countdown chains and unsubscribes both events, so no handler runs on a
        // destroyed panel.
        TimerManager.RemoveTimer(CityStateTimer);
        TimerManager.RemoveTimer(CityAbandonTimer);
        Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, UpdateCityState);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.OnMapCityWallHpChange, OnCityHpChange);
    }
}
