/*
 * Draws one row of a timed sign-in list. RefreshItem stores the activity sid, the row data and its
 * index, labels the row with the day number index + 1, and sets the button and the state image
 * from ItemState. It also fills an inner scroll list with the row's preview awards. A click in the
 * CAN state sends the claim request. The response's awards are shown, the data is marked ALREADY,
 * and the row is redrawn with the stored values.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class TimeSignInActivityItem : MonoBehaviour
{
    #region UI组件
    private Text m_BtnTxt;
    private Text m_DecTxt;
    private AorImage m_StateImg;
    private AorButton m_SignInBtn;
    private AorImage m_SignInImg;
    private MyScrollList m_MyScrollList;
    private ScrollRect m_ScrollRect;
    private Transform m_Transform;
    #endregion

    #region 临时变量
    private int m_ActivitySid;
    private TimeSignInActivityRechargeData m_TimeSignInActivityRechargeData;
    #endregion

    #region UI框架
    void Awake()
    {
        m_Transform = base.transform;
        m_StateImg = m_Transform.Find("img").GetComponent<AorImage>();
        m_SignInBtn = m_Transform.Find("btn").GetComponent<AorButton>();
        m_SignInImg = m_Transform.Find("btn").GetComponent<AorImage>();
        m_BtnTxt = m_Transform.Find("btn/Text").GetComponent<Text>();
        m_DecTxt = m_Transform.Find("Desc").GetComponent<Text>();
        m_MyScrollList = m_Transform.Find("ScrollList").GetComponent<MyScrollList>();
        m_ScrollRect = m_Transform.Find("ScrollList").GetComponent<ScrollRect>();
        // Dragging of the inner list is disabled; MyScrollList still lays out the award items.
        m_ScrollRect.enabled = false;
    }

    void Start()
    {
    }
    #endregion

    #region 功能函数
    private void SignInBtn()
    {
        // The request carries the activity sid, the row's own Sid and 0. The row changes only in
        // the response callback.
        GameNetBase.getNet<ActivityNet>().Get(m_ActivitySid,m_TimeSignInActivityRechargeData.Sid, 0, delegate (ErlArray erlArray)
        {
            List<AwardData> list = PlayerModel.Inst.ParseAward(erlArray, YoukiaExtend.PrefixType.Item);
            GetAwardManager.Instance.ShowGetAwardWindow(list, null, null, false);
            // This changes the data object that was passed in, so any later redraw from the same
            // object also shows the ALREADY state.
            m_TimeSignInActivityRechargeData.ItemState = eItemstate.ALREADY;
            RefreshItem(m_TimeSignInActivityRechargeData,m_ActivitySid,m_Index);
        });
    }
    #endregion

    #region 数据处理
    public void RefreshItem(TimeSignInActivityRechargeData data, int activitySid, int index)
    {
        m_ActivitySid = activitySid;
        m_TimeSignInActivityRechargeData = data;
        m_Index = index;
        // The day number is index + 1, so the first row (index 0) passes 1 to GetChineseNumDesc.
        m_DecTxt.text = Lang.get("BattleReportView_7") + GameUtils.GetChineseNumDesc(index + 1) + Lang.get("Unit_Day");
        // The button is greyed when the state is CANNOT and hidden when it is ALREADY; the state
        // image is shown only for ALREADY.
        m_SignInBtn.SetGray( eItemstate.CANNOT == data.ItemState);
        m_SignInBtn.gameObject.SetActive(!(eItemstate.ALREADY == data.ItemState) );
        m_StateImg.enabled = eItemstate.ALREADY == data.ItemState;
        switch (data.ItemState)
        {
            
            case eItemstate.CAN:
                m_BtnTxt.text = Lang.get("TS_MainPage_7");
                m_SignInImg.LoadImage("Ui/Activity/Activity2_RGB", "btn_4");
                // Removing before adding leaves exactly one listener when a pooled row is
                // refreshed again. The CANNOT case only removes the listener, so clicking does
                // nothing there.
                m_SignInBtn.onClick.RemoveListener(SignInBtn);
                m_SignInBtn.onClick.AddListener(SignInBtn);
                break;
            case eItemstate.CANNOT:
                m_SignInImg.LoadImage("Ui/Activity/Activity2_RGB", "btn_3");
                m_SignInBtn.onClick.RemoveListener(SignInBtn);
                m_BtnTxt.text = Lang.get("FirstWeekTaskPanel_1");
                break;
            case eItemstate.ALREADY:
                break;
        }
        m_MyScrollList.StartUpdataDragInfo(data.PreAwardDataList.Count, RefreshBagItem, "TSUprefabs/Common/Items/BagItem");
    }

    public void RefreshBagItem(Transform Trns, int index)
    {
        // Award items are scaled to 0.8. The BagItem prefab must carry an ItemPref, which
        // GetComponent reads without a null check.
        Trns.localScale = Vector3.one * 0.8f;
        ItemPref item = Trns.GetComponent<ItemPref>();
        AwardData data = m_TimeSignInActivityRechargeData.PreAwardDataList[index];
        ItemData itemData = ItemData.GetNewItemData(data.sid, null, data.num);
        item.SetData(itemData);
        item.ShowName(false);
    }
    #endregion
    /// <summary>
    /// Stays -1 until RefreshItem stores the row index; SignInBtn passes it back when redrawing.
    /// </summary>
    private int m_Index =-1;
}
