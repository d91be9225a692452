/*
 * Shows the sign-in calendar window as a scroll list of SignInItem entries, with a countdown.
 * Initialization wires the close button and either draws the list at once or, if the model's list
 * is empty, fetches sign-in info from the server first. It also subscribes to SignInDataUpdate and
 * starts a timer that runs once per second. OnDestroy removes that subscription and clears the
 * timer flags. Item clicks come back to SignInBtn, which either sends the sign-in request for
 * today's entry or opens an item info panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaUnity.GUI;

public class SignInView : GuiTreeController
{
    GridLayoutGroup m_GridLayoutGroup;
    List<SignInData> nowDataList;
    MyScrollList myscrollList;
    Transform m_Transform;

    AorText mRefreshTime;

    bool Time;

    public override void OnAwake()
    {
        base.OnAwake();
        m_Transform = this.transform;
        myscrollList = m_Transform.Find("Window#/Panel/ScrollList").GetComponent<MyScrollList>();
        myscrollList.ItemLoadType = ScrollItemLoadType.All;

        mRefreshTime = this.transform.transform.Find("Window#/Time/Text").GetComponent<AorText>();

    }


    protected override void OnDestroy()
    {
        base.OnDestroy();
        Time = false;
        mRefreshTime = null;
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.SignInDataUpdate, this.SignInDataUpdate);
    }


    void ActiveTaskRefrshTimer()
    {
        // The timer reschedules itself once per second through MonoBehaviour.Invoke. The seconds
        // from GetSecondsToSpecDay are shown as hours, minutes and seconds, and OnDestroy clears
        // both flags that keep the chain going.
        if (Time || mRefreshTime != null)
        {
            int sec = GameUtils.GetSecondsToSpecDay(0, 0, 1);
            mRefreshTime.text = GameUtils.ConvertSecondSTo_h_m_s(sec);
            Invoke("ActiveTaskRefrshTimer", 1);
        }
    }

    /// <summary>
    /// ГѕЪМЛЏ
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();

        AorButton btnClose = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        btnClose.onClick.AddListener(delegate ()
        {
            this.CloseView();
        });


        m_GridLayoutGroup = m_Transform.Find("Window#/Panel/ScrollList/Panel").GetComponent<GridLayoutGroup>();

        // With an empty model list, the data is requested first and the list is drawn in the reply
        // callback; otherwise the cached list is drawn directly.
        if (SignInModel.Instance.SignInDataList.Count.Equals(0))
        {
            GameNetBase.getNet<ActivityNet>().GetSignInInfo(delegate ()
            {
                RefreshListPanel();
            });
        }
        else
        {
            RefreshListPanel();
        }


        // The handler added here is removed in OnDestroy with the same method group, so a closed
        // window stops receiving updates.
        YKApplication.Instance.GlobalEvent.AddEvent(eName.SignInDataUpdate, this.SignInDataUpdate);


        {
            Time = true;
            ActiveTaskRefrshTimer();
        }

    }

    /// <summary>
    /// ЫЂаТСаБэ
    /// </summary>
    public void RefreshListPanel()
    {
        nowDataList = SignInModel.Instance.SignInDataList;
        // Each row built from the prefab path gets the SignInData at its index and SignInBtn as
        // its click callback.
        myscrollList.StartUpdataDragInfo(nowDataList.Count, delegate (Transform _trans, int _index)
        {
            SignInItem signItem = _trans.transform.GetComponent<SignInItem>();
            signItem.InitView(nowDataList[_index], SignInBtn);
        }, "TSUprefabs/Common/Items/SignInItem");
    }

    /// <summary>
    /// ЙиБеВЂЧвДѓЭМЧхПеЙщ
    /// </summary>
    void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.SignInView);
    }

    void SignInDataUpdate(params object[] args)
    {
        RefreshListPanel();
    }

    /// <summary>
    /// жиИїАдДЅЗЂ
    /// </summary>
    /// <param name="data"></param>
    void SignInBtn(SignInData data, Vector3 worldPostion)
    {
        // Signing is allowed when neither today nor this entry is signed, or when SignInModel
        // reports a keep-on; every other click only shows the item's info.
        if (((!SignInModel.Instance.TodaySigned) && (false == data.Signed)) || SignInModel.Instance.CanKeepOn)
        {
            if (SignInModel.Instance.TodaySignInData == data)
            {
                GameNetBase.getNet<ActivityNet>().SignInIn(delegate (ErlArray erlArray)
                {
                    GetAwardManager.Instance.ShowGetAwardWindow(PlayerModel.Inst.ParseAward(erlArray, 2));
                    data.Signed = true;
                    // SignedFlag rises by 1 for the sign-in, and by 1 more when the player meets
                    // this day's VIP level, clamped to 0..2. E.g. from 0, a qualifying player
                    // reaches 2, at which point SignInItem hides the effect and keep-on marker.
                    SignInModel.Instance.SignedFlag += 1;
                    if (PlayerModel.Inst.VipLv >= data.mSignInConfig.VipLevel)
                    {
                        SignInModel.Instance.SignedFlag += 1;
                        SignInModel.Instance.SignedFlag = Mathf.Clamp(SignInModel.Instance.SignedFlag, 0, 2);
                    }

                    // After the award window and the flag updates, the UI event is dispatched and
                    // the list is rebuilt, so every item reruns InitView and OnRefresh.
                    YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.SignIn_Update);

                    RefreshListPanel();
                });
            }
            else if (SignInModel.Instance.SignInDay < data.mSignInConfig.id)
            {
                // A future day, whose config id is beyond SignInDay, shows the item info; a past
                // day that reaches this branch does nothing.
                ItemInfoModel.Inst.OpenPanel(data.Data, worldPostion);
            }
        }
        else
        {
            ItemInfoModel.Inst.OpenPanel(data.Data, worldPostion);
        }
    }
}
