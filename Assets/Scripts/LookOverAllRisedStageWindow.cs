/*
 * Shows a scrolling preview of all rise-stage bonus configs for one hero: Initialization wires the
 * close button, and InitView stores the hero and config list and starts the scroll list, which
 * calls RefreshItem for each row it displays.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.GUI;
using YoukiaUnity.CompressImageSpace;
using Youkia;

/// <summary>
/// 查看全部升阶加成
/// </summary>
public class LookOverAllRisedStageWindow : MonoSwitch
{
    private RoleData m_RoleData;
    private MyScrollList m_MyScrollList;
    private List<RiseStageConfig> nowDataList;
    private Transform m_Transform;

    protected override void Initialization()
    {
        base.Initialization();
        this.m_Transform = this.transform;
        AorButton backButton = this.m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        backButton.onClick.AddListener(() =>
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.LookOverAllRisedStageWindow, null);
        });
    }

    /// <summary>
    /// Fetches the transform again, so it does not depend on Initialization having stored it; the
    /// list count sets how many rows the scroll list shows.
    /// </summary>
    public void InitView(RoleData roleData, List<RiseStageConfig> list)
    {
        this.m_RoleData = roleData;
        this.m_Transform = this.transform;
        this.nowDataList = list;
        this.m_MyScrollList = this.m_Transform.Find("Window#/ScrollPanel").GetComponent<MyScrollList>();
        this.m_MyScrollList.StartUpdataDragInfo(nowDataList.Count, this.RefreshItem, "TSUprefabs/HeroView/Item/StageCellPreviewItem");
    }

    /// <summary>
    /// Adds StageCellPreviewItem to the row on first use, then passes the hero, the config at that
    /// index and the index itself.
    /// </summary>
    void RefreshItem(Transform tran, int index)
    {
        StageCellPreviewItem unit = tran.GetComponent<StageCellPreviewItem>();
        if (null == unit)
        {
            unit = tran.gameObject.AddComponent<StageCellPreviewItem>();
        }
        unit.InitHeroView(m_RoleData, this.nowDataList[index], index);
    }
}
