/*
 * Shows one rank or target activity: a state icon, a countdown text refreshed every second while
 * enabled, and a button that opens the window matching the scriptName. InitView stores the data,
 * sets the red point, wires the button and runs DelayHandle once, then registers DelayHandle with
 * TimerManager to run again after the activity's delay. OnDestroy removes that timer. A click
 * fetches detail data from the network first unless the data is marked as already fetched.
 */
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;

public class CommonRankActivityItem : MonoBehaviour {
    AorImage m_state;
    UnityEngine.UI.Text m_timeText;
    AorButton m_Btn;
    ActivityShortInfo m_currentData;

    Transform m_Transform;
    RedPointPref m_kRedPointPref;

    protected void Awake()
    {
        m_Transform = transform;
        m_state = m_Transform.Find("state").GetComponent<AorImage>();
        m_timeText = m_Transform.Find("Text").GetComponent<UnityEngine.UI.Text>();
        m_Btn = m_Transform.Find("Btn").GetComponent<AorButton>();
        m_kRedPointPref = m_Transform.Find("Btn/RedPointPref").GetComponent<RedPointPref>();
    }

    /// <summary>
    /// Starts with no delay and repeats every second; the call is by string name, so renaming
    /// CountDown stops the countdown without any error.
    /// </summary>
    protected void OnEnable()
    {
        this.InvokeRepeating("CountDown", 0, 1);
    }
    /// <summary>
    /// Pairs with OnEnable, so disabling and re-enabling does not stack a second repeating call.
    /// </summary>
    protected void OnDisable()
    {
        if (this.IsInvoking("CountDown"))
        {
            this.CancelInvoke("CountDown");
        }
    }
    /// <summary>
    /// DelayHandle runs immediately so the button and icon match the current state before the timer
    /// fires.
    /// </summary>
    public void InitView(ActivityShortInfo data)
    {
        m_currentData = data;
        m_kRedPointPref.InitActivityTip_Sid(m_currentData.sid);
        GameUtils.JustAddOneButtonEvent(m_Btn, this.SwitchWindow);
        this.DelayHandle();
        TimerManager.AddTimer(m_currentData.DelaySecondsHandle(), this.DelayHandle, true);
    }

    /// <summary>
    /// A scriptName missing from the switch refreshes the red point but opens no window.
    /// </summary>
    void SwitchWindow()
    {
        CallBack NetSuccessCallBack = new CallBack(() =>
        {
            m_kRedPointPref.InitActivityTip_Sid(m_currentData.sid);
            switch (m_currentData.scriptName)
            {
                case "active_consume_target":
                case "active_monster_score":
                case "active_plunder_score":
                case "active_feats":
                case "active_collect_target_rank":
                case "active_collect_target":
                case "active_collect_resource_rank":
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.PersonRankActivityWindow, m_currentData);
                    break;
                case "active_duplicate_star_rank":
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.LevelStarRankActivityWindow, m_currentData);
                    break;
                case "active_castle_rank":
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.CityLevelRankActivityWindow, m_currentData);
                    break;
                case "active_corps_town_rank":
                case "active_corps_level":
                case "active_corps_town_score":
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyRankActivityWindow, m_currentData);
                    break;
                case "active_sign_in":
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.TimeSignInActivityWindow, m_currentData);
                    break;
            }
        });

        // When AccessedNet is set, the window opens at once; otherwise the same callback runs
        // after the detail request succeeds, with sid passed as a string.
        if (m_currentData.AccessedNet)
        {
            NetSuccessCallBack();
            return;
        }
        ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet(m_currentData.scriptName, NetSuccessCallBack, m_currentData.sid.ToString());
    }

    public void SetParent(Transform parent)
    {
        m_Transform.SetParent(parent, false);
        m_Transform.localScale = Vector3.one;
    }

    /// <summary>
    /// The guard covers the first tick, which OnEnable can fire before InitView has stored any
    /// data.
    /// </summary>
    void CountDown()
    {
        if (m_currentData == null)
        {
            return;
        }
        m_timeText.text = m_currentData.DurationTimeCountDownContent;
    }

    /// <summary>
    /// State 0 hides the button and shows the icon as "icon_preparing". State 1 shows the button
    /// and hides the icon, whose sprite is set to "icon_takeEffect". State 2 hides both and removes
    /// the activity from ActivityModel by sid.
    /// </summary>
    void DelayHandle()
    {
        m_Btn.gameObject.SetActive(1 == m_currentData.State);
        m_state.gameObject.SetActive(m_currentData.State == 0);
        m_state.LoadImage("Ui/Activity/Activity2_RGB", m_currentData.State == 0 ? "icon_preparing" : "icon_takeEffect");
        if (2 == m_currentData.State)
        {
            ActivityModel.Inst.DeletActivity(m_currentData.sid);
        }
    }

    /// <summary>
    /// Unregisters DelayHandle so TimerManager does not call into a destroyed component.
    /// </summary>
    void OnDestroy()
    {
        TimerManager.RemoveTimer(this.DelayHandle);
    }
}
