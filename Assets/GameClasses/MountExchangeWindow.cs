/*
 * Groups the bag's mount equipment by sid and lists the groups. For the selected group it shows
 * the next-quality piece of the same part and the owned count against SELECT_NUM. Refresh rebuilds
 * the groups and selects the first, and Select fills MountExchangeModel.Inst.GetDataList.
 * OnExchange sends the selected sid, removes the uids the server returns from the bag, and
 * refreshes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.GUI;

/// <summary>
/// 坐骑装备兑换（主界面 Btn_MountExchange 打开）：背包里的坐骑装备按种类列出（MountExchangeModel.ExchangeDataList，数量为件数）；
/// 选中一种，右边是它与兑换得的下阶装备（GetDataList：坐骑装备表里同部位、品质高一阶的）；有 SELECT_NUM 件才兑换
/// （/game/mount_port/exchange，回复 [[奖励], [收走的坐骑装备 uid]]）
/// </summary>
public class MountExchangeWindow : GuiTreeController
{
    const string ItemPath = "TSUprefabs/Common/Items/MountEquipItem";
    ItemData m_Select;

    protected override void Initialization()
    {
        base.Initialization();
        GameUtils.JustAddOneButtonEvent(transform.Find("CloseBtn").GetComponent<AorButton>(), () => ShowWindowManager.Instance.CloseUI(Def.eWindowType.MountExchangeWindow));
        GameUtils.JustAddOneButtonEvent(transform.Find("ExchangeBtn").GetComponent<AorButton>(), OnExchange);
        Refresh();
    }

    void Refresh()
    {
        List<ItemData> kinds = new List<ItemData>();
        // Each bag entry adds one to its group whatever its own count: entries with sids A, A, B
        // give A×2 and B×1.
        foreach (ItemData item in BagManager.Inst.GetItemListWithBagType(ItemBagType.mount_equipment))
        {
            ItemData kind = kinds.Find(k => k.sid == item.sid);
            if (kind == null)
            {
                kinds.Add(ItemData.GetNewItemData(item.sid, null, 1));
            }
            else
            {
                kind.count++;
            }
        }
        MountExchangeModel.Inst.ExchangeDataList = kinds;
        // Cells bind by index into this call's kinds list, so a click selects one of the groups
        // built here.
        transform.Find("ScrollRect").GetComponent<MyScrollList>().StartUpdataDragInfo(kinds.Count, (cell, index) =>
        {
            ItemPref pref = cell.GetComponent<ItemPref>();
            pref.SetData(kinds[index], false, false);
            pref.SetClick(go => Select(kinds[index]), true);
        }, ItemPath);
        // An empty bag selects null, which clears both item slots and shows 0 against SELECT_NUM.
        Select(kinds.Count > 0 ? kinds[0] : null);
    }

    void Select(ItemData kind)
    {
        m_Select = kind;
        MountExchangeModel.Inst.GetDataList = new List<ItemData>();
        MountEquipConfig config = kind == null ? null : kind.GetBaseData<MountEquipConfig>();
        foreach (MountEquipConfig next in ConfigManager.Instance.GetConfigDic<MountEquipConfig>())
        {
            // Only configs with the same equipPart and a quality exactly one higher qualify; with
            // no selection the list stays empty.
            if (config != null && next.equipPart == config.equipPart && next.quality == config.quality + 1)
            {
                MountExchangeModel.Inst.GetDataList.Add(ItemData.GetNewItemData(next.id, null, 1));
            }
        }
        transform.Find("CurItem").GetComponent<ItemPref>().SetData(kind, false, false);
        transform.Find("NextItem").GetComponent<ItemPref>().SetData(MountExchangeModel.Inst.GetDataList.Count > 0 ? MountExchangeModel.Inst.GetDataList[0] : null, false, false);
        transform.Find("Num").GetComponent<Text>().text = string.Format("{0}/{1}", kind == null ? 0 : kind.count, MountExchangeModel.SELECT_NUM);
    }

    void OnExchange()
    {
        // An empty GetDataList means no higher-quality piece exists, which also blocks the
        // exchange.
        if (m_Select == null || m_Select.count < MountExchangeModel.SELECT_NUM || MountExchangeModel.Inst.GetDataList.Count == 0)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("MountExchangeWindow_1", MountExchangeModel.SELECT_NUM));
            return;
        }
        GameNetBase.getNet<MountForgeNet>().ExchangeEquipment(m_Select.sid.ToString(), obj =>
        {
            ErlArray answer = obj as ErlArray;
            // answer[1] lists the uids the server took; answer[0] is the reward, parsed and shown
            // after removal.
            foreach (ErlType uid in (answer.Value[1] as ErlArray).Value)
            {
                BagManager.Inst.RemoveItemDataByUid(ItemBagType.mount_equipment, uid.getValueString());
            }
            GetAwardManager.Instance.ShowGetAwardWindow(PlayerModel.Inst.ParseAward(answer.Value[0] as ErlArray, 2));
            // The reply can come after the window closed; Unity's null check skips the refresh
            // then.
            if (this != null)
            {
                Refresh();
            }
        });
    }
}
