/*
 * Fills a popup with a numbered list of help texts. Initialization takes the list from the first
 * start argument stored for this window type, builds one text row per entry from a template under
 * the window, and hooks the close button, which asks the window manager to close this window type.
 */
using System.Collections.Generic;
using UnityEngine;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI.layout;

public class SociatyInfoHelpWindow : MonoSwitch
{
    private YoukiaUnity.GUI.AorUI.layout.AorWindowBase m_AorWindowBase;//弹出框组件

    private List<string> m_infoList;

    private Transform m_panel;

    public override void OnAwake()
    {
        base.OnAwake();
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Window#").GetComponent<RectTransform>());
        }
    }
    protected override void Initialization()
    {
        base.Initialization();

        m_AorWindowBase = transform.GetComponent<YoukiaUnity.GUI.AorUI.layout.AorWindowBase>();

        // The first start argument must be a List<string>, or the cast throws. InitView below
        // reads this field, so it must be set first.
        m_infoList = (List<string>)(ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.SociatyInfoHelpWindow)[0]);

        InitView();
       

        AorButton closeBtn = transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        closeBtn.onClick.AddListener(OnClickCloseBtn);
       
    }

    private void InitView()
    {
        GameObject textPrefab = transform.Find("Window#/TextPrefab").gameObject;

        Transform grid = transform.Find("Window#/ScrollList/Panel");

        // Removes any earlier rows so a rebuild does not stack entries on top of old ones.
        GameUtils.ClearChildren(grid);
        for(int i = 0; i < m_infoList.Count; i++)
        {
            GameObject ins = GameUtils.addChild(textPrefab, grid, true);
            ins.SetActive(true);

            Text val = ins.GetComponent<Text>();

            // Rows are numbered from 1, so index 0 with text "A" shows as "1、A".
            val.text = (i + 1).ToString() + "、" + m_infoList[i];
        }
    }
    //关闭按钮
    public void OnClickCloseBtn()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyInfoHelpWindow);
    }
}
