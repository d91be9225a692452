/*
 * Shows a palace treasure activity with the same layout and flow as the map boss item: a
 * per-second countdown while enabled, a red point, and state-driven button and icon updated
 * immediately and again on a TimerManager delay. A click loads detail data when it has not been
 * fetched yet, then opens the palace treasure window. OnDestroy removes the timer.
 */
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;

public class PalaceTreasureActivityItem : MonoBehaviour {
    AorImage m_state;
    UnityEngine.UI.Text m_timeText;
    AorButton m_Btn;
    ActivityShortInfo m_currentData;

    Transform m_Transform;
    RedPointPref m_RedPointPref;
    bool m_bFirstInit = true;
    void Awake()
    {
        m_Transform = transform;
        m_state = m_Transform.Find("state").GetComponent<AorImage>();
        m_timeText = m_Transform.Find("Text").GetComponent<UnityEngine.UI.Text>();
        m_Btn = m_Transform.Find("Btn").GetComponent<AorButton>();
        m_RedPointPref = m_Transform.Find("RedPointPref").GetComponent<RedPointPref>();
    }

    /// <summary>
    /// CountDown is invoked by name from the moment the object is enabled, every second.
    /// </summary>
    protected void OnEnable()
    {
        this.InvokeRepeating("CountDown", 0, 1);
    }
    protected void OnDisable()
    {
        if (this.IsInvoking("CountDown"))
        {
            this.CancelInvoke("CountDown");
        }
    }
    /// <summary>
    /// DelayHandle must run after m_currentData is set, because it reads State from it.
    /// </summary>
    public void InitView(ActivityShortInfo data)
    {
        m_currentData = data;
        m_RedPointPref.InitActivityTip_Sid(data.sid);
        if (m_bFirstInit)
        {
            m_bFirstInit = false;
        }
        this.DelayHandle();
        TimerManager.AddTimer(m_currentData.DelaySecondsHandle(), this.DelayHandle, true);
        GameUtils.JustAddOneButtonEvent(m_Btn, delegate
        {
            CallBack NetSuccessCallBack = new CallBack(() =>
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.PalaceTreasureActivityWindow, m_currentData);
                m_RedPointPref.InitActivityTip_Sid(data.sid);
            });

            if (data.AccessedNet)
            {
                NetSuccessCallBack();
                return;
            }
            // On success the callback opens the window; the red point is refreshed with the sid
            // captured from this InitView call.
            ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet(data.scriptName, NetSuccessCallBack, "");
        });
    }

    void CountDown()
    {
        m_timeText.text = m_currentData.DurationTimeCountDownContent;
    }
    /// <summary>
    /// Takes transform afresh, then parents with worldPositionStays false and resets the scale to
    /// one.
    /// </summary>
    public void SetParent(Transform parent)
    {
        m_Transform = transform;
        m_Transform.SetParent(parent, false);
        m_Transform.localScale = Vector3.one;
    }

    /// <summary>
    /// For example, State 2 hides both the button and the icon and removes the activity from
    /// ActivityModel by sid.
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
    /// Pairs with the AddTimer call in InitView.
    /// </summary>
    void OnDestroy()
    {
        TimerManager.RemoveTimer(this.DelayHandle);
    }
}
