/*
 * Lists the monsters of the "active_corps_boss" activity. Initialization takes the first activity
 * of that type and requests its extra info from the activity network. Each entry in the first
 * returned array becomes a row with a map position and progress counts, and each entry in the
 * second becomes a row with only a uid and a revival time. The rows are sorted and handed to a
 * recycling scroll list. OnTimer re-arms itself every tick: it updates the header countdown,
 * redraws rows that have a revival time, and requests fresh data once such a time has passed.
 * OnGetData stops requests from overlapping.
 */
using Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI;

class NanManRuQinView : MonoSwitch {

    /// <summary>
    /// Holds one row's values; PosArr, Sid and Config are derived on first read and cached.
    /// </summary>
    class ScrollListData
    {
        public long uid;
        public int posInt;
        public int nowNum;
        public int allNum;
        /// <summary>
        /// -1 marks the sid as not yet resolved; the Sid getter resolves it once from uid.
        /// </summary>
        long sid = -1;
        /// <summary>
        /// -1 marks a row without a revival time, that is an entry from the first array;
        /// RefreshItem and OnTimer branch on this value.
        /// </summary>
        public int resurgenceTime = -1;//时间错

        int[] posArr;
        public int[] PosArr
        {
            get
            {
                if (posArr == null)
                {
                    // posInt is turned back into a string and decoded by MapUtils.StrToUV into two
                    // coordinates, which are cached as integers.
                    var newPos = MapUtils.StrToUV(posInt.ToString());
                    posArr = new int[] { (int)newPos.x, (int)newPos.y };
                }
                return posArr;
            }
        }

        public long Sid
        {
            get
            {
                if (sid == -1)
                {
                    sid = GameUtils.GetMonsterSidForUid(uid);
                }
                return sid;
            }
        }

        MapMonsterConfig config;

        public MapMonsterConfig Config {
            get
            {
                // The config is cached only when the lookup returns a value, so a null result is
                // looked up again on the next read.
                if (config == null)
                {
                    config = ConfigManager.Instance.GetConfigFromDic<MapMonsterConfig>(Sid);
                }
                return config;
            }
        }
    }

    AorRawImage maskBg;
    AorRawImage titleBg;
    MyScrollList myScrollList;

    Text timer;
    AorButton jumpBtn;
    GameObject jumpArrow;

    const string ItemPath = "TSUprefabs/ActivetySystem/NanManRuQinView/NanManRuQinItem";
    const string titleIconPath = "Textures/Activity/NamManRuQin_BG";

    List<ScrollListData> dataList;

    ActivityDataSociatyMapBoss actData;

    public override void OnAwake()
    {
        base.OnAwake();
        var trans = transform;
        maskBg = transform.Find("ViewMask").GetComponent<AorRawImage>();
        maskBg.LoadImage("Textures/bg_Common");
        titleBg = trans.Find("RawImage").GetComponent<AorRawImage>();
        timer = titleBg.transform.Find("Timer").GetComponent<Text>();
        jumpArrow = timer.transform.Find("Arrow").gameObject;
        jumpBtn = timer.GetComponent<AorButton>();

        myScrollList = trans.Find("ScrollList").GetComponent<MyScrollList>();
        trans.Find("closeBtn").GetComponent<AorButton>().onClick.AddListener(Close);
    }

    protected override void Initialization()
    {
        base.Initialization();

        // Once the title texture loads, its alpha is set to 0.8.
        titleBg.LoadImage(titleIconPath, _rawImage => _rawImage.Alpha = .8f);

        dataList = new List<ScrollListData>();
        // Index 0 is read directly, so at least one activity of this type must exist.
        actData = ActivityModel.Inst.GetActivityListByType<ActivityDataSociatyMapBoss>("active_corps_boss")[0];

        RefreshDataAndView();

        // A fresh event object drops any listener added by an earlier initialization, so one click
        // opens the activity view only once.
        jumpBtn.onClick = new Button.ButtonClickedEvent();
        jumpBtn.onClick.AddListener(() => {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ActivityView, "active_corps_boss");
        });
    }

    void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.NanManRuQinView);
    }

    /// <summary>
    /// True while a request is in flight; it stays true until the response arrives, and every
    /// RefreshDataAndView call made meanwhile returns at once.
    /// </summary>
    bool OnGetData;
    void RefreshDataAndView()
    {
        if (OnGetData)
        {
            return;
        }
        OnGetData = true;

        GameNetBase.getNet<ActivityNet>().GetActivityEctraInfo(actData.sid, 0, 0, _erlarr => {

            dataList.Clear();
            // A null or empty response leaves the list cleared. Otherwise the response must
            // contain both arrays. Rows in the first array carry uid, packed position, current
            // count and total count; rows in the second carry uid and revival time.
            if (_erlarr != null && _erlarr.Value.Length > 0)
            {
                var arr = _erlarr.Value[0] as ErlArray;
                for (var i = 0; i < arr.Value.Length; i++)
                {
                    var _arr = arr.Value[i] as ErlArray;

                    ScrollListData _data = new ScrollListData();
                    _data.uid = GameUtils.Str2Long(_arr.Value[0].getValueString());
                    _data.posInt = GameUtils.Str2Int(_arr.Value[1].getValueString());
                    _data.nowNum = GameUtils.Str2Int(_arr.Value[2].getValueString());
                    _data.allNum = GameUtils.Str2Int(_arr.Value[3].getValueString());

                    dataList.Add(_data);
                }

                arr = _erlarr.Value[1] as ErlArray;
                for (var i = 0; i < arr.Value.Length; i++)
                {
                    var _arr = arr.Value[i] as ErlArray;

                    ScrollListData _data = new ScrollListData();
                    _data.uid = GameUtils.Str2Long(_arr.Value[0].getValueString());
                    _data.resurgenceTime = GameUtils.Str2Int(_arr.Value[1].getValueString());

                    dataList.Add(_data);
                }
            }

            // Rows are sorted ascending by revival time, then by monster level. With two
            // first-array rows at levels 30 and 10 and one reviving row, the order becomes level
            // 10, level 30, then the reviving row. Reading Config here resolves each row's Sid and
            // config.
            dataList = dataList.OrderBy(t => t.resurgenceTime).ThenBy(t => t.Config.Lv).ToList();
            ShowPanel();
            OnGetData = false;
        });
    }

    void ShowPanel()
    {
        // OnTimer runs first so the header is current; the scroll list is then restarted with the
        // new row count.
        OnTimer();
        myScrollList.StartUpdataDragInfo(dataList.Count, RefreshItem, ItemPath);
    }

    void OnTimer()
    {
        if (this == null || this.gameObject == null)
        {
            return;
        }

        // A positive remaining time shows the countdown in hours, minutes and seconds; zero or
        // less shows the end text in red. The arrow is switched only when its state actually
        // changes.
        long remainTime = actData.GetDurationTimeCountDown();

        bool isStart = remainTime > 0;
        if (jumpArrow.activeSelf != isStart)
        {
            jumpArrow.SetActive(isStart);
        }

        if (isStart)
        {
            timer.text = Lang.get("Activity_NanManRuQin_Tip1", GameUtils.ConvertSecondSTo_h_m_s(remainTime));
        }
        else
        {
            timer.text = ColorTools.HandlerTextAddColor(Color.red, Lang.get("FirstWeek_Activity_End"));
        }

        for (var i = 0; i < myScrollList.Items.Count; i++)
        {
            if (myScrollList.Items[i] == null)
            {
                continue;
            }
            // Each shown row's GameObject name is parsed as its data index. Indices past the
            // current list are skipped, because the list can shrink after a reload.
            var index = GameUtils.Str2Int(myScrollList.Items[i].name);
            if (index < dataList.Count && dataList[index].resurgenceTime != -1)
            {
                // A revival time in the past triggers a reload, and the OnGetData guard collapses
                // repeated triggers into a single request.
                if (dataList[index].resurgenceTime < TimeKit.GetSecondTime())
                {
                    RefreshDataAndView();
                }
                RefreshItem(myScrollList.Items[i].transform, index);
            }
        }


        // Re-registers this method so it runs again on the next tick.
        TimerManager.RemoveTimer(OnTimer);
        TimerManager.AddTimer(1, OnTimer);
    }

    void RefreshItem(Transform _trns, int _index)
    {
        var _data = dataList[_index];

        _trns.Find("Name").GetComponent<Text>().text = _data.Config.name;
        _trns.Find("Lv").GetComponent<Text>().text = Lang.get("Common_Level_2", _data.Config.Lv);
        var _tranInfo = _trns.Find("Info1");
        // The info block (area, position, progress) is shown only for rows without a revival time.
        _tranInfo.gameObject.SetActive(_data.resurgenceTime == -1);

        var _readyTimer = _trns.Find("readyTimer").GetComponent<Text>();

        var _btn = _trns.Find("Button").GetComponent<AorButton>();
        // Both buttons get new events on every redraw, and OnTimer redraws some rows each tick, so
        // listeners never pile up.
        _btn.onClick = new Button.ButtonClickedEvent();
        var _btnText = _btn.transform.Find("Text").GetComponent<Text>();
        if (_data.resurgenceTime == -1)
        {
            _tranInfo.Find("Area").GetComponent<Text>().text = MapModel.Inst.GetAreaForUV(_data.PosArr[0], _data.PosArr[1]).name;
            var _pos = _tranInfo.Find("Pos").GetComponent<Text>();
            _pos.text = Lang.get("Common_PositionShow", _data.PosArr[0], _data.PosArr[1]);
            _tranInfo.Find("Num").GetComponent<Text>().text = Lang.get("Activity_NanManRuQin_Tip2", _data.nowNum, _data.allNum);
            var _slider = _tranInfo.Find("Slider").GetComponent<Slider>();
            // The maximum is set before the value because Slider clamps the value to its range.
            // With allNum 50 and nowNum 30, setting the value first against an old maximum of 1
            // would store 1.
            _slider.maxValue = _data.allNum;
            _slider.value = _data.nowNum;

            _btnText.text = Lang.get("Activity_NanManRuQin_Tip7");
            _btn.SetGray(false);
            _btn.onClick.AddListener(() =>
            {
                FunctionGuide.Instance.GuideMapView(() =>
                {
                    MapViewController.JumpMapPoint(_data.PosArr[0], _data.PosArr[1], MapJumpType.OpenMenu);
                });
            });

            var _moveBtn = _pos.transform.GetComponent<AorButton>();
            _moveBtn.onClick = new Button.ButtonClickedEvent();
            _moveBtn.onClick.AddListener(() =>
            {
                FunctionGuide.Instance.GuideMapView_Pos(_data.PosArr[0], _data.PosArr[1], null, MapJumpType.JustShowSelect);
            });

            _readyTimer.text = "";
        }
        else
        {
            // Seconds until revival. A negative result means the time has passed, so the row shows
            // the Tip6 text; otherwise it shows the remaining duration followed by Tip4. Both
            // branches grey the button and label it Tip5.
            var _time = _data.resurgenceTime - TimeKit.GetSecondTime();
            _btn.SetGray(true);
            if (_time < 0)
            {
                _readyTimer.text = Lang.get("Activity_NanManRuQin_Tip6");
                _btnText.text = Lang.get("Activity_NanManRuQin_Tip5");
            }
            else
            {              
                _readyTimer.text = GameUtils.GetTimeChineseDesc(_time) + Lang.get("Activity_NanManRuQin_Tip4");
                
                _btnText.text = Lang.get("Activity_NanManRuQin_Tip5");
            }
        }
    }

}
