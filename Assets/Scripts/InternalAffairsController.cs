/*
 * Shows the building's affairs panel. Initialization looks up the level, close button and
 * remaining-count texts, loads the building data, and builds four rows from the first four config
 * entries. While a gain has time left, a one-second timer ticks each row and removes itself once
 * the left time reaches zero. Implementing a gain checks the remaining count, asks for
 * confirmation when a gain is already active, sends the request, and on reply refreshes the count
 * and restarts the timer.
 */
using UnityEngine;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AGUI;
using UnityEngine.UI;
using System.Collections.Generic;
using YoukiaCore;
/// <summary>
/// 内务功能
/// </summary>
public class InternalAffairsController : GuiTreeController
{
    List<InternalAffairsItem> m_Children = new List<InternalAffairsItem>();
    /// <summary>
    /// 内务等级
    /// </summary>
    private Text m_txtLv;
    /// <summary>
    /// 关闭按钮
    /// </summary>
    private AorButton m_btnClose;
    /// <summary>
    /// 剩余次数
    /// </summary>
    private Text m_txtRemainTime;
    public LordMansionItemData m_LordMansionData;

    protected override void Initialization()
    {
        base.Initialization();
        m_txtLv = GameUtils.GetChild<Text>(gameObject,"Lv/Txt_Level",true);
        m_btnClose = GameUtils.GetChild<AorButton>(gameObject, "Btn_Close",true);
        m_btnClose.onClick.AddListener(this.OnCloseBtn);
        m_txtRemainTime = GameUtils.GetChild<Text>(gameObject, "Txt_RemainTime",true);
       
        InitData();
        AorButton.IsDisableAllBtn = false;
    }

  
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Unhooks the tick so it does not run after the panel is gone.
        TimerManager.RemoveTimer(OnTimer);
    }
    private void OnTimer()
    {
        for (int nIndex = 0; nIndex < m_Children.Count; nIndex++)
        {
            m_Children[nIndex].OnTimer();
        }

        // Rows are updated once more at zero before the tick is removed.
        if (m_LordMansionData.IncreaseLeftTime <= 0)
        {
            TimerManager.RemoveTimer(OnTimer);
        }
    }

    private void InitData()
    {
        m_LordMansionData = BuildingManager.Inst.GetMatchBuildingModel(30001L) as LordMansionItemData;

        m_txtLv.text = string.Format("Lv.{0}",m_LordMansionData.LV);
        UpdateRemainTime();

        int nDataCount = m_LordMansionData.BaseDataList.Count;

        List<InternalAffairsConfig> nDataList = m_LordMansionData.BaseDataList;

        // Fixed at four rows, paths ListPanel/1 to ListPanel/4, each bound to the config entry at
        // the same index, so BaseDataList needs at least four entries.
        for (int nIndex = 0; nIndex < 4; nIndex++)
        {
            GameObject obj = GameUtils.GetChild(gameObject, string.Format("ListPanel/{0}",nIndex + 1), true);

            InternalAffairsItem affarItem = new InternalAffairsItem(obj,this, m_LordMansionData);
            affarItem.InitData(nDataList[nIndex].id);
            m_Children.Add(affarItem);
        }

        // Ticks once right away so rows show current values before the first one-second interval.
        if(m_LordMansionData.IncreaseLeftTime != 0)
        {
            OnTimer();
            TimerManager.AddTimer(1, OnTimer, false, false, 0);
        }
    }

    public void OnImplementBtn(long sid)
    {
        if (m_LordMansionData.LeftImplementCount <= 0)
        {
            PopViewManager.Instance.ShowPopView(Lang.get("InternalAffair_Tip2"));
            return;
        }

        // A non-zero sid means a gain is active; the confirm view gets its end time, start plus
        // duration, and only confirming sends the request.
        if (m_LordMansionData.CurrentIncreaseSid != 0)
        {
            int nSpanTime = m_LordMansionData.IncreaseStartTime + m_LordMansionData.IncreaseNeedTime;

            PopViewManager.Instance.ShowConfirmView(Lang.get("InternalAffair_Tip1"), "", "", (bbjs) =>
            {
                ConfirmImplement(sid);
            }, null, nSpanTime);
            return;
        }

        m_LordMansionData.ImplementGainOf(sid,OnImplementGainCallBack);
       
    }

    private void ConfirmImplement(long sid)
    {
        m_LordMansionData.ImplementGainOf(sid, OnImplementGainCallBack);
    }

    private void OnImplementGainCallBack()
    {
        UpdateRemainTime();
        OnTimer();
        TimerManager.AddTimer(1, OnTimer, false, false, 0);
    }


    /// <summary>
    /// 更新次数
    /// </summary>
    private void UpdateRemainTime()
    {
        int nLeftTime = m_LordMansionData.LeftImplementCount;
        int nMaxLeftTime = m_LordMansionData.GetImplelmentMaxCount();
        // Green while implements remain, red at zero or below; 2 of 5 left gives the label, a
        // green 2, then /5.
        if (nLeftTime > 0)
        {
            m_txtRemainTime.text = string.Format("{0}<color=#7fb05e>{1}</color>/{2}", Lang.get("InternalAffair_RemainTimes"), nLeftTime.ToString(), nMaxLeftTime.ToString());
        }
        else
        {
            m_txtRemainTime.text = string.Format("{0}<color=#fa4e4e>{1}</color>/{2}", Lang.get("InternalAffair_RemainTimes"), nLeftTime.ToString(), nMaxLeftTime.ToString());
        }
    }

    private void OnCloseBtn()
    {
      
    }
}
