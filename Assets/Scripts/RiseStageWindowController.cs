/*
 * Shows the confirmation window for raising a role to its next stage. On initialisation it reads
 * three start arguments for this window type in fixed order: the stage config, the callback to run
 * on confirm and the role. InitView then fills in the current and next stage names, the title info
 * and icon, and the card and money costs. It also shows tips that explain why the rise is blocked.
 * The confirm button runs the callback and closes the window only when the role can rise;
 * otherwise it shows a short floating error.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.Resource;
using YoukiaBridge;
using YoukiaUnity.GUI.AorUI;
using DG.Tweening;
using YoukiaUnity.GUI.AorUI.Components;
using YoukiaCore;

class RiseStageWindowController : YoukiaUnity.GUI.GuiTreeController
{
    AorButton m_btnClose;
    CallBack m_CallBack;
    RoleData m_roleData;
    bool m_canRiseStar;
    GameObject m_objMoney;
    Text m_txtCardNum;
    protected override void Initialization()
    {
        base.Initialization();
        m_btnClose = GameUtils.GetChild<AorButton>(transform, "Window#/closeBtn");
        m_btnClose.onClick.AddListener(CloseView);
        m_objMoney = GameUtils.GetChild(gameObject, "Window#/Confirm/money");
        m_txtCardNum = GameUtils.GetChild<Text>(gameObject, "Window#/Confirm/Txt_CardNum");
        // Arguments are read by position: index 0 is the RiseStageConfig, 1 the callback and 2 the
        // RoleData.
        var objs = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.RiseStageWindow);
        var config = objs[0] as RiseStageConfig;
        m_CallBack = objs[1] as CallBack;
        m_roleData = objs[2] as RoleData;
        InitView(config);
    }

    void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.RiseStageWindow);
    }

    /// <summary>
    /// Each child image loads a sprite named by the quality prefix followed by the child's own
    /// name, so the child names must match sprite suffixes in the atlas.
    /// </summary>
    void SetBack(Transform qualityBg, int quality)
    {
        string qualitybg = "Ui/QualityAtlas/QualityAtlas_RGB";
        List<AorImage> bg = new List<AorImage>();
        for (int i = 0; i < qualityBg.childCount; i++)
        {
            bg.Add(qualityBg.GetChild(i).GetComponent<AorImage>());
        }
        for (int i = 0; i < bg.Count; i++)
        {
            string bgname = "";
            bgname = ItemPrefBase.GetPropItemBgName(quality);
            bgname += bg[i].name;
            bg[i].LoadImage(qualitybg, bgname);
        }
    }

    void InitView(RiseStageConfig config)
    {
        var tranTitleInfo = transform.Find("Window#/Confirm/TitleInfo");
        GameObject objNow = tranTitleInfo.Find("riseStageRoot/now").gameObject;
        GameObject objAfter = tranTitleInfo.Find("riseStageRoot/after").gameObject;

        // The config describes the target stage, so stage - 1 labels the current state and stage
        // labels the result.
        SetStarInfo(objNow, config.stage - 1);
        SetStarInfo(objAfter, config.stage);

        m_canRiseStar = this.m_roleData.CanRiseStage();

        Text txtName = tranTitleInfo.Find("nameBg/name").GetComponent<Text>();
        txtName.text = config.name;
        Text txtDesc = tranTitleInfo.Find("desc").GetComponent<Text>();
        txtDesc.text = config.desc;
        AorRawImage rimage = tranTitleInfo.Find("icon").GetComponent<AorRawImage>();
        rimage.LoadImage(config.icon);
        SetBack(tranTitleInfo.Find("qualityBG"), 1);

        var gridLayoutTranfrom = transform.Find("Window#/Confirm/Sv/Grid");
        var gridLayout = gridLayoutTranfrom.GetComponent<GridLayoutGroup>();
        // The grid is cleared first so reopening the window does not duplicate cost items.
        GameUtils.ClearChildren(gridLayout.transform);
        var itemPref = transform.Find("Window#/Confirm/Item").gameObject;
        GameObject objTips1 = transform.Find("Window#/Confirm/tips1").gameObject;
        GameObject objTips2 = transform.Find("Window#/Confirm/tips2").gameObject;
        // The first tip shows while some stage cells are still inactive; the second shows when all
        // are active but the rise is still blocked.
        objTips1.SetActive(!m_roleData.IsAllStageCellActived());
        bool isTips2Active = m_roleData.IsAllStageCellActived() && !m_canRiseStar;
        objTips2.SetActive(isTips2Active);
        if (isTips2Active)
        {
            int nextStage = m_roleData.Stage + 1;
            // The next stage is capped at MaxStage; with Stage 5 and MaxStage 5 the limit text
            // reads the config of stage 5.
            nextStage = nextStage > m_roleData.MaxStage ? m_roleData.MaxStage : nextStage;
            RiseStageConfig cfg = RoleData.GetRiseStageConfig(nextStage, m_roleData.baseConfig.mainType);
            Text txtLimit = objTips2.GetComponent<Text>();
            RiseStageLimitType limitType = m_roleData.GetRiseStageLimitType();
            // The text names whichever limit blocks the rise, hero level or player level; any
            // other limit leaves it empty.
            if (limitType == RiseStageLimitType.HeroLevel)
            {
                txtLimit.text = Lang.get("RiseStageWindowController_3", cfg.HeroLevel);
            }
            else if (limitType == RiseStageLimitType.PlayerLevel)
            {
                txtLimit.text = Lang.get("RiseStageWindowController_4", cfg.PlayerLevel);
            }
            else
            {
                txtLimit.text = string.Empty;
            }
        }
        // The money cost line shows only when every cell is active and the rise is allowed.
        m_objMoney.SetActive(m_roleData.IsAllStageCellActived() && m_canRiseStar);
        // The card item is added only when the stage needs cards, and it is the first item in the
        // grid.
        if (config.NeedCard > 0)
        {
            int CardNum = m_roleData.StageCardCount().Count;
            var gol1 = GameUtils.addChild(itemPref, gridLayoutTranfrom);
            var itemPref1 = gol1.GetComponent<ItemPref>();
            itemPref1.SetData(m_roleData.baseConfig, false, false);
            string txtCount = "";
            // When cards are short, the owned count is shown in red and clicking the item opens
            // its drop sources. With 3 of 5 cards the text reads count:3/5 with the 3 in red.
            if (CardNum < config.NeedCard)
            {
                itemPref1.SetClick(delegate(GameObject _ClickObject)
                {
                    DropSourceModel.Instance.ShowDropSourceInfo(m_roleData.baseConfig);
                });
                txtCount = Lang.get("Common_Count") + ":" + ColorTools.HandlerTextAddColor(Color.red, CardNum.ToString()) + "/" + config.NeedCard;
            }
            else
            {
                txtCount = Lang.get("Common_Count") + ":" + CardNum + "/" + config.NeedCard;
            }
            gol1.transform.Find("nameBG/Text").GetComponent<Text>().text = txtCount;
        }

        var gol = GameUtils.addChild(itemPref, gridLayoutTranfrom);
        ItemData costMoney = ItemData.GetNewItemData(90005L, null, config.Money);
        var itemPref2 = gol.GetComponent<ItemPref>();
        itemPref2.SetData(costMoney.baseData, true, false);

        // The money item opens its drop sources on click only when coins are below the cost.
        if (PlayerModel.Inst.GetCoinCount(ResType.Res_Money) < config.Money)
        {
            itemPref2.SetClick(delegate(GameObject _ClickObject)
            {
                DropSourceModel.Instance.ShowDropSourceInfo(costMoney);
            });
        }

        string moneyDesc = "";

        if (PlayerModel.Inst.GetCoinCount(ResType.Res_Money) < config.Money)
        {
            moneyDesc = ColorTools.HandlerTextAddColor(Color.red, config.Money.ToString());
        }
        else
        {
            moneyDesc = config.Money.ToString();
        }

        gol.transform.Find("nameBG/Text").GetComponent<Text>().text = moneyDesc;

        Text txtMoney = transform.Find("Window#/Confirm/money/Text").GetComponent<Text>();
        string MoneyPic = BriefTextPicHandler.GetPicString(ItemData.GetNewItemData(90005L, null, 1));
        // The label shows cost / owned; when coins are short the cost is tinted red.
        if (PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, config.Money, false))
        {
            txtMoney.text = string.Format("{0}{1}/{2}", MoneyPic, GameUtils.GetChineseNum(config.Money), GameUtils.GetChineseNum(PlayerModel.Inst.GetCoinCount(ResType.Res_Money)));
        }
        else
        {
            txtMoney.text = string.Format("{0}<color=#fa4e4e>{1}</color>/{2}", MoneyPic, GameUtils.GetChineseNum(config.Money), GameUtils.GetChineseNum(PlayerModel.Inst.GetCoinCount(ResType.Res_Money)));
        }
        BriefTextPicHandler.ShowLabel(txtMoney, 1, null, null);

        AorButton btnSure = transform.Find("Window#/Confirm/Op/Btn_Sure").GetComponent<AorButton>();
        // The button is greyed when the rise is not allowed, but it stays clickable so the handler
        // can show the error message.
        btnSure.SetGray(!m_canRiseStar);
        GameUtils.JustAddOneButtonEvent(btnSure, delegate
        {
            if (m_canRiseStar)
            {
                if (m_CallBack != null)
                {
                    m_CallBack();
                }
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.RiseStageWindow);
            }
            else
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Receive_error_consume_enough"), 0.5f, 0);
            }
        });
    }

    void SetStarInfo(GameObject obj, int stage)
    {
        Text txtName = obj.transform.Find("Text").GetComponent<Text>();
        txtName.text = GameUtils.CommonRoleNameFormat(m_roleData.baseConfig, stage);
    }
}
