/*
 * Builds the window that equips a treasure on one role. It opens with the role's current treasure
 * (possibly null) and the role, and lists every treasure in the bag in sorted order. Clicking a
 * row makes it the current choice and redraws the info panel and the "already worn by" tip.
 * Wear/Replace checks, in order, that a different treasure is chosen, that its current wearer
 * releases it, and that any exclusive-role rule and the level limit are met. Only then does it
 * send the put-on request, and the window closes when that request succeeds.
 */
using YoukiaUnity.App;
using UnityEngine;
using YoukiaUnity.GUI.AorUI.layout;

using System.Collections.Generic;
using UnityEngine.UI;
using System;
using YoukiaCore;

class TreasureWindow : MonoSwitch
{
    private AorButton m_btnClose;
    private AorWindowBase m_AorWindowBase;
    private AorButton m_BtnWear;
    private AorButton m_BtnReplace;

    private EquipInfoPanel m_kEquipInfo;
    private Text m_txtTip;

    /// <summary>
    /// The role currently wearing the chosen treasure, or null; recomputed by initCurEquip on every
    /// selection.
    /// </summary>
    private RoleData m_roleDataWearTreasure;

    private RoleData m_RoleData;

    /// <summary>
    /// The treasure the role had when the window opened. It chooses Wear or Replace and blocks
    /// re-equipping the same item.
    /// </summary>
    private EquipData m_lastEquipData;
    /// <summary>
    /// The treasure now chosen in the list; rows compare against it by reference.
    /// </summary>
    private EquipData m_currentEquipData;
    private List<EquipData> m_currentEquipDataList;

    private MyScrollList m_MyScrollList;
    private Transform m_Grid_Attr;
    private Transform m_Transform;

    protected override void Initialization()
    {
        base.Initialization();
        m_Transform = transform;
        m_btnClose = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        m_txtTip = m_Transform.Find("Window#/tip").GetComponent<Text>();
        m_kEquipInfo = m_Transform.Find("Window#/Panel/CurEquip").GetComponent<EquipInfoPanel>();
        m_MyScrollList = m_Transform.Find("Window#/Panel/listPanel/ListPanel/ScrollList").GetComponent<MyScrollList>();

        m_BtnWear = m_Transform.Find("Window#/Btn_Wear").GetComponent<AorButton>();
        m_BtnWear.onClick.AddListener(ensurePutOnTreasure);
        m_BtnReplace = m_Transform.Find("Window#/Btn_Replace").GetComponent<AorButton>();
        m_BtnReplace.onClick.AddListener(ensurePutOnTreasure);

        m_AorWindowBase = m_Transform.GetComponent<AorWindowBase>();
        // StartArgs[0] is the role's current treasure and StartArgs[1] is the role, so callers
        // must pass both in that order.
        m_currentEquipData = m_AorWindowBase.StartArgs[0] as EquipData;
        m_lastEquipData = m_currentEquipData;
        m_RoleData = m_AorWindowBase.StartArgs[1] as RoleData;
        m_currentEquipDataList = GameUtils.TreasureSortOrder(BagManager.Inst.GetBag(ItemBagType.treasure).GetAllListByType<EquipData>());
        WidgetInit();
    }

    private void WidgetInit()
    {
        GameUtils.JustAddOneButtonEvent(m_btnClose, CloseView);
        initListPanel();
        initCurEquip();
    }

    /// <summary>
    /// 初始化列表
    /// </summary>
    private void initListPanel()
    {
        m_MyScrollList.StartUpdataDragInfo(m_currentEquipDataList.Count, RefreshItem, null);
        // The highlight waits two frames so the scroll list has created its rows. It runs only
        // when the role has no treasure, matching initCurEquip's default of the first list entry.
        GameUtils.DelayFrameExcute(2, () =>
        {
            if (m_lastEquipData == null)
            {
                SetTargetItemSelected(0);
            }
        });
    }

    private void RefreshItem(Transform t, int index)
    {
        ItemPref _ItemPref = t.GetComponent<ItemPref>();

        _ItemPref.SetData(m_currentEquipDataList[index], true);
        // Rows are highlighted by reference equality with the current choice, so reused rows lose
        // a stale highlight.
        _ItemPref.SetSelect(m_currentEquipData == m_currentEquipDataList[index], false);
        _ItemPref.SetClick((go) =>
        {
            // Clicking the row that is already selected does nothing.
            if (!_ItemPref.IsSelected())
            {
                SetAllItemUnselected();
                _ItemPref.SetSelect(true, false);
                m_currentEquipData = m_currentEquipDataList[index];
                initCurEquip();
            }
        }, true);
        _ItemPref.ShowHasWorn(EquipmentModel.Instance.HasWorn(m_currentEquipDataList[index]) != null);
    }

    private void SetAllItemUnselected()
    {
        // Only the rows that currently exist under the list's first child are cleared; rows drawn
        // later take their state from RefreshItem.
        Transform t = m_MyScrollList.transform.GetChild(0);
        for (int i = 0; i < t.childCount; ++i)
        {
            var p = t.GetChild(i).GetComponent<ItemPref>();
            if (null != p)
            {
                p.SetSelect(false ,false);
            }
        }
    }

    private void SetTargetItemSelected(int index)
    {
        Transform t = m_MyScrollList.transform.GetChild(0);
        // Does nothing if the list has fewer rows than the index, for example when the bag has no
        // treasures.
        if (t.childCount > index)
        {
            var p = t.GetChild(index).GetComponent<ItemPref>();
            if (null != p)
            {
                p.SetSelect(true, false);
            }
        }
    }

    private void initCurEquip()
    {
        m_roleDataWearTreasure = null;
        m_txtTip.text = string.Empty;
        // No starting treasure shows Wear; otherwise Replace. Both buttons run the same handler.
        if (m_lastEquipData == null)
        {
            m_BtnWear.gameObject.SetActive(true);
            m_BtnReplace.gameObject.SetActive(false);
        }
        else
        {
            m_BtnWear.gameObject.SetActive(false);
            m_BtnReplace.gameObject.SetActive(true);
        }
        // With nothing chosen, the first sorted treasure becomes the choice; if the bag is empty,
        // the panel is left as it was.
        if (m_currentEquipData == null && m_currentEquipDataList.Count > 0)
        {
            m_currentEquipData = m_currentEquipDataList[0];
        }
        if (m_currentEquipData != null)
        {
            m_roleDataWearTreasure = EquipmentModel.Instance.HasWorn(m_currentEquipData);
            if (m_roleDataWearTreasure != null)
            {
                // The tip names the current wearer, colored by that role's quality.
                m_txtTip.text = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(m_roleDataWearTreasure.baseConfig.quality), m_roleDataWearTreasure.baseConfig.name) + " " + Lang.Get("TreasureWindow_1");
            }
            m_kEquipInfo.RefreshPanel(m_currentEquipData, m_roleDataWearTreasure);
        }
    }

    private void ensurePutOnTreasure()
    {
        // Rejects an empty choice and re-equipping the treasure the role already wore when the
        // window opened.
        if (m_currentEquipData == null || m_currentEquipData == m_lastEquipData)
        {
            PopViewManager.Instance.ShowFloatView(Lang.Get("HeroView_NoSelectEquip"));
            return;
        }
        // The final equip step, deferred so it can run right away, after a put-off request, or
        // after confirmation.
        CallBack _callBack = () =>
        {
            if (m_currentEquipData.IsExclusive)
            {
                // Exclusive treasures compare the first ExclusiveArray entry with the role's sid.
                // On a mismatch, the player must confirm before equipping.
                if (m_currentEquipData.baseConfig.ExclusiveArray[0].Equals(m_RoleData.sid))
                {
                    PutOnTreasure();
                }
                else
                {
                    RoleConfig GetRealRoleDataConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(m_currentEquipData.baseConfig.ExclusiveArray[0]);
                    PopViewManager.Instance.ShowConfirmView(Lang.Get("TreasureWindow_2") + " " +
                        ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(GetRealRoleDataConfig.quality), GetRealRoleDataConfig.name) +
                        " " + Lang.Get("TreasureWindow_3"), Lang.Get("Common_Title"),
                        null, obj =>
                        {
                            PutOnTreasure();
                        });
                }
            }
            else
            {
                PutOnTreasure();
            }
        };

        if (m_roleDataWearTreasure != null)
        {
            // If this role already wears the chosen treasure, a put-off request runs first and
            // equipping continues in its callback.
            if (m_RoleData.uid == m_roleDataWearTreasure.uid)
            {
                BagManager.Inst.PutOffTreasure(m_roleDataWearTreasure.uid, m_currentEquipData.uid, () =>
                 {
                     m_roleDataWearTreasure.OnUpdateProp(RoleData.PropModelType.Treasure);
                     Main.Inst.GlobalEvent.DispatchEvent(eName.RoleEquipUpdate, m_roleDataWearTreasure);
                     _callBack();
                 });
            }
            else
            {
                // If another role wears it, nothing is equipped here. Confirming closes this
                // window and sends an event to show that role instead.
                var _str = m_RoleData.TreasureData != null ? Lang.Get("TreasureWindow_6") : Lang.Get("TreasureWindow_7");
                PopViewManager.Instance.ShowConfirmView(Lang.Get("TreasureWindow_4", _str) + " " +
                    ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(m_roleDataWearTreasure.baseConfig.quality), m_roleDataWearTreasure.baseConfig.name) +
                    " " + Lang.Get("TreasureWindow_5", _str), Lang.Get("Common_Title"),
                    null, obj =>
                    {
                        CloseView();
                        Main.Inst.GlobalEvent.DispatchEvent(eName.ShowRoleWithBtn, m_roleDataWearTreasure.sid, m_roleDataWearTreasure.uid);
                    });

            }
        }
        else
        {
            _callBack();
        }
    }

    private void PutOnTreasure()
    {
        int limitLevel = m_currentEquipData.GetBaseData<EquipConfig>().limitLevel;
        // The role's level must be at least the limit: limit 40 with role level 35 is refused.
        if (limitLevel > m_RoleData.Lv)
        {
            PopViewManager.Instance.ShowFloatView(Lang.Get("HeroView_PutEquipLimit", limitLevel));
            return;
        }

        var _tempRole = m_RoleData;
        // Combat power is read before the request. The tip window receives the change, so going
        // from 1200 to 1350 shows 150.
        int _oldFighting = _tempRole.Fighting;
        BagManager.Inst.PutOnTreasure(m_RoleData.uid, m_currentEquipData.uid, () =>
        {
            _tempRole.OnUpdateProp(RoleData.PropModelType.Treasure);
            GameAudioManager.Inst.PlaySoundWithConfigID(22);
            Main.Inst.GlobalEvent.DispatchEvent(eName.RoleEquipUpdate, m_currentEquipData);
            // Compares the treasure held at open time with the new one to build the
            // attribute-change messages.
            var _list = GameUtils.PutOnEquipAttributeStrings(m_lastEquipData, m_currentEquipData);
            PopViewManager.Instance.ShowFloatView_Alone(_list);
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.FightingTipWindow, _tempRole.Fighting - _oldFighting);
            CloseView();
        });
    }

    private void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.TreasureWindow);
    }


   protected override void OnDestroy()
   {
      base.OnDestroy();
      // Closing the window clears the "new" markers on every item in the treasure bag.
      BagManager.Inst.GetBag(ItemBagType.treasure).ClearAllItemNewTag();
   }
}
