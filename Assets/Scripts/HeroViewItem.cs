/*
 * Drives one hero list cell that can be shown as an owned hero, a hero linked to a building, a
 * hero fragment that can be summoned, a formation candidate, or a rebirth candidate. Awake caches
 * the child widgets and subscribes to global game events, and OnDestroy removes the same
 * subscriptions. Each Init method resets the shared widgets to its own layout, stores the role in
 * m_roleData and binds button clicks to the caller's callbacks. The event handlers and
 * OnStateTipUpdate later refresh the level, name and status badge from whatever role was stored
 * last.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Def;
using YoukiaUnity.App;
using YoukiaCore;
using PureMVC.Interfaces;
using System;
using AorBaseUtility;

/// <summary>
/// A MonoBehaviour placed on a cell prefab, so one instance may be filled many times by different
/// Init calls. Each Init call must reset every widget it does not use.
/// </summary>
public class HeroViewItem : MonoBehaviour
{
    UnityEngine.UI.Text m_name;
    UnityEngine.UI.Text m_level;
    AorImage m_country;
    AorButton m_btn;
    AorButton m_BtnGet;
    AorButton m_BtnHook;
    ItemPref m_ItemPref;
    RedPointPref m_RedPointPref;
    Transform m_formation;
    Transform m_Transform;
    AorImage m_imgFormationTip;
    /// <summary>
    /// True when the formation badge (m_imgFormationTip) is visible. OnStateTipUpdate then keeps
    /// the status tip hidden so the two badges never show at once.
    /// </summary>
    bool m_showImgFormationTip;
    AorImage m_StateTip;
    /// <summary>
    /// The rebirth selection callback, the shared selection list, the slot key and the mode. All
    /// are stored only by InitHeroRebirthView. The list is the caller's own object, so changes the
    /// callback makes to it are visible here.
    /// </summary>
    CallBack<KeyValuePair<int, RoleData>> m_callBack;
    List<KeyValuePair<int, RoleData>> mPassedSelectRoleData;
    /// <summary>
    /// Blocks repeated presses of the fragment get/summon button while a summon request is in
    /// flight.
    /// </summary>
    bool click_lock = false;
    int m_key;
    int m_type;

    RoleData m_roleData;
    /// <summary>
    /// Looks up child widgets by fixed paths, so renaming a child in the prefab breaks this lookup.
    /// StateTip is the only optional child and is null-checked. Every other path must exist.
    /// </summary>
    void Awake()
    {
        m_Transform = transform;
        m_btn = m_Transform.Find("Btn").GetComponent<AorButton>();
        m_BtnGet = m_Transform.Find("BtnGet").GetComponent<AorButton>();
        m_BtnGet.gameObject.SetActive(false);
        m_BtnHook = m_Transform.Find("BtnHook").GetComponent<AorButton>();
        m_BtnHook.gameObject.SetActive(false);
        m_name = m_Transform.Find("nameBack/Text").GetComponent<UnityEngine.UI.Text>();
        m_level = m_Transform.Find("level").GetComponent<UnityEngine.UI.Text>();
        m_country = m_Transform.Find("country").GetComponent<AorImage>();
        m_formation = m_Transform.Find("formation");
        m_formation.gameObject.SetActive(false);
        Transform tem_StateTip = m_Transform.Find("StateTip");
        if (tem_StateTip != null)
        {
            m_StateTip = tem_StateTip.GetComponent<AorImage>();
            m_StateTip.gameObject.SetActive(false);
        }
        m_ItemPref = m_Transform.Find("RoleItemNew").GetComponent<ItemPref>();
        m_RedPointPref = m_Transform.Find("RedPointPref").GetComponent<RedPointPref>();
        m_imgFormationTip = m_Transform.Find("formationTip").GetComponent<AorImage>();

        // Each AddEvent here has a matching RemoveEvent in OnDestroy. Both lists must change
        // together, or a destroyed cell keeps receiving events.
        YKApplication.Instance.GlobalEvent.AddEvent(eName.RoleLevelUp, RoleLevelUp);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.RiseStage, RiseStage);
        // Star rise is routed to the same handler as stage rise, because both change the name
        // format and the portrait.
        YKApplication.Instance.GlobalEvent.AddEvent(eName.RiseStar, RiseStage);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.OnFormationUpdate, OnStateTipUpdate);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.LordMansionOfficeUpdate, OnStateTipUpdate);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.LinkBuildingItemDataUpdate, LinkBuildingItemDataUpdate);
    }

    /// <summary>
    /// Ignores which role levelled up and re-reads the level of the stored role. Before any hero
    /// Init call m_roleData is null and nothing changes.
    /// </summary>
    private void RoleLevelUp(params object[] args)
    {
        if (m_roleData != null)
        {
            m_level.text = Lang.get("BuildingUpgrade_LV1") + m_roleData.Lv.ToString();
        }
    }

    private void RiseStage(params object[] args)
    {
        // The event passes the changed role as its first argument. Only the cell holding that
        // exact object reacts, because the check is by reference and not by uid.
        RoleData data = args[0] as RoleData;
        if (data != null && data == m_roleData)
        {
            m_ItemPref.SetData(m_roleData, false, false);
            m_ItemPref.ShowFavor(false);
            m_ItemPref.ShowTroops(false);
            m_BtnGet.gameObject.SetActive(false);
            // The formation widget is hidden only when the role is in no formation (index 0).
            // Otherwise its current visibility is left as it was.
            if (m_roleData.CurrentFormationIndex.Equals(0L))
            {
                m_formation.gameObject.SetActive(false);
            }
            m_BtnHook.gameObject.SetActive(false);
            m_name.text = GameUtils.CommonRoleNameFormat(m_roleData, true);
        }
    }

    private void LinkBuildingItemDataUpdate(params object[] args)
    {
        RoleData data = args[0] as RoleData;
        // Unlike RiseStage, this compares by uid, so a different RoleData instance for the same
        // hero still refreshes the badge.
        if (data != null && m_roleData != null && data.uid == m_roleData.uid)
        {
            OnStateTipUpdate();
        }
    }

    /// <summary>
    /// Picks at most one status badge, in priority order: in a formation, then assigned in the lord
    /// mansion, then linked to a building. For example, a role that is both in a formation and
    /// linked shows only the formation sprite. The tip is hidden when the prefab has no StateTip,
    /// when the formation badge is already shown, or when no role is stored.
    /// </summary>
    void OnStateTipUpdate(params object[] args)
    {
        if (m_StateTip == null || m_showImgFormationTip || m_roleData == null)
        {
            if (m_StateTip != null) m_StateTip.gameObject.SetActive(false);
            return;
        }
        if (m_roleData.IsInFormation)
        {
            m_StateTip.gameObject.SetActive(true);
            m_StateTip.LoadImage("Ui/Common_New/Common_New_RGB", "Role_IsInFormation", null);
        }
        else if (m_roleData.IsAssignInLordMansion)
        {
            m_StateTip.gameObject.SetActive(true);
            m_StateTip.LoadImage("Ui/Common_New/Common_New_RGB", "Role_IsAssignInLordMansion", null);
        }
        else if (m_roleData.LinkBuildingItemData != null)
        {
            m_StateTip.gameObject.SetActive(true);
            m_StateTip.LoadImage("Ui/Common_New/Common_New_RGB", "Role_LinkBuildingItemData", null);
        }
        else
        {
            m_StateTip.gameObject.SetActive(false);
        }
    }

    void OnDestroy()
    {
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.RoleLevelUp, RoleLevelUp);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.RiseStage, RiseStage);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.RiseStar, RiseStage);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnFormationUpdate, OnStateTipUpdate);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.LordMansionOfficeUpdate, OnStateTipUpdate);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.LinkBuildingItemDataUpdate, LinkBuildingItemDataUpdate);
    }

    /// <summary>
    /// Plain owned-hero layout. It hides the level, favor, troops and soldier type inside the item
    /// icon and shows the level in m_level instead. When the hero sits in a formation, the
    /// formation badge replaces the status tip.
    /// </summary>
    public void InitHeroView(RoleData data, CallBack callBack)
    {
        m_roleData = data;
        m_ItemPref.SetData(data, false, false);
        m_ItemPref.ShowFavor(false);
        m_ItemPref.ShowTroops(false);
        m_ItemPref.ShowLevel(false);
        m_ItemPref.ShowSoldierType(false);
        m_BtnGet.gameObject.SetActive(false);
        m_formation.gameObject.SetActive(false);
        m_imgFormationTip.gameObject.SetActive(false);
        m_BtnHook.gameObject.SetActive(false);
        m_showImgFormationTip = false;
        m_name.text = GameUtils.CommonRoleNameFormat(m_roleData, true);

        UnityEngine.UI.Text lv = m_Transform.Find("nameBack/lv").GetComponent<UnityEngine.UI.Text>();
        m_country.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetSoldierSpriteNameByType(data.baseConfig.commanderType), (sprite) =>
        {
        });
        m_level.text = Lang.get("BuildingUpgrade_LV1") + data.Lv.ToString();
        // A non-zero CurrentFormationIndex means the hero is in that formation. Setting
        // m_showImgFormationTip first makes the OnStateTipUpdate call at the end hide the status
        // tip.
        if (data.CurrentFormationIndex != 0)
        {
            m_showImgFormationTip = true;
            m_imgFormationTip.gameObject.SetActive(true);
            m_imgFormationTip.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetFormationTipSpriteName(data.CurrentFormationIndex), null);
        }
        // The main button only calls the caller's callback, and only when it is not null.
        GameUtils.JustAddOneButtonEvent(m_btn, () =>
        {
            if (callBack != null)
            {
                callBack();
            }
        });
        m_RedPointPref.InitHeroTip(data);
        OnStateTipUpdate();
    }

    //link role view
    public void InitIinkRole(RoleData _SelectData, bool _NeedRedColorLinkHint, RoleData data, CallBack callBack)
    {
        m_roleData = data;
        m_ItemPref.SetData(data, false, false);
        m_ItemPref.ShowFavor(false);
        m_ItemPref.ShowTroops(false);
        m_ItemPref.ShowLevel(true);
        m_ItemPref.ShowSoldierType(false);
        m_BtnGet.gameObject.SetActive(false);
        m_formation.gameObject.SetActive(false);
        m_imgFormationTip.gameObject.SetActive(false);
        m_BtnHook.gameObject.SetActive(false);
        m_showImgFormationTip = false;
        m_name.text = GameUtils.CommonRoleNameFormat(m_roleData, true);
        UnityEngine.UI.Text lv = m_Transform.Find("nameBack/lv").GetComponent<UnityEngine.UI.Text>();
        m_country.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetSoldierSpriteNameByType(data.baseConfig.commanderType), (sprite) =>
        {
        });
        m_level.text = Lang.get("BuildingUpgrade_LV1") + data.Lv.ToString();

        if (data.LinkBuildingItemData != null)
        {
            m_formation.gameObject.SetActive(true);
            UnityEngine.UI.Text text = m_formation.Find("Text").GetComponent<UnityEngine.UI.Text>();
            // When _NeedRedColorLinkHint is set, the building name is wrapped in Def.RedColor.
            // Otherwise it is shown as plain text.
            text.text = _NeedRedColorLinkHint ? ColorTools.HandlerTextAddColor(Def.RedColor, data.LinkBuildingItemData.GetName()) : data.LinkBuildingItemData.GetName();
        }

        // Compares by reference, so the highlight shows only when the caller passes the same
        // RoleData object as the cell's role.
        if (_SelectData == data)
            transform.Find(@"SelectLight").gameObject.SetActive(true);
        else
            transform.Find(@"SelectLight").gameObject.SetActive(false);

        GameUtils.JustAddOneButtonEvent(m_btn, () =>
        {
            if (callBack != null)
            {
                callBack();
            }
        });
    }

    /// <summary>
    /// Fragment layout, built from the item config instead of a RoleData. It never sets m_roleData,
    /// so event handlers keep acting on whatever role an earlier Init stored. Tapping the icon
    /// opens the item info panel, while m_BtnGet either summons the hero or shows where to get more
    /// fragments.
    /// </summary>
    public void InitPieceView(ItemConfig config, CallBack callBack)
    {
        var roleConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(config.roleId);
        m_ItemPref.SetData(roleConfig, false, false);
        m_ItemPref.SetClick((item) =>
        {
            ItemInfoModel.Inst.OpenPanel (config, m_ItemPref.transform.position,false,true);
        }, true);
        m_ItemPref.ShowFavor(true);
        m_ItemPref.ShowTroops(false);
        m_ItemPref.ShowLevel(false);
        m_ItemPref.ShowName(false);
        m_ItemPref.ShowStar(false);
        m_ItemPref.ShowSoldierType(false);
        m_BtnGet.gameObject.SetActive(true);
        m_formation.gameObject.SetActive(false);
        m_imgFormationTip.gameObject.SetActive(false);
        m_BtnHook.gameObject.SetActive(false);
        m_showImgFormationTip = false;
        // Clears the main button so a callback bound by an earlier hero layout on this reused cell
        // cannot fire in fragment mode.
        m_btn.onClick.RemoveAllListeners();
        m_name.text = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(config.quality), config.name);

        m_country.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetSoldierSpriteNameByType(roleConfig.commanderType), (sprite) =>
        {
        });
        CompoundConfig CompoundConfig = ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(roleConfig.id);
        // The summon recipe is looked up by the role id. Without one, the method logs and returns
        // before the count text, the button label and the m_BtnGet handler are set.
        if (CompoundConfig == null)
        {
            Log.Error("CompoundConfig 没有sid为 " + roleConfig.id + " 的合成配置");
            return;
        }
        int haveCount = BagManager.Inst.GetItemDataCountBySid(config.id);
        // The needed count is the second value of the first cost entry. For example, with 3
        // fragments held and 5 needed, the text reads "3/5" with the 3 in red.
        int needCount = (int)CompoundConfig.CostPropArray[0][1];

        Transform effectTransform = m_BtnGet.transform.Find("haogan_effect");
        if (haveCount >= needCount)//解锁，可召唤
        {
            m_level.text = ColorTools.HandlerTextAddColor(new Color(0.4509804f, 0.9843137f, 0.24313726f), haveCount.ToString()) + "/" + needCount;

            // The glow effect is created under m_BtnGet the first time it is needed and is found
            // by its child name afterwards. Later calls then only toggle it, so it is never
            // duplicated.
            if (effectTransform == null)
            {
                GameUtils.ShowEffect("Effect/Ui_effect/haogan_effect/haogan_effect", 0f, m_BtnGet.transform.transform, true, true, false);
            }
            else
            {
                effectTransform.gameObject.SetActive(true);
            }
        }
        else
        {
            m_level.text = ColorTools.HandlerTextAddColor(new Color(1f, 0f, 0f), haveCount.ToString()) + "/" + needCount;

            if (effectTransform != null)
            {
                effectTransform.gameObject.SetActive(false);
            }
        }

        // The button label depends on the full cost array being affordable once, not only the
        // first entry checked for the count text.
        bool canCall = BagManager.Inst.CheckItemCountEnough(CompoundConfig.CostPropArray, false, 1);
        if (canCall)
        {
            m_BtnGet.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = Lang.get("BuildingUpgradeBar_Barrack");
        }
        else
        {
            m_BtnGet.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = Lang.get("Common_Get");
        }
        GameUtils.JustAddOneButtonEvent(m_BtnGet, () =>
        {
            if (click_lock)
            {
                return;
            }
            // The lock is released 2 seconds after a successful summon, or straight away when only
            // the drop source info is shown.
            click_lock = true;
            if (canCall)
            {
                GameNetBase.getNet<HeroNet>().HeroSummon(config.roleId.ToString(), (erlArray) =>
                {
                    var awardDatas = PlayerModel.Inst.ParseAward(erlArray as ErlArray, 2);
                    GetAwardManager.Instance.ShowGetAwardWindow(awardDatas);
                    // After the server confirms, the spent items are removed from the local bag.
                    // This method is then rerun with the same config so the counts, colors, effect
                    // and label reflect the new bag before the caller's callback runs.
                    BagManager.Inst.RemoveItemDataForConfig(CompoundConfig.CostPropArray);
                    InitPieceView(config, callBack);
                    if (callBack != null)
                    {
                        callBack();
                    }
                    TimerManager.AddTimer(2f, () =>
                    {
                        click_lock = false;
                    }, true, false, 0);
                });
            }
            else
            {
                DropSourceModel.Instance.ShowDropSourceInfo(config);
                click_lock = false;
            }
        });
    }

    /// <summary>
    /// Layout for placing a hero into formation targetFormationIndex. m_BtnGet confirms the choice
    /// through callBack, and the main button runs callBackBtn.
    /// </summary>
    public void InitHeroFormationView(RoleData data, CallBack callBack, CallBack callBackBtn, int targetFormationIndex)
    {
        m_roleData = data;
        m_ItemPref.SetData(data, false, false);
        m_ItemPref.ShowTroops(false);
        m_ItemPref.ShowSoldierType(false);
        m_BtnGet.gameObject.SetActive(true);
        m_formation.gameObject.SetActive(false);
        m_imgFormationTip.gameObject.SetActive(false);
        m_BtnHook.gameObject.SetActive(false);
        m_ItemPref.ShowLevel(false);
        m_showImgFormationTip = false;  
        m_name.text = GameUtils.CommonRoleNameFormat(m_roleData, true);

        UnityEngine.UI.Text lv = m_Transform.Find("nameBack/lv").GetComponent<UnityEngine.UI.Text>();
        m_country.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetSoldierSpriteNameByType(data.baseConfig.commanderType), (sprite) =>
        {
        });
        m_level.text = Lang.get("BuildingUpgrade_LV1") + data.Lv.ToString();
        if (data.CurrentFormationIndex != 0)
        {
            m_showImgFormationTip = true;
            m_imgFormationTip.gameObject.SetActive(true);
            m_imgFormationTip.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetFormationTipSpriteName(data.CurrentFormationIndex), null);
        }
        m_BtnGet.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = Lang.get("HeroViewItem_1");
        GameUtils.JustAddOneButtonEvent(m_BtnGet, () =>
        {
            // If the hero's current formation exists and cannot be edited, a state tip is shown
            // and the selection stops there.
            if (data.CurrentFormationIndex != 0)
            {
                FormationData fdata = FormationManager.Instance.FormationDic[(int)data.CurrentFormationIndex];
                if (fdata != null && fdata.CanEdite() == false)
                {
                    FormationManager.Instance.ShowFormationStateTip(fdata);
                    return;
                }
            }
            // A hero already in another formation needs a confirm dialog that names both formation
            // numbers before callBack runs. A hero in no formation, or already in the target one,
            // runs callBack at once.
            if ((data.CurrentFormationIndex != 0) && (data.CurrentFormationIndex != targetFormationIndex))
            {
                string tempInfo = Lang.get("HeroViewItem_2")+" " + m_roleData.name + Lang.get("HeroViewItem_3") + GameUtils.ConverArabToChinese(targetFormationIndex) + Lang.get("HeroViewItem_4") + m_roleData.name + Lang.get("HeroViewItem_5") + GameUtils.ConverArabToChinese((int)data.CurrentFormationIndex);
                PopViewManager.Instance.ShowConfirmView(tempInfo, Lang.get("Common_Title"), "", (args) =>
                {
                    if (callBack != null)
                    {
                        callBack();
                    }
                });
            }
            else
            {
                if (callBack != null)
                {
                    callBack();
                }
            }
        });
        GameUtils.JustAddOneButtonEvent(m_btn, () =>
        {
            if (callBackBtn != null)
            {
                callBackBtn();
            }
            // After the main button's callback, m_BtnGet is disabled and re-enabled one frame
            // later. This happens only if it was enabled, so it is never turned on when it was
            // meant to stay off.
            bool enable = m_BtnGet.enabled;
            if (enable)
            {
                m_BtnGet.enabled = !enable;
                GameUtils.DelayFrameExcute(1, () =>
                {
                    m_BtnGet.enabled = enable;
                });
            }
        });
        OnStateTipUpdate();
    }

    /// <summary>
    /// Layout for choosing heroes to dismantle or rebirth. type 0 picks one label and any other
    /// value picks the second, and that label is put into the confirm messages. list holds the
    /// already selected pairs of slot key and role, and key is the slot this cell prefers.
    /// </summary>
    public void InitHeroRebirthView(RoleData data, CallBack<KeyValuePair<int, RoleData>> callBack, List<KeyValuePair<int, RoleData>> list, int key, int type)
    {
        string type_string = type == 0 ? Lang.get("HeroViewItem_6"): Lang.get("HeroViewItem_7");
        m_roleData = data;
        m_callBack = callBack;
        mPassedSelectRoleData = list;
        m_key = key;
        m_type = type;
        m_ItemPref.SetData(data, false, false);
        m_ItemPref.ShowTroops(false);
        m_ItemPref.ShowSoldierType(false);
        m_BtnGet.gameObject.SetActive(false);
        m_formation.gameObject.SetActive(false);
        m_imgFormationTip.gameObject.SetActive(false);
        m_BtnHook.gameObject.SetActive(true);
        m_ItemPref.ShowLevel(true);
        m_showImgFormationTip = false;
        m_name.text = GameUtils.CommonRoleNameFormat(m_roleData, true);

        UnityEngine.UI.Text lv = m_Transform.Find("nameBack/lv").GetComponent<UnityEngine.UI.Text>();
        m_country.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetSoldierSpriteNameByType(data.baseConfig.commanderType), (sprite) =>
        {
        });
        m_level.text = Lang.get("BuildingUpgrade_LV1") + data.Lv.ToString();

        GameObject hook = m_BtnHook.transform.Find("hook").gameObject;
        // The hook mark shows whether the role is already selected, matched by uid.
        hook.SetActive(list.Exists(v => v.Value.uid == data.uid));
        OnStateTipUpdate();
        GameUtils.JustAddOneButtonEvent(m_BtnHook, () =>
        {
            if (callBack != null)
            {
            // In order: an already selected role is handed back with its stored slot key.
            // Otherwise a full selection shows a float tip. A hero in a formation, in the lord
            // mansion, or linked to a building gets a confirm dialog that leads to that view. Any
            // other hero is offered with a free slot key.
            bool has = list.Exists(v => v.Value.uid == data.uid);
            if (has)
            {
                KeyValuePair<int, RoleData> tem = list.Find(v => v.Value.uid == data.uid);
                callBack(tem);
            }
            else if (mPassedSelectRoleData.Count >= ArtificeViewController.ResolveMaxCount)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("HeroRebirth_Tip_2", ArtificeViewController.ResolveMaxCount), 0.5f);
            }
            else if (m_roleData.IsInFormation)
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("HeroViewItem_8") + " " + type_string + Lang.get("HeroViewItem_9"), Lang.get("Common_Title"), "", (obj) =>
                {
                    ShowWindowManager.Instance.OpenUI(eWindowType.FormationView, m_roleData.CurrentFormationIndex);
                });
            }
            else if (m_roleData.IsAssignInLordMansion)
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("HeroViewItem_10") + type_string + Lang.get("HeroViewItem_11"), Lang.get("Common_Title"), "", (obj) =>
                {
                    ShowWindowManager.Instance.OpenUI(eWindowType.LordMansionView);
                });
            }
            else if (m_roleData.LinkBuildingItemData != null)
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("HeroViewItem_12") + type_string + Lang.get("HeroViewItem_13"), Lang.get("Common_Title"), "", (obj) =>
                {
                    // Moving to the building link view hides the rebirth and artifice windows. The
                    // passed callback reopens both, so the player returns to the selection after
                    // handling the link.
                    BuildingAreaItemData tBuildingAreaModel = BuildingManager.Inst.GetMatchBuildingAreaModelByBuildingSID((BuildingSID)(int)m_roleData.LinkBuildingItemData.SID);
                    ShowWindowManager.Instance.HideWindow(eWindowType.HeroRebirthView);
                    ShowWindowManager.Instance.HideWindow(eWindowType.ArtificeView);
                    ShowWindowManager.Instance.OpenUI(eWindowType.BuildingLinkRoleView, tBuildingAreaModel.BuildingAreaSID, new CallBack(() =>
                    {
                        ShowWindowManager.Instance.OpenUI(eWindowType.ArtificeView);
                        ShowWindowManager.Instance.OpenUI(eWindowType.HeroRebirthView);
                    }));
                    YKApplication.Instance.GlobalEvent.DispatchEvent(MainGame.GotoBuilding, tBuildingAreaModel.BuildingAreaSID, BuildingLocateType.UpgradeView);
                });
            }
            else
            {
                // The slot starts from this cell's own key and moves to a lower free one when that
                // key is taken.
                int empty_key = GetEmptyPositionKey(key);
                callBack(new KeyValuePair<int, RoleData>(empty_key, data));
            }
                // Re-read after callBack, because the caller is expected to change the shared
                // list. The hook then matches the new selection state.
                has = list.Exists(v => v.Value.uid == data.uid);
                hook.SetActive(has);
            }
        });
    }

    /// <summary>
    /// Walks downward from _StartIndex and wraps to ResolveMaxCount - 1 after 0, returning the
    /// first key that no selected pair uses. For example, with keys 2 and 1 taken and a start of 2,
    /// it checks 2, then 1, then returns 0.
    /// </summary>
    private int GetEmptyPositionKey(int _StartIndex)
    {
        int tem_CheckIndex = _StartIndex;
        if (IsInPassSelectData(tem_CheckIndex))
        {
            tem_CheckIndex = tem_CheckIndex - 1 < 0 ? ArtificeViewController.ResolveMaxCount - 1 : tem_CheckIndex - 1;
            tem_CheckIndex = GetEmptyPositionKey(tem_CheckIndex);
        }
        return tem_CheckIndex;
    }

    /// <summary>
    /// A linear scan of the shared selection list, comparing slot keys only and ignoring which role
    /// holds them.
    /// </summary>
    private bool IsInPassSelectData(int _Key)
    {
        for (int i = 0; i < mPassedSelectRoleData.Count; ++i)
        {
            if (mPassedSelectRoleData[i].Key == _Key)
            {
                return true;
            }
        }
        return false;
    }
}
