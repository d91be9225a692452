/*
 * A popup for starting treasure crafting. It lists the crafting requirements and starts a timed
 * crafting job. Initialization reads the TreasurePair passed as the window's first start argument,
 * builds the view, and subscribes RefreshView to the bag-change event; OnDestroy removes that
 * subscription. The first requirement row is the free-queue slot, followed by one row per cost
 * item. On a confirmed start, the server request runs first; its reply then drives local item
 * removal, queue registration, and closing the window.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;
using System.Collections.Generic;
using YoukiaUnity.GUI.AorUI.Components;

public class MakeTreasureChildWindow : GuiTreeController
{ 
    private AorWindowBase mThisWindow;
    private AorButton mCloseBtn;

    private TreasurePair mData;

    private ItemPref mCurItem;
    private GameObject mItemPref;
    private Transform mContent;

    private AorButton mMakeTreasureBtn;

    private bool mIsOpenPop;

    protected override void Initialization()
    {
        base.Initialization();

        mThisWindow = transform.GetComponent<AorWindowBase>();
        mCloseBtn = transform.Find("Mask").GetComponent<AorButton>();

        mCurItem = transform.Find("CurItem").GetComponent<ItemPref>();
        mItemPref = transform.Find("DescRoot/ItemPref").gameObject;
        mContent = transform.Find("DescRoot/ScrollRect/Grid_Attr");

        mMakeTreasureBtn = transform.Find("MakeTreasureBtn").GetComponent<AorButton>();

        // StartArgs[0] must be a TreasurePair; any other type leaves mData null and RefreshView
        // will fail on first use.
        mData = mThisWindow.StartArgs[0] as TreasurePair;

        mCloseBtn.onClick.AddListener(OnCloseBtn);

        RefreshView();

        // RefreshView takes params object[] so it can be registered directly as the bag-change
        // event handler and is rebuilt whenever bag items change.
        YKApplication.Instance.GlobalEvent.AddEvent(eName.OnBagItemAddOutBagList, RefreshView);
    }

    private void OnCloseBtn()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MakeTreasureChildWindow);
    }

    /// <summary>
    /// Rebuilds the whole requirement list and rebinds the craft button, so it can be called
    /// repeatedly without stacking rows or handlers.
    /// </summary>
    public void RefreshView(params object[] _Args)
    { 
        mCurItem.SetData(mData.Treasure, true);

        // Rows from the previous refresh are destroyed first, because every call appends fresh
        // rows from mItemPref.
        GameUtils.ClearChildren(mContent);

        List<ItemData> _NeedList = BagManager.Inst.GetItemListForConfig(mData.ThisCompoundConfig.CostPropArray);

        GameObject curGo = GameUtils.addChild(mItemPref, mContent);
        // The queue row is always added before the item rows, so SetItemData's index 0 is the
        // first cost item, not the first child.
        SetItemQueueData(curGo);

        for (int i = 0; i < _NeedList.Count; i++)
        {
            GameObject _Go = GameUtils.addChild(mItemPref, mContent);
            SetItemData(_NeedList[i], _Go, i);
        }

        //计时
        mMakeTreasureBtn.transform.Find("UpDescription").GetComponent<Text>().text = GameUtils.GetTimeFormatExtra( AddAttrModel.Instance.GetTimeAfterSpeed( MSGQueueType.MakeTreasure, mData.ThisCompoundConfig.CostTime ) );

        // Listeners are cleared before rebinding, otherwise each refresh would add another handler
        // and one click would start several crafts.
        mMakeTreasureBtn.onClick.RemoveAllListeners();
        mMakeTreasureBtn.onClick.AddListener(() => 
        {
            // Only one crafting job may run at a time; an existing MakeTreasure queue entry blocks
            // a new start.
            if (TreasuryModel.Inst.MakeTreasureMSGQueue != null)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Treasury_MakeTreasure_Tip7"),0.5f);
                return;
            }
            if (BagManager.Inst.CheckItemCountEnough(mData.ThisCompoundConfig.CostPropArray) == false)
            {
                PopViewManager.Instance.ShowPopView(Lang.get("Treasury_MakeTreasure_Tip22"), Lang.get("Common_Title"), "", Lang.get("DropSourceWindow_1"),(object[] _Ret)=>
                {
                    _NeedList = BagManager.Inst.GetItemListForConfig(mData.ThisCompoundConfig.CostPropArray);

                    DropSourceModel.Instance.ShowDropSourceInfo( _NeedList[1] );
                });
                return;
            }

            // mIsOpenPop stops repeated clicks from opening several confirm dialogs; both the OK
            // and cancel handlers reset it.
            if (mIsOpenPop == true)
            { 
                return; 
            }
            mIsOpenPop = true;
            //确认开始制作
            PopViewManager.Instance.ShowConfirmView(Lang.get("Treasury_MakeTreasure_Tip23"), Lang.get("Common_Title"), "", false, okHandler: (args) => {
                mIsOpenPop = false;
                // Local state changes only after the server accepts the request, inside this reply
                // callback.
                GameNetBase.getNet<BuildingNet>().MakeTreasure(mData.Treasure, (_GetData) => {
                    BagManager.Inst.RemoveItemDataForConfig(mData.ThisCompoundConfig.CostPropArray);


                    MSGQueueItemData _MQItemData = new MSGQueueItemData();
                    _MQItemData.QueueType = MSGQueueType.MakeTreasure;
                    _MQItemData.SID = mData.Treasure.id;
                    // The reply carries the start time at Value[0] and the duration at Value[1],
                    // both parsed from strings.
                    _MQItemData.StartTime = GameUtils.Str2Int(_GetData.Value[0].getValueString());
                    _MQItemData.NeedTime = GameUtils.Str2Int(_GetData.Value[1].getValueString());
                    _MQItemData.Arg = mData.Treasure;
                    // When the timer ends, the queue entry reports completion with mode 0 and
                    // shows a message naming the treasure.
                    _MQItemData.TimeOverDo = () =>
                    {
                        GameNetBase.getNet<BuildingNet>().MakeTreasureOver(0, null);
                        PopViewManager.Instance.ShowFloatView(Lang.get("Treasury_MakeTreasure_Tip1", mData.Treasure.name));
                    };
                    MSGQuequeManager.Inst.AddToMSGQueue(_MQItemData);

                    OnCloseBtn();
                    // Closes this popup, then notifies the treasury view so it can close its own
                    // craft node.
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.TreasuryViewCloseMakeTreasureNode);
                });

            }, (_ret) => { 
                mIsOpenPop = false; 
            });
        });
    }

    /// <summary>
    /// Fills the queue-slot row. Ownership is 1 when no crafting job exists and 0 when one is
    /// running, against a requirement of 1.
    /// </summary>
    private void SetItemQueueData(GameObject _Obj)
    {
        _Obj.transform.Find("Icon").GetComponent<AorRawImage>().LoadImage("Textures/Building/MSGQueue");

        int _MyCount = TreasuryModel.Inst.MakeTreasureMSGQueue != null ? 0 : 1;
        int _NeedCount = 1;
        // While the slot is taken (need 1 > have 0), the name and the "1/0" text are drawn in red
        // and the hint icon switches to index 1.
        _Obj.transform.Find("Name").GetComponent<Text>().text = _NeedCount > _MyCount ? ColorTools.HandlerTextAddColor(Def.RedColor, Lang.get("Treasury_MakeTreasure_Tip25")) : Lang.get("Treasury_MakeTreasure_Tip25");
        _Obj.transform.Find("Writing").GetComponent<Text>().text = _NeedCount > _MyCount ? ColorTools.HandlerTextAddColor(Def.RedColor, _NeedCount + "/" + _MyCount) : _NeedCount + "/" + _MyCount;
        _Obj.transform.Find("HintIcon").GetComponent<ImageMapping>().Index = _MyCount >= _NeedCount ? 0 : 1;
    }

    private void SetItemData(ItemData _Data, GameObject _Obj, int _Index)
    {
        // Only the first cost item uses the full icon; every later cost item uses alphaIcon.
        if (_Index == 0)
        {
            _Obj.transform.Find("Icon").GetComponent<AorRawImage>().LoadImage(_Data.baseData.icon);
        }
        else
        {
            _Obj.transform.Find("Icon").GetComponent<AorRawImage>().LoadImage(_Data.baseData.alphaIcon);
        }
        _Obj.transform.Find("Name").GetComponent<Text>().text = ColorTools.HandlerTextAddColorForquality(_Data.baseData.quality, _Data.name);

        int _MyCount = BagManager.Inst.GetItemDataCountBySid(_Data.sid); 
        // Shows "owned/required", colouring it red when short. For example, owning 3 of 5 renders
        // a red "3/5" and hint index 1.
        _Obj.transform.Find("Writing").GetComponent<Text>().text = _MyCount >= _Data.count ? string.Format("{0}/{1}", _MyCount, _Data.count) : ColorTools.HandlerTextAddColor(Def.RedColor, string.Format("{0}/{1}", _MyCount, _Data.count));
        _Obj.transform.Find("HintIcon").GetComponent<ImageMapping>().Index = _MyCount >= _Data.count ? 0 : 1;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnBagItemAddOutBagList, RefreshView);
    }
}
