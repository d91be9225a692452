/*
 * Shows an info window for a map boss monster: its icon, level, description and kill progress, a
 * countdown for the boss activity, the base drop rewards, and a kill ranking. The opener passes
 * two start arguments: the monster's tile data and a server array, which ParseData turns into
 * counters and ranking rows. The three Refresh methods then fill the view, either at once or after
 * the activity detail has been fetched from the network if it has not been fetched yet. OnTimer
 * re-arms itself each tick to keep the countdown and the jump button current.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaUnity.IO;
using YoukiaCore;


public class MapMonsterBossInfoWindow : MonoSwitch
{
    public override void OnAwake()
    {
        base.OnAwake();
        // On adapted screens, each top-level panel is given a centered pivot before any child
        // references are cached.
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Background").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("closeBtn").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Part1").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Part2").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Part3").GetComponent<RectTransform>());
        }
        var panelTrans = transform;

        //关闭按钮
        var closeBtn = panelTrans.Find("closeBtn").GetComponent<AorButton>();

        closeBtn.onClick.AddListener(Close);
        //part1
        part1 = panelTrans.Find("Part1");

        icon = part1.Find("icon").GetComponent<AorRawImage>();

        nameText = part1.Find("Name").GetComponent<Text>();
        descText = part1.Find("Info").GetComponent<Text>();
        nowNumText = part1.Find("Num1").GetComponent<Text>();
        timerText = part1.Find("Timer/Text").GetComponent<Text>();
        slider = part1.Find("Slider").GetComponent<Slider>();
        nowCountText = slider.transform.Find("Value").GetComponent<Text>();
        // The jump button sits on the same object as the countdown text, so OnTimer hiding the
        // button also hides the countdown.
        jumpBtn = timerText.GetComponent<AorButton>();

        //part2
        part2 = panelTrans.Find("Part2");

        awardList = part2.Find("scrollList").GetComponent<MyScrollList>();

        //part3 
        part3 = panelTrans.Find("Part3");

        myOrderBtn = part3.Find("MyOrder").GetComponent<AorButton>();
        myOrderText = myOrderBtn.transform.Find("Text").GetComponent<Text>();
        myOrderArrow = myOrderText.transform.Find("Arrow").gameObject;
        allAwardBtn = part3.Find("ShowAwardBtn").GetComponent<AorButton>();
        rankList = part3.Find("RankList").GetComponent<MyScrollList>();

    }
    void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapMonsterBossInfoWindow);

    }
    /// <summary>
    /// ParseData must run before RefreshPart1 and RefreshPart3 because they read lastNum, allNum,
    /// rankDataList and myRankData.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        var args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MapMonsterBossInfoWindow);
        showData = args[0] as MapTileMonster2Data;
        ParseData(args[1] as ErlArray);

        var shortData = ActivityModel.Inst.GetActivityShortInfoByScriptName("active_corps_boss");
        // If the activity detail has not been loaded, all three parts are filled only inside the
        // network callback, so until it returns the panels keep their prefab contents.
        if (!shortData.AccessedNet)
        {
            ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet("active_corps_boss", delegate () {

                actData = ActivityModel.Inst.GetActivityListByType<ActivityDataSociatyMapBoss>("active_corps_boss")[0];
                RefreshPart1();
                RefreshPart2();
                RefreshPart3();
            });
        }
        else
        {
            actData = ActivityModel.Inst.GetActivityListByType<ActivityDataSociatyMapBoss>("active_corps_boss")[0];
            RefreshPart1();
            RefreshPart2();
            RefreshPart3();
        }
        // The first call is made directly so the countdown shows at once instead of one timer
        // interval later.
        OnTimer();
        // Replacing the event drops any listener left from an earlier opening, so a click opens
        // the activity view only once.
        jumpBtn.onClick = new Button.ButtonClickedEvent();
        jumpBtn.onClick.AddListener(delegate ()
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ActivityView, "active_corps_boss");
        });
    }
    void RefreshPart1()
    {
        icon.LoadImage(showData.Icon);
        nameText.text = showData.Config.name + " " + ColorTools.HandlerTextAddColor(new Color32(219, 219, 219, 255), Lang.get("Common_Level", showData.Config.Lv));
        descText.text = showData.Config.desc;
        // lastNum and allNum are the first two values of the server array.
        nowNumText.text = Lang.get("Activity_NanManRuQin_Tip3", lastNum, allNum);
        // maxValue is set before value so the slider does not clamp currNum against an old
        // maximum.
        slider.maxValue = showData.maxNum;
        slider.value = showData.currNum;
        nowCountText.text = string.Format("{0}/{1}", GameUtils.ResCountToString(showData.currNum), GameUtils.ResCountToString(showData.maxNum));
    }
    void OnTimer()
    {
        // Unity's overloaded equality treats a destroyed component as null, which stops a pending
        // tick from touching a closed window and ends the rescheduling chain.
        if (this == null || gameObject == null)
        {
            return;
        }
        var data = ActivityModel.Inst.GetActivityShortInfoByScriptName("active_corps_boss");
        long second = data.GetDurationTimeCountDown();
        // The active state is only written when it changes; at zero or below the button is hidden
        // and the end text is shown in red.
        if (jumpBtn.gameObject.activeSelf != (second > 0))
        {
            jumpBtn.gameObject.SetActive(second > 0);
        }
        if (second > 0)
        {
            timerText.text = GameUtils.ConvertSecondSTo_h_m_s(second);
        }
        else
        {
            timerText.text = ColorTools.HandlerTextAddColor(Color.red, Lang.get("FirstWeek_Activity_End"));
        }
        // The callback is removed before it is added again, so the direct call from Initialization
        // and the timer's own calls do not stack extra registrations.
        TimerManager.RemoveTimer(OnTimer);
        TimerManager.AddTimer(1, OnTimer);
    }
    void RefreshPart2()
    {
        //基本奖励
        var _awardList = ConfigManager.Instance.GetConfigFromDic<AwardConfig>(showData.Config.dropItemRes).ParseItemToAwardData();
        awardList.StartUpdataDragInfo(_awardList.Count, delegate (Transform _trans, int _index)
        {
            _trans.GetComponent<ItemPref>().SetData(_awardList[_index], true);
        }, "TSUprefabs/BagView/OnlyBagItem");
    }
    void RefreshPart3()
    {
        // The default text stays when the player is not in the ranking; in that case the arrow is
        // hidden and the button has no listener.
        myOrderText.text = Lang.get("LimitTimeRecruit_0");
        myOrderBtn.onClick = new Button.ButtonClickedEvent();
        myOrderArrow.SetActive(myRankData != null);
        if (myRankData != null)
        {
            myOrderText.text = myRankData.orderId.ToString();
            myOrderBtn.onClick.AddListener(delegate () {

                // orderId is one-based, so subtracting one gives the list index of the player's
                // own row.
                rankList.ResetItemListShow(myRankData.orderId - 1);
            });
        }

        allAwardBtn.onClick = new Button.ButtonClickedEvent();
        allAwardBtn.onClick.AddListener(delegate () {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapMonsterBossRankAwardWindow, showData.Config);
        });

        //list
        rankList.StartUpdataDragInfo(Mathf.Max(rankList.loopcount - 2, rankDataList.Count), delegate (Transform trans, int index) {
            if (index >= rankDataList.Count) {
                return;
            }
            var data = rankDataList[index];
            var rankImage = trans.Find("RankImage").GetComponent<AorImage>();
            var rankText = trans.Find("RankText").GetComponent<Text>();
            var nameText = trans.Find("Name").GetComponent<Text>();
            var havenNumText = trans.Find("Info1").GetComponent<Text>();
            var killNumText = trans.Find("Info2").GetComponent<Text>();
            // Ranks 1 to 3 show a medal sprite named RankOrder_1 to RankOrder_3, and higher ranks
            // show the number as text.
            rankImage.gameObject.SetActive(data.orderId <= 3);
            rankText.gameObject.SetActive(data.orderId > 3);
            if (data.orderId > 3){
                rankText.text = data.orderId.ToString();
            }else{
                rankImage.LoadImage("Ui/TagIcon/TagIcon2_RGB", "RankOrder_" + data.orderId, null, "Ui/TagIcon/TagIcon4");
            }

            nameText.text = data.name;
            // The bracketed country name is tinted in that country's color and appended directly
            // after the legion name.
            var country = ColorTools.HandlerTextAddColor(GameUtils.GetCountryNameColor(data.country), string.Format("[{0}]", GameUtils.GetCountryName(data.country)));
            havenNumText.text = data.sociatyName + country;
            killNumText.text = GameUtils.ResCountToString(data.killNum);
        },  "TSUprefabs/MapView/MapPointInfo/MonsterBossRankItem", 0);
    }


    /// <summary>
    /// One ranking row; orderId is the row's one-based position in the server list, not a value the
    /// server sends.
    /// </summary>
    class RankListData {
        public int orderId;
        public string uid;
        public string name; //账号名称
        public string sociatyName;// 所属军团
        public PlayerCountry country;// 所属国家
        public int killNum;// 击杀值
    }
    /// <summary>
    /// Expected layout: four integer strings, then at index 4 a list of entries, each holding uid,
    /// name, legion name, country number and kill count. Rank comes only from entry order.
    /// </summary>
    void ParseData(ErlArray _erlarr)
    {
        // Cleared first so a player absent from this data does not keep a rank from an earlier
        // parse.
        myRankData = null;
        lastNum = GameUtils.Str2Int(_erlarr.Value[0].getValueString());
        allNum = GameUtils.Str2Int(_erlarr.Value[1].getValueString());
        lastCount = GameUtils.Str2Int(_erlarr.Value[2].getValueString());
        allCount = GameUtils.Str2Int(_erlarr.Value[3].getValueString());

        rankDataList = new List<RankListData>();
        var list = _erlarr.Value[4] as ErlArray;
        for (int i = 0; i < list.Value.Length; i++)
        {
            var eta = list.Value[i] as ErlArray;
            var data = new RankListData();
            data.orderId = i+1;
            data.uid = eta.Value[0].getValueString();
            data.name = eta.Value[1].getValueString();
            data.sociatyName = eta.Value[2].getValueString();
            data.country = (PlayerCountry)GameUtils.Str2Int(eta.Value[3].getValueString());
            data.killNum = GameUtils.Str2Int(eta.Value[4].getValueString());
            rankDataList.Add(data);
            // The player's row is found by uid; if the uid appeared twice, the later row would be
            // kept.
            if (data.uid == PlayerModel.Inst.Uid) {
                myRankData = data;
            }
        }
    }
    Transform part1;
    AorRawImage icon;
    Text nameText;
    Text descText;
    Text nowNumText;
    Text nowCountText;
    Slider slider;
    Text timerText;
    AorButton jumpBtn;
    Transform part2;
    MyScrollList awardList;
    Transform part3;
    Text myOrderText;
    AorButton myOrderBtn;
    GameObject myOrderArrow;
    AorButton allAwardBtn;
    MyScrollList rankList;
    ActivityDataSociatyMapBoss actData;

    List<RankListData> rankDataList;
    RankListData myRankData;

    /// <summary>
    /// Tile data for the monster shown, taken from the first start argument.
    /// </summary>
    MapTileMonster2Data showData;
    int lastNum;
    int allNum;
    int lastCount;
    int allCount;
   

}
