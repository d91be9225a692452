/*
 * Shows an exchange activity with a countdown refreshed every second while enabled. The button is
 * wired to open the exchange window only once detail data exists, either at once when AccessedNet
 * is set or after a network request otherwise.
 */
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;
using UnityEngine.UI;

public class ExchangeActivityViewItem : MonoBehaviour {

    AorImage m_state;
    Text m_timeText;
    AorButton m_Btn;
    ActivityShortInfo m_currentData;

    Transform m_Transform;

    protected void Awake()
    {
        m_Transform = transform;
        m_state = m_Transform.Find("state").GetComponent<AorImage>();
        m_timeText = m_Transform.Find("Text").GetComponent<Text>();
        m_Btn = m_Transform.Find("Btn").GetComponent<AorButton>();
    }

    /// <summary>
    /// Repeats CountDown every second from the moment the object is enabled.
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
    /// The click handler is attached inside NetSuccessCallBack, so until that callback runs this
    /// component gives the button no handler.
    /// </summary>
    public void InitView(ActivityShortInfo data)
    {
        m_currentData = data;

        CallBack NetSuccessCallBack = new CallBack(
            () =>
            {
                GameUtils.JustAddOneButtonEvent(m_Btn, delegate
            {
                // 兑换活动窗口
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.ExchangeActivityWindow, m_currentData);
            });
            });

        // Fills the text immediately instead of waiting for the next repeating tick.
        this.CountDown();
        if (data.AccessedNet)
        {
            NetSuccessCallBack();
            return;
        }
        // Passes an empty string as the last argument, where CommonRankActivityItem passes the
        // sid.
        ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet(data.scriptName, NetSuccessCallBack,"");

        
    }

    void CountDown()
    {
        m_timeText.text = m_currentData.DurationTimeCountDownContent;
    }

    public void SetParent(Transform parent)
    {
        m_Transform.SetParent(parent, false);
        m_Transform.localScale = Vector3.one;
    }

}
