/*
 * Drives a two-tab wisdom page, tab 1 military and tab 2 affairs, each with its own scroll area,
 * node items and connector lines. The constructor binds every child under each tab's
 * "Info/Panel#/Wisdom" to a SpecWisdomItem and every child under "Info/Panel#/Line" to a
 * SpecWisdomLine, reading the child object's name as the wisdom sid. UpdateView refreshes only the
 * current tab's nodes from WisdomModel but re-evaluates the lines of both tabs, then the remaining
 * points and tab red points. Clicking a node opens an upgrade confirmation that sends a study
 * request, and the reset button sends a reset request after its own confirmation.
 */
using GameProtocol;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity;

/// <summary>
/// 智慧界面
/// </summary>
class PlayerInfoView_Wisdom
{
    /// <summary>
    /// One wisdom node; its sid comes from its object's name and its display from WisdomModel.
    /// </summary>
    class SpecWisdomItem
    {
        public GameObject m_objItem;

        ItemPref m_kItem;
        Text m_txtLevel;
        RedPointPref m_kRedPoint;

        long m_nSid;
        /// <summary>
        /// Holds the learned WisdomData, or the WisdomConfig when the node is not learned, and is
        /// passed to the popups as their display data.
        /// </summary>
        object m_Data;
        WisdomConfig m_nConfig;
        /// <summary>
        /// Zero for unlearned nodes; compared with maxLv to decide whether a click offers an
        /// upgrade.
        /// </summary>
        int m_nLevel;
        // 提示颜色
        Color32 mHintColor = new Color32(255, 78, 78, 255);

        public SpecWisdomItem(GameObject obj)
        {

            m_objItem = obj;
            m_kItem = GameUtils.GetChild<ItemPref>(m_objItem, "ItemPref");
            m_kItem.PrefType = ItemPref.ItemPrefType.wisdom;
            m_txtLevel = GameUtils.GetChild<Text>(m_objItem, "Lbl_Value");
            m_kRedPoint = GameUtils.GetChild<RedPointPref>(m_objItem, "RedPointPref");

            // Clicks come from the ItemPref's button, not from the node root.
            AorButton btn = m_kItem.GetComponent<AorButton>();
            btn.onClick.AddListener(OnItemClick);
        }

        public void UpdateData(long sid)
        {
            m_nSid = sid;
            // Learned nodes show their level and clear the grey mask; unlearned ones are greyed
            // and show level 0, e.g. "name 0/5" for a config with maxLv 5.
            if(WisdomModel.Instance.WisdomList.ContainsKey(sid))
            {
                WisdomData data = WisdomModel.Instance.WisdomList[sid];
                m_nConfig = data.BaseData;
                m_Data = data;
                m_nLevel = data.Lv;

                m_kItem.SetData(data);
                m_kRedPoint.InitWisdomTip(m_nConfig);
                m_kItem.ShowGaryMask(false);
                m_txtLevel.text = string.Format("{0} {1}/{2}", m_nConfig.name, data.Lv, data.BaseData.maxLv);
            }
            else
            {
                WisdomConfig config = WisdomModel.Instance.GetConfig(sid);
                m_Data = config;
                m_nConfig = config;
                m_nLevel = 0;
                m_kItem.SetData(config);
                m_kRedPoint.InitWisdomTip(m_nConfig);

                m_kItem.ShowGaryMask(true);
                m_txtLevel.text = string.Format("{0} {1}/{2}", m_nConfig.name, 0, config.maxLv);
            }
        }

        public void HideItem()
        {
            m_objItem.SetActive(false);
        }

        void OnItemClick()
        {
            // At max level only an informational popup appears and no study request can be sent.
            if(m_nLevel >= m_nConfig.maxLv)
            {
                PopViewManager.Instance.ShowIconPopView(m_Data, 0, "", Lang.get("Wisdom_Tip_MaxLevel"));
                return;
            }

            int cost = WisdomModel.Instance.GetWisdomCost(m_nSid);
            int currWisdom = (int)PlayerModel.Inst.GetCoinCount(ResType.Res_Wisdom);
            string strRes;

            // Only the held amount is coloured with mHintColor when short; e.g. cost 5 with 3 held
            // gives "5/" plus a red "3", while cost 2 with 3 held gives "2/3".
            if (cost > currWisdom)
            {
                strRes = string.Format("{0}/{1}", cost, ColorTools.HandlerTextAddColor(mHintColor, currWisdom.ToString()));
            }
            else
            {
                strRes = string.Format("{0}/{1}", cost, currWisdom);
            }


            // The cost is fetched again for the resource display; ConfirmStudy runs only if the
            // player confirms.
            PopViewManager.Instance.ShowIconConfirmView(
                m_Data,
                0,
                "",
                "",
                Lang.get("Common_Upgrade"),
                "",
                ResType.Res_Wisdom,
                (long)WisdomModel.Instance.GetWisdomCost(m_nSid),
                strRes,
                ConfirmStudy);
        }

        void ConfirmStudy(object[] args)
        {
            // Hero attributes are refreshed right after SendStudyWisdom returns.
            WisdomModel.Instance.SendStudyWisdom(m_nSid);
            BagManager.Inst.UpdateAllHeroAttr();
        }
    }

    /// <summary>
    /// A connector line whose visibility follows the unlock state of its sid pairs.
    /// </summary>
    class SpecWisdomLine
    {
        GameObject m_objItem;

        /// <summary>
        /// Pairs from WisdomModel.UILineDic; Init appends, so each call adds its pairs again.
        /// </summary>
        List<KeyValuePair<long, long>> m_nPreIds = new List<KeyValuePair<long, long>>();

        public SpecWisdomLine(GameObject obj)
        {
            m_objItem = obj;
        }

        public void Init(List<KeyValuePair<long, long>> preIds)
        {
            m_nPreIds.AddRange(preIds);
        }

        public void Update()
        {
            // Pairs with a locked Key are skipped, and none unlocked hides the line. The first
            // pair with an unlocked Key decides: the line shows if its Value is unlocked, can
            // level up or has reached max level, and hides only when none of these holds.
            bool needShow = false;
            for (int i = 0; i < m_nPreIds.Count; i++)
            {
                if (WisdomModel.Instance.IsUnlock(m_nPreIds[i].Key))
                {
                    if(WisdomModel.Instance.IsUnlock(m_nPreIds[i].Value))
                    {
                        needShow = true;
                        break;
                    }
                    if(!WisdomModel.Instance.CheckEnableLevelUp(m_nPreIds[i].Value, false))
                    {
                        if (!WisdomModel.Instance.CheckReachMaxLevel(m_nPreIds[i].Value))
                        {
                            break;
                        }
                    }
                    needShow = true;
                    break;
                }
            }
            if (needShow)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }

        public void Show()
        {
            m_objItem.SetActive(true);
        }

        public void Hide()
        {
            m_objItem.SetActive(false);
        }
    }

    GameObject m_objWgt;
    PageTagManager m_PageTagManager;

    GameObject m_objMilitary;
    ScrollRect m_rectMilitary;
    GameObject m_objAffair;
    ScrollRect m_rectAffair;

    AorButton m_btnReset;
    Text m_txtResetCost;
    Text m_txtPoint;

    List<SpecWisdomItem> m_MilitaryList = new List<SpecWisdomItem>();
    List<SpecWisdomLine> m_MilitaryLines = new List<SpecWisdomLine>();

    List<SpecWisdomItem> m_AffairList = new List<SpecWisdomItem>();
    List<SpecWisdomLine> m_AffairLines = new List<SpecWisdomLine>();

    List<RedPointPref> m_kRedPointPrefs = new List<RedPointPref>();

    int m_nCurShowTab = 1;      //1军事, 2政务

    WisdomModel m_kModel;

    public PlayerInfoView_Wisdom(GameObject obj)
    {
        m_objWgt = obj;
        m_kModel = WisdomModel.Instance;
        m_PageTagManager = GameUtils.GetChild<PageTagManager>(m_objWgt, "Info/TopPageTagPref");
      
        List<string> tabs = new List<string>
        {
            Lang.get("Wisdom_Type1"),
            Lang.get("Wisdom_Type2"),
        };
        m_PageTagManager.InitTopPageTag_V2(tabs, OnTagChange, 0, false);

        List<GameObject> objs =  m_PageTagManager.GetTagObjects();
        for (int i = 0; i < objs.Count; i++)
        {
            var view = GameUtils.GetChild<RedPointPref>(objs[i],"RedPointPref");
            m_kRedPointPrefs.Add(view);
            // Tab red point i is bound to WisdomType i + 1, so tag order must match the enum
            // values 1 and 2.
            m_kRedPointPrefs[i].InitWisdomTag((WisdomType)(i + 1));
        }

        //获得节点
        m_objMilitary = GameUtils.GetChild(m_objWgt, "Info/Military");
        m_rectMilitary = GameUtils.GetChild<ScrollRect>(m_objWgt, "Info/Military/Info");
        m_objAffair = GameUtils.GetChild(m_objWgt, "Info/Affair");
        m_rectAffair = GameUtils.GetChild<ScrollRect>(m_objWgt, "Info/Affair/Info");

        // Each child is a node whose object name must parse as a long, because UpdateView calls
        // long.Parse on it.
        var affair = GameUtils.GetChild(m_objAffair.transform, "Info/Panel#/Wisdom");
        for (int i = 0; i < affair.childCount; i++)
        {
            var affairItem = affair.GetChild(i).gameObject;
            SpecWisdomItem item = new SpecWisdomItem(affairItem);
            m_AffairList.Add(item);
        }

        var militaryr = GameUtils.GetChild(m_objMilitary.transform, "Info/Panel#/Wisdom");
        for (int i = 0; i < militaryr.childCount; i++)
        {
            var militaryItem = militaryr.GetChild(i).gameObject;
            SpecWisdomItem item = new SpecWisdomItem(militaryItem);
            m_MilitaryList.Add(item);
        }

        InitLine();
        m_btnReset = GameUtils.GetChild<AorButton>(m_objWgt, "Info/Btn_Reset");
        m_txtResetCost = GameUtils.GetChild<Text>(m_btnReset.gameObject, "Num");


        m_btnReset.onClick.AddListener(OnBtnResetClick);
        m_txtPoint = GameUtils.GetChild<Text>(m_objWgt, "Info/Txt_Point");

        // The cost label is filled once from the global Wisdom_ResetCost definition.
        m_txtResetCost.text = GameUtils.GetGlobalDef(GlobalDef.Wisdom_ResetCost);
    }

    private void InitLine()
    {
        var militaryLines = GameUtils.GetChild(m_objMilitary.transform, "Info/Panel#/Line");

        for (int i = 0; i < militaryLines.childCount; i++)
        {
            var militaryItem = militaryLines.GetChild(i).gameObject;
            SpecWisdomLine item = new SpecWisdomLine(militaryItem);
            // Line names are sids keyed into UILineDic; a line with no entry keeps an empty pair
            // list, so Update always hides it.
            int sid = GameUtils.Str2Int(militaryItem.name);
            m_MilitaryLines.Add(item);

            if (m_kModel.UILineDic.ContainsKey(sid))
            {
                item.Init(m_kModel.UILineDic[sid]);
            }
        }

        var affairLines = GameUtils.GetChild(m_objAffair.transform, "Info/Panel#/Line");

        for (int i = 0; i < affairLines.childCount; i++)
        {
            var affairItem = affairLines.GetChild(i).gameObject;
            SpecWisdomLine item = new SpecWisdomLine(affairItem);
            int sid = GameUtils.Str2Int(affairItem.name);
            m_AffairLines.Add(item);

            if (m_kModel.UILineDic.ContainsKey(sid))
            {
                item.Init(m_kModel.UILineDic[sid]);
            }
        }
    }

    public void ShowView()
    {
        UpdateView();
    }

    /// <summary>
    /// 更新界面
    /// </summary>
    void UpdateView()
    {
        // A tab value other than 1 or 2 shows neither panel change and refreshes no nodes.
        if (m_nCurShowTab == 1)
        {
            m_objMilitary.SetActive(true);
            m_objAffair.SetActive(false);
        }
        else if (m_nCurShowTab == 2)
        {
            m_objMilitary.SetActive(false);
            m_objAffair.SetActive(true);
        }

        m_objWgt.SetActive(true);

        if (m_nCurShowTab == 1)
        {
            for (int i = 0; i < m_MilitaryList.Count; i++)
            {
                long sid = long.Parse(m_MilitaryList[i].m_objItem.name);
                m_MilitaryList[i].UpdateData(sid);
            }
        }
        else if (m_nCurShowTab == 2)
        {
            for (int i = 0; i < m_AffairList.Count; i++)
            {
                long sid = long.Parse(m_AffairList[i].m_objItem.name);
                m_AffairList[i].UpdateData(sid);
            }
        }

        // Lines of both tabs are re-evaluated even though only the current tab's nodes were
        // refreshed.
        for (int i = 0; i < m_AffairLines.Count; i++)
        {
            m_AffairLines[i].Update();
        }
        for (int i = 0; i < m_MilitaryLines.Count; i++)
        {
            m_MilitaryLines[i].Update();
        }

        m_txtPoint.text = m_kModel.RemainPoint.ToString();
        UpdateRedPoint();
    }

    public void Hide()
    {
        m_objWgt.SetActive(false);
    }

    void OnTagChange(int index, GameObject newObj, GameObject oldObj)
    {
        // The page tag index is zero-based, so index 0 maps to tab 1 and index 1 to tab 2.
        m_nCurShowTab = index + 1;
        if (m_nCurShowTab == 1)
        {
            // Value 1 scrolls the newly selected tab back to its top.
            m_rectMilitary.verticalNormalizedPosition = 1;
        }
        else if (m_nCurShowTab == 2)
        {
            m_rectAffair.verticalNormalizedPosition = 1;
        }
        UpdateView();
    }

    //更新标签页小红点
    void UpdateRedPoint()
    {
        for(int i = 0; i < m_kRedPointPrefs.Count; i++)
        {
            // e.g. on tab 2, red point 0 gets Show and red point 1 gets Hide.
            if(i == m_nCurShowTab - 1)      //当前标签页关闭红点
            {
                m_kRedPointPrefs[i].Hide();
            }
            else
            {
                m_kRedPointPrefs[i].Show();
            }
        }
    }

    void OnBtnResetClick()
    {
        // Nothing happens when the model reports that a reset is not allowed.
        if (m_kModel.CheckEnableResetWisdom())
        {
            bool isByItemReset = m_kModel.GetIsResetWisdomByItem();
            if (!isByItemReset)
            {
                // Gold reset: the popup shows ResetCostGold as a Res_Rmb cost.
                PopViewManager.Instance.ShowPopView(Lang.get("Wisdom_Tip_ConfirmReset"),"", "", Lang.get("Common_Reset"), OnConfrimReset, null, ResType.Res_Rmb, WisdomModel.Instance.ResetCostGold);
            }
            else
            {
                // 按道具重修取名字和数量
                ItemConfig resetItemConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(m_kModel.ResetCostItemId);
                // Item reset always names a single item, e.g. "name x1".
                string strReset = string.Format("{0}x1", resetItemConfig.name);

                string strContent = Lang.get("Widdom_Tip_ConfirmResetByItem", strReset);
                PopViewManager.Instance.ShowPopView(strContent,"", "", Lang.get("Common_Reset"), OnConfrimReset, null, true);
            }
        }
    }

    void OnConfrimReset(object[] args)
    {
        // Both reset popups confirm through this handler, which only sends the reset request.
        m_kModel.SendResetWisdom();
    }
}
