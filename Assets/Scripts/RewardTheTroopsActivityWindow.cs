/*
 * Drives a window with two daily claim slots, index 0 and 1, mapped to config sids 521210 and
 * 521211. SetActivityShortInfo stores the config and calls Init, which picks the starting slot and
 * draws it; this relies on the Transform cached in Awake. While the window is enabled, ShowPanel
 * reruns every second, so the button follows the clock: nothing before a slot's window, a free
 * claim inside it, and a claim paid in Rmb after it. Each successful claim updates player
 * resources locally, records the sid in ActivityModel's claimed list and redraws.
 */
using UnityEngine;
using YoukiaUnity;
using YoukiaCore;
using UnityEngine.UI;
using System;
/// <summary>
/// 神兵巨惠
/// </summary>
class RewardTheTroopsActivityWindow : MonoBehaviour
{
    /// <summary>
    /// Supplies OpenTime and FinalOpenTime, both indexed by slot, with each entry holding a start
    /// and an end in seconds.
    /// </summary>
    ActivityConfig m_ActivityConfig;
    Transform m_parent;
    ActivityShortInfo m_currentData;
    RedPointPref m_kRedPoint_1;
    RedPointPref m_kRedPoint_2;
    RedPointPref m_kRedPoint_GetAward;
    /// <summary>
    /// The selected slot, 0 or 1. It picks the sid, the time window and which tab is highlighted.
    /// </summary>
    int m_currentIndex = 0;
    Transform m_Transform;
    /// <summary>
    /// Set once the two slot labels are written, so the per-second redraw leaves them alone.
    /// </summary>
    bool m_inited = false;
    void Awake()
    {
        m_Transform = this.transform;
        m_kRedPoint_1 = GameUtils.GetChild<RedPointPref>(m_Transform, "getTimeBack521210/RedPointPref", true);
        m_kRedPoint_2 = GameUtils.GetChild<RedPointPref>(m_Transform, "getTimeBack521211/RedPointPref", true);
        m_kRedPoint_GetAward = GameUtils.GetChild<RedPointPref>(m_Transform, "Btn/RedPointPref", true);
        // Each tab's red point is bound to its slot once here; InitItem then only shows or hides
        // it.
        m_kRedPoint_1.InitActivtyTroopAward(0);
        m_kRedPoint_2.InitActivtyTroopAward(1);
    }

    /// <summary>
    /// When both slots pass CheckRewardTheTroops, slot 1 wins because it is checked last. When
    /// neither passes, the current index, initially 0, is kept.
    /// </summary>
    void Init()
    {
        if (ActivityModel.Inst.CheckRewardTheTroops(0))
            m_currentIndex = 0;
        if (ActivityModel.Inst.CheckRewardTheTroops(1))
            m_currentIndex = 1;
        ShowPanel();
    }

    /// <summary>
    /// InvokeRepeating with zero delay draws at once and then every second. OnDisable cancels it,
    /// so the refresh runs only while the window is enabled.
    /// </summary>
    void OnEnable() { InvokeRepeating("ShowPanel", 0, 1); }
    void OnDisable() { CancelInvoke(); }

    /// <summary>
    /// Invoked by name through InvokeRepeating, so renaming it silently stops the periodic refresh.
    /// </summary>
    void ShowPanel()
    {
        InitItem();
    }

    void InitItem()
    {
        AorImage m_AorImgItem1 = m_Transform.Find("getTimeBack521210").GetComponent<AorImage>();
        AorImage m_AorImgItem2 = m_Transform.Find("getTimeBack521211").GetComponent<AorImage>();
       
        // The selected tab image is fully opaque and the other is fully transparent; this is how
        // the selection is marked.
        m_AorImgItem1.color = m_currentIndex == 0 ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, 0);
        m_AorImgItem2.color = 1 == m_currentIndex ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, 0);

        AorButton m_AorBtnItem1 = m_AorImgItem1.transform.GetComponent<AorButton>();
        AorButton m_AorBtnItem2 = m_AorImgItem2.transform.GetComponent<AorButton>();

        // Tab clicks redraw only when they actually change the selection.
        GameUtils.JustAddOneButtonEvent(m_AorBtnItem1, () =>
        {
            if (m_currentIndex != 0)
            {
                m_currentIndex = 0;
                ShowPanel();
            }
        });
        GameUtils.JustAddOneButtonEvent(m_AorBtnItem2, () =>
        {
            if (1 != m_currentIndex)
            {
                m_currentIndex = 1;
                ShowPanel();
            }
        });

        Text m_TextItem1 = m_AorImgItem1.transform.Find("Text").GetComponent<Text>();
        Text m_TextItem2 = m_AorImgItem2.transform.Find("Text").GetComponent<Text>();

        GameObject m_state = m_Transform.Find("state").gameObject;
        GameObject m_price = m_Transform.Find("priceBack").gameObject;
        Text m_priceText = m_Transform.Find("priceBack/Text").GetComponent<Text>();
        AorButton m_btn = m_Transform.Find("Btn").GetComponent<AorButton>();
        // The labels come from FinalOpenTime, converted from seconds to hours and minutes, and are
        // written only on the first draw.
        if (!m_inited)
        {
            m_TextItem1.text = GameUtils.ConvertSecondSTo_h_m(m_ActivityConfig.FinalOpenTime[0][0]) + "-" + GameUtils.ConvertSecondSTo_h_m(m_ActivityConfig.FinalOpenTime[0][1]);
            m_TextItem2.text = GameUtils.ConvertSecondSTo_h_m(m_ActivityConfig.FinalOpenTime[1][0]) + "-" + GameUtils.ConvertSecondSTo_h_m(m_ActivityConfig.FinalOpenTime[1][1]);
            m_inited = true;
        }
        m_TextItem1.transform.localScale = m_currentIndex == 0 ? Vector3.one * 1.2f : Vector3.one;
        m_TextItem2.transform.localScale = 1 == m_currentIndex ? Vector3.one * 1.2f : Vector3.one;
        // A start/end pair in seconds that is compared below with nowTime_sec; the claim logic
        // uses this, not FinalOpenTime.
        int[] m_openTimeVec = m_ActivityConfig.OpenTime[m_currentIndex];
        int _sid = m_currentIndex == 0 ? 521210 : 521211;
        RewardTroopsActivityConfig _RewardTroopsActivityConfig = ConfigManager.Instance.GetConfigFromDic<RewardTroopsActivityConfig>(_sid);
        int Price = _RewardTroopsActivityConfig.cost;

        // A sid already in RewardTheTroopsList means the slot is claimed: the state marker shows,
        // and the price and button are hidden.
        bool reward = ActivityModel.Inst.RewardTheTroopsList.Contains(_sid);
        m_state.SetActive(reward);
        m_priceText.text = Price.ToString();
        m_kRedPoint_GetAward.InitActivtyTroopAward(m_currentIndex);
        // Only the unselected tab's red point stays visible. The selected slot is covered by the
        // GetAward red point bound to m_currentIndex.
        if (m_currentIndex == 0)
        {
            m_kRedPoint_1.Hide();
            m_kRedPoint_2.Show();
        }
        else
        {
            m_kRedPoint_1.Show();
            m_kRedPoint_2.Hide();
        }
        if (reward)
        {
            m_price.SetActive(false);
            m_btn.gameObject.SetActive(false);
        }
        else
        {
            Text m_btnText = m_btn.transform.Find("Text").GetComponent<Text>();
            DateTime _DateTime = GameUtils.GetDateTime((int)TimeKit.GetNowUnixTime());
            // Seconds into the day of the DateTime returned by TimeKit.GetDateTime(0); for
            // example, 13:30 gives 48600.
            int nowTime_sec = (int)TimeKit.GetDateTime(0).TimeOfDay.TotalSeconds;
            // Before the window nothing is offered. Inside it, with both ends inclusive, the claim
            // is free and sends 0 as the second argument. After it, the price shows, the claim
            // sends 1 and costs Rmb.
            if (nowTime_sec < m_openTimeVec[0])
            {
                m_price.SetActive(false);
                m_btn.gameObject.SetActive(false);
            }
            else if (nowTime_sec >= m_openTimeVec[0] && nowTime_sec <= m_openTimeVec[1])
            {
                m_price.SetActive(false);
                m_btn.gameObject.SetActive(true);
                m_btnText.text = Lang.get("Task_Get");
                GameUtils.JustAddOneButtonEvent(m_btn, () =>
                {
                    // If CheckCoinEnough reports the Pve resource already at Pve_Max, the claim is
                    // refused with a floating message and no request is sent.
                    if (PlayerModel.Inst.CheckCoinEnough(ResType.Res_Pve, GameUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.Pve_Max)), false))
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("RewardTheTroopsActivityWindow_1"), 0.5f, 0f, false);
                        return;
                    }
                    else
                    {
                        // When the grant would be capped below the configured count, the player
                        // must confirm the partial grant first.
                        int _targetCount = TargetCount(_RewardTroopsActivityConfig);
                        if (_RewardTroopsActivityConfig.count != _targetCount)
                        {
                            PopViewManager.Instance.ShowConfirmView(Lang.get("RewardTheTroopsActivityWindow_6") + " " + GameUtils.GetGlobalDef(GlobalDef.Pve_Max) + Lang.get("RewardTheTroopsActivityWindow_7"),
                                Lang.get("Common_Title"), null, (obj) =>
                                 {
                                     // On success the client mirrors the grant: it adds the capped
                                     // amount to Pve and xcount to Pvp, records the sid so the
                                     // slot shows as claimed, redraws and raises
                                     // RewardTheTroopsRedPoint.
                                     GameNetBase.getNet<ActivityNet>().GetPvePortGetPve(_sid, 0, (ErlArray erlArray) =>
                                       {
                                           PopViewManager.Instance.ShowFloatView(Lang.get("RewardTheTroopsActivityWindow_5") + " " + _RewardTroopsActivityConfig.xcount + "，" + Lang.get("RewardTheTroopsActivityWindow_2") + " " + _targetCount, 0.5f, 0f, false);
                                           PlayerModel.Inst.AddCoinResource(ResType.Res_Pve, _targetCount);
                                           PlayerModel.Inst.AddCoinResource(ResType.Res_Pvp, _RewardTroopsActivityConfig.xcount);
                                           ActivityModel.Inst.RewardTheTroopsList.Add(_sid);
                                           InitItem();
                                           Main.Inst.GlobalEvent.DispatchEvent(eName.RewardTheTroopsRedPoint);
                                       });
                                 });
                        }
                        else
                        {
                            // An uncapped free claim needs no confirmation; the callback makes the
                            // same local updates.
                            GameNetBase.getNet<ActivityNet>().GetPvePortGetPve(_sid, 0, (ErlArray erlArray) =>
                               {
                                   PopViewManager.Instance.ShowFloatView(Lang.get("RewardTheTroopsActivityWindow_5") + " " + _RewardTroopsActivityConfig.xcount + "，" + Lang.get("RewardTheTroopsActivityWindow_2") + " " + _targetCount , 0.5f, 0f, false);
                                   PlayerModel.Inst.AddCoinResource(ResType.Res_Pve, _targetCount);
                                   PlayerModel.Inst.AddCoinResource(ResType.Res_Pvp, _RewardTroopsActivityConfig.xcount);
                                   ActivityModel.Inst.RewardTheTroopsList.Add(_sid);
                                   InitItem();
                                   Main.Inst.GlobalEvent.DispatchEvent(eName.RewardTheTroopsRedPoint);
                               });
                        }
                  

                    }
                });

            }
            else if (nowTime_sec > m_openTimeVec[1])
            {
                m_price.SetActive(true);
                m_btn.gameObject.SetActive(true);
                m_btnText.text = Lang.get("RewardTheTroopsActivityWindow_3");
                // A paid claim checks the Pve cap first, then checks Rmb against the configured
                // cost; a shortfall goes to ShowNoEnoughRmb.
                GameUtils.JustAddOneButtonEvent(m_btn, () =>
                {
                    if (PlayerModel.Inst.CheckCoinEnough(ResType.Res_Pve, GameUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.Pve_Max)), false))
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("RewardTheTroopsActivityWindow_1"), 0.5f, 0f, false);
                        return;
                    }
                    else if (PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, Price, false))
                    {
                        int _targetCount = TargetCount(_RewardTroopsActivityConfig);
                        if (_RewardTroopsActivityConfig.count != _targetCount)
                        {
                            PopViewManager.Instance.ShowConfirmView(Lang.get("RewardTheTroopsActivityWindow_6") + " " + GameUtils.GetGlobalDef(GlobalDef.Pve_Max) + Lang.get("RewardTheTroopsActivityWindow_7"),
                                Lang.get("Common_Title"), null, (obj) =>
                                 {
                                     GameNetBase.getNet<ActivityNet>().GetPvePortGetPve(_sid, 1, (ErlArray erlArray) =>
                                       {
                                           PopViewManager.Instance.ShowFloatView(Lang.get("RewardTheTroopsActivityWindow_5") + " " + _RewardTroopsActivityConfig.xcount + "，" + Lang.get("RewardTheTroopsActivityWindow_2") + " " + _targetCount , 0.5f, 0f, false);
                                           PlayerModel.Inst.AddCoinResource(ResType.Res_Pve, _targetCount);
                                           // Paid callbacks also deduct Price from Rmb locally, on
                                           // top of the Pve and Pvp grants.
                                           PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, Price);
                                           PlayerModel.Inst.AddCoinResource(ResType.Res_Pvp, _RewardTroopsActivityConfig.xcount);
                                           ActivityModel.Inst.RewardTheTroopsList.Add(_sid);
                                           InitItem();
                                           Main.Inst.GlobalEvent.DispatchEvent(eName.RewardTheTroopsRedPoint);
                                       });
                                 });
                        }
                        else
                        {
                            // Even when uncapped, a paid claim asks for confirmation before
                            // sending.
                            PopViewManager.Instance.ShowConfirmView(Lang.get("ActivityTroopTips"), "", "", (args) =>
                            {
                                GameNetBase.getNet<ActivityNet>().GetPvePortGetPve(_sid, 1, (ErlArray erlArray) =>
                                   {
                                       PopViewManager.Instance.ShowFloatView(Lang.get("RewardTheTroopsActivityWindow_5") + " " + _RewardTroopsActivityConfig.xcount + "，" + Lang.get("RewardTheTroopsActivityWindow_2") + " " + _targetCount , 0.5f, 0f, false);
                                       PlayerModel.Inst.AddCoinResource(ResType.Res_Pve, _targetCount);
                                       PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, Price);
                                       PlayerModel.Inst.AddCoinResource(ResType.Res_Pvp, _RewardTroopsActivityConfig.xcount);
                                       ActivityModel.Inst.RewardTheTroopsList.Add(_sid);
                                       InitItem();
                                       Main.Inst.GlobalEvent.DispatchEvent(eName.RewardTheTroopsRedPoint);
                                   });
                            });
                        }
                   
  
                    }
                    else
                    {
                        GameUtils.ShowNoEnoughRmb();
                    }
                });
            }
        }
    }

    /// <summary>
    /// Entry point from the owning window: it casts the info's config to ActivityConfig, renames
    /// the GameObject to scriptName$sid and runs Init.
    /// </summary>
    public void SetActivityShortInfo(ActivityShortInfo info)
    {
        m_currentData = info;
        m_ActivityConfig = info.config as ActivityConfig;
        this.name = m_currentData.scriptName + "$" + m_currentData.sid;
        Init();
    }

    /// <summary>
    /// Reparents without keeping the world position, then resets scale to one so the window fits
    /// the parent's layout.
    /// </summary>
    public void SetParent(Transform parent)
    {
        m_parent = parent;
        m_Transform.SetParent(m_parent, false);
        m_Transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Returns the Pve amount actually granted: the configured count, capped at the room left below
    /// Pve_Max. With max 100, PvePoint 70 and count 50, the surplus is 30, so 30 is granted. With
    /// PvePoint 20, the surplus is 80, so the full 50 is granted.
    /// </summary>
    int TargetCount(RewardTroopsActivityConfig _RewardTroopsActivityConfig)
    {
        int _MaxCount = GameUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.Pve_Max));
        int surplus_Count = _MaxCount - PlayerModel.Inst.PvePoint;

        int _targetCount = 0;
        if (surplus_Count >= _RewardTroopsActivityConfig.count)
            _targetCount = _RewardTroopsActivityConfig.count;
        else
            _targetCount = surplus_Count;

        return _targetCount;
    }

    void OnDestroy()
    {

    }
}
