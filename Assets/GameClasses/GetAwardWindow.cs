/*
 * Builds one item per award from the start arguments when the window initializes. Its single
 * button runs the caller's callback, closes the window and dispatches GetAwardWindow_Close.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;

/// <summary>
/// 获得物品的界面（道具、将领、装备、材料、兵），布局同 GetAwardWindow2；打开参数：奖励列表、按钮文字（空则为“确定”）、按钮回调、是否礼包。
/// 点按钮时调用回调并关闭
/// </summary>
public class GetAwardWindow : GuiTreeController
{
    AorWindowBase m_kWindow;
    CallBack m_kBtnClick;

    protected override void Initialization()
    {
        base.Initialization();
        m_kWindow = GetComponent<AorWindowBase>();
        // Start arguments are read by position: 0 the awards, 1 the button text, 2 the click
        // callback.
        List<AwardData> awards = m_kWindow.StartArgs[0] as List<AwardData>;
        string btnName = m_kWindow.StartArgs[1] as string;
        m_kBtnClick = m_kWindow.StartArgs[2] as CallBack;

        AorButton sureBtn = transform.Find("Window#/sureBtn").GetComponent<AorButton>();
        // Null or empty text falls back to the localized Common_Sure string.
        sureBtn.transform.Find("Text").GetComponent<Text>().text = string.IsNullOrEmpty(btnName) ? Lang.get("Common_Sure") : btnName;
        sureBtn.onClick.AddListener(OnSureBtn);

        GameObject itemPrefab = transform.Find("Window#/ItemPref").gameObject;
        Transform grid = transform.Find("Window#/Sv/grid");
        // Cleared before filling so the grid holds only the items added below.
        GameUtils.ClearChildren(grid);
        for (int i = 0; i < awards.Count; i++)
        {
            GameObject award = GameUtils.addChild(itemPrefab, grid, true);
            // Each item is named after its award's sid, so two awards with the same sid share a
            // name.
            award.name = awards[i].sid.ToString();
            ItemPref itemPref = award.GetComponent<ItemPref>();
            // Adds ItemPref when the prefab copy has none.
            if (itemPref == null)
            {
                itemPref = award.AddComponent<ItemPref>();
            }
            itemPref.SetData(awards[i]);
            itemPref.ShowCount(true);
        }
        // Turns the global button lock off once the list is built.
        AorButton.IsDisableAllBtn = false;
    }

    void OnSureBtn()
    {
        // The callback runs before the window closes, and the close event goes out last.
        if (m_kBtnClick != null)
        {
            m_kBtnClick();
        }
        m_kWindow.Close();
        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.GetAwardWindow_Close);
    }
}
