using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using FrameWork;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.Resource;
using YoukiaUnity.App;
using YoukiaBridge;
using YoukiaUnity.GUI.AorUI.Core;
using System.Collections.Concurrent;

using YoukiaUnity.GUI.AorUI.layout;

class LimitTimeRecruitRankWindow : MonoSwitch
{
    AorWindowBase window;
    Text myOrderText;
    AorButton myOrderBtn;

    AorButton hehpBtn;
    MyScrollList scrollList;
    List<RankData> rankDataList;

    AorImage _indexIcon;

    bool InGetRankInfo;

    /// <summary>
    /// Highest rank that can be requested; it bounds both ends of every fetch.
    /// </summary>
    const int RankMaxNum = 500;
    /// <summary>
    /// Number of ranks asked for per request, centred on the requested index.
    /// </summary>
    const int GetRankOnceNum = 30;
    /// <summary>
    /// Seconds between background refreshes while the list is idle.
    /// </summary>
    const int RefreshRankTime = 300;
    ActivityDataLottery activityData;

    /// <summary>
    /// First rank (1-based) of the most recent request; OnUpdate compares the scroll index with it
    /// to decide when to fetch more.
    /// </summary>
    int nowRankDataIndex = 1;

    bool isInit;
    bool needdataup;
    bool needdatadown;
    /// <summary>
    /// Value of TimeKit.GetSecondTime at the last response; 0 until the first response arrives,
    /// which forces a fetch in OnUpdate.
    /// </summary>
    int lastGetInfoTime;
    public override void OnAwake()
    {
        base.OnAwake();
        window = GetComponent<AorWindowBase>();
        Transform closeBtn = transform.Find("closeBtn");
        closeBtn.GetComponent<AorButton>().onClick.AddListener(CloseView);
        myOrderText = transform.Find("MyRankOrder").GetComponent<Text>();
        myOrderBtn = myOrderText.GetComponent<AorButton>();
        hehpBtn = transform.Find("HelpBtn").GetComponent<AorButton>();
        scrollList = transform.Find("ScrollList").GetComponent<MyScrollList>();
    }

    protected override void Initialization()
    {
        base.Initialization();
        object[] startArgy = window.StartArgs;

        activityData = startArgy[0] as ActivityDataLottery;
        rankDataList = new List<RankData>();

        // The scroll list is started only once the first block is in, so its item count matches
        // the rows that came back.
        GetRankListDataFromServer(scrollList.NowIndex, () =>
        {
            scrollList.StartUpdataDragInfo(rankDataList.Count, RefreshItem);
        });

        string _myOrder = activityData.NowOrder.ToString();
        // An order of 0 or below is shown as a localized text instead of a number.
        if (activityData.NowOrder <= 0)
        {
            _myOrder = Lang.get("LimitTimeRecruit_0");
        }
        myOrderText.text = Lang.get("LimitTimeRecruit_1") + ColorTools.HandlerTextAddColor(new Color32(127, 176, 94, 1), _myOrder);
        // The click event is replaced rather than added to, so listeners from an earlier
        // initialization do not pile up.
        myOrderBtn.onClick = new Button.ButtonClickedEvent();
        myOrderBtn.onClick.AddListener(() =>
        {
            // NowOrder is 1-based and scroll indices are 0-based, so rank 120 maps to index 119;
            // the block around it is fetched before the list jumps there.
            int _targetIndex = activityData.NowOrder - 1;
            GetRankListDataFromServer(_targetIndex, () =>
            {
                scrollList.SetDataCount(rankDataList.Count);
                scrollList.ResetItemListShow(_targetIndex);
            });
        });
        isInit = true;
    }

    void RefreshItem(Transform _trans, int _index)
    {
        LimitTimeRecruitRankData _rankData = rankDataList[_index] as LimitTimeRecruitRankData;
        // Slots that are still null are padding for ranks not yet fetched, so their rows are
        // hidden.
        _trans.gameObject.SetActive(_rankData != null);
        if (_rankData == null)
            return;
        AorImage _indexIcon = _trans.Find("Index").GetComponent<AorImage>();
        Text _indexText = _indexIcon.transform.Find("Text").GetComponent<Text>();
        if (_rankData.Order < 4)
        {
            _indexIcon.enabled = true;
            _indexIcon.LoadImage("Ui/TagIcon/TagIcon2_RGB","RankOrder_" + _rankData.Order);
            _indexText.text = "";
        }
        else
        {
            _indexIcon.enabled = false;
            _indexText.text = _rankData.Order.ToString();
        }

        Text _nameText = _trans.Find("Name").GetComponent<Text>();
        _nameText.text = _rankData.name;

        Text _armyText = _trans.Find("ArmyGroup").GetComponent<Text>();
        string _countryName = Lang.get("RankList_NotInSociaty");
        // A sociaty uid of "0" is shown as the localized not-in-sociaty text; the country tag is
        // always appended in its country colour.
        if (_rankData.sociatyUid != "0")
        {
            _countryName = _rankData.sociatyName;
        }
        string _sociatyName = string.Format("[{0}]", GameUtils.GetCountryName(_rankData.country));
        _sociatyName = ColorTools.HandlerTextAddColor(GameUtils.GetCountryNameColor(_rankData.country), _sociatyName);
        _armyText.text = _countryName + _sociatyName;

        Text _infoText = _trans.Find("Info").GetComponent<Text>();
        _infoText.text = _rankData.num.ToString();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();    
        // Skips the check while a request is in flight, so requests never overlap.
        if (!isInit || InGetRankInfo || this == null || gameObject == null)
            return;

        // Example: after a fetch at index 100, nowRankDataIndex is 86. A fetch up starts once
        // NowIndex drops below 96 (but stays above 10). A fetch down starts once it passes 106
        // (but stays below 490).
        needdataup = scrollList.NowIndex > 10 && scrollList.NowIndex < nowRankDataIndex + 10;
        needdatadown = scrollList.NowIndex < (RankMaxNum - 10) && scrollList.NowIndex > nowRankDataIndex + 20;
        if (needdataup || needdatadown)
            GetRankListDataFromServer(scrollList.NowIndex,null);
        else if (lastGetInfoTime <= 0 || TimeKit.GetSecondTime() - lastGetInfoTime >= RefreshRankTime)
            GetRankListDataFromServer(scrollList.NowIndex);

    }

    void GetRankListDataFromServer(int _startDataIndex, CallBack _callback = null)
    {
        InGetRankInfo = true;
        // The range is centred on the index and turned into 1-based ranks. Index 0 gives ranks 1
        // to 32, and index 490 gives 476 to 500. lastGetInfoTime is set only when a response
        // arrives.
        int _startIndex = Mathf.Clamp(_startDataIndex - GetRankOnceNum / 2, 0, RankMaxNum - 1) + 1;
        int _endIndex = Mathf.Clamp(_startIndex + GetRankOnceNum, 0, RankMaxNum - 1) + 1;
        nowRankDataIndex = _startIndex;

        RankModel.Inst.GetActivityDataRankList(RankType.LimitTimeRecruit, activityData.sid, _startIndex, _endIndex, (List<RankData> _rankDataList) =>
          {
              // The first entry of a response holds the player's own rank and score; it is removed
              // before the leaderboard rows are stored.
              SelfRankData selfRankData = _rankDataList[0] as SelfRankData;
              activityData.NowOrder = selfRankData.CurrentRanking;
              activityData.NowMySocre = selfRankData.CurrentValue;
              _rankDataList.RemoveAt(0);
              for (int i = 0; i < _rankDataList.Count; i++)
              {
                  // Pads the list with nulls up to the row's rank, so Order N always lands at
                  // index N-1. For example, a first response starting at rank 476 adds 476 slots.
                  for (int _index = rankDataList.Count; _index < _rankDataList[i].Order; _index++)
                  {
                      rankDataList.Add(null);
                  }
                  rankDataList[_rankDataList[i].Order - 1] = _rankDataList[i];
              }

              InGetRankInfo = false;
              lastGetInfoTime = TimeKit.GetSecondTime();
              // A callback, when given, takes over the list update, such as setting the count and
              // jumping to the player's rank.
              if (_callback != null)
                  _callback();
              else
                  scrollList.RefreshAllShowItem(rankDataList.Count);
          });
    }

    void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.LimitTimeRecruiteRankWindow);
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshLimitTimeRecruitView);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
