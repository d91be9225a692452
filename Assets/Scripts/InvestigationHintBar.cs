using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaCore;

public class InvestigationHintBar : MonoSwitch
{
    private AorRawImage m_Icon;
    private Transform m_EffectRoot, m_BG;
    private static int NewInvestigation = 0;
    private Text mDescription;

    public override void OnAwake()
    {
        base.OnAwake();
        m_BG = transform.Find("BG");
        m_Icon = transform.Find("Icon/InnerIcon").GetComponent<AorRawImage>();
        m_EffectRoot = transform.Find("EffectRoot");
        m_EffectRoot.localPosition = new Vector3(-156.16f, 0, 0);
        mDescription = transform.Find("BG/Description").GetComponent<Text>();

        YKApplication.Instance.GlobalEvent.AddEvent(eName.SpySuccess, SpySuccess);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.ReadInvestigation, ReadInvestigation);
    }

    protected override void Initialization()
    {
        base.Initialization();
        mDescription.text = Lang.get("InvestigationHintBar_1");
        GameUtils.ShowEffect("Effect/Ui_effect/youjian_effect/youjian_effect", 0, m_EffectRoot, true, true, true);
        m_EffectRoot.SetAsFirstSibling();
        OnBarHide();
        m_EffectRoot.gameObject.SetActive(NewInvestigation > 0);
    }

    void SpySuccess(params object[] args)
    {
        NewInvestigation++;
        NewInvestigation = NewInvestigation > 10 ? 10 : NewInvestigation;
        RefreshState();
    }

    void ReadInvestigation(params object[] args)
    {
        var count = (int)args[0];
        NewInvestigation -= count;
        NewInvestigation = NewInvestigation < 0 ? 0 : NewInvestigation;
        RefreshState();
    }

    private void RefreshState()
    {
        if (NewInvestigation > 0)
        {
            OnBarShow();
            m_EffectRoot.gameObject.SetActive(true);
            TimerManager.RemoveTimer(OnBarHide);
            TimerManager.AddTimer(2f, OnBarHide);
        }
        else
        {
            OnBarHide();
            m_EffectRoot.gameObject.SetActive(false);
        }
    }

    private void OnBarShow()
    {
        RectTransform barRtf = m_BG as RectTransform;
        barRtf.localPosition = new Vector3(51, 9.4f, 0);
    }

    private void OnBarHide()
    {
        if (this)
        {
            RectTransform barRtf = m_BG as RectTransform;
            barRtf.localPosition = new Vector3(-5551, 9.4f, 0);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.SpySuccess, SpySuccess);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.ReadInvestigation, ReadInvestigation);
    }
}
