/*
 * Window for one hero level. It shows the hero's portrait, name and descriptions, the cost to
 * change the hero and the award items, with buttons to fight, change the hero or close. Start
 * arguments carry a close callback (0), an index used with +1 for the per-chapter config lists
 * (1), the RoleData to display (2), and an optional bool (3) that decides whether a hero change
 * refreshes in place or closes the window. The position within those lists comes from the current
 * level item's indexPoint. A global across-day event is subscribed in Initialization and removed
 * in OnDestroy, and both that event and a successful in-place change rebuild the hero and awards
 * through RefreshHeroicon.
 */
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI.layout;
using System.Collections.Generic;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.Stage;

class LevelDetailHeroView : GuiTreeController
{
    #region private variables
    
    private AorRawImage m_heroIcon;
    private Text m_heroName;
    private Text m_heroDes;
    private Text awarddes;
    private Transform mAwardContent;
    private AorButton mCloseBtn;
    private AorButton mFightBtn;
    private AorButton mResetBtn;
    private GameObject m_Mask;
    private Text CostText;
    private Text DescrInSanGuodes;
    private Text DescrInHistorydes;


    /// <summary>
    /// This is captured at initialization. Later code mixes this reference with
    /// LevelModel.Instance.CurrentLevelItemData, which the close and change paths set to null.
    /// </summary>
    private LevelItemData mCurrentLevelItemData;

    private AorWindowBase m_kWindow;

    private YoukiaCore.CallBack m_CallBack;

    /// <summary>
    /// Taken from StartArgs[1]. Config lists are fetched with index + 1, and the raw value is
    /// written to LevelModel.indexPoint on fight and sent with the LevelDetailHeroUpdate event.
    /// </summary>
    private int index;

    /// <summary>
    /// Position into the per-chapter hero and award lists. It is re-read from
    /// mCurrentLevelItemData.indexPoint whenever the hero is refreshed.
    /// </summary>
    private int icurndexPoint;
    #endregion

    #region program life cycle

    // Use this for initialization
    protected override void Initialization()
    {
        base.Initialization();

        m_Mask = transform.Find("Mask").gameObject;
        m_Mask.SetActive(false);

        m_heroIcon = transform.Find("Window#/LeftHeroIcon/InnerIcon").GetComponent<AorRawImage>();
        m_heroName = transform.Find("Window#/HeroName").GetComponent<Text>();
        m_heroDes = transform.Find("Window#/HeroName/ScrollList/Panel/HeroDes").GetComponent<Text>();
        DescrInSanGuodes = transform.Find("Window#/HeroName/ScrollList/Panel/DescrInSanGuo").GetComponent<Text>();
        DescrInHistorydes = transform.Find("Window#/HeroName/ScrollList/Panel/DescrInHistory").GetComponent<Text>();
        awarddes = transform.Find("Window#/HeroAward/Awardes").GetComponent<Text>();

        mCloseBtn = transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        mFightBtn = transform.Find("Window#/FightBtn").GetComponent<AorButton>();
        mResetBtn = transform.Find("Window#/Replacehero").GetComponent<AorButton>();
        CostText = transform.Find("Window#/wingIcon/WritingMask").GetComponent<Text>();
        mAwardContent = transform.Find("Window#/HeroAward/Awaroot/AwardContent").transform;
        m_kWindow = this.GetComponent<AorWindowBase>();
        mCurrentLevelItemData = LevelModel.Instance.CurrentLevelItemData;


        m_CallBack = (m_kWindow.StartArgs[0]) as YoukiaCore.CallBack;
        index = (int)m_kWindow.StartArgs[1];
        m_kWindow = this.GetComponent<AorWindowBase>();
        icurndexPoint = mCurrentLevelItemData.indexPoint;


        if (m_kWindow.StartArgs != null)
        {
            RoleData roledata = (RoleData)m_kWindow.StartArgs[2];
            InitHeroData(roledata);
        }

        // When StartArgs[3] is missing or not a bool, m_bOnlyShowSweepBtn stays false, so a
        // successful hero change closes the window instead of refreshing it.
        if ( m_kWindow.StartArgs.Length>3&&m_kWindow.StartArgs[3] is bool)
        {
            m_bOnlyShowSweepBtn = (bool)m_kWindow.StartArgs[3];
        }


        InitAward();
        InitBtns();

        // This is paired with RemoveEvent in OnDestroy, so RefreshHeroicon is not called on this
        // view after it is destroyed.
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.LevelDetailHeroOnAcrossDay, RefreshHeroicon);
    }


    protected override void OnDestroy()
    {
        base.OnDestroy();
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.LevelDetailHeroOnAcrossDay, RefreshHeroicon);
    }

    /// <summary>
    /// The price grows with the number of changes and then stays at the last entry. For example,
    /// with costs {10, 20, 50}, ChangeHeroTimes 1 gives 20 and ChangeHeroTimes 5 is clamped to
    /// index 2, giving 50.
    /// </summary>
    int UseMoney()
    {
        int index = LevelModel.Instance.CurrentLevelItemData.ChangeHeroTimes < LevelModel.Instance.CurrentLevelItemData.config.cost.Length ? LevelModel.Instance.CurrentLevelItemData.ChangeHeroTimes : LevelModel.Instance.CurrentLevelItemData.config.cost.Length - 1;
        return LevelModel.Instance.CurrentLevelItemData.config.cost[index];
    }

    void InitHeroData(RoleData roledata)
    {
        m_heroIcon.LoadImage(roledata.baseConfig.icon + "_Large");
        m_heroName.text = ColorTools.HandlerTextAddColorForquality(roledata.Quality, roledata.name);
        m_heroDes.text = roledata.baseConfig.desc;
        // The full-width space prefix indents the first line of each description paragraph.
        DescrInSanGuodes.text = "　"+roledata.baseConfig.descrInSanGuo;
        DescrInHistorydes.text = "　" + roledata.baseConfig.descrInHistory;
        CostText.text = UseMoney().ToString();
    }

    /// <summary>
    /// Old award items are cleared first, so repeated calls from RefreshHeroicon do not stack
    /// items. The award config id is chosen by icurndexPoint, and a missing config leaves the
    /// content empty. Only the first awards entry is parsed.
    /// </summary>
    void InitAward(string[] activityAwards = null)
    {
        GameUtils.ClearChildren(mAwardContent);
        int[] list = LevelModel.Instance.GetWillChallengeAwardConfig(LevelModel.Instance.CurrentChapter.id,index+1);
        int awardconfigid = list[icurndexPoint];
        AwardConfig config = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<AwardConfig>(awardconfigid);
        if (config == null)
            return;
        List<AwardData> _awardDataList = null;
        _awardDataList = GameUtils.ParseItemToAwardData(config.awards[0],null,activityAwards);
        for (int i = 0; i < _awardDataList.Count; i++)
        {
            int _index = i;
            // Prefabs load through a callback, so _index is copied per iteration to keep each item
            // bound to its own award.
            ItemPref.LoadPref((_go) =>
            {
                // Unity's overloaded == reports a destroyed component as null, so items that
                // finish loading after the window has closed are ignored.
                if (this == null)
                {
                    return;
                }
                _go.SetActive(true);
                _go.transform.localScale = Vector3.one * 0.8f;
                var mItemPref = _go.GetComponent<ItemPref>();
                mItemPref.SetData(_awardDataList[_index], true);

            }, mAwardContent, ItemPref.ItemPrefType.prop);
        }
    }
    void InitBtns()
    {
        // Closing invokes the caller's callback first, then closes the window, then clears the
        // model's current level item.
        GameUtils.JustAddOneButtonEvent(mCloseBtn, () =>
        {
            if (m_CallBack != null)
                m_CallBack.Invoke();
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.LevelDetailHeroView);
            LevelModel.Instance.CurrentLevelItemData = null;
        });
        GameUtils.JustAddOneButtonEvent(mFightBtn, FightBtn);
        GameUtils.JustAddOneButtonEvent(mResetBtn, ChangeHero);
    }

    /// <summary>
    /// Fighting stops with a float message once curusetime has reached alltime(). Otherwise it
    /// needs PvePoint at least equal to the level's strength before the formation picker opens;
    /// without it, the resource-shortage prompt is shown.
    /// </summary>
    void FightBtn()
    {
        if (LevelModel.Instance.curusetime >= LevelModel.Instance.alltime())
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("LevelDetailHeroView_8"));
            return;
        }
        LevelModel.Instance.indexPoint = index;
        {
            if (PlayerModel.Inst.PvePoint >= LevelModel.Instance.CurrentLevelItemData.config.strength )
            {
               // Runs after a formation is picked. It stores the formation, sends the PVE fight
               // request, and on reply shows the PVE loading screen. Once loading finishes, it
               // hands the battle array to SGGame, opens the battle page and records the level
               // data.
               CallBack<int> callback = (int formationIndex) =>
                {
                    LevelModel.Instance.CurrentLevelFormationIndex = formationIndex;

                    GameNetBase.getNet<FightNet>().PveFight(formationIndex, (int)LevelModel.Instance.CurrentLevelItemData.config.id, (ErlArray array) =>
                    {
                        // The loading image is set just before ShowLoading and cleared inside its
                        // callback, so it applies only to this battle load.
                        LoadingController.LoadingImage = "Textures/loadingbg";
                        YKApplication.Instance.GetManager<StageManager>().CurrentStage.ShowLoading(()=> {
                            LoadingController.LoadingImage = "";
                            SGGame.BattleDataErlArray = array;
                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.TS_BattlePage);
                            LevelModel.Instance.SetRecordLevelItemData(LevelModel.Instance.CurrentDiffcultyType, LevelModel.Instance.CurrentLevelItemData);
                        }, 0, eSceneType.PVE);
                    });
                };

                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SelectFormationWindow, false, callback, Lang.get("Common_Challenge"), true, LevelModel.Instance.CurrentLevelItemData.config.strength);
            }
            else
            {
                CommonModel.Inst.ResNotEought(ResType.Res_Pve, Lang.get("LevelDetailWindow_15"));
            }
        }
    }

    private bool m_bOnlyShowSweepBtn;

    /// <summary>
    /// The coin check runs before the confirm dialog, using the same UseMoney price that the dialog
    /// shows.
    /// </summary>
    void ChangeHero()
    {
        if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, UseMoney()))
        {
            GameUtils.ShowNoEnoughRmb();
            return;
        }
        PopViewManager.Instance.ShowConfirmView(Lang.get("LevelDetailHeroView_5",UseMoney()), Lang.get("LevelDetailHeroView_2"), "", Lang.get("Common_Sure"), Lang.get("Common_Cancel"), (obj) =>
        {
            GameNetBase.getNet<LevelNet>().GetChangeHeroInfo((int)LevelModel.Instance.CurrentLevelItemData.config.id, (int indexValue) =>
            {
                // The charge is computed before ChangeHeroTimes is incremented, so the player pays
                // the price that was shown and the next change costs the next tier.
                PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, UseMoney());
                mCurrentLevelItemData.indexPoint = indexValue;
                LevelModel.Instance.CurrentLevelItemData.ChangeHeroTimes++;
                YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.LevelDetailHeroUpdate, index);

                // With the optional flag set, the window stays open and redraws. Otherwise it
                // closes and clears the current level item, the same as the close button.
                if (m_bOnlyShowSweepBtn)
                {
                    RefreshHeroicon();
                }
                else
                {

                    ShowWindowManager.Instance.CloseUI(Def.eWindowType.LevelDetailHeroView);
                    LevelModel.Instance.CurrentLevelItemData = null;
                }
            });
        });
    }

    /// <summary>
    /// This is also the across-day event handler, so its args are ignored. It rebuilds the RoleData
    /// from the hero list at the current indexPoint, then redraws the hero and the awards.
    /// </summary>
    private void RefreshHeroicon(params object[] args)
    {
        icurndexPoint = mCurrentLevelItemData.indexPoint;
        int[] list = LevelModel.Instance.GetWillChallengeConfig(LevelModel.Instance.CurrentChapter.id, index + 1);
        RoleData roledata = new RoleData(list[icurndexPoint]);
        InitHeroData(roledata);
        InitAward();
    }


    #endregion
}
