/*
 * Hosts the mount forge window. It loads the equipment node and data node prefabs as children, and
 * listens for four global events to slide the two nodes in opposite directions. The handlers pair
 * up: EquipNodeHide and DataNodeShow both hide the equipment node and show the data node, and the
 * other two do the reverse. Separately, Refressh shows or hides the MakeTreasureMSGQueue entry and
 * starts or stops a one-second CountDown timer that updates its slider, time text and money text.
 */
using CSProtocol;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaCore;
/// <summary>
/// 坐骑锻造界面
/// </summary>
public class MountForgeView : YoukiaUnity.GUI.GuiTreeController
{
    #region | private fileds |
    private AorButton mMakeTreasureBtn;
    private AorButton mSpeedMakeTreasureBtn;
    private Text mSpeedMakeTreasureBtnUpDsec;
    private AorButton mSmeltTreasureBtn;
    private AorButton mCloseBtn;
    private GameObject mForgeObj;
    private AorButton m_AccelerateBtn;
    private AorButton m_MoneyAccelerateBtn;
    private AorText m_MoneyAccelerateTxt;
    private Slider m_UseSlider;
    private AorButton mCancelBtn;
    private AorText mCountDownSliderTxt;
    private GameObject mSelectObj;

    /// <summary>
    /// Assigned asynchronously in ShowPanel's load callbacks, so they stay null until the prefabs
    /// load.
    /// </summary>
    private MountEquipNodeView m_MountEquipNodeView;
    private MountDataNodeView m_MountDataNodeView;
    #endregion

    #region | public method |

    public override void OnAwake()
    {
        base.OnAwake();
        mMakeTreasureBtn = transform.Find("MakeTreasureBtn").GetComponent<AorButton>();
        mSpeedMakeTreasureBtn = transform.Find("SpeedMakeTreasureBtn").GetComponent<AorButton>();
        mSpeedMakeTreasureBtnUpDsec = mSpeedMakeTreasureBtn.transform.Find("UpDesc/Writing").GetComponent<Text>();
        mSmeltTreasureBtn = transform.Find("SmeltTreasureBtn").GetComponent<AorButton>();
        mCloseBtn = transform.Find("CloseBtn").GetComponent<AorButton>();
        m_AccelerateBtn = transform.Find("Forge/AccelerateBtn").GetComponent<AorButton>();
        m_MoneyAccelerateBtn = transform.Find("Forge/MoneyAccelerateBtn").GetComponent<AorButton>();
        mCancelBtn = transform.Find("Forge/CancelBtn").GetComponent<AorButton>();
        m_MoneyAccelerateTxt = transform.Find("Forge/MoneyAccelerateBtn/UpDescription/Writing").GetComponent<AorText>();
        m_UseSlider = transform.Find("Forge/CountDownRoot/Slider").gameObject.GetComponent<Slider>();
        mForgeObj = transform.Find("Forge").gameObject;
        mSelectObj = transform.Find("Forge/CurItem").gameObject;
        mCountDownSliderTxt = transform.Find("Forge/CountDownRoot/Slider/CountDown").GetComponent<AorText>();
    }

    #endregion

    #region | protected method |
    /// <summary>
    /// Registers the four slide events and the close button, then loads the child nodes.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.MountEquipNodeHide, OnMountEquipNodeHide);
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.MountEquipNodeShow, OnMountEquipNodeShow);
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.MountDataNodeHide, OnMountDataNodeHide);
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.MountDataNodeShow, OnMountDataNodeShow);
        mCloseBtn.onClick.AddListener(CloseView);
        ShowPanel();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.MountEquipNodeHide, OnMountEquipNodeHide);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.MountEquipNodeShow, OnMountEquipNodeShow);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.MountDataNodeHide, OnMountDataNodeHide);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.MountDataNodeShow, OnMountDataNodeShow);
        // Stops the per-second countdown started by Refressh.
        TimerManager.RemoveTimer(CountDown);
    }

    #endregion

    #region | private method |
    private void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MountForgeWindow);
    }
    /// <summary>
    /// Same effect as OnMountDataNodeShow: the equipment node steps back and the data node steps
    /// forward.
    /// </summary>
    private void OnMountEquipNodeHide(object[] obj)
    {
        m_MountEquipNodeView.Hide();
        m_MountDataNodeView.Show();
    }
    private void OnMountEquipNodeShow(object[] obj)
    {
        m_MountEquipNodeView.Show();
        m_MountDataNodeView.Hide();
    }

    void OnMountDataNodeShow(object[] obj)
    {
        m_MountEquipNodeView.Hide();
        m_MountDataNodeView.Show();
    }
    void OnMountDataNodeHide(object[] obj)
    {
        m_MountEquipNodeView.Show();
        m_MountDataNodeView.Hide();
    }
    private void OnCancelBtn()
    {

    }
    private void OnMoneyAccelerateBtn()
    {
        int act = 1;
        // Sends the forge-end request with act 1 for the queued entry's SID. On reply, every
        // MountForge queue entry is removed and the forge section is re-evaluated.
        GameNetBase.getNet<MountForgeNet>().MountForgeEnd(33601.ToString(), MountForgeModel.Inst.MakeTreasureMSGQueue.SID.ToString(), act.ToString(), delegate(object erlArray)
        {
            MSGQuequeManager.Inst.RemoveAllDataFromMSGQueueType(MSGQueueType.MountForge);
            Refressh();
        });
    }
    private void OnItemSpeedBtn()
    {
        FunctionGuide.Instance.GuideBuildingQueueSpeed(BuildingSID.Mount, BuildingSpeedUseType.ItemSpeed, BuildingSpeedOnType.BuildingFunction);
    }
    private void ShowPanel()
    {
        AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/MountForge/MountEquipNode", go =>
       {
           // If this view was destroyed before the load finished, the loaded object is destroyed
           // instead of being attached.
           if (this == null)
           {
               if (go != null)
               {
                   GameObject.Destroy(go);
               }
               return;
           }
           // Passing false keeps the prefab's local layout instead of preserving its world
           // position.
           go.transform.SetParent(transform, false);
           if (go.GetComponent<MountEquipNodeView>() != null)
           {
               m_MountEquipNodeView = go.GetComponent<MountEquipNodeView>();
           }
       });
        AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/MountForge/MountDataNode", go =>
        {
            if (this == null)
            {
                if (go != null)
                {
                    GameObject.Destroy(go);
                }
                return;
            }
            go.transform.SetParent(transform, false);
            m_MountDataNodeView = go.GetComponent<MountDataNodeView>();
        });
        // Runs immediately, without waiting for the asynchronous node loads.
        Refressh();
    }
    void Refressh()
    {
        // With a queued entry, shows the forge section with that item and registers the one-second
        // countdown; otherwise removes the timer and hides the section.
        if (MountForgeModel.Inst.MakeTreasureMSGQueue != null)
        {
            mForgeObj.SetActive(true);
            ItemPref _ItemPref = mSelectObj.GetComponent<ItemPref>();
            _ItemPref.SetData(ItemData.GetNewItemData(MountForgeModel.Inst.MakeTreasureMSGQueue.SID));
            TimerManager.AddTimer(1.0f, CountDown);
        }
        else
        {
            TimerManager.RemoveTimer(CountDown);
            mForgeObj.SetActive(false);
        }
    }
    private void CountDown()
    {
        MSGQueueItemData msgQueue = MountForgeModel.Inst.MakeTreasureMSGQueue;
        // With no entry, or an entry with NeedTime 0, defers to Refressh instead of dividing by
        // zero.
        if (msgQueue == null || (msgQueue != null && msgQueue.NeedTime == 0))
        {
            Refressh();
            return;
        }
        // Progress fraction; for example, SpendTime 45 and NeedTime 90 give 0.5.
        m_UseSlider.value = (float)msgQueue.SpendTime / (float)msgQueue.NeedTime;
        mCountDownSliderTxt.text = GameUtils.ConvertSecondSTo_h_m_s(msgQueue.LeftTime);
        m_MoneyAccelerateTxt.text = GameUtils.GetTimeAndResChangeRmb(msgQueue.LeftTime).ToString();
    }
    #endregion
}
