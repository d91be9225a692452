/*
 * Builds a hero collection window that counts the heroes the player has collected and shows
 * collection tiers, with each tier unlocked once its id is at most that count. InitData loads role
 * and tier configs and requests the collected list; its callback stores the count and the bonus
 * descriptions of the unlocked tiers. RefreshView then fills the two scroll lists from those
 * fields, so it relies on the callback having already run. Clicking a tier opens an info panel,
 * and clicking the panel hides it again.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using AorBaseUtility;
using AorBaseUtility.Data;
using FrameWork;
using YoukiaCore;
using YoukiaUnity;
using System.Linq;

public class HeroCollectWindow : YoukiaUnity.GUI.GuiTreeController
{
    RoleConfig[] mGeneralConfigS;//所有武将配置
    HeroCollectConfig[] mHeroCollectConfigs;
    List<string> mNowGetAddAttrs;//当前已弄到的收集加成值
    Text mHasCollectDesc;//当前收集情况描述
    MyScrollList mAllCollectScrollList;//全部收集项List
    MyScrollList mCurrentAttrsScrollList;//当前收集值List
    int mCurHeroNum;
    AorButton mInfoWindowBtn;
    Text mInfoContent;
    AorButton mCloseBtn;//关闭按钮
    public override void OnAwake()
    {
        base.OnAwake();
        mHasCollectDesc = transform.Find("TopPanel/HasCollectDesc").GetComponent<Text>();
        mAllCollectScrollList = transform.Find("TopPanel/AllCollectPanel").GetComponent<MyScrollList>();
        mCurrentAttrsScrollList = transform.Find("DownPanel/CurrentAttrsPanel").GetComponent<MyScrollList>();
        mCloseBtn = transform.Find("CloseBtn").GetComponent<AorButton>();
        mInfoWindowBtn = transform.Find("InfoWindow").GetComponent<AorButton>();
        mInfoContent = mInfoWindowBtn.transform.Find("Scroll/Content").GetComponent<Text>();
    }
    protected override void Initialization()
    {
        InitData();
        base.Initialization();
        mCloseBtn.onClick.AddListener(OnCloseBtn);
        mInfoWindowBtn.onClick.AddListener(OnInfoWindow);
        RefreshView();
    }
    /// <summary>
    /// 过滤不显示的Hero
    /// </summary>
    void FilterHeroShow()
    {
        List<RoleConfig> temConfigS = mGeneralConfigS.ToList();
        // Iterates backwards so RemoveAt does not shift the items that are still to be checked.
        for (int i=temConfigS.Count-1;i>=0;i--)
        {
            if(!temConfigS[i].IsNeedShow)
            {
                temConfigS.RemoveAt(i);
            }
        }
        mGeneralConfigS = temConfigS.ToArray();
    }
    /// <summary>
    /// 初始化数据
    /// </summary>
    void InitData()
    {
        
        mGeneralConfigS = ConfigManager.Instance.GetConfigDic<RoleConfig>();
        FilterHeroShow();
        mHeroCollectConfigs = ConfigManager.Instance.GetConfigDic<HeroCollectConfig>();
        // The callback sets mCurHeroNum and mNowGetAddAttrs, which are both read later by
        // RefreshView and the item callbacks.
        PlayerModel.Inst.GetAllGetIllustrateHero(
            delegate(List<CollectData> _ret)
            {
                mCurHeroNum = _ret.Count;
                List<long> TemAttrs = new List<long>();
                // Stops at the first tier whose id exceeds the count, so the tiers must be ordered
                // by ascending id. For example, with 5 heroes and tier ids 1, 3, 5, 8, the bonuses
                // of 1, 3 and 5 are collected.
                for (int i = 0; i < mHeroCollectConfigs.Length; i++)
                {
                    if (mHeroCollectConfigs[i].id > mCurHeroNum)
                        break;
                    TemAttrs.Add(mHeroCollectConfigs[i].Attrs);
                }
                mNowGetAddAttrs = AddAttrModel.Instance.GetAttrDesc(TemAttrs, false,false,true,"");
            }
        );
    }
    //关闭按钮
    void OnCloseBtn()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.HeroCollectWindow, null);
    }
    //关窗按钮
    void OnInfoWindow()
    {
        // The info panel is itself the button, so a click anywhere on it closes it.
        mInfoWindowBtn.gameObject.SetActive(false);
    }
    //显示信息窗口
    void ShowInfoWindow(HeroCollectConfig _NowConfig)
    {
        mInfoContent.text = AddAttrModel.Instance.GetAllAttrDesc(_NowConfig.Attrs, 0);
        mInfoWindowBtn.gameObject.SetActive(true);
    }
    //刷新试图
    void RefreshView()
    {
        mHasCollectDesc.text = Lang.get("IllustrateHandBook_CollectDesc_1", mCurHeroNum, mGeneralConfigS.Length);
        // The scroll lists call back with an item transform and its index into the matching array
        // or list.
        mAllCollectScrollList.StartUpdataDragInfo(mHeroCollectConfigs.Length, RefreshCollectItem);
        mCurrentAttrsScrollList.StartUpdataDragInfo(mNowGetAddAttrs.Count, RefreshAttrsItem);
    }
    //刷新收集List
    void RefreshCollectItem(Transform _Item, int _Index)
    {
        HeroCollectConfig nowConfig = mHeroCollectConfigs[_Index];
        AorButton itemButton = _Item.transform.GetComponent<AorButton>();
        Text numText = _Item.Find("Num").GetComponent<Text>();
        numText.text = nowConfig.id.ToString();
        // With 5 heroes, tier 8 shows as inactive and gray, while tier 5 shows as active.
        if (nowConfig.id > mCurHeroNum)
        {
            _Item.Find("Text").GetComponent<Text>().text = Lang.get("IllustrateHandBook_NoActive_Desc");
            itemButton.SetGray(true);
        }
        else
        {
            _Item.Find("Text").GetComponent<Text>().text = Lang.get("IllustrateHandBook_Active_Desc");
            itemButton.SetGray(false);
        }
        // The lambda captures this item's config, so each recycled item opens the info panel for
        // its current tier.
        GameUtils.JustAddOneButtonEvent(itemButton, () =>{ ShowInfoWindow(nowConfig); });

    }
    //刷新属性列表
    void RefreshAttrsItem(Transform _Item, int _Index)
    {
        string attr = mNowGetAddAttrs[_Index];
        _Item.Find("LeftWriting").GetComponent<Text>().text = attr;
        // The right-hand column is cleared so a recycled item shows no leftover text.
        _Item.Find("RightWriting").GetComponent<Text>().text = "";
    }
}
