/*
 * Window that lists BoxItemInfoModel.Inst.showDataList in a scroll list and anchors its panel at
 * BoxItemInfoModel.Inst.itemPos. OnAwake looks up the child controls. Initialization wires the
 * close button and calls RefreshPanel, which positions the panel first and then hands the item
 * count, the RefreshItem row callback and the prefab path to the scroll list. The panel's pivot
 * depends on which side of the screen centre the item lies, so the panel grows away from the item
 * toward the rest of the screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BoxItemInfoWindow : YoukiaUnity.GUI.GuiTreeController
{
    private AorButton m_closeBtn;
    private MyScrollList m_MyScrollList;
    private RectTransform panel;
    private string ItemPath = "TSUprefabs/Common/Items/BagItem";

	public override void OnAwake()
	{
		base.OnAwake();
		m_closeBtn = this.transform.Find<AorButton>("closeBtn");
		m_MyScrollList = this.transform.Find<MyScrollList>("Panel/ScrollList");
        panel = this.transform.Find<RectTransform>("Panel");
	}
    protected override void Initialization()
    {
        base.Initialization();
        GameUtils.JustAddOneButtonEvent(m_closeBtn, OnCloseBtn);
        RefreshPanel();
    }

    void OnCloseBtn()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.BoxItemInfoWindow);
    }

    void RefreshPanel()
    {
        SetShowPosition();
        // Data is read from the model each time, so the model must be filled (OpenPanel) before
        // the window initializes.
        m_MyScrollList.StartUpdataDragInfo(BoxItemInfoModel.Inst.showDataList.Count, RefreshItem, ItemPath);
    }

    void RefreshItem(Transform itemTrans, int index)
    {
        itemTrans.localScale = Vector3.one;
        var itemPref = itemTrans.GetComponent<ItemPref>();
        itemPref.SetData(BoxItemInfoModel.Inst.showDataList[index], true);
        itemPref.ShowName(false);
    }

    void SetShowPosition()
    {
        // Viewport coordinates run from 0 to 1 with 0.5 at the screen centre, so each axis is
        // tested against 0.5 below. Example: an item at viewport (0.8, 0.3) takes the last branch
        // and gets pivot (1, 0), so the panel extends left and up from the item.
        var returnPos = Main.Inst.GetManager<YoukiaUnity.GUI.AorUI.AorUIManager>().UICamera.WorldToViewportPoint(BoxItemInfoModel.Inst.itemPos);

        // At the exact centre neither the greater-than nor the less-than test below matches, so
        // this (0.5, 0) pivot is the one that stays.
        if (returnPos.x == 0.5f && returnPos.y == 0.5f ){
            panel.pivot = new Vector2(0.5f,0f);
        }

        if (returnPos.x == 0.5f)
        {
            if (returnPos.y > 0.5f)
            {
                panel.pivot = new Vector2(1, 0.5f);
            }
            else if (returnPos.y < 0.5f)
            {
                panel.pivot = new Vector2(0, 0.5f);
            }
        }
        else if (returnPos.y == 0.5f)
        {
            if (returnPos.x > 0.5f)
            {
                panel.pivot = new Vector2(0.5f, 1f);
            }
            else if (returnPos.x < 0.5f)
            {
                panel.pivot = new Vector2(0.5f, 0);
            }
        }
        else
        {
            if (returnPos.x > 0.5f && returnPos.y > 0.5f)
            {
                panel.pivot = new Vector2(1, 1);
            }
            else if (returnPos.x < 0.5f && returnPos.y > 0.5f)
            {
                panel.pivot = new Vector2(0, 1);
            }
            else if (returnPos.x < 0.5f && returnPos.y < 0.5f)
            {
                panel.pivot = new Vector2(0, 0);
            }
            else if (returnPos.x > 0.5f && returnPos.y < 0.5f)
            {
                panel.pivot = new Vector2(1, 0);
            }
        }

        // Position is set after the pivot, so the chosen pivot point is what lands on the item's
        // world position.
        panel.position = BoxItemInfoModel.Inst.itemPos;
    }
}
