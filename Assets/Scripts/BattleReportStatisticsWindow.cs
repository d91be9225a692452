/*
 * Shows the battle statistics for one battle report in two scrolling lists, one for the viewer's
 * side and one for the opposing side, with a button that switches which list is on screen.
 * Initialization reads the full statistics list and the report from the window's start arguments,
 * then calls Init. Init splits the entries by camp according to whether the report is an attack or
 * a defence, then hands each list's count and a row callback to its scroll list. RefreshItem0 and
 * RefreshItem1 fill each recycled row from the matching list, and the switch button flips both
 * panels' positions and the shared m_camp flag.
 */
using System;
using System.Collections.Generic;
using StreamFramework;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.layout;
using YouYou;

public class BattleReportStatisticsWindow : MonoSwitch
{
	#region 参数
	private AorWindowBase m_AorWindowBase;
	private List<BattleStatisticsData> m_BattleStatisticsDataList;
	private List<BattleStatisticsData> m_MyBattleStatisticsDataList;
	private List<BattleStatisticsData> m_EnemyBattleStatisticsDataList;
	private MyScrollList m_MyScrollList;
	private MyScrollList m_EnemyScrollList;
	private BattleReportData m_BattleReportData;
	private Transform m_MyPanel;
	private Transform m_EnemyPanel;
	private Transform m_Transform;
    /// <summary>
    /// Which panel is on screen: 0 for the viewer's side, 1 for the opposing side. Init overwrites
    /// the initial 1 with 0 before the switch button can be pressed.
    /// </summary>
    private int m_camp = 1;
    #endregion
    #region Mono
    public override void OnAwake()
    {
        base.OnAwake();
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst
                .SetFakeCenterPiovot(transform.Find("Window#").GetComponent<RectTransform>());
        }
    }

    protected override void Initialization()
    {
        base.Initialization();
        m_Transform = transform;
        m_MyPanel = m_Transform.Find("Window#/MyPanel");
        m_EnemyPanel = m_Transform.Find("Window#/EnemyPanel");
        m_AorWindowBase = m_Transform.GetComponent<AorWindowBase>();
        // StartArgs[0] must hold a List<BattleStatisticsData> and StartArgs[1] a BattleReportData;
        // the `as` casts give null otherwise, and Init would then throw when it reads Count or
        // FightType.
        m_BattleStatisticsDataList = m_AorWindowBase.StartArgs[0]as List<BattleStatisticsData>;
        m_BattleReportData = m_AorWindowBase.StartArgs[1]as BattleReportData;
        var exitBtn = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(exitBtn,Close);
        m_MyScrollList = m_Transform.Find("Window#/MyPanel/ScrollList").GetComponent<MyScrollList>();
        m_EnemyScrollList = m_Transform.Find("Window#/EnemyPanel/ScrollList").GetComponent<MyScrollList>();
        Init();
    }

    

    #endregion
    #region private

    private void Init()
    {
        m_MyBattleStatisticsDataList = new List<BattleStatisticsData>();
        m_EnemyBattleStatisticsDataList = new List<BattleStatisticsData>();
        // Each entry goes into at most one list. For an Attack report, attacker-camp entries are
        // the viewer's; for a Defence report, defender-camp entries are. If FightType is neither,
        // no entry is added and both lists stay empty.
        for (var i = 0; i < m_BattleStatisticsDataList.Count; i++)
        {
            if (BattleReportData.EFightType.Attack == m_BattleReportData.FightType)
            {
                if ((int)EBattleCamp.BATTLE_CAMP_ATTACKER == m_BattleStatisticsDataList[i].camp)
                {
                    m_MyBattleStatisticsDataList.Add(m_BattleStatisticsDataList[i]);
                }
                else
                {
                    m_EnemyBattleStatisticsDataList.Add(m_BattleStatisticsDataList[i]);
                }
            }
            else if (BattleReportData.EFightType.Defence == m_BattleReportData.FightType)
            {
                if ((int)EBattleCamp.BATTLE_CAMP_DEFENDER == m_BattleStatisticsDataList[i].camp)
                {
                    m_MyBattleStatisticsDataList.Add(m_BattleStatisticsDataList[i]);
                }
                else
                {
                    m_EnemyBattleStatisticsDataList.Add(m_BattleStatisticsDataList[i]);
                }
            }
  
        }
        //moving窗口在屏幕外的位置坐标，需要强制翻页的地方
        m_MyPanel.gameObject.SetActive(true);
        // Both panels stay active and the hidden one is moved far off screen instead of
        // deactivated, so the scroll lists filled at the end of Init can keep working on both.
        m_EnemyPanel.gameObject.SetActive(true);
	    m_EnemyPanel.transform.localPosition = new Vector3(0, 9999999, 0);

        var panelPosBtn = m_Transform.Find("Window#/switchBtn").GetComponent<AorButton>();
        var panelPosBtnText = m_Transform.Find("Window#/switchBtn/Text").GetComponent<Text>();
	    // Start on the viewer's panel, matching the enemy panel having just been moved off screen.
	    m_camp = 0;
	    panelPosBtnText.text = Lang.get("BattleReportStatisticsWindow_1");
        // Each press swaps the two panels' positions between (0,0,0) and the off-screen y, flips
        // m_camp, and sets the button label to the text for the other state.
        GameUtils.JustAddOneButtonEvent(panelPosBtn, () => 
        {
            if (m_camp == 0)
            {
                m_camp = 1;
                panelPosBtnText.text = Lang.get("MailData_51");
                m_MyPanel.transform.localPosition = new Vector3(0, 9999999, 0);
                m_EnemyPanel.transform.localPosition = new Vector3(0, 0, 0);
            }
            else if (1 == m_camp)
            {
                m_camp = 0;
                panelPosBtnText.text = Lang.get("BattleReportStatisticsWindow_1");
                m_MyPanel.transform.localPosition = new Vector3(0, 0, 0);
                m_EnemyPanel.transform.localPosition = new Vector3(0, 9999999, 0);
            }
        });
        // Each scroll list gets only a count and a row callback. The callback receives a row
        // transform and an index into the matching list, and both lists use the same row prefab.
        m_MyScrollList.StartUpdataDragInfo(m_MyBattleStatisticsDataList.Count, RefreshItem0, "TSUprefabs/BattleReportView/Item/BattleStatisticsItem");
        m_EnemyScrollList.StartUpdataDragInfo(m_EnemyBattleStatisticsDataList.Count, RefreshItem1, "TSUprefabs/BattleReportView/Item/BattleStatisticsItem");
    }
    /// <summary>
    /// Row callback for the viewer's list. A recycled row keeps its BattleStatisticsItem, so the
    /// component is added only the first time and then refilled with the entry at index.
    /// </summary>
    private void RefreshItem0(Transform Trns, int index)
    {
        var item = Trns.GetComponent<BattleStatisticsItem>();
        if (null == item)
        {
            item = Trns.gameObject.AddComponent<BattleStatisticsItem>();
        }
        item.InitItem(m_MyBattleStatisticsDataList[index],m_BattleReportData);
    }
    /// <summary>
    /// Same as RefreshItem0 but reads from the opposing side's list.
    /// </summary>
    private void RefreshItem1(Transform Trns, int index)
    {
        var item = Trns.GetComponent<BattleStatisticsItem>();
        if (null == item)
        {
            item = Trns.gameObject.AddComponent<BattleStatisticsItem>();
        }
        item.InitItem(m_EnemyBattleStatisticsDataList[index], m_BattleReportData);
    }

    private void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.BattleReportStatisticsWindow);
    }
    #endregion
    #region StructureData

    /// <summary>
    /// Plain per-unit record, filled only through the constructor. camp is compared as an int
    /// against EBattleCamp values to decide which list and which name colour the entry gets.
    /// </summary>
    public class BattleStatisticsData
    {
        public string name;
        public int normalHurt;
        public int skillHurt;
        public int health;
        public int hitHurt;
        public int hurtSoldierCount;
        public int deadSoldierCount;
        public int camp;

        public BattleStatisticsData(string name, int normalHurt, int skillHurt,int health, int hitHurt,
            int hurtSoldierCount, int deadSoldierCount,int camp)
        {
            this.name = name;
            this.normalHurt = normalHurt;
            this.skillHurt = skillHurt;
            this.health = health;
            this.hitHurt = hitHurt;
            this.hurtSoldierCount = hurtSoldierCount;
            this.deadSoldierCount = deadSoldierCount;
            this.camp = camp;
        }

        

    }
    #endregion
}
