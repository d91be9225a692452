/*
 * A window that lists every national policy from the model, with a countdown for the ones running
 * and a use button shown to the lord. On open, it reads an optional close callback from its start
 * arguments. It then loads one item template asynchronously and uses it to clone a row per policy.
 * A one-second timer refreshes all rows and is removed when the window is destroyed. Using a
 * policy sends a request, and its reply refreshes the rows at once. Closing the window invokes the
 * stored callback, which the lord panel uses to reload its current policy.
 */
using System;
using System.Collections.Generic;
using FrameWork;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.Resource;

/// <summary>
/// 高祖政令
/// </summary>
public class MonarchNationPolicyView : GuiTreeController
{
    #region 变量

    AorButton m_btnHide;
    GameObject m_objItemPref;
    GameObject m_objItemParent;

    /// <summary>
    /// 关闭回调 打开君主的回调
    /// </summary>
    CallBack m_closeCallBack;

    #endregion

    /// <summary>
    /// Rows are created on demand and reused on later updates, indexed like
    /// MonarchModel.PolicyList.
    /// </summary>
    List<SpecPolicyItem> m_kPolicyList = new List<SpecPolicyItem>();

    /// <summary>
    /// 政令
    /// </summary>
    class SpecPolicyItem
    {
        GameObject m_objItem;
        MonarchNationPolicyView m_parent;

        
        AorRawImage m_imgIcon;
        Text m_txtName;
        Text m_txtDesc;
        Text m_txtTime;
        AorButton m_btnUse;

        NationalPolicyConfig m_nConfig;
        MonarchQueueData m_nQueueData;
        public SpecPolicyItem(GameObject obj, MonarchNationPolicyView parent)
        {
            m_objItem = obj;
            m_parent = parent;

            m_imgIcon = m_objItem.GetChild<AorRawImage>("RawImage");
            m_txtName = m_objItem.GetChild<Text>("Title/Txt_Name");
            m_txtDesc = m_objItem.GetChild<Text>("Desc/Txt_Desc");
            m_txtTime = m_objItem.GetChild<Text>("Txt_Time");

            m_btnUse=m_objItem.GetChild<AorButton>("Btn_Use");
            m_btnUse.onClick.AddListener(OnBtnUseClick);
        }

        #region 变量方法

        public void UpdateData(NationalPolicyConfig config,bool bLord)
        {
            m_nConfig = config;

            m_imgIcon.LoadImage(config.icon);
            m_txtName.text = config.name;
            m_txtDesc.text = config.desc;

            // Only the lord can see the use button. Its interactable state is then set by OnTimer.
            m_btnUse.gameObject.SetActive(bLord);


            OnTimer();
        }

        #endregion

        #region 计时器方法

        public void OnTimer()
        {
            // The policy's own queue entry is looked up on every tick, so a policy started by
            // someone else shows its countdown without reopening the window.
            m_nQueueData = MonarchModel.Instance.GetQueueData(MonarchQueueType.NationPolicy, m_nConfig.id);

            if (m_nQueueData != null)
            {
                m_txtTime.text = MonarchModel.Instance.GetMonarchTimeDesc(m_nQueueData, true);

                // The button state is set with true while this policy is running and with false
                // otherwise.
                m_btnUse.SetGrayWithInteractable(true);
                return;
            }

            m_txtTime.text = "";

            m_btnUse.SetGrayWithInteractable(false);
        }

        #endregion

        #region Unity回调

        void OnBtnUseClick()
        {
            Log.Info("OnBtnUseClick name:" + m_nConfig.name);
            // While any policy is running, the click does nothing, so only one policy can be
            // active.
            if (MonarchModel.Instance.GetCurNationPolicy() != null)
            {
                return;
            }

            MonarchModel.Instance.SendImplumentNationalPolicy(m_nConfig.id, new CallBack(() =>
            {
                // Refreshes every row rather than only this one, because starting one policy
                // changes what the others can do.
                m_parent.OnTimer();
            }));
        }

        #endregion
    }

    #region 重写方法


    protected override void Initialization()
    {
        base.Initialization();

        GameObject m_objWgt = this.gameObject;
        m_btnHide = m_objWgt.GetChild<AorButton>("closeBtn");
        m_btnHide.onClick.AddListener(OnBtnCloseClick);


        m_objItemParent = m_objWgt.GetChild("Scroll/VisableView/Grid");

        object[] objs = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MonarchNationPolicyView);

        if (objs != null && objs.Length > 0)
        {

            m_closeCallBack = objs[0] as CallBack;
        }

        // The template is loaded asynchronously. If the window was destroyed before loading
        // finished, `this == null` holds under Unity's equality, and the loaded object is
        // destroyed instead of being leaked.
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/MonarchView/MonarchNationPolicyView_Item", (obj) =>
        {
            if (obj == null)
                return;

            if (this == null)
            {
                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }

            FResourceRefKeeper resObj = obj as FResourceRefKeeper;
            resObj.transform.SetParent(m_objItemParent.transform, false);

            m_objItemPref = resObj.gameObject;
            // The template stays hidden under the grid and serves only as the source for clones.
            m_objItemPref.SetActive(false);

            UpdateView();

            // The timer starts only after the rows exist, so OnTimer never runs over a half-built
            // list.
            TimerManager.AddTimer(1f, OnTimer);

        });

    }


    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Removes the timer added after loading, so OnTimer does not run on a destroyed window.
        TimerManager.RemoveTimer(OnTimer);
    }

    #endregion

    void UpdateView()
    {
        //判断 是否是君主
        bool bLord = MonarchModel.Instance.CheckIsLord();

        List<NationalPolicyConfig> list = MonarchModel.Instance.PolicyList;

        for (int i = 0; i < list.Count; i++)
        {
            // A new row is cloned only when the list is longer than the rows built so far.
            // Existing rows are filled again in place.
            if (m_kPolicyList.Count <= i)
            {
                GameObject item = GameUtils.addChild(m_objItemPref, m_objItemParent.transform);

                SpecPolicyItem specPolicyItem = new SpecPolicyItem(item, this);

                m_kPolicyList.Add(specPolicyItem);
            }

            m_kPolicyList[i].UpdateData(list[i], bLord);

        }

    }


    #region 计时器方法

    void OnTimer()
    {
        for (int i = 0; i < m_kPolicyList.Count; i++)
        {
            m_kPolicyList[i].OnTimer();
        }
    }

    #endregion

    #region Unity回调

    void OnBtnCloseClick()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MonarchNationPolicyView);
        if (m_closeCallBack != null)
        {
            // Called after CloseUI. From the lord panel, this is RefreshPolicyData.
            m_closeCallBack();
        }
    }

    #endregion
}
