/*
 * Shows one upgrade row of a list. The constructor finds the child widgets and wires the button.
 * InitData binds the row to a sid and fills it from the shared LordMansionItemData. OnTimer
 * switches between a progress display and the implement button, depending on whether that data's
 * CurrentIncreaseSid equals the row's sid. Clicks go to the owning InternalAffairsController with
 * the row's sid.
 */
using UnityEngine;
using UnityEngine.UI;

public class InternalAffairsItem
{

    private GameObject m_objItem;
    private InternalAffairsController m_parent;

    ItemPref m_kItemPref;
    //按钮实施一级增益
    private AorButton m_btnImplement;
    //正在升级 进度条
    private GameObject m_objUpgrading;
    private Slider m_sldProgress;
    private Text m_txtProgressTime;
    private long m_nSid;
    //描述
    private Text m_txtDesc;

    private LordMansionItemData m_Data;

    public InternalAffairsItem(GameObject obj, InternalAffairsController parent,LordMansionItemData data)
    {
        this.m_objItem = obj;
        this.m_parent = parent;
        this.m_Data = data;
        m_kItemPref = GameUtils.GetChild<ItemPref>(m_objItem, "InternalAffairPref");
        m_kItemPref.PrefType = ItemPref.ItemPrefType.internalAffair;
        m_objUpgrading = GameUtils.GetChild(m_objItem, "Img_Upgrading");
        m_txtDesc = GameUtils.GetChild<Text>(m_objItem, "Lbl_Desc");
        m_btnImplement = GameUtils.GetChild<AorButton>(m_objItem, "ImplementBtn");
        m_btnImplement.onClick.AddListener(OnImplementClick);
        m_sldProgress = GameUtils.GetChild<Slider>(m_objItem, "Sld_Progress");
        // The time label is found under the slider's object, so it is shown and hidden together
        // with the slider.
        m_txtProgressTime = GameUtils.GetChild<Text>(m_sldProgress.gameObject, "Txt_Time");
    }

    public void InitData(long sid)
    {
        m_nSid = sid;
        //条目显示
        var data = m_Data.GetMatchData(sid);

        var isIncreaing = m_Data.CurrentIncreaseSid == sid;

        m_kItemPref.SetData(data);
        m_objUpgrading.SetActive(isIncreaing);
        m_objItem.SetActive(true);
        m_txtDesc.text = m_Data.GetGainEffectDesc(sid);

        // OnTimer runs last so that the slider, button and marker all match the sid that was just
        // bound.
        OnTimer();
    }

    public void OnTimer()
    {
        if (m_Data.CurrentIncreaseSid == m_nSid)
        {
            m_objUpgrading.SetActive(true);
            m_sldProgress.gameObject.SetActive(true);

            // Remaining time over total time, so the bar empties as time runs down: 30 left of 120
            // gives 0.25.
            m_sldProgress.value = (float)m_Data.IncreaseLeftTime / (float)m_Data.IncreaseNeedTime;

            m_txtProgressTime.text = GameUtils.GetTimeDesc(m_Data.IncreaseLeftTime, 3);
            m_btnImplement.gameObject.SetActive(false);
        }
        else
        {
            m_objUpgrading.SetActive(false);
            m_sldProgress.gameObject.SetActive(false);
            m_btnImplement.gameObject.SetActive(true);
        }
    }

    void OnImplementClick()
    {
        m_parent.OnImplementBtn(m_nSid);
    }

    public void ShowUpgrading( long curSid)
    {
        // Only the marker is switched here; the slider and button keep their state until OnTimer
        // runs again.
        m_objUpgrading.SetActive( curSid == m_nSid);
    }

    public void HideItem()
    {
        m_objItem.SetActive(false);
    }
}
