/*
 * Runs the treasure tab of the hero window. It shows the worn treasure or an empty slot, the
 * treasure's description and attribute rows, and a refine panel that spends treasure coin to raise
 * the treasure's level. The constructor caches fixed nodes and hides the option popup and refine
 * panel. OnShowRole rebuilds the whole view for a role each time it is called. ShowWgt subscribes
 * to global events, and HideWgt and OnExit unsubscribe, so refreshes arrive only while the tab is
 * shown. PutOffTreasure and StrengthTreasure update local data in their callbacks, then dispatch
 * RoleEquipUpdate, which reruns OnShowRole through TreasureUpdate.
 */
using RedPoint;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using UnityEngine.Events;
using YoukiaCore;

/// <summary>
/// 英雄窗口的珍宝界面
/// </summary>
public class HeroWindowTreasure : HeroChildPanel
{
    private GameObject m_objWgt;
    private HeroWindowController m_parent;
    private RoleData m_RoleData;
    private AorButton m_BtnRefineTreasure;
    private AorButton m_BtnRefineTreasure1;
    private AorRawImage m_DingTexture;
    private AorRawImage m_DingWithFireTexture;
    private GameObject m_BgAttr;

    private RedPointPref m_kRedPoint;
    /// <summary>
    /// The treasure being shown, or null when the role wears none. PutOffTreasure,
    /// StrengthTreasure, StrengthCallback and initGridAttr all read it.
    /// </summary>
    private EquipData m_currentEquipData;
    //组件 btn
    private Transform m_btnRoot;
    //组件 精炼
    private Transform m_RefineTreasureRoot;
    private Transform m_Grid_Attr;
    /// <summary>
    /// Only fixed nodes are cached here. m_Grid_Attr and the refine buttons are looked up in
    /// OnShowRole, so initGridAttr depends on OnShowRole having run first.
    /// </summary>
    public HeroWindowTreasure(GameObject obj, HeroWindowController parent)
    {
        m_objWgt = obj;
        m_parent = parent;

        m_btnRoot = m_objWgt.transform.Find("TreasureIconRoot/btnRoot");
        m_btnRoot.gameObject.SetActive(false);

        m_kRedPoint = m_objWgt.transform.Find("TreasureIconRoot/RedPointPref").GetComponent<RedPointPref>();

        m_RefineTreasureRoot = m_objWgt.transform.Find("RefineTreasureRoot");
        m_RefineTreasureRoot.gameObject.SetActive(false);

        m_DingTexture = m_objWgt.transform.Find("TreasureIconRoot/DingTexture").GetComponent<AorRawImage>();
        m_DingWithFireTexture = m_objWgt.transform.Find("TreasureIconRoot/DingWithFireTexture").GetComponent<AorRawImage>();

        m_BgAttr = m_objWgt.transform.Find("DescRoot/back/back").gameObject;
        m_DingTexture.LoadImage("Textures/Hero/Ding");
        m_DingWithFireTexture.LoadImage("Textures/Hero/DingWithFire");
    }

    /// <summary>
    /// Resets every element to a default state before branching on whether a treasure is worn. This
    /// lets repeated calls, such as from TreasureUpdate, start from a known view.
    /// </summary>
    public void OnShowRole(long sid, string uid)
    {
        m_RoleData = BagManager.Inst.GetRoleDataByUid(uid);
        m_kRedPoint.InitHeroTreasure_Tag(m_RoleData);

        ItemPref itemPref = m_objWgt.transform.Find("TreasureIconRoot/EquipItem").GetComponent<ItemPref>();
        m_Grid_Attr = m_objWgt.transform.Find("DescRoot/Grid_Attr");

        Text descText = m_objWgt.transform.Find("DescRoot/back/Text").GetComponent<Text>();
        // Cleared here because only the worn-treasure branch writes a description.
        descText.text = string.Empty;

        m_BtnRefineTreasure = m_objWgt.transform.Find("BtnRefineTreasure").GetComponent<AorButton>();
        m_BtnRefineTreasure1 = m_RefineTreasureRoot.Find("BtnRefineTreasure").GetComponent<AorButton>();


        GameObject maxObject = m_objWgt.transform.Find("MaxObject").gameObject;
        maxObject.SetActive(false);

        m_BtnRefineTreasure.gameObject.SetActive(false);
        m_RefineTreasureRoot.gameObject.SetActive(false);
        m_DingTexture.gameObject.SetActive(true);
        m_DingWithFireTexture.gameObject.SetActive(false);

        // The placeholder background is shown only on the empty slot.
        itemPref.transform.Find("TypeBack").gameObject.SetActive(!m_RoleData.IsWearingTreasure);
        if (!m_RoleData.IsWearingTreasure)
        {
            m_BgAttr.SetActive(false);
            m_currentEquipData = null;
            //当前没有穿装备
            initViewNull();

            itemPref.SetData(null);
            // m_currentEquipData is null here, so TreasureWindow opens with no current treasure.
            // It opens only if the treasure bag holds at least one item.
            itemPref.SetClick(delegate(GameObject obj) {

                if (m_RoleData.CanWearTresure)
                {
                    List<EquipData> allEquipData = BagManager.Inst.GetBag(ItemBagType.treasure).GetAllListByType<EquipData>();
                    if (allEquipData.Count > 0)
                    {
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.TreasureWindow, m_currentEquipData, m_RoleData);
                    }
                    else
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("HeroWindowTreasure_1"));
                    }
                }
                else
                {
                    //不可以穿戴
                    PopViewManager.Instance.ShowFloatView(Lang.get("HeroWindowTreasure_2", ColorTools.HandlerTextAddColor(Color.red, m_RoleData.baseConfig.TreasureLimitLv.ToString())));
                }
            });
        }
        else
        {
            m_BgAttr.SetActive(true);

            // The description comes from the config of the first id in TreasureLongData. The item
            // and level come from TreasureData.
            EquipConfig ec = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(m_RoleData.TreasureLongData[0]);
            m_currentEquipData = m_RoleData.TreasureData;
            itemPref.SetData(m_currentEquipData);
            itemPref.SetClick(clickItem);
            descText.text = GameUtils.ParseDesByLevel(ec.desc, ec.lvDescValue, m_currentEquipData.intersify);
            // At max level only the max marker appears. No refine button or handlers are set up.
            if (m_currentEquipData.IsReachMaxLevel())
            {
                maxObject.SetActive(true);
            }
            else
            {
                // The refine entry button stays hidden while CrossBattleModel.Inst.IsInServer is
                // true. The exit handler below repeats this check.
                if (!CrossBattleModel.Inst.IsInServer)
                {
                    m_BtnRefineTreasure.gameObject.SetActive(true);
                }
                
                AorButton btnExit = m_RefineTreasureRoot.Find("BtnExit").GetComponent<AorButton>();

                // Opening the refine panel swaps the plain Ding texture for the burning one and
                // hides the entry button. The exit handler reverses each step.
                GameUtils.JustAddOneButtonEvent(m_BtnRefineTreasure, delegate()
                {
                    m_BtnRefineTreasure.gameObject.SetActive(false);
                    m_RefineTreasureRoot.gameObject.SetActive(true);
                    m_DingTexture.gameObject.SetActive(false);
                    m_DingWithFireTexture.gameObject.SetActive(true);
                });
                if (CrossBattleModel.Inst.IsInServer)
                {
                    m_RefineTreasureRoot.gameObject.SetActive(false);
                }
                GameUtils.JustAddOneButtonEvent(btnExit, delegate()
                {
                    if (!CrossBattleModel.Inst.IsInServer)
                    {
                        m_BtnRefineTreasure.gameObject.SetActive(true);
                    }
                    m_RefineTreasureRoot.gameObject.SetActive(false);
                    m_DingTexture.gameObject.SetActive(true);
                    m_DingWithFireTexture.gameObject.SetActive(false);
                });

                GameUtils.JustAddOneButtonEvent(m_BtnRefineTreasure1, StrengthTreasure);

                Text strengthTimesText = m_RefineTreasureRoot.Find("cost/Text").GetComponent<Text>();
                // Cost of one refine at the current level. Only the treasure-coin entry's
                // NeedCount is shown.
                List<NeedItem> needItem = m_currentEquipData.GetStrengthCost(m_currentEquipData.intersify, 1);
                int cost = needItem.Find(v => v.sid == ResType.Res_TreasureCoin.GetHashCode()).NeedCount;
                int currentCount = (int)PlayerModel.Inst.GetCoinCount(ResType.Res_TreasureCoin);
                bool isEnough = (currentCount >= cost);
                // For example, holding 30 with a cost of 50 shows a red "30" then "/50". Holding
                // 60 shows "60/50" uncolored.
                strengthTimesText.text = isEnough ? currentCount + "/" + cost : ColorTools.HandlerTextAddColor(Color.red, currentCount.ToString()) + "/" + cost;


                // The coin icon is loaded only if the node is found.
                AorImage icon = GameUtils.GetChild<AorImage>(m_RefineTreasureRoot.gameObject, "cost/Image", true);
                if (icon != null)
                {
                    icon.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2(ResType.Res_TreasureCoin));
                }
            }
        }
        // Runs in both branches. With no worn treasure it hides the grid.
        initGridAttr();
    }
    private void clickItem(GameObject go)
    {
        // Moving the popup to the last sibling draws it over the other UI siblings. The second
        // line toggles it, so each click opens or closes it.
        m_btnRoot.SetAsLastSibling();
        m_btnRoot.gameObject.SetActive(!m_btnRoot.gameObject.activeSelf);
        AorButton btnReplaceTreasure = m_btnRoot.Find("btnReplace").GetComponent<AorButton>();
        AorImage btnReplaceTreasureIcon = btnReplaceTreasure.transform.Find("icon").GetComponent<AorImage>();
        btnReplaceTreasureIcon.LoadImage("Ui/TagIcon/TagIcon2_RGB", "ReplaceTreasure", null, "Ui/TagIcon/TagIcon4");

        AorButton btnPutOffTreasure = m_btnRoot.Find("btnPutOff").GetComponent<AorButton>();
        AorImage btnPutOffTreasureIcon = btnPutOffTreasure.transform.Find("icon").GetComponent<AorImage>();
        btnPutOffTreasureIcon.LoadImage("Ui/TagIcon/TagIcon2_RGB", "UnloadTreasure", null, "Ui/TagIcon/TagIcon4");

        GameUtils.JustAddOneButtonEvent(btnPutOffTreasure, PutOffTreasure);
        // The replace button opens TreasureWindow with the current treasure only if the bag holds
        // any treasure. Otherwise it shows a tip.
        GameUtils.JustAddOneButtonEvent(btnReplaceTreasure, delegate()
        {
            List<EquipData> allEquipData = BagManager.Inst.GetBag(ItemBagType.treasure).GetAllListByType<EquipData>();
            if (allEquipData.Count > 0)
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.TreasureWindow, m_currentEquipData, m_RoleData);
            }
            else
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("HeroWindowTreasure_3"));
            }
        });
    }

    /// <summary>
    /// 精炼珍宝
    /// </summary>
    private void RefineTreasure()
    {
    }
    #region 实现
    /// <summary>
    /// Subscribes only while shown. HideWgt and OnExit remove the same two handlers.
    /// </summary>
    public override void ShowWgt()
    {
        m_objWgt.SetActive(true);
        Main.Inst.GlobalEvent.AddEvent(eName.RoleEquipUpdate, TreasureUpdate);
        Main.Inst.GlobalEvent.AddEvent(eName.ShowRoleWithBtn, ShowRoleWithBtn);
    }
    public override void HideWgt()
    {
        m_objWgt.SetActive(false);
        Main.Inst.GlobalEvent.RemoveEvent(eName.RoleEquipUpdate, TreasureUpdate);
        Main.Inst.GlobalEvent.RemoveEvent(eName.ShowRoleWithBtn, ShowRoleWithBtn);
    }
    public override void OnExit()
    {
        Main.Inst.GlobalEvent.RemoveEvent(eName.RoleEquipUpdate, TreasureUpdate);
        Main.Inst.GlobalEvent.RemoveEvent(eName.ShowRoleWithBtn, ShowRoleWithBtn);
    }
    #endregion
    #region 事件
    /// <summary>
    /// 卸下珍宝
    /// </summary>
    void PutOffTreasure()
    {
        // The role and its fighting value are captured before the request, so the callback reports
        // the change for this role even if m_RoleData is replaced meanwhile. For example, 1200
        // before and 1000 after passes -200 to FightingTipWindow.
        RoleData _tempRole = m_RoleData;
        int _oldFighting = _tempRole.Fighting;
        BagManager.Inst.PutOffTreasure(m_RoleData.uid, m_currentEquipData.uid, delegate()
        {          
            _tempRole.OnUpdateProp(RoleData.PropModelType.Treasure);
            GameAudioManager.Inst.PlaySoundWithConfigID(22);//特殊SE
            // The lost-attribute text is built before m_currentEquipData is cleared a few lines
            // below. The order matters.
            List<FloatAttrInfo> failureBackInfo_Vec = GameUtils.PutOffEquipAttributeStrings(m_currentEquipData);
            int attrValue = _tempRole.Fighting -  _oldFighting;
            PopViewManager.Instance.ShowFloatView_Alone(failureBackInfo_Vec, false);
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.FightingTipWindow, attrValue);
            m_currentEquipData = null;
            
            // If the tab is shown, this reaches TreasureUpdate and rebuilds the view as an empty
            // slot.
            Main.Inst.GlobalEvent.DispatchEvent(eName.RoleEquipUpdate);

            m_BtnRefineTreasure.gameObject.SetActive(false);
            m_RefineTreasureRoot.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Does nothing at max level. If CanStrength fails, it shows a tip. Otherwise it requests a
    /// single refine (times 1).
    /// </summary>
    void StrengthTreasure()
    {
        if (!m_currentEquipData.IsReachMaxLevel())
        {
            if (m_currentEquipData.CanStrength())
            {
                RoleData _tempRole = m_RoleData;
                int _oldFighting = _tempRole.Fighting;

                GameNetBase.getNet<EquipmentNet>().StrengthTreasure(m_RoleData.uid, m_currentEquipData.uid, 1, delegate(object array) {
                    StrengthCallback(array, 1, _oldFighting, _tempRole);

                    // Checked after StrengthCallback has stored the server's new level. Reaching
                    // max hides the refine controls.
                    if (m_currentEquipData.IsReachMaxLevel())
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Treasury_MakeTreasure_Tip4"));
                        m_BtnRefineTreasure.gameObject.SetActive(false);
                        m_RefineTreasureRoot.gameObject.SetActive(false);
                    }
                    // The dispatch rebuilds the view, which refreshes the level, description and
                    // next cost.
                    Main.Inst.GlobalEvent.DispatchEvent(eName.RoleEquipUpdate);
                    GameAudioManager.Inst.PlaySoundWithConfigID(26);//特殊SE
                });
            }
            else
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Treasury_MakeTreasure_Tip8"));
            }
        }
    }


    /// <summary>
    /// 一键精炼珍宝的回调
    /// </summary>
    /// <param name="array"></param>
    void StrengthCallback(object array, int times, int _oldFighting, RoleData _tempRole)
    {
        List<NeedItem> cost = m_currentEquipData.GetStrengthCost(m_currentEquipData.intersify, times);
        for (int i = 0; i < cost.Count; ++i)
        {
            PlayerModel.Inst.UseCoinResource(((ResType)cost[i].sid), cost[i].NeedCount);
        }
        // The reply is expected to be an ErlArray whose first value holds the new level as text.
        ErlArray arr = array as ErlArray;
        m_currentEquipData.intersify = GameUtils.Str2Int(arr.Value[0].getValueString());
        if (_tempRole != null)
        {
            // Copies the new level into the role's TreasureData so the role's properties use it
            // when they are recomputed just below.
            _tempRole.TreasureData.intersify = m_currentEquipData.intersify;
        }
        YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
        if (_tempRole != null)
        {
            _tempRole.OnUpdateProp(RoleData.PropModelType.Treasure);
        }
        List<string> strList = new List<string>();
        // One refine gets the single-success header and multiple refines the bulk header. Both
        // list the gained values for that many levels.
        if (times == 1)
        {
            string showContent = Lang.get("Tips_StrengthSucceed");
            strList.Add(showContent);
            strList.AddRange(EquipmentModel.Instance.GetTreasureIntensifyValueByLevel(m_currentEquipData,1));
            PopViewManager.Instance.ShowFloatView_Alone(strList);
        }
        else
        {
            strList.Add(Lang.get("Tips_AllStrengthSucceed"));
            strList.AddRange(EquipmentModel.Instance.GetTreasureIntensifyValueByLevel(m_currentEquipData,times));
            PopViewManager.Instance.ShowFloatView_Alone(strList);
        }

        if (_tempRole != null)
        {
            // Shows the role's fighting value after minus before the refine.
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.FightingTipWindow, _tempRole.Fighting - _oldFighting);
        }

    }

    void initGridAttr()
    {
        //删除孩子节点
        GameUtils.ClearChildren(m_Grid_Attr.transform);

        //直接隐藏孩子节点
        if (m_currentEquipData == null)
        {
            m_Grid_Attr.gameObject.SetActive(false);
            return;
        }
        m_Grid_Attr.gameObject.SetActive(true);

        GameObject temp = m_Grid_Attr.parent.Find("propPrefab").gameObject;
        // Adds one row per Attribute entry. The entry's first element is the key used for the
        // icon, the name lookup and the value.
        for (int i = 0; i < m_currentEquipData.baseConfig.Attribute.Length; i++)
        {
            GameObject item = GameUtils.addChild(temp, m_Grid_Attr);
            AorImage icon = item.transform.Find("icon/Title").GetComponent<AorImage>();
            Text name = item.transform.Find("name").GetComponent<Text>();
            Text value = item.transform.Find("Value").GetComponent<Text>();
            icon.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetPropSpriteName(GameUtils.EnumParse<PropType>(m_currentEquipData.baseConfig.Attribute[i][0])));
            name.text = Lang.get(m_currentEquipData.baseConfig.Attribute[i][0].ToString(), "");
            value.text = GameUtils.GetIntensifyAttributeValueByName(m_currentEquipData, m_currentEquipData.baseConfig.Attribute[i][0]);
        }
    }

    private void TreasureUpdate(params object[] args)
    {
        // Hides the option popup, then rebuilds the view for the same role.
        initViewNull();
        OnShowRole(m_RoleData.sid, m_RoleData.uid);
    }
    private void ShowRoleWithBtn(params object[] args)
    {
        // args must hold a long sid at index 0 and a uid string at index 1. The unboxing cast
        // throws for any other type.
        long sid = (long)args[0];
        string uid = args[1] as string;
        OnShowRole(sid, uid);
        this.clickItem(null);
        // clickItem toggles the popup, so it is forced open afterwards whatever its prior state.
        m_btnRoot.gameObject.SetActive(true);
    }

    /// <summary>
    /// 弹出框初始化
    /// </summary>
    private void initViewNull()
    {
        // Hides the option popup under the treasure icon. The empty-slot branch of OnShowRole and
        // TreasureUpdate call it.
        m_btnRoot.gameObject.SetActive(false);

    }
    #endregion
}
