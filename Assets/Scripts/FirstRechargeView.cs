/*
 * Shows the first-recharge reward window. Initialization finds the child widgets, wires the
 * buttons and global events, then loads an item prefab asynchronously and calls UpdateView only
 * after that load. UpdateView picks the next unclaimed reward config from RechargeModel, or the
 * last one when none is pending, and stores it in m_nCurAward. UpdateData then fills the item grid
 * and leaves exactly one of the recharge, claim and already-claimed buttons active. Recharge
 * success, claim success and the claim callback all run UpdateView again, and OnDestroy removes
 * the listeners that Initialization added.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 首充界面
/// </summary>
public class FirstRechargeView : YoukiaUnity.GUI.GuiTreeController
{
    AorButton m_btnClose = null;
    YoukiaUnity.GUI.AorUI.layout.AorWindowBase m_kAorWindow = null;
    Text m_txtRoleName = null;
    AorImage m_imgRole = null;
    GameObject m_objItemPref = null;
    GameObject m_objGrid = null;
    AorButton m_btnRecharge = null;
    AorButton m_btnGetAward = null;
    AorButton m_btnHasGetAwrd = null;
    /// <summary>
    /// Pool of item cells reused across refreshes. UpdateData only ever adds to it, cloning one
    /// cell whenever the awards to show outnumber the pooled cells, and it does not touch cells
    /// past the current count.
    /// </summary>
    List<ItemPref> m_kItemList = new List<ItemPref>();
    /// <summary>
    /// Reward currently shown. UpdateView sets it and the claim button reads its id, so it stays
    /// null until the prefab load has finished and UpdateView has run.
    /// </summary>
    RechargeAwardConfig m_nCurAward = null;
    protected override void Initialization()
    {
        base.Initialization();
        m_kAorWindow = GetComponent<YoukiaUnity.GUI.AorUI.layout.AorWindowBase>();
        m_txtRoleName = GameUtils.GetChild<Text>(gameObject, "Role/Name/Txt_Name");
        m_imgRole = GameUtils.GetChild<AorImage>(gameObject, "Role");
        m_imgRole.LoadImage("Textures/NPC/bg_firstRecharge_RGB", "bg_firstRecharge_RGB", null, "Textures/NPC/bg_firstRecharge_Mat");
        m_objGrid = GameUtils.GetChild(gameObject, "Item/Grid");
        m_btnRecharge = GameUtils.GetChild<AorButton>(gameObject, "Item/Btn_Recharge");
        m_btnRecharge.onClick.AddListener(OnBtnRechargeClick);
        m_btnGetAward = GameUtils.GetChild<AorButton>(gameObject, "Item/Btn_GetAward");
        m_btnGetAward.onClick.AddListener(OnBtnGetAwardClick);
        m_btnHasGetAwrd = GameUtils.GetChild<AorButton>(gameObject, "Item/Btn_HasGetAward");

        m_btnClose = GameUtils.GetChild<AorButton>(gameObject, "closeBtn");
        GameUtils.JustAddOneButtonEvent(m_btnClose, CloseView);
        //更新界面
        Main.Inst.GlobalEvent.AddEvent(eName.RechargeSucceed, OnReceiveUpdate);
        //领取成功
        Main.Inst.GlobalEvent.AddEvent(eName.Recharge_GetAward, OnReceiveUpdate);

        // Closing the drop-source view closes this window as well.
        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.DropSourceView_Close, OnReceieveCloseView);

        // The cell template arrives asynchronously and UpdateView is first called from this
        // callback, so nothing is filled in if the load returns null.
        YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>()
            .LoadObject("TSUprefabs/Common/Items/BagItem", (obj) =>
            {
                if (obj == null)
                {
                    return;
                }
                // The view may have been destroyed while loading. Unity's overloaded == reports a
                // destroyed object as null, and in that case the loaded instance is destroyed
                // instead of being parented.
                if (this == null)
                {
                    GameObject.Destroy((obj as FrameWork.FResourceRefKeeper).gameObject);
                    return;
                }
                var res = obj as FrameWork.FResourceRefKeeper;
                // The loaded instance stays under the grid as an inactive template, and UpdateData
                // clones cells from it.
                res.transform.SetParent(m_objGrid.transform, false);
                m_objItemPref = res.gameObject;
                m_objItemPref.SetActive(false);

                UpdateView();
            });
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        Main.Inst.GlobalEvent.RemoveEvent(eName.RechargeSucceed, OnReceiveUpdate);
        Main.Inst.GlobalEvent.RemoveEvent(eName.Recharge_GetAward, OnReceiveUpdate);
        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.DropSourceView_Close, OnReceieveCloseView);
    }
    void OnReceiveUpdate(params object[] args)
    {
        UpdateView();
    }
    void OnReceieveCloseView(params object[] args)
    {
        CloseView();
    }
    /// <summary>
    /// 与服务器交互了，更新界面
    /// </summary>
    private void UpdateView()
    {
        // If the model reports a reward not yet taken, the next reward is shown; otherwise the
        // window falls back to the last reward config.
        if (RechargeModel.Instance.CheckHasRechargeAwardNotGet() == true)
        {
            m_nCurAward = RechargeModel.Instance.GetNextRechargeAward();
            UpdateData(m_nCurAward);
        }
        else
        {
            m_nCurAward = RechargeModel.Instance.GetLastRechargeAward();
            UpdateData(m_nCurAward);
        }
    }

    void UpdateData(RechargeAwardConfig config)
    {
        // Each award row is read as [type, value]. The type id is looked up both as a role and as
        // an item, so a single row can set the role name and also fill a cell.
        string[][] awards = config.award;
        int count = 0;
        for(int i = 0; i < awards.Length; i++)
        {
            int type = GameUtils.Str2Int(awards[i][0]);
            int value = GameUtils.Str2Int(awards[i][1]);

            // IsDebug is held false for the config lookups inside this loop and set back to true
            // after the loop ends.
            YoukiaCore.ConfigManager.IsDebug = false;
            RoleConfig roleConfig = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<RoleConfig>(type, null);
            if (roleConfig != null)
            {
                m_txtRoleName.text = roleConfig.name;
            }
            // Rows that yield no item data are skipped without advancing count, so the filled
            // cells stay packed from index 0.
            ItemData itemData = ItemData.GetNewItemData(type, null, value);
            if (itemData != null)
            {
                // Example: with 2 cells pooled and a third item to show, count is 2, so a new cell
                // is cloned and added before index 2 is used.
                if(m_kItemList.Count <= count)
                {
                    var itemGo = GameUtils.addChild(m_objItemPref, m_objGrid.transform);
                    var pref = itemGo.GetComponent<ItemPref>();
                    m_kItemList.Add(pref);
                }

                if (roleConfig != null)
                {
                    m_kItemList[count].SetData(itemData, false);
                    // A per-iteration copy of count for the click closure. Capturing count itself
                    // would make every click read its final value.
                    int roleIndex = count;
                    m_kItemList[count].SetClick((obj) =>
                    {
                        ItemInfoModel.Inst.OpenPanel(roleConfig, m_kItemList[roleIndex].gameObject.transform.position, true, true);
                    }, true);
                }
                else
                {
                    m_kItemList[count].SetData(itemData, true);
                }

                m_kItemList[count].ShowName(false);
                m_kItemList[count].SetCount(value.ToString(), TextAnchor.MiddleRight);

                count++;
            }
        }

        YoukiaCore.ConfigManager.IsDebug = true;

        // When GetAwardSid equals this config's id, the reward counts as claimed and only the
        // greyed claimed button is shown.
        if (config.id == RechargeModel.Instance.GetAwardSid)
        {
            m_btnHasGetAwrd.gameObject.SetActive(true);
			m_btnHasGetAwrd.SetGrayWithInteractable(true);
            m_btnGetAward.gameObject.SetActive(false);
            m_btnRecharge.gameObject.SetActive(false);
        }
        else
        {
            m_btnHasGetAwrd.gameObject.SetActive(false);

            // Otherwise the claim button shows when the model allows claiming this id, and the
            // recharge button shows when it does not.
            if (RechargeModel.Instance.CheckHasRechargeAwardEnableGet((int)config.id) == true)
            {
                m_btnGetAward.gameObject.SetActive(true);                
                m_btnRecharge.gameObject.SetActive(false);
            }
            else
            {                
                m_btnGetAward.gameObject.SetActive(false);
                m_btnRecharge.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 领取奖励
    /// </summary>
    void OnBtnGetAwardClick()
    {
        // Sends the claim for the reward currently shown. The callback runs UpdateView again so
        // the items and buttons follow the new state.
        RechargeModel.Instance.SendGetRechargeAward((int)m_nCurAward.id, UpdateView);
    }

    /// <summary>
    /// 充值
    /// </summary>
    void OnBtnRechargeClick()
    {
        // Hands off to the guide's recharge flow; this window is refreshed later through the
        // RechargeSucceed event.
        FunctionGuide.Instance.GuideRecharge(false);
    }

    /// <summary>
    /// 关闭界面
    /// </summary>
    private void CloseView()
    {                
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.FirstRechargeView);
    }
}
