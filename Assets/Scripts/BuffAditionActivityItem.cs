/*
 * Drives one activity entry in a list. Awake caches the child widgets, and InitView binds an
 * ActivityShortInfo, sets the state icon and red dot, and fills the description either at once or
 * after a network fetch. While the object is enabled, a repeating one-second invoke copies the
 * countdown text from the bound data. A TimerManager timer reruns the state-icon logic after the
 * data's delay, and OnDestroy removes it. DelayHandle reads m_currentData without a null check, so
 * InitView has to bind data before that handler runs.
 */
using UnityEngine;
using BattleSystem;
using UnityEngine.UI;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaCore;

public class BuffAditionActivityItem : MonoBehaviour
{
    AorImage m_state;
    Text m_timeText;
    Text m_desc;
    GameObject m_kRedPoint;
    ActivityShortInfo m_currentData;
    Transform m_Transform;
    /// <summary>
    /// The red dot can only appear on the first InitView call; every later call hides it.
    /// </summary>
    bool m_bFirstInit = true;

    protected void Awake()
    {
        m_Transform = transform;
        m_state = m_Transform.Find("state").GetComponent<AorImage>();
        m_timeText = m_Transform.Find("Text").GetComponent<Text>();
        m_desc = m_Transform.Find("nameBack/Text").GetComponent<Text>();
        m_kRedPoint = m_Transform.Find("RedPointPref").gameObject;
    }

    protected void OnEnable()
    {
        InvokeRepeating("CountDown", 0f, 1f);
    }

    protected void OnDisable()
    {
        if (IsInvoking("CountDown"))
        {
            CancelInvoke("CountDown");
        }
    }

    public void InitView(ActivityShortInfo data)
    {
        m_currentData = data;
        // Sets the state icon for the current state now; the timer added next reapplies it once
        // the delay given by the data has passed.
        DelayHandle();
        //开启延时
        TimerManager.AddTimer(m_currentData.DelaySecondsHandle(), DelayHandle, true);

        if (!m_bFirstInit)
        {
            m_kRedPoint.SetActive(false);
        }
        else if(m_currentData.State != 0)
        {
            m_kRedPoint.SetActive(!ActivityModel.Inst.HasCloseView);
        }else
        {
            m_kRedPoint.SetActive(false);
        }
        
        if (m_bFirstInit)
        {
            m_bFirstInit = false;
        }
        //获取详情
        CallBack callBack = new CallBack(() =>
        {
            ActivityDataBuff detailData = ActivityModel.Inst.GetActivityDetailDataBySid<ActivityDataBuff>(data.sid);
            m_desc.text = detailData.desc;
        });

        // Details that were already fetched fill the description at once, and the network request
        // is skipped.
        if (data.AccessedNet)
        {
            callBack.Invoke();
            return;
        }

        ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet(data.scriptName, callBack);
    }

    void CountDown()
    {
        // The repeating invoke starts in OnEnable, so it can fire before InitView has bound any
        // data.
        if (m_currentData == null)
            return;

        m_timeText.text = m_currentData.DurationTimeCountDownContent;
    }

    public void SetParent(Transform parent)
    {
        m_Transform.SetParent(parent, false);
        m_Transform.localScale = Vector3.one;
    }

    void DelayHandle()
    {
        m_state.gameObject.SetActive(true);
        // State 0 shows the preparing icon; every other state shows the takeEffect icon.
        m_state.LoadImage("Ui/Activity/Activity2_RGB", m_currentData.State == 0 ? "icon_preparing" : "icon_takeEffect");

        // State 2 also removes the activity from the model by its sid.
        if (2 == m_currentData.State)
        {
            ActivityModel.Inst.DeletActivity(m_currentData.sid);
        }
    }

    void OnDestroy()
    {
        TimerManager.RemoveTimer(DelayHandle);
    }
}
