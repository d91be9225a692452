/*
 * Detail window for the single level chosen in SociatyLevelModel.CurrentSociatyLevelData, opened
 * from a level item. Initialization reads that level once and fills the title, description,
 * recommended power, progress, and award icons, then rebinds the close, fight, and reset buttons.
 * Fighting goes through formation selection, a loading screen and a fight request, then opens the
 * battle page with the returned data. Reset shows a confirmation with remaining resets, using the
 * VIP config and LevelModel's current level data.
 */
using UnityEngine;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Core;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.Stage;

class SociatyLevelWindow : GuiTreeController
{
    private Text mLevelTitle;
    private Text mDescription;
    private AorRawImage mIcon;
    private Text mRecommendFightPower;
    private Text mFightNum;
    private Transform mAwardContent;
    private AorButton mCloseBtn;
    private AorButton mFightBtn;
    private AorButton mResetBtn;
    private Slider m_Slider;
    private SociatyLevelData m_SociatyLevelData;
    public override void OnAwake()
    {
        base.OnAwake();
        mLevelTitle = transform.Find("Window#/UpNode/Title/Writing").GetComponent<Text>();
        mDescription = transform.Find("Window#/UpNode/Description").GetComponent<Text>();
        mIcon = transform.Find("Window#/UpNode/Root/icon").GetComponent<AorRawImage>();
        mRecommendFightPower = transform.Find("Window#/UpNode/RecommendFightPower").GetComponent<Text>();
        mFightNum = transform.Find("Window#/UpNode/FightNum").GetComponent<Text>();
        mAwardContent = transform.Find("Window#/DownNode/AwardRoot/AwardContent").transform;
        mCloseBtn = transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        mFightBtn = transform.Find("Window#/FightBtn").GetComponent<AorButton>();
        mResetBtn = transform.Find("Window#/ResetBtn").GetComponent<AorButton>();
        m_Slider = transform.Find("Window#/UpNode/Root/Sld_Exp").GetComponent<Slider>();
    }

    protected override void Initialization()
    {
        base.Initialization();
        RefreshAll();
    }

    private void RefreshAll()
    {
        // The level is captured once into the field; InitBaseInfo and RefreshAwardS read the
        // field, while the fight request reads the model again when it runs.
        m_SociatyLevelData = SociatyLevelModel.Instance.CurrentSociatyLevelData;
        InitBaseInfo();        
        RefreshAwardS();        
        RefreshBtnS();       
    }

    private void RefreshBtnS()
    {
        // Listeners are cleared so calling RefreshAll again does not stack handlers.
        mCloseBtn.onClick.RemoveAllListeners();
        mFightBtn.onClick.RemoveAllListeners();
        mResetBtn.onClick.RemoveAllListeners();
        mCloseBtn.onClick.AddListener(() =>
            {
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyLevelWindow, null);
            });
        mFightBtn.onClick.AddListener(() =>
            {
                // SelectFormationWindow calls this with the chosen formation index; only a
                // formation passing CanGoOutToBattle goes on to the loading screen.
                CallBack<int> sureAction = delegate(int formationIndex)
                {
                    if (FormationManager.Instance.FormationDic[formationIndex].CanGoOutToBattle())
                    {
                        // The custom loading image is set before ShowLoading and cleared in its
                        // callback, so it applies only to this transition.
                        LoadingController.LoadingImage = "Textures/loadingbg";
                        YKApplication.Instance.GetManager<StageManager>().CurrentStage.ShowLoading(delegate
                        {
                            LoadingController.LoadingImage = "";
                            GameNetBase.getNet<FightNet>().SociatyFight(formationIndex, (int)SociatyLevelModel.Instance.CurrentSociatyLevelData.config.id, delegate(ErlArray array)
                            {
                                // The fight reply is stored in the static
                                // SGGame.BattleDataErlArray before the battle page is opened.
                                SGGame.BattleDataErlArray = array;
                                ShowWindowManager.Instance.OpenUI(Def.eWindowType.TS_BattlePage, new object[0] { });
                            });
                        }, 0, eSceneType.Sociaty);
                    }
                    else
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("SociatyLevelWindow_1"), 0.5f, 0f);
                    }
                };
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SelectFormationWindow, false, sureAction);
            });
        mResetBtn.onClick.AddListener(() =>
        {
            // The player's VIP level selects the config whose levelReset is the reset allowance;
            // remaining is that minus resets used, e.g. 3 - 1 = 2, shown as "2/3".
            VipConfig config = ConfigManager.Instance.GetConfigFromDic<VipConfig>(PlayerModel.Inst.VipLv, null);
            int currentResetTimes = LevelModel.Instance.CurrentLevelItemData.resetTimes;
            int remainResetTimes = config.levelReset - currentResetTimes;
            Mathf.Clamp(remainResetTimes, 0, config.levelReset);
            PopViewManager.Instance.ShowPopView(Lang.get("SociatyLevelWindow_2") + remainResetTimes + "/" + config.levelReset + Lang.get("SociatyLevelWindow_3"), Lang.get("Common_Title"), "", "", delegate(object[] obj)
            {
                // With resets left, the used count is incremented and clamped to 1..cost.Length-1
                // to index the cost table; e.g. cost length 4: used 0 becomes 1 and reads cost[1],
                // used 5 becomes 6 and is clamped to cost[3].
                if (remainResetTimes > 0)
                {
                    currentResetTimes++;
                    currentResetTimes = Mathf.Clamp(currentResetTimes, 1, LevelModel.Instance.CurrentLevelItemData.config.cost.Length - 1);
                    // A shortfall in the Res_Rmb currency only shows a message.
                    if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, (LevelModel.Instance.CurrentLevelItemData.config.cost[currentResetTimes]), false, ""))
                    {
                        PopViewManager.Instance.ShowPopView(Lang.get("SociatyLevelWindow_4"), "", "", "", 0L, new object[0]);
                    }
                }
                else
                {
                    // With no resets left, the run-out message is shown instead.
                    PopViewManager.Instance.ShowPopView(Lang.get("Tips_SweepTimeRunOut"), "", "", "", 0L, new object[0]);
                }
            }, null, true, 0L, new object[0]);
        });
        mFightBtn.gameObject.SetActive(true);
    }

    private void RefreshAwardS()
    {
        // Old award icons are removed before the new ones are loaded.
        GameUtils.ClearChildren(mAwardContent);
        AwardConfig awardConfig = ConfigManager.Instance.GetConfigFromDic<AwardConfig>(m_SociatyLevelData.config.AwardSid, null);
        // Only the first award group is shown; each entry is parsed as a long item id and shown
        // with a count of 1.
        string[] awardArray = awardConfig.awards[0];
        for (int i = 0; i < awardArray.Length; i++)
        {
            int _index = i;
#pragma warning disable
            ItemPref.LoadPref(delegate(GameObject _go)
            {
                // If the window is destroyed before the prefab loads, the callback does nothing.
                if (this == null)
                {
                    return;
                }
                _go.SetActive(true);
                _go.transform.localScale = Vector3.one * 0.75f;
                ItemPref itemPref = _go.GetComponent<ItemPref>();
                ItemData itemData = ItemData.GetNewItemData(long.Parse(awardArray[_index]), null, 1);
                itemPref.SetData(itemData);
            }, mAwardContent, ItemPref.ItemPrefType.prop);
#pragma warning disable
        }
    }

    private void InitBaseInfo()
    {

        mIcon.LoadImage(m_SociatyLevelData.config.icon);
        // The title combines order and name, e.g. order 3 gives "3." followed by the name.
        mLevelTitle.text = m_SociatyLevelData.config.order + "." + m_SociatyLevelData.config.name;
        mDescription.text = m_SociatyLevelData.config.desc;
        mRecommendFightPower.text = m_SociatyLevelData.config.recommondFighting;
        // The same ratio and truncated percentage as on the level item.
        float percentage = (float)m_SociatyLevelData.CurrentProgress / (float)m_SociatyLevelData.AllProgress;
        m_Slider.value = percentage;
        Text _textCount = m_Slider.transform.Find("Lbl_Exp").GetComponent<Text>();
        _textCount.text = (int)(percentage * 100) + "%";
    }
}
