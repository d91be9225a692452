/*
 * Shows the daily recharge activity: today's recharged amount against its target, today's fixed
 * and optional rewards, a row of per-day reward boxes with a progress slider, and the time left.
 * Initialization calls RefreshPanel, which asks the activity model to fetch details from the
 * server and runs ShowPanel when they arrive. The same refresh is subscribed to
 * recharge-succeeded, reward-claimed and activity-modified events. CloseView unsubscribes those
 * events and removes the one-second countdown timer. ShowPanel chooses the action button by the
 * day's State, and claiming opens the choose-award popup when two or more optional rewards exist.
 */
using UnityEngine;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.layout;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using YoukiaCore;
using System.Collections.Generic;


public class EveryDayRechargeActivityWindow : MonoSwitch
{
    AorWindowBase m_AorWindowBase ;

    AorButton m_btnClose ;

    Text des2;
    Transform m_InfoRoot;
    Text m_CurrentCount;
    Text m_RemainCount;
    Text m_AllCount;
    AorButton m_btn;
    AorButton m_GotAwardBtn;
    Transform m_One;
    Transform m_Two;
    MyScrollList m_MyScrollList;
    List<AwardData> nowDataList;
    Transform m_BottomPanel;
    Slider m_Slider;
    Transform m_NeedRecharge_0;
    Transform m_GetAward;

    ActivityEveryDayRecharge m_currentData;

    string m_scriptName;

    Transform m_Transform;
    AorImage npcIcon;
    AorImage backIcon;
    public override void OnAwake()
    {
        base.OnAwake();

        m_Transform = this.transform;
        m_AorWindowBase = m_Transform.GetComponent<AorWindowBase>();
        // This key selects which activity ShowPanel reads from the model and which one
        // RefreshPanel fetches.
        SetScriptName("active_everday_cash");
        Transform panel = m_Transform.Find("Window#/Panel");
        m_BottomPanel = panel.Find("BottomPanel");


        m_InfoRoot = panel.Find("InfoRoot");

        m_CurrentCount = m_InfoRoot.Find("CurrentCount").GetComponent<Text>();
        m_RemainCount = m_InfoRoot.Find("CurrentCount/NeedRecharge_0/RemainCount").GetComponent<Text>();
        m_AllCount = m_InfoRoot.Find("AllCount").GetComponent<Text>();
        m_btn = m_InfoRoot.Find("btn").GetComponent<AorButton>();
        m_GotAwardBtn = m_InfoRoot.Find("GotAwardBtn").GetComponent<AorButton>();
        m_One = m_InfoRoot.Find("One");
        m_Two = m_InfoRoot.Find("Two");

        m_MyScrollList = panel.Find("InfoRoot/ScrollList").GetComponent<MyScrollList>();

        m_Slider = m_BottomPanel.Find("Sld_Exp").GetComponent<Slider>();

        des2 = this.transform.Find("Window#/Panel/BG2/Time").gameObject.GetComponent<Text>();
        m_NeedRecharge_0 = panel.Find("InfoRoot/CurrentCount/NeedRecharge_0");
        m_GetAward = panel.Find("InfoRoot/CurrentCount/GetAward");


        backIcon = m_Transform.Find("Window#/Panel/Back").GetComponent<AorImage>();
    }

    protected override void Initialization()
    {
        base.Initialization();

        // Sets the backdrop to a translucent black.
        backIcon.color = new Color(0, 0, 0, 0.2627451f);

        m_btnClose = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(m_btnClose, CloseView);
        RefreshPanel();
        // These three subscriptions must match the three removals in CloseView, or the handlers
        // stay registered after the window closes.
        Main.Inst.GlobalEvent.AddEvent(eName.RechargeSucceed, RefreshPanel);
        Main.Inst.GlobalEvent.AddEvent(eName.EveryDayRechargeGotAward, RefreshPanel);
        Main.Inst.GlobalEvent.AddEvent(eName.ModifyActivity, RefreshPanel);
    }

    public void SetScriptName(string scriptName)
    {
        m_scriptName = scriptName;
    }

    void ShowPanel()
    {
        nowDataList = null;
        // Takes the first activity of this type, so the model must hold at least one.
        m_currentData = ActivityModel.Inst.GetActivityListByType<ActivityEveryDayRecharge>(m_scriptName)[0];
        m_CurrentCount.text = m_currentData.CurrentDayRechargeCount.ToString();

        // Remaining amount: with AllCount 60 and 45 recharged, f is 15 and is shown. At 60 or
        // more, the remaining count is hidden and the GetAward marker is shown instead.
        int f = m_currentData.CurrentData.AllCount - m_currentData.CurrentDayRechargeCount;
        if (f > 0)
        {
            m_NeedRecharge_0.gameObject.SetActive(true);
            m_GetAward.gameObject.SetActive(false);
            m_RemainCount.gameObject.SetActive(true);
            m_RemainCount.text = f.ToString();
        }
        else
        {
            m_RemainCount.gameObject.SetActive(false);
            m_NeedRecharge_0.gameObject.SetActive(false);
            m_GetAward.gameObject.SetActive(true);
        }
        m_AllCount.text = m_currentData.CurrentData.AllCount.ToString();

        nowDataList = m_currentData.CurrentData.FixedPreAwardDataList;
        // The scroll list creates one BagItem cell per fixed reward and calls RefreshItem with
        // each index.
        m_MyScrollList.StartUpdataDragInfo(nowDataList.Count, RefreshItem, "TSUprefabs/Common/Items/BagItem");

        m_One.gameObject.SetActive(false);
        m_Two.gameObject.SetActive(false);

        // With two or more optional rewards, the two-slot layout shows entries 0 and 1. Otherwise
        // the single-slot layout shows entry 0, so the list must not be empty.
        if (m_currentData.CurrentData.OptionalPreAwardDataList.Count > 1)//出选项奖励窗口
        {
            m_Two.gameObject.SetActive(true);
            initOptionalAwardPrefab(m_Two.Find("Left"), m_currentData.CurrentData.OptionalPreAwardDataList[0]);
            initOptionalAwardPrefab(m_Two.Find("Right"), m_currentData.CurrentData.OptionalPreAwardDataList[1]);
        }
        else
        {
            m_One.gameObject.SetActive(true);
            initOptionalAwardPrefab(m_One.Find("OptionalAwardPrefab"), m_currentData.CurrentData.OptionalPreAwardDataList[0]);
        }

        m_btn.gameObject.SetActive(false);
        m_GotAwardBtn.gameObject.SetActive(false);
        Text text = m_btn.transform.Find("Text").GetComponent<Text>();
        // State 0 shows the recharge button, 1 shows the claim button and 2 shows the
        // already-claimed button. Any other value leaves both buttons hidden.
        if (m_currentData.CurrentData.State == 0)
        {
            m_btn.gameObject.SetActive(true);
            text.text = Lang.get("EveryDayRechargeActivityWindow_1");

            GameUtils.JustAddOneButtonEvent(m_btn, () =>
            {
                FunctionGuide.Instance.GuideRecharge(false);
            });
        }
        else if (m_currentData.CurrentData.State == 1)
        {
            m_btn.gameObject.SetActive(true);
            text.text = Lang.get("Task_Get");
            GameUtils.JustAddOneButtonEvent(m_btn, () =>
            {
                if (m_currentData.CurrentData.OptionalPreAwardDataList.Count > 1)//出选项奖励窗口
                {
                    // The popup reads this activity back from its StartArgs[0] and does the claim
                    // itself.
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.EveryDayRechargeActivityChooseAwardWindow, m_currentData);
                }
                else
                {
                    // With a single optional reward there is nothing to choose, so choice 1 is
                    // sent directly. The reply marks the day claimed locally, shows the rewards
                    // and refetches the panel.
                    GameNetBase.getNet<ActivityNet>().Get(m_currentData.sid, m_currentData.CurrentData.Sid, 1, delegate (ErlArray erlArray)
                       {
                           m_currentData.CurrentData.State = 2;
                           List<AwardData> awardDataList = PlayerModel.Inst.ParseAward(erlArray, 2);
                           GetAwardManager.Instance.ShowGetAwardWindow(awardDataList);
                           RefreshPanel();
                       });
                }
            });
        }
        else if (m_currentData.CurrentData.State == 2)
        {
            m_GotAwardBtn.gameObject.SetActive(true);
        }

        Transform _panel = m_BottomPanel.Find("ScrollList/Panel");
        GameObject _rewardPrefab = m_BottomPanel.Find("BoxPrefab").gameObject;
        GridLayoutGroup _group = m_BottomPanel.Find("ScrollList/Panel").GetComponent<GridLayoutGroup>();
        // Enables the grid so it lays out the new boxes, then disables it a frame later. With the
        // grid off, a box moved to the last sibling when its reward popup opens keeps its
        // position.
        _group.enabled = true;
        GameUtils.ClearChildren(_group.transform);

        int count = m_currentData.ActivityEveryDayRechargeDataList.Count;
        for (int i = 0; i < count; i++)
        {
            GameObject go = GameUtils.addChild(_rewardPrefab, _group.transform, true);
            go.name = (i + 1).ToString();
            initBoxAwardPrefab(go.transform, i);
        }
        Vector2 v = _group.spacing;
        // Spreads the 100-unit-wide boxes across 758 units using integer division. For example, 7
        // boxes give (758 − 700) / 6 = 9, so at least two days are required.
        v.x = (758 - count * 100) / (count - 1);
        _group.spacing = v;

        GameUtils.DelayFrameExcute(1, () =>
        {
            _group.enabled = false;
        });
        // Progress runs over count − 1 gaps between boxes: 3 completed days out of 7 boxes gives 3
        // / 6 = 0.5.
        m_Slider.value = m_currentData.CompletedDayCount / (float)(count - 1);
        CurTime();
        TimerManager.AddTimer(1, CurTime);
    }

    /// <summary>
    /// Fills an optional-reward slot with its item and sets the caption through the quality colour
    /// of the item's ItemConfig, looked up by the reward sid.
    /// </summary>
    void initOptionalAwardPrefab(Transform tran, AwardData data)
    {
        ItemPref item = tran.Find("BagItem").GetComponent<ItemPref>();
        item.SetData(data, true);
        item.ShowName(false);

        Text desc = tran.Find("back1/Text").GetComponent<Text>();
        ItemConfig config = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(data.sid);
        desc.text = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(config.quality), "");
    }

    /// <summary>
    /// The last day's box uses the FinalReward look when it has at most one extra reward and shows
    /// ExtraPreAwardDataList[0], so it needs at least one. Every other box uses the Normal look,
    /// with an icon that toggles a popup listing all of that day's extra rewards.
    /// </summary>
    void initBoxAwardPrefab(Transform tran, int index)
    {
        Transform FinalReward = tran.Find("FinalReward");
        Transform Normal = tran.Find("Normal");
        Transform _rewardRoot = tran.Find("rewardRoot");
        FinalReward.gameObject.SetActive(false);
        Normal.gameObject.SetActive(false);
        _rewardRoot.gameObject.SetActive(false);
        if (index.Equals(m_currentData.ActivityEveryDayRechargeDataList.Count - 1) && m_currentData.ActivityEveryDayRechargeDataList[index].ExtraPreAwardDataList.Count <= 1)//先处理最后一个奖励
        {
            FinalReward.gameObject.SetActive(true);
            Text text = FinalReward.Find("Text").GetComponent<AorText>();
            text.text = GameUtils.GetChineseNumDesc(index + 1) + " " + Lang.get("Unit_Day");
            ItemPref item = FinalReward.Find("BagItem").GetComponent<ItemPref>();
            item.SetData(m_currentData.ActivityEveryDayRechargeDataList[index].ExtraPreAwardDataList[0], true);
            item.ShowName(false);
        }
        else
        {
            Normal.gameObject.SetActive(true);

            GridLayoutGroup _grid = _rewardRoot.Find("ScrollList/Panel").GetComponent<GridLayoutGroup>();
            RectTransform rect = _grid.transform as RectTransform;
            // More than two rewards anchor the grid to the top-left so it grows from the corner.
            // Two or fewer centre it.
            if (m_currentData.ActivityEveryDayRechargeDataList[index].ExtraPreAwardDataList.Count > 2)
            {
                rect.anchorMax = new Vector2(0, 1);
                rect.anchorMin = new Vector2(0, 1);
                rect.pivot = new Vector2(0, 1);
                _grid.childAlignment = TextAnchor.UpperLeft;
            }
            else
            {
                rect.anchorMax = Vector2.one * 0.5f;
                rect.anchorMin = Vector2.one * 0.5f;
                rect.pivot = Vector2.one * 0.5f;
                _grid.childAlignment = TextAnchor.MiddleCenter;
            }
            rect.localPosition = Vector3.zero;

            GameObject _rewardPrefab = _rewardRoot.Find("ScrollList/BagItem").gameObject;
            for (int i = 0; i < m_currentData.ActivityEveryDayRechargeDataList[index].ExtraPreAwardDataList.Count; i++)
            {
                GameObject go = GameUtils.addChild(_rewardPrefab, _grid.transform, true);
                go.SetActive(true);
                go.transform.localScale = Vector3.one * 0.8f;
                ItemPref item = go.GetComponent<ItemPref>();
                item.SetData(m_currentData.ActivityEveryDayRechargeDataList[index].ExtraPreAwardDataList[i],true);
            }



            AorButton btn = Normal.Find("Icon").GetComponent<AorButton>();
            GameUtils.JustAddOneButtonEvent(btn, () =>
            {
                // Toggles the reward popup, and each time it opens, the mask button is bound to
                // close it.
                _rewardRoot.gameObject.SetActive(!_rewardRoot.gameObject.activeSelf);
                if (_rewardRoot.gameObject.activeSelf)
                {
                    // Moving the box to the last sibling draws it and its popup above the
                    // neighbouring boxes.
                    tran.SetAsLastSibling();

                    AorButton mask = _rewardRoot.Find("mask").GetComponent<AorButton>();
                    GameUtils.JustAddOneButtonEvent(mask, () =>
                    {
                        _rewardRoot.gameObject.SetActive(false);
                    });
                }
            });

            Text desc = Normal.Find("back3/Text").GetComponent<AorText>();
            desc.text = GameUtils.GetChineseNumDesc(index + 1) + " " + Lang.get("Unit_Day");

            Transform current = Normal.Find("current");
            Transform state = Normal.Find("state");
            current.gameObject.SetActive(false);
            state.gameObject.SetActive(false);


            // The current-day marker goes on the box whose 1-based day equals CurrentDay, unless
            // that day's state is 2.
            if (m_currentData.ActivityEveryDayRechargeDataList[index].State != 2)
            {
                current.gameObject.SetActive(index + 1 == m_currentData.CurrentDay);
            }

            // The state mark shows on every earlier day, and on today once today's recharge
            // reaches that day's AllCount. For example, with CurrentDay 3, boxes 1 and 2 are
            // always marked, and box 3 is marked only when the target is met.
            if ((m_currentData.CurrentDayRechargeCount >= m_currentData.ActivityEveryDayRechargeDataList[index].AllCount && m_currentData.CurrentDay == index + 1)
                || (m_currentData.CurrentDay > index + 1))
            {
                state.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The params signature lets this method be registered as a global event handler; the arguments
    /// are ignored.
    /// </summary>
    void RefreshPanel(params object[] args)
    {
        ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet(m_scriptName, ShowPanel);
    }
    /// <summary>
    /// for scrollView
    /// </summary>
    /// <param name="Trns"></param>
    /// <param name="index"></param>
    void RefreshItem(Transform Trns, int index)
    {
        ItemPref item = Trns.GetComponent<ItemPref>();
        if (null == item)
        {
            item = Trns.gameObject.AddComponent<ItemPref>();
        }
        // Shrinks each fixed-reward cell to 0.8 scale.
        item.transform.localScale = Vector3.one * 0.8f;
        item.SetData(nowDataList[index], true);
        item.ShowName(true);
    }

    void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.EveryDayRechargeActivityWindow, null);
        Main.Inst.GlobalEvent.RemoveEvent(eName.RechargeSucceed, RefreshPanel);
        Main.Inst.GlobalEvent.RemoveEvent(eName.EveryDayRechargeGotAward, RefreshPanel);
        Main.Inst.GlobalEvent.RemoveEvent(eName.ModifyActivity, RefreshPanel);
        TimerManager.RemoveTimer(CurTime);
    }

    void CurTime()
    {
        // Despite its name, this value is the end time, startTime plus durationTime. The
        // difference from now is the number of seconds left, formatted as hours, minutes and
        // seconds.
        long beginTime = m_currentData.startTime + m_currentData.durationTime;
        long currentTime = TimeKit.GetSecondTime();
        long dt = beginTime - currentTime;
        string _timePoint = GameUtils.ConvertSecondSTo_h_m_s(dt);
        des2.text = _timePoint;
    }
}
