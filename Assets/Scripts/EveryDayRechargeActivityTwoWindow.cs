/*
 * Shows a daily recharge activity window whose script name is fixed in Initialization.
 * Initialization binds both buttons, requests fresh activity detail from the network through
 * ActivityModel, and registers for RechargeSucceed so each successful recharge repeats that
 * request; OnDestroy removes the listener. When the data arrives, ShowPanel takes the first
 * activity of that type, shows current and total counts, fills the scroll list with the fixed
 * award list, and sets the button from CurrentData.State. The button opens the recharge guide
 * while recharging is still under way, or sends a claim request. A claim updates the state locally
 * and redraws only the button.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YKBridge;

public class EveryDayRechargeActivityTwoWindow : MonoSwitch
{
    #region UI

    private Transform m_Transform;

    private AorButton m_btnClose; //关闭按钮

    private AorImage npcIcon;

    private MyScrollList m_MyScrollList; //滚动区
    private AorText m_Tips; //提示
    private AorButton m_Surebtn; //确定按钮
    private AorText m_SureBtnTxt; //确定按钮
    private AorImage m_SureBtnImg; //确定按钮  
    private Text m_CurrentCount; //当前充值数
    private Text m_RemainCount; //还需充值数
    private Text m_AllCount;   //总数

    private Transform m_NeedRecharge_0; //还需充 0
    private GameObject m_GetAwardObj;  //可领取标记
    private GameObject m_GotAwardObj;  //已经领取标记
    #endregion

    #region 数据
    private string m_scriptName;  //活动类型
    private List<AwardData> nowDataList; //滚动区数据源
    private ActivityEveryDayTwoRecharge m_currentData;  //当前的数据
    #endregion
    public override void OnAwake()
    {
        base.OnAwake();
        m_Transform = transform;
        m_MyScrollList = m_Transform.Find("Window#/Panel/InfoRoot/ScrollList").GetComponent<MyScrollList>();
        m_btnClose = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        m_Tips = m_Transform.Find("Window#/Panel/CollectDescBG/CollectDesc").GetComponent<AorText>();
        m_Surebtn = m_Transform.Find("Window#/Panel/InfoRoot/btn").GetComponent<AorButton>();
        m_SureBtnTxt = m_Transform.Find("Window#/Panel/InfoRoot/btn/Text").GetComponent<AorText>();
        m_SureBtnImg = m_Transform.Find("Window#/Panel/InfoRoot/btn").GetComponent<AorImage>();
        m_GotAwardObj = m_Transform.Find("Window#/Panel/InfoRoot/GotAward").gameObject;
        m_GetAwardObj = m_Transform.Find("Window#/Panel/InfoRoot/CurrentCount/GetAward").gameObject;
        m_NeedRecharge_0 = m_Transform.Find("Window#/Panel/InfoRoot/CurrentCount/NeedRecharge_0");
        m_RemainCount = m_Transform.Find("Window#/Panel/InfoRoot/CurrentCount/NeedRecharge_0/RemainCount").GetComponent<Text>();
        m_CurrentCount = m_Transform.Find("Window#/Panel/InfoRoot/CurrentCount").GetComponent<Text>();
        m_AllCount = m_Transform.Find("Window#/Panel/InfoRoot/AllCount").GetComponent<Text>();
    }
    protected override void Initialization()
    {
        base.Initialization();
        GameUtils.JustAddOneButtonEvent(m_btnClose, CloseView);
        GameUtils.JustAddOneButtonEvent(m_Surebtn, SureBtn);
        // Must run before RefreshPanel, because the network request uses m_scriptName.
        SetScriptName("active_everday_cash_two");
        RefreshPanel();
        // RefreshPanel takes params object[] to fit the global event callback; the event arguments
        // are ignored.
        Main.Inst.GlobalEvent.AddEvent(eName.RechargeSucceed, RefreshPanel); //充值成功刷新界面
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        Main.Inst.GlobalEvent.RemoveEvent(eName.RechargeSucceed, RefreshPanel); //充值成功刷新界面
    }
    //按钮方法
    private void SureBtn()
    {

        // RefreshSureBtn shows the button only for doing and canReceived, so the else branch is
        // reached when the reward can be claimed.
        if (m_currentData.CurrentData.State == 0) //先充值 然后刷新界面
        {
            FunctionGuide.Instance.GuideRecharge(false);
        }
        else //否则彩金
        {
            // On reply, the state is marked finished locally and the awards window is shown. Only
            // the button is redrawn, which hides it and shows the claimed marker; counts and the
            // scroll list are not re-requested.
            GameNetBase.getNet<ActivityNet>().Get(m_currentData.sid, m_currentData.CurrentData.Sid, 1, erlArray =>
            {
                m_currentData.CurrentData.State = CollectState.finished;
                List<AwardData> awardDataList = PlayerModel.Inst.ParseAward(erlArray, 2);
                GetAwardManager.Instance.ShowGetAwardWindow(awardDataList);
                RefreshSureBtn();
            });
        }
    }
    private void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.EveryDayRechargeActivityTwoWindow);
    }

    //刷新当前界面
    private void RefreshPanel(params object[] args)
    {
        ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet(m_scriptName, ShowPanel);
    }



    #region 数据操作方法

    //类型设置
    public void SetScriptName(string scriptName)
    {
        m_scriptName = scriptName;
    }
    //界面刷新
    private void ShowPanel()
    {
        //清空缓存数据
        nowDataList = null;
        //赋值
        m_currentData = ActivityModel.Inst.GetActivityListByType<ActivityEveryDayTwoRecharge>(m_scriptName)[0];
        //当前充值几回了
        m_CurrentCount.text = m_currentData.CurrentData.Current.ToString();
        // While recharging is under way, the remaining count is AllCount minus Current; for
        // example, AllCount 5 and Current 3 show 2. Otherwise, the remaining count is hidden and
        // the claimable marker is shown.
        if (m_currentData.CurrentData.State == CollectState.doing)
        {
            m_NeedRecharge_0.gameObject.SetActive(true);
            m_GetAwardObj.SetActive(false);
            m_RemainCount.gameObject.SetActive(true);
            m_RemainCount.text = (m_currentData.CurrentData.AllCount - m_currentData.CurrentData.Current).ToString();
        }
        else
        {
            m_RemainCount.gameObject.SetActive(false);
            m_NeedRecharge_0.gameObject.SetActive(false);
            m_GetAwardObj.SetActive(true);
        }
        //总共需要充值几回
        m_AllCount.text = m_currentData.CurrentData.AllCount.ToString();
        //刷新滚动区
        RefreshScroll();
        //刷新按钮
        RefreshSureBtn();
    }
    /// <summary>
    /// Fills a row's BagItem child and writes the item's name in its quality colour, read from
    /// ItemConfig.
    /// </summary>
    void initOptionalAwardPrefab(Transform tran, AwardData data)
    {
        ItemPref itemPref = tran.Find("BagItem").GetComponent<ItemPref>();
        itemPref.SetData(data);
        itemPref.ShowName(false);
        Text itemName = tran.Find("back1/Text").GetComponent<Text>();
        ItemConfig _ItemConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(data.sid, null);
        itemName.text = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(_ItemConfig.quality), _ItemConfig.name);
    }
    string ItemPath = "TSUprefabs/Common/Items/EveryDayItem";
    //滚动区初始化
    private void RefreshScroll(params object[] args)
    {
        //获取数据  
        nowDataList = m_currentData.CurrentData.FixedPreAwardDataList;
        //滚动区初始化
        m_MyScrollList.StartUpdataDragInfo(nowDataList.Count, (_SelectObj, _SelectNum) =>
        {
            ItemPref itemPref = _SelectObj.GetComponent<ItemPref>();
            if (null == itemPref)
            {
                itemPref = _SelectObj.gameObject.AddComponent<ItemPref>();
            }
            // IsDebug is turned off only around this lookup and then set to true, whatever it was
            // before. The lookup tests whether the award sid is a RoleConfig; if it is, tapping
            // the cell opens the role info panel at the cell's position.
            ConfigManager.IsDebug = false;
            RoleConfig _Config = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(nowDataList[_SelectNum].sid);
            ConfigManager.IsDebug = true;
            if (_Config != null)
            {
                itemPref.SetData(nowDataList[_SelectNum], false);
                itemPref.SetClick((obj) =>
                {
                    ItemInfoModel.Inst.OpenPanel(_Config, _SelectObj.gameObject.transform.position);
                });
            }
            else
            {
                itemPref.SetData(nowDataList[_SelectNum]);
            }
        }, ItemPath);
    }

    //刷新确定按钮
    private void RefreshSureBtn()
    {
        // Both the button and the claimed marker are hidden first, then exactly one is shown,
        // according to State.
        m_GotAwardObj.SetActive(false);
        m_Surebtn.gameObject.SetActive(false);
        //按钮类型
        if (m_currentData.CurrentData.State == CollectState.doing)
        {
            m_Surebtn.gameObject.SetActive(true);
            m_SureBtnImg.LoadImage("Ui/Activity/Activity2_RGB", "btn_3");
            m_SureBtnTxt.text = Lang.get("EveryDayRechargeActivityWindow_1");
        }
        else if (m_currentData.CurrentData.State == CollectState.canReceived)
        {
            m_Surebtn.gameObject.SetActive(true);
            m_SureBtnTxt.text = Lang.get("Task_Get");
            m_SureBtnImg.LoadImage("Ui/Activity/Activity2_RGB", "btn_4");
        }
        else
        {
            m_Surebtn.gameObject.SetActive(false);
            m_GotAwardObj.SetActive(true);
        }

    }
    #endregion
}
