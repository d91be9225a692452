/*
 * Builds the help window. Its tabs come from the HelpConfig entries whose IsShow is "1", and
 * choosing a tab refills a ScrollList with one HelpItemData per item id in that config. Each data
 * object carries ClickHelpItem: expanding an item resizes that list entry and grows the content
 * rect, measured from a baseline saved on the first click. Collapsing arrives as
 * RestPointMessageView, and ResetPoint then resizes the entry back and restores the baseline.
 * ForbiddenHelpWindow events from items switch UIMask on and off while their pages animate.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using YoukiaCore;
using YoukiaUnity;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Components;
using YoukiaUnity.GUI.AorUI.Components.Assets;

public class HelpWindow : GuiTreeController
{

    PageTagManager mPageTagManager;
    AorButton mCloseBtn;

    ScrollList mScrollList;
    RectTransform contentTrans;
    HelpConfig[] mHelpConfigs;
    HelpConfig mCurrentHelpConfig;
    HelpItemData mSelectHelpItemData;
    UnityEngine.Vector2 _vector2;

    GameObject m_UIMask;

    public override void OnAwake()
    {
        base.OnAwake();
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Background").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("HelpContent11").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("RightPageTagPref").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("OutLine").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("GridViewNode").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("CloseBtn").GetComponent<RectTransform>());
        }

        mPageTagManager = transform.Find("RightPageTagPref").GetComponent<PageTagManager>();
        mCloseBtn = transform.Find("CloseBtn").GetComponent<AorButton>();

        mScrollList = transform.Find("GridViewNode/HelpView").GetComponent<ScrollList>();
        contentTrans = transform.Find("GridViewNode/HelpView/HelpContent").GetComponent<RectTransform>();

        m_UIMask = transform.Find("UIMask").gameObject;
        // Moving the mask to the last sibling draws it above every other child of the window.
        m_UIMask.transform.SetAsLastSibling();

        // Registered in OnAwake and removed in OnDestroy, so it stays active for the window's
        // whole lifetime.
        Main.Inst.GlobalEvent.AddEvent(eNameUI.ForbiddenHelpWindow, ForbiddenHelpWindow);
    }

    void ForbiddenHelpWindow(params object[] args)
    {
        var _is_start = (bool)args[0];
        m_UIMask.SetActive(_is_start);
    }

    protected override void Initialization()
    {
        base.Initialization();

        mCloseBtn.onClick.AddListener(OnCloseClick);

        mHelpConfigs = ConfigManager.Instance.GetConfigDic<HelpConfig>();

        List<string> stringlist = new List<string>();
        List<string> stringlist1 = new List<string>();
        List<string> stringlist2 = new List<string>();

        // The three lists follow the same filtered order. The tab index later passed to OnTagChang
        // counts positions in this order, and ChangeConfig repeats the same filter to map it back.
        for (int i = 0; i < mHelpConfigs.Length; i++)
        {
            if (mHelpConfigs[i].IsShow == "1")
            {
                stringlist.Add(mHelpConfigs[i].Title);
                stringlist1.Add(mHelpConfigs[i].Icon + "Nor");
                stringlist2.Add(mHelpConfigs[i].Icon);
            }
        }

        mPageTagManager.needInitCallBack = true;
        mPageTagManager.InitData
            (
             stringlist, stringlist1, stringlist2,
             OnTagChang, null, new UnityEngine.Vector2(0, -92), 0, _justOneShow: false,
             _AtlasPath: "Ui/TagIcon/TagIcon2_RGB"
            );

        Main.Inst.GlobalEvent.AddEvent(eNameUI.RestPointMessageView, ResetPoint);
    }

    void OnTagChang(int index, GameObject newobj, GameObject oldobj)
    {
        // Clearing the saved size makes the next ClickHelpItem capture a fresh baseline for this
        // tab. ResetPoint(0, 0f) passes a height of 0, so the content rect is left as it is.
        // Sending 10000 closes every item page whose index is not 10000.
        _vector2 = new UnityEngine.Vector2(0, 0);
        ResetPoint(0, 0f);
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseItemMessageView, 10000);

        var _HelpItem = newobj.GetComponent<HelpItem>();

        mScrollList.ListDataClear();


        ChangeConfig(mHelpConfigs, index);

        // Each item id is looked up in the HelpItemConfig table, and the loop index i becomes the
        // item's _index_id, which later identifies it in close and reset events.
        long[] itemindices = mCurrentHelpConfig.Items;
        List<HelpItemData> _All_HelpItemData = new List<HelpItemData>();
        for (int i = 0; i < itemindices.Length; i++)
        {
            _All_HelpItemData.Add(new HelpItemData(
                ConfigManager.Instance.GetConfigFromDic<HelpItemConfig>(itemindices[i]), ClickHelpItem, i));
        }
        mScrollList.AddListDataRange(_All_HelpItemData.ToArray());
    }

    /// <summary>
    /// Counts only shown configs until it reaches the tab index. For IsShow values "1", "0", "1"
    /// and index 1, it picks the third config. If nothing matches, mCurrentHelpConfig keeps its
    /// previous value.
    /// </summary>
    void ChangeConfig(HelpConfig[] mHelpConfigs, int index)
    {
        int shown = 0;
        for (int i = 0; i < mHelpConfigs.Length; i++)
        {
            if (mHelpConfigs[i].IsShow == "1")
            {
                if (shown == index)
                {
                    mCurrentHelpConfig = mHelpConfigs[i];
                    return;
                }
                shown++;
            }
        }
    }

    void ClickHelpItem(HelpItemData _HelpItemData, float _CheckItemHeight)
    {
        mSelectHelpItemData = _HelpItemData;
        mScrollList.CheckItemSize(_HelpItemData._index_id, _CheckItemHeight, true);

        // The first expand after a tab change saves the content size, and every later expand is
        // computed from that saved size rather than the current one. The height arrives negative,
        // so a baseline of 800 and a height of -290 give 1090.
        if (_vector2.y == 0f)
        {
            _vector2 = new UnityEngine.Vector2(contentTrans.sizeDelta.x, contentTrans.sizeDelta.y);
        }

        contentTrans.sizeDelta = new UnityEngine.Vector2(contentTrans.sizeDelta.x, _vector2.y - _CheckItemHeight);
    }

    void ResetPoint(params object[] args)
    {
        var _need_show_index = (int)args[0];
        float _CheckItemHeight = (float)args[1];

        mScrollList.CheckItemSize(_need_show_index, _CheckItemHeight, false);

        // A zero height leaves the content rect alone. Any other value puts back the baseline
        // saved by ClickHelpItem.
        if (_CheckItemHeight != 0f)
        {
            contentTrans.sizeDelta = _vector2;
        }
    }

    void OnCloseClick()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.HelpWindow);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removes both handlers this window registered, so events sent after it is gone do not
        // reach it.
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RestPointMessageView, ResetPoint);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.ForbiddenHelpWindow, ForbiddenHelpWindow);
    }
}

/// <summary>
/// Holds one help entry: its config, the window callback that takes the expanded height, and its
/// position in the tab's item list. That position is compared against the index in close and reset
/// events.
/// </summary>
public class HelpItemData
{
    public int _index_id;
    public HelpItemConfig ThisHelpItemConfig;
    public CallBack<HelpItemData, float> ThisCallBack;

    public HelpItemData(HelpItemConfig _HelpItemConfig, CallBack<HelpItemData, float> _CallBack, int id_index)
    {
        _index_id = id_index;
        ThisHelpItemConfig = _HelpItemConfig;
        ThisCallBack = _CallBack;
    }
}
