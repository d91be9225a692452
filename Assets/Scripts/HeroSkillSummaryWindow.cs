/*
 * Lists a hero's skill level by level in a scrolling list, one row per star level. Initialization
 * reads the RoleData from the window's start arguments, wires the close button and calls
 * ShowContent. ShowContent builds the row list, picks the current level index and hands the row
 * count and RefreshItem to MyScrollList, which calls RefreshItem for each row. Rows up to the
 * current level are drawn in color and the rest in gray.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using YoukiaUnity.GUI;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.Sound;
using YoukiaCore;

/// <summary>
/// 英雄技能界面
/// </summary>
public class HeroSkillSummaryWindow : GuiTreeController
{    
    private AorButton m_btnClose;    
    private AorWindowBase m_AorWindowBase;

    //技能列表
    private MyScrollList mMyScrolllist;

    /// <summary>
    /// Each entry is the same config, the hero's first skill. Rows differ only by the index passed
    /// along with it.
    /// </summary>
    private List<SkillConfig> allSkillConfigs = new List<SkillConfig>();

    /// <summary>
    /// Index of the highest row drawn in color. ShowContent sets it before the list is started, and
    /// RefreshItem reads it.
    /// </summary>
    private int curSkillIndex = -1;
    private RoleData mRoleData;

    private Transform m_Transform;

    private RiseStarConfig _RiseStarConfig;
    
    protected override void Initialization()
    {
        base.Initialization();
        m_Transform = transform;
        m_AorWindowBase = m_Transform.GetComponent<AorWindowBase>();
        m_btnClose = m_Transform.Find("CloseBtn").GetComponent<AorButton>();
        mMyScrolllist = transform.Find("ScrollRect").GetComponent<MyScrollList>();
        mRoleData = m_AorWindowBase.StartArgs[0] as RoleData;

        GameUtils.JustAddOneButtonEvent(m_btnClose, delegate() {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.HeroSkillSummaryWindow);
        });

        ShowContent();
    }

    /// <summary>
    /// 显示信息
    /// </summary>
    private void ShowContent()
    {
        curSkillIndex = 0;

        allSkillConfigs.Clear();

        // The loop runs from 0 through maxStarCount inclusive, so a maxStarCount of 5 gives 6
        // rows.
        for (int i = 0; i <= mRoleData.baseConfig.maxStarCount; i++)
        {
            SkillConfig skillConfig = ConfigManager.Instance.GetConfigFromDic<SkillConfig>(mRoleData.baseConfig.skills[0]);
            allSkillConfigs.Add(skillConfig);
        }

        // The rise-star config is also kept in _RiseStarConfig. Here it only decides whether the
        // skill level moves the current index.
        RiseStarConfig riseConfig = _RiseStarConfig  = RoleData.GetRiseStarConfig(mRoleData.Star, mRoleData.baseConfig.quality);

        if (riseConfig != null)
        {
            // With a rise-star config, SkillLv 3 maps to index 2. Without one, the index stays 0.
            curSkillIndex = mRoleData.SkillLv - 1;
        }

        // Keeps the index between 0 and MaxStar. A SkillLv of 0 gives -1 above, which clamps to 0.
        curSkillIndex = Mathf.Clamp(curSkillIndex,0,mRoleData.MaxStar);
        
        // The row count, RefreshItem as the per-row filler, and curSkillIndex are handed to the
        // scroll list.
        mMyScrolllist.StartUpdataDragInfo(allSkillConfigs.Count, RefreshItem, null, curSkillIndex);
    }

    /// <summary>
    /// 刷新一个技能的信息
    /// </summary>
    /// <param name="_CurTrans">当前的</param>
    /// <param name="_Index">当前的编号</param>
    void RefreshItem(Transform _CurTrans,int _Index)
    {
        SkillConfig curSkillConfig = allSkillConfigs[_Index];
        _CurTrans.Find("SkillName/Text").GetComponent<Text>().text = curSkillConfig.name;
        // The level label shows the index plus one, so row 0 reads level 1.
        _CurTrans.Find("SkillLV").GetComponent<Text>().text = Lang.get("BuildingUpgrade_LV1") + (_Index + 1).ToString();
        _CurTrans.Find("SkillDesc").GetComponent<Text>().text = GameUtils.GetDescWithParameterArray(curSkillConfig.desc, _Index, curSkillConfig.ParameterArray);
        this.SetStarInfo(_CurTrans.Find("StarLV/StarRoot").gameObject, _Index);

        //彩色
        if (_Index <= curSkillIndex)
        {
            _CurTrans.GetComponent<AorButton>().SetGrayWithInteractable(false);
        }
        else
        {
            _CurTrans.GetComponent<AorButton>().SetGrayWithInteractable(true);
        }
    }
    /// <summary>
    /// 设置星星信息
    /// </summary>
    /// <param name="obj">父节点</param>
    /// <param name="star">显示的星星数量</param>
    void SetStarInfo(GameObject obj,int star)
    {
        // 先全部设置为不显示，然后逐个把需要显示的设置为显示状态
        for (int i = 0; i < 7; i++)   
        {
            // The Star node needs at least 7 children here, and at least `star` children below,
            // because GetChild throws for an index past the last child. Row 0 shows no stars and
            // row 3 shows three.
            obj.transform.Find("Star").GetChild(i).gameObject.SetActive(false);
        }
        int num = star;
        for (int j = 0; j < num; j++)
        {
            obj.transform.Find("Star").GetChild(j).gameObject.SetActive(true);
        }
    }
}
