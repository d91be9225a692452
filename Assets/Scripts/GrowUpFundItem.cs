/*
 * Fills one row of a fund reward list and handles claiming its reward. InitView takes the row
 * data, the owning view and a type: 0 selects the grow-fund layout and any other value the
 * server-fund layout. It sets the item icon, count and texts, then shows either the claimed tip or
 * the Get or Unable button, based on Got and CanGetAward. The click handlers ask GrowUpFundsModel
 * to claim by config id. When the claim callback runs, the row switches to claimed and the owning
 * GrowUpFundsView rebuilds its panel. InitView must run before any click, since both handlers read
 * CurrentGrowUpFundData and m_GrowUpFundsView.
 */
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;
using CallBack = YoukiaCore.CallBack;
using ErlType=init.proto;
using DG.Tweening;
using YoukiaUnity.Resource;
using YoukiaUnity.GWeb.GWInfo;
using YoukiaCore;

public class GrowUpFundItem : YoukiaUnity.App.MonoSwitch
{
    ItemPref m_kItem;
    Text m_txtTitle;
    Text m_txtContent;
    GameObject m_objGrowFund;
    AorButton m_btnGrowFund_Get;
    AorButton m_btnGrowFund_UnableGet;
    GameObject m_objServerFund;
    AorButton m_btnServerFund_Get;
    AorButton m_btnServerFund_UnableGet;
    Text m_txtServerFund_Progress;
    GameObject m_objTipGet;

    GrowUpFundsView m_GrowUpFundsView;

    /// <summary>
    /// Set by InitView; the click handlers read its config id and CanGetAward.
    /// </summary>
    public GrowUpFundData CurrentGrowUpFundData;

    public override void OnAwake()
    {
        base.OnAwake();
        m_kItem = GameUtils.GetChild<ItemPref>(gameObject, "Root/Item");
        m_txtTitle = GameUtils.GetChild<Text>(gameObject, "Root/tittle");
        m_txtContent = GameUtils.GetChild<Text>(gameObject, "Root/content");
        m_objTipGet = GameUtils.GetChild(gameObject, "Root/Tip_Get");

        m_objGrowFund = GameUtils.GetChild(gameObject, "Root/GrowUpFund");
        m_btnGrowFund_Get = GameUtils.GetChild<AorButton>(m_objGrowFund, "btn");
        m_btnGrowFund_Get.onClick.AddListener(OnBtnGrowFundGetClick);
        m_btnGrowFund_UnableGet = GameUtils.GetChild<AorButton>(m_objGrowFund, "btnUnable");

        m_objServerFund = GameUtils.GetChild(gameObject, "Root/ServerFund");
        m_btnServerFund_Get = GameUtils.GetChild<AorButton>(m_objServerFund, "btn");
        m_btnServerFund_UnableGet = GameUtils.GetChild<AorButton>(m_objServerFund, "btnUnable");
        m_txtServerFund_Progress = GameUtils.GetChild<Text>(m_objServerFund, "content");

        // Only the Get buttons get listeners; the Unable buttons have none in this code.
        m_btnServerFund_Get.onClick.AddListener(OnBtnServerFundGetClick);
    }

    public void InitView(GrowUpFundData data, GrowUpFundsView view, int type)
    {
        CurrentGrowUpFundData = data;
        m_GrowUpFundsView = view;

        // Type 0 selects the grow-fund layout, and every other value selects the server-fund
        // layout.
        bool isGrow = type == 0;

        ItemConfig item = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(data.mGrowUpFundsConfig.propSid);
        m_kItem.SetData(item, true, false);
        m_kItem.SetCount(data.mGrowUpFundsConfig.count.ToString(), TextAnchor.MiddleRight);
        m_txtTitle.text = data.mGrowUpFundsConfig.DescExtra;
        m_txtContent.text = data.mGrowUpFundsConfig.describe;
        if (isGrow)
        {
            m_objGrowFund.SetActive(true);
            m_objServerFund.SetActive(false);

            // A claimed row hides the whole grow-fund group and shows only the tip; the early
            // return leaves the button states untouched.
            if (data.Got)
            {
                m_objGrowFund.SetActive(false);
                m_objTipGet.SetActive(true);
                return;
            }

            m_objTipGet.SetActive(false);
            if (data.CanGetAward)
            {
                m_btnGrowFund_Get.gameObject.SetActive(true);
                m_btnGrowFund_UnableGet.gameObject.SetActive(false);
            }
            else
            {
                m_btnGrowFund_Get.gameObject.SetActive(false);
                m_btnGrowFund_UnableGet.gameObject.SetActive(true);
            }
        }
        else
        {
            m_objGrowFund.SetActive(false);
            m_objServerFund.SetActive(true);

            // Shows progress as the server-wide purchase count against the config condition, for
            // example 37 and 50.
            m_txtServerFund_Progress.text = Lang.get("GrowUpFundsView_14", GrowUpFundsModel.Instance.ServerBuyCount, data.mGrowUpFundsConfig.Condition);


            if (data.Got)
            {
                m_objTipGet.SetActive(true);
                m_objServerFund.SetActive(false);
                return;
            }

            m_objTipGet.SetActive(false);
            if (data.CanGetAward)
            {
                m_btnServerFund_Get.gameObject.SetActive(true);
                m_btnServerFund_UnableGet.gameObject.SetActive(false);
            }
            else
            {
                m_btnServerFund_Get.gameObject.SetActive(false);
                m_btnServerFund_UnableGet.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Claiming here checks GrowUpFundsModel.Bought rather than the row's CanGetAward.
    /// </summary>
    void OnBtnGrowFundGetClick()
    {
        if (GrowUpFundsModel.Instance.Bought)
        {
            // Claims by config id; the callback marks the row claimed locally and asks the owning
            // view to rebuild its panel.
            GrowUpFundsModel.Instance.GetAward((int)CurrentGrowUpFundData.mGrowUpFundsConfig.id, () => {

                m_objGrowFund.SetActive(false);
                m_objTipGet.SetActive(true);
                m_GrowUpFundsView.InitPanelView();
            });
        }
    }

    void OnBtnServerFundGetClick()
    {
        // The server-fund claim checks the row's own CanGetAward before sending.
        if (CurrentGrowUpFundData.CanGetAward)
        {
            GrowUpFundsModel.Instance.GetAward((int)CurrentGrowUpFundData.mGrowUpFundsConfig.id, () => {

                m_objServerFund.SetActive(false);
                m_objTipGet.SetActive(true);
                m_GrowUpFundsView.InitPanelView();
            });
        }
    }

}
