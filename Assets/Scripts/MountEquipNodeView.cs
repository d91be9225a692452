/*
 * Drives the sliding panel for forging mount equipment. Quality tabs filter bag items into a
 * scrolling list. Selecting an item fills the right panel with its cost rows and forge time, and
 * the forge button sends a forge request and queues a timed entry. The panel's anchored x position
 * is also its state: PanelState reads it back, and the tweens in Show and Hide change it. The left
 * button only broadcasts a global event, so the listener decides the movement. RefreshItem,
 * RefreshRightPanel, RefreshForge and CountDown share mSelectItemData and
 * MountForgeModel.Inst.EquipMSGQueue, and together choose between the cost view and a
 * once-a-second countdown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSProtocol;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using YoukiaUnity.App;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI.Core;
/// <summary>
///坐骑打造装备
/// </summary>
public class MountEquipNodeView : YoukiaUnity.GUI.GuiTreeController
{
    /// <summary>
    /// Tab order: tab index i shows items of mQualityArry[i], so index 0 is red and index 4 is
    /// green; GetIndex maps a quality back to its index.
    /// </summary>
    private ItemQuality[] mQualityArry = new ItemQuality[] { ItemQuality.red, ItemQuality.yellow, ItemQuality.purple, ItemQuality.blue, ItemQuality.green };
    private PageTagManager mQualityPageMgr;
    private Transform m_Transform;
    private MyScrollList m_MyScrollList;
    private MyScrollList m_ResScrollList;
    private List<ItemData> mMountEquipDataList = new List<ItemData>();
    private List<ItemPref> mItemPrefList = new List<ItemPref>();
    private List<UpItemData> mUpItemDataList = new List<UpItemData>();

    /// <summary>
    /// Prefab used for each cell of the left item list; the cost list on the right uses
    /// BuildingItemPrefPath.
    /// </summary>
    private string MountEquipItemPath = "TSUprefabs/Common/Items/MountEquipItem";
    private string BuildingItemPrefPath = "TSUprefabs/Common/Items/UpItem";

    private AorButton m_leftBtn;
    private RectTransform m_RectTransform;

    private AorButton m_ForgeBtn;
    private GameObject m_ForgeObj;

    /// <summary>
    /// Anchored x targets for hidden, half-shown and fully shown. The tweens move to exactly these
    /// values, and PanelState matches the current x against each within one unit.
    /// </summary>
    private float m_HideNum = -1237;
    private float m_ShowHalfNum = -1164;
    private float m_ShowAllNum = -94;
    private AorButton m_AccelerateBtn;
    private AorButton m_MoneyAccelerateBtn;
    private AorText m_MoneyAccelerateTxt;
    private Slider mCountDownSlider;
    private Text mCountDownSliderTxt;
    private GameObject m_SelectItemobj;
    private AorText mForgeTimeTxt;

    /// <summary>
    /// Set by RefreshResList for the selected item; OnForgeBtn copies its CostTime into the
    /// NeedTime of the queued entry.
    /// </summary>
    private CompoundConfig mCommpoundConfig;

    private ItemData mSelectItemData;

    /// <summary>
    /// Last matched state, returned unchanged while x sits between targets.
    /// </summary>
    private MountDataNodeView.ShowType m_PanelState;
    //设置左右移动状态（根据状态来处理移动，及关闭和显示）
    public MountDataNodeView.ShowType PanelState
    {
        get
        {
            // The ±1 window absorbs float drift at tween end. For example, x = -1163.6 falls in
            // (-1165, -1163) and reads as ShowHalf. During a tween none of the three windows
            // match, so the previous cached state is returned.
            if (m_RectTransform.anchoredPosition.x > (m_HideNum - 1) && m_RectTransform.anchoredPosition.x < (m_HideNum + 1))
            {
                m_PanelState = MountDataNodeView.ShowType.Hide;
            }
            else if (m_RectTransform.anchoredPosition.x > (m_ShowAllNum - 1) && m_RectTransform.anchoredPosition.x < (m_ShowAllNum + 1))
            {
                m_PanelState = MountDataNodeView.ShowType.ShowAll;
            }
            else if (m_RectTransform.anchoredPosition.x > (m_ShowHalfNum - 1) && m_RectTransform.anchoredPosition.x < (m_ShowHalfNum + 1))
            {
                m_PanelState = MountDataNodeView.ShowType.ShowHalf;
            }
            return m_PanelState;
        }
        set { m_PanelState = value; }
    }

    #region | public method |

    /// <summary>
    /// Caches child components by fixed hierarchy paths; Initialization and every refresh method
    /// read these fields, so this must run first.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();
        m_Transform = transform;
        m_RectTransform = m_Transform.GetComponent<RectTransform>();
        mCountDownSlider = m_Transform.Find("RightPanel/Forge/CountDownRoot/Slider").GetComponent<Slider>();
        mCountDownSliderTxt = m_Transform.Find("RightPanel/Forge/CountDownRoot/Slider/CountDown").GetComponent<AorText>();
        mForgeTimeTxt = m_Transform.Find("RightPanel/ForgeBtn/UpDescription/Writing").GetComponent<AorText>();
        m_leftBtn = m_Transform.Find("LeftBtn").GetComponent<AorButton>();
        m_SelectItemobj = m_Transform.Find("RightPanel/CurItem").gameObject;
        mQualityPageMgr = m_Transform.Find("LeftPanel/LeftPageTagPref").GetComponent<PageTagManager>();
        m_ResScrollList = m_Transform.transform.Find("RightPanel/DescRoot/DisplayPanel").GetComponent<MyScrollList>();
        m_MyScrollList = m_Transform.transform.Find("LeftPanel/ScrollRect").GetComponent<MyScrollList>();
        m_ForgeBtn = m_Transform.transform.Find("RightPanel/ForgeBtn").GetComponent<AorButton>();
        m_ForgeObj = m_Transform.transform.Find("RightPanel/Forge").gameObject;
        m_AccelerateBtn = m_Transform.transform.Find("RightPanel/Forge/AccelerateBtn").GetComponent<AorButton>();
        m_MoneyAccelerateBtn = m_Transform.transform.Find("RightPanel/Forge/MoneyAccelerateBtn").GetComponent<AorButton>();
        m_MoneyAccelerateTxt = m_Transform.transform.Find("RightPanel/Forge/MoneyAccelerateBtn/UpDescription/Writing").GetComponent<AorText>();
    }

    #endregion

    #region | protected method |
    /// <summary>
    /// Wires the buttons and the jump event, then builds the quality tabs; the tab init callback
    /// decides which list is loaded first.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        m_leftBtn.onClick.AddListener(OnLeftBtn);
        m_ForgeBtn.onClick.AddListener(OnForgeBtn);
        m_MoneyAccelerateBtn.onClick.AddListener(OnMoneyAccelerateBtn);
        m_AccelerateBtn.onClick.AddListener(OnItemSpeedBtn);
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.MountJumpEquip, OnJumpEquip);
        ShowPanel();
    }

    /// <summary>
    /// Also removes the per-second CountDown timer that RefreshForge may have registered.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        m_leftBtn.onClick.RemoveAllListeners();
        m_MoneyAccelerateBtn.onClick.RemoveAllListeners();
        m_ForgeBtn.onClick.RemoveAllListeners();
        m_AccelerateBtn.onClick.RemoveAllListeners();
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.MountJumpEquip, OnJumpEquip);
        TimerManager.RemoveTimer(CountDown);
    }

    #endregion

    #region | private method |

    // 左侧按钮
    private void OnLeftBtn()
    {
        // Only broadcasts; MountForgeView handles these events by moving this panel and the data
        // panel in opposite directions.
        if (PanelState == MountDataNodeView.ShowType.ShowAll)
        {
            YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.MountEquipNodeHide);
        }
        else
        {
            YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.MountEquipNodeShow);
        }
    }

    private void OnForgeBtn()
    {
        ItemData forgeItem = mSelectItemData;
        // Sends the request only when MakeTreasureMSGQueue is empty and an item is selected;
        // otherwise the click does nothing. forgeItem captures the selection at click time, so the
        // reply uses that item even if the selection changes meanwhile.
        if (MountForgeModel.Inst.MakeTreasureMSGQueue == null && forgeItem != null)
            GameNetBase.getNet<MountForgeNet>().MountForgeEquipCmd(33601.ToString(), forgeItem.sid.ToString(), "1", delegate
            {
                // Runs on the server reply. It builds a queue entry starting now, lasting the
                // compound config's CostTime, and holding an action for when time runs out.
                MountForgeModel.Inst.ForgeType = MountForgeModel.EForgeType.Equip;
                MSGQueueItemData data = new MSGQueueItemData();
                data.QueueType = MSGQueueType.MountForge;
                data.SID = forgeItem.sid;
                data.StartTime = TimeKit.GetSecondTime();
                data.NeedTime = mCommpoundConfig.CostTime;
                // When the queued time runs out, sends the forge-end request with act 0 and
                // ignores the reply.
                data.TimeOverDo = delegate
                {
                    int act = 0;
                    GameNetBase.getNet<MountForgeNet>().MountForgeEnd(33601.ToString(), forgeItem.sid.ToString(), act.ToString(), delegate(object erlArray)
                    {
                    });
                };
                // RefreshForge then re-reads the model to pick either the cost view or the
                // countdown for the selected item.
                MSGQuequeManager.Inst.AddToMSGQueue(data);
                RefreshForge();
            });
    }
    private void OnMoneyAccelerateBtn()
    {
        // Same end request as the timeout path, but with act 1. On reply, every MountForge queue
        // entry is cleared and the forge area is re-evaluated.
        int act = 1;
        GameNetBase.getNet<MountForgeNet>().MountForgeEnd(33601.ToString(), mSelectItemData.sid.ToString(), act.ToString(), delegate(object erlArray)
        {
            MSGQuequeManager.Inst.RemoveAllDataFromMSGQueueType(MSGQueueType.MountForge);
            RefreshForge();
        });
    }
    private void OnItemSpeedBtn()
    {
    }
    void OnJumpEquip(object[] obj)
    {
        // The event carries an item sid as an int in obj[0]. Its config quality picks the tab, and
        // passing the sid makes RefreshItem preselect that item. An unknown sid does nothing.
        int sid = (int)obj[0];
        MountEquipConfig mountequipcfg = ConfigManager.Instance.GetConfigFromDic<MountEquipConfig>(sid);
        if (mountequipcfg != null)
        {
            int index = GetIndex(mountequipcfg.quality);
            RefreshItem(index, sid);
        }
    }
    /// <summary>
    /// 显示
    /// </summary>
    public void Show()
    {
        // From hidden, one call moves to half; any other state moves to full. Two calls starting
        // hidden therefore go -1237, then -1164, then -94.
        if (PanelState == MountDataNodeView.ShowType.Hide)
        {
            ShowHalf();
        }
        else
        {
            ShowAll();
        }
    }

    private void ShowHalf()
    {
        // Tween duration is MoveTimie minus 0.2 seconds.
        m_RectTransform.DOAnchorPosX(m_ShowHalfNum, MountForgeModel.Inst.MoveTimie - 0.2f).OnComplete(delegate()
        {
        });
    }

    private void ShowAll()
    {
        m_RectTransform.DOAnchorPosX(m_ShowAllNum, MountForgeModel.Inst.MoveTimie - 0.2f).OnComplete(delegate()
        {
        });
    }

    public void Hide()
    {
        // Mirrors Show: from full, one call moves back to half; from any other state it moves
        // fully off-screen.
        if (PanelState == MountDataNodeView.ShowType.ShowAll)
        {
            HideHalf();
        }
        else
        {
            HideAll();
        }
    }

    private void HideHalf()
    {
        // Targets the same half position as ShowHalf, stepping back from full.
        m_RectTransform.DOAnchorPosX(m_ShowHalfNum, MountForgeModel.Inst.MoveTimie - 0.2f).OnComplete(delegate()
        {
        });
    }

    private void HideAll()
    {
        m_RectTransform.DOAnchorPosX(m_HideNum, MountForgeModel.Inst.MoveTimie - 0.2f).OnComplete(delegate()
        {
        });
    }
    public void ShowPanel()
    {
        // Tab names follow mQualityArry order, so tab index and quality array index line up.
        List<string> names = new List<string>();
        foreach (ItemQuality item in mQualityArry)
        {
            int ct = (int)item;
            names.Add(QualityPairMgr.GetName(ct));
        }

        mQualityPageMgr.OnInitTagCallback = OnInitPageCallBack;
        mQualityPageMgr.InitData(names, OnPageChange, null, new Vector2(0, -60), 0, false, "Ui/TagIcon/TagIcon2_RGB");
    }

    private void OnInitPageCallBack(int _Index, GameObject _TagObject)
    {
        // Picks which tab loads its list at startup. If an equipment forge is queued, it is the
        // tab of the queued item's quality; otherwise tab 0. If the queued sid has no config, no
        // tab loads.
        if (MountForgeModel.Inst.EquipMSGQueue != null)
        {
            ItemConfig cfg = ConfigManager.Instance.GetConfigFromDic<MountEquipConfig>(MountForgeModel.Inst.EquipMSGQueue.SID);
            if (cfg == null)
            {
                return;
            }
            if (cfg.quality == (int)mQualityArry[_Index])
            {
                RefreshItem(_Index);
            }
        }
        else
        {
            if (_Index == 0)
            {
                RefreshItem(_Index);
            }
        }
    }

    private void OnPageChange(int index, GameObject nobj, GameObject oldobj)
    {
        RefreshItem(index);
    }

    /// <summary>
    /// 根据index刷新出对应品质的装备
    /// </summary>
    private void RefreshItem(int index, int sid = -1)
    {
        // Clears the cell list and the selection before the scroll list rebuilds, so auto-select
        // rules below see no earlier choice.
        mItemPrefList.Clear();
        mSelectItemData = null;
        mQualityPageMgr.TagClick(index);
        mMountEquipDataList = BagManager.Inst.GetAllItemDataByBagTypeAndQuality<MountEquipConfig>(ItemBagType.mount_equipment, mQualityArry[index]);
        // The cell callback runs once per built cell. Each cell is added to mItemPrefList so the
        // click handler can clear the highlight on every cell built so far.
        m_MyScrollList.StartUpdataDragInfo(mMountEquipDataList.Count,
            (_SelectTransform, _SelectIndex) =>
            {
                ItemPref _ItemPref = _SelectTransform.GetComponent<ItemPref>();
                _ItemPref.SetData(mMountEquipDataList[_SelectIndex], false, false);
                _ItemPref.SetSelect(false, false);
                mItemPrefList.Add(_ItemPref);
                _ItemPref.SetClick((_GetObject) =>
                {
                    // Single-selection: unhighlight all cells, highlight the clicked one, then
                    // redraw the right panel for it.
                    foreach (ItemPref item in mItemPrefList)
                    {
                        item.SetSelect(false, false);
                    }
                    _ItemPref.SetSelect(true, false);
                    mSelectItemData = mMountEquipDataList[_SelectIndex];

                    RefreshRightPanel();
                }, true);
                // In jump mode, only the first cell whose sid matches is selected, and the queue
                // and index-0 rules below are skipped.
                if (sid != -1)//表示需要跳转到装备
                {
                    if (mSelectItemData == null && mMountEquipDataList[_SelectIndex].sid == sid)
                    {
                        _ItemPref.SetSelect(true, false);
                        mSelectItemData = mMountEquipDataList[_SelectIndex];
                        RefreshRightPanel();
                        RefreshForge();
                    }
                    return;
                }
                // Holds the quality of the queued equipment forge, or -1 when nothing is queued or
                // it has no config.
                int equipMSG = -1;
                if (MountForgeModel.Inst.EquipMSGQueue != null)
                {
                    MountEquipConfig cfg = ConfigManager.Instance.GetConfigFromDic<MountEquipConfig>(MountForgeModel.Inst.EquipMSGQueue.SID);
                    if (cfg != null)
                    {
                        equipMSG = cfg.quality;
                    }
                }
                // If the queued forge belongs to this tab, only the queued item's cell is
                // auto-selected; otherwise the first cell is. For example, with a purple item
                // queued, tab 2 selects that item while tab 0 selects the first red item.
                if (equipMSG == (int)mQualityArry[index])
                {
                    if (MountForgeModel.Inst.EquipMSGQueue.SID == mMountEquipDataList[_SelectIndex].sid && mSelectItemData == null) //说明是正在打造第一个装备//否则不跳到队列相应装备
                    {
                        _ItemPref.SetSelect(true, false);
                        mSelectItemData = mMountEquipDataList[_SelectIndex];
                        RefreshRightPanel();
                        RefreshForge();
                    }
                }
                else
                {
                    if (_SelectIndex == 0)
                    {
                        _ItemPref.SetSelect(true, false);
                        mSelectItemData = mMountEquipDataList[_SelectIndex];
                        RefreshRightPanel();
                        RefreshForge();
                    }
                }
            }, MountEquipItemPath);
    }

    private void RefreshRightPanel()
    {
        // Fills the CurItem display, then updates the forge area and the cost list.
        ItemPref _ItemPref = m_SelectItemobj.GetComponent<ItemPref>();
        _ItemPref.SetData(mSelectItemData);
        RefreshForge();
        RefreshResList();
    }

    private void RefreshResList()
    {
        //如果正在锻造就不需要刷新
        if (MountForgeModel.Inst.EquipMSGQueue != null && MountForgeModel.Inst.EquipMSGQueue.SID == mSelectItemData.sid)
        {
            return;
        }

        // Reached only when the selected item is not the one being forged; the cost list is
        // rebuilt from scratch.
        mUpItemDataList.Clear();
        // The compound config is keyed by the item's base id. Without one, the method stops before
        // redrawing the list or the forge time.
        mCommpoundConfig = ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(mSelectItemData.baseData.id);
        if (mCommpoundConfig == null)
        {
            return;
        }

        // The first row shows queue availability: "1:1" with a true flag when no equipment forge
        // is queued, "0:1" with false when one is.
        mUpItemDataList.Add(new UpItemData(null, Lang.get("MountForgeArryTip") + (MountForgeModel.Inst.EquipMSGQueue == null ? "1:1" : "0:1"), MountForgeModel.Inst.EquipMSGQueue == null, UpItemData.JumpType.MountForge));
        List<ItemData> ResItemdatalst = BagManager.Inst.GetItemListForConfig(mCommpoundConfig.CostPropArray, 1);
        for (int i = 0; i < ResItemdatalst.Count; i++)
        {
            UpItemData.JumpType jumpType = UpItemData.JumpType.MountForge;
            // The jump target defaults to MountForge, becomes House for resources, and is then
            // overridden by bag type. For example, a blueprint that is also a resource ends up as
            // MountShop.
            if (ResItemdatalst[i].IsRes)
            {
                jumpType = UpItemData.JumpType.House;
            }
            switch (ResItemdatalst[i].GetBagType)
            {
                case ItemBagType.mount_equipment:
                    jumpType = UpItemData.JumpType.MountEquip;
                    break;
                case ItemBagType.mount_equipment_material:
                    jumpType = UpItemData.JumpType.MountData;
                    break;
                case ItemBagType.mount_equipment_blueprint:
                    jumpType = UpItemData.JumpType.MountShop;
                    break;
                default:
                    break;
            }
            mUpItemDataList.Add(new UpItemData(ResItemdatalst[i], null, false, jumpType));
        }
        m_ResScrollList.StartUpdataDragInfo(mUpItemDataList.Count,
        (_SelectTransform, _SelectIndex) =>
        {
            _SelectTransform.GetComponent<UpItem>().RefreshItem(mUpItemDataList[_SelectIndex]);
        }, BuildingItemPrefPath);
        // Forge time text, formatted from CostTime in seconds.
        mForgeTimeTxt.text = Lang.get("MountUseTime") + GameUtils.ConvertSecondSTo_h_m_s(mCommpoundConfig.CostTime);
    }


    private void RefreshForge()
    {
        if (m_ForgeObj == null)
        {
            return;
        }
        // Cost view: nothing queued, or the queue holds a different item. The countdown timer is
        // stopped so it no longer updates this item.
        if (MountForgeModel.Inst.EquipMSGQueue == null || MountForgeModel.Inst.EquipMSGQueue.SID != mSelectItemData.sid)
        {
            m_ForgeObj.SetActive(false);
            m_ForgeBtn.gameObject.SetActive(true);
            m_ResScrollList.gameObject.SetActive(true);
            TimerManager.RemoveTimer(CountDown);
            return;
        }
        m_ForgeObj.SetActive(true);
        m_ForgeBtn.gameObject.SetActive(false);
        m_ResScrollList.gameObject.SetActive(false);
        // The immediate call fills the slider before the first one-second tick.
        CountDown();
        TimerManager.AddTimer(1.0f, CountDown);
    }
    private void CountDown()
    {
        MSGQueueItemData msgQueue = MountForgeModel.Inst.EquipMSGQueue;
        // When the queue empties, RefreshForge switches back to the cost view and removes this
        // timer.
        if (msgQueue == null)
        {
            RefreshForge();
            return;
        }
        // Skips the update when NeedTime is 0, avoiding a division by zero below.
        if (msgQueue.NeedTime == 0)
        {
            return;
        }
        // Progress fraction; for example, SpendTime 30 and NeedTime 120 give 0.25.
        mCountDownSlider.value = (float)msgQueue.SpendTime / (float)msgQueue.NeedTime;
        mCountDownSliderTxt.text = GameUtils.ConvertSecondSTo_h_m_s(msgQueue.LeftTime);
        m_MoneyAccelerateTxt.text = GameUtils.GetTimeAndResChangeRmb(msgQueue.LeftTime).ToString();
    }
    /// <summary>
    /// Linear search over the five qualities. An unknown quality returns 0, the red tab.
    /// </summary>
    public int GetIndex(int Quality)
    {
        for (int i = 0; i < mQualityArry.Count(); i++)
        {
            if (Quality == (int)mQualityArry[i])
                return i;
        }
        return 0;
    }
    #endregion
}
