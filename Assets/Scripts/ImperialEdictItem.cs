/*
 * Shows one edict row. RefreshItem stores the data, rebinds both buttons and fills the texts. It
 * then lays out the state panel by edict state and by whether the local player is the monarch, and
 * starts OnTimer, which re-arms itself every second to show the time left in Prepare or ColdDown.
 * The confirm button opens the sociaty selection view with SetPolice as its callback; SetPolice
 * sends the request and closes that view on reply. The cancel button sends the row's sid and
 * sociatyUid.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;

public class ImperialEdictItem : MonoSwitch
{
    private Text titleText;
    private Text descText;

    private Transform statePanel;
    private Text timerTip;
    private RectTransform sociatyInfo;
    private Text sociatyText;
    private AorButton cancleBtn;

    private AorButton comfireBtn;

    private Text coldDownTip;


    private ImperialEdictData showData;

    public override void OnAwake()
    {
        base.OnAwake();
        titleText = transform.Find("Title/Text").GetComponent<Text>();
        descText = transform.Find("Desc").GetComponent<Text>();
        statePanel = transform.Find("State1");
        timerTip = statePanel.Find("TimerTip").GetComponent<Text>();
        sociatyInfo = statePanel.Find("NameBG").GetComponent<RectTransform>();
        sociatyText = sociatyInfo.Find("Value").GetComponent<Text>();
        cancleBtn = statePanel.Find("CancelBtn").GetComponent<AorButton>();

        comfireBtn = transform.Find("ComfireBtn").GetComponent<AorButton>();
        coldDownTip = transform.Find("ColdDownTip").GetComponent<Text>();
    }

    public void RefreshItem(ImperialEdictData _data)
    {
        showData = _data;

        // Replacing the event drops the listeners from an earlier RefreshItem, so a reused row
        // acts only on its current data.
        cancleBtn.onClick = new Button.ButtonClickedEvent();
        cancleBtn.onClick.AddListener(CanclePolice);

        comfireBtn.onClick = new Button.ButtonClickedEvent();
        comfireBtn.onClick.AddListener(delegate {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MonarchSelectSociatyView, Lang.get("Monarch_BtnName1"), new CallBack<string>(SetPolice));
        });

        titleText.text = showData.Config.name;
        descText.text = showData.Config.desc;
        sociatyText.text = showData.sociatyName;

        bool isMonarch = ImperialEdictModel.Inst.MonarchIsMine();
        // In Free, the monarch sees confirm and others see the state panel. In Prepare and Valid,
        // the panel is shown, cancel appears only for the monarch, and the monarch's name box
        // moves 16 left. In ColdDown, the panel and both buttons are hidden.
        switch(showData.state)
        {
            case MonarchQueueState.Free:
                statePanel.gameObject.SetActive(!isMonarch);
                comfireBtn.gameObject.SetActive(isMonarch);
                cancleBtn.gameObject.SetActive(false);
                sociatyInfo.anchoredPosition3D = new Vector3(0f, -60f , 0f);
                break;
            case MonarchQueueState.Prepare:
                statePanel.gameObject.SetActive(true);
                comfireBtn.gameObject.SetActive(false);
                cancleBtn.gameObject.SetActive(isMonarch);
                if (isMonarch)
                {
                    sociatyInfo.anchoredPosition3D = new Vector3(-16f, -60f, 0f);
                }
                else
                {
                    sociatyInfo.anchoredPosition3D = new Vector3(0f, -60f, 0f);
                }
                break;
            case MonarchQueueState.Valid:
                statePanel.gameObject.SetActive(true);
                comfireBtn.gameObject.SetActive(false);
                cancleBtn.gameObject.SetActive(isMonarch);
                if (isMonarch)
                {
                    sociatyInfo.anchoredPosition3D = new Vector3(-16f, -60f, 0f);
                }
                else
                {
                    sociatyInfo.anchoredPosition3D = new Vector3(0f, -60f, 0f);
                }
                break;
            case MonarchQueueState.ColdDown:
                statePanel.gameObject.SetActive(false);
                comfireBtn.gameObject.SetActive(false);
                cancleBtn.gameObject.SetActive(false);
                sociatyInfo.anchoredPosition3D = new Vector3(0f, 60f, 0f);
                break;
        }
        // Runs once right away so the time text is correct before the first one-second tick.
        OnTimer();
    }

    private void SetPolice(string _sociatyUid)
    {
        GameNetBase.getNet<MonarchNet>().SetPolice(showData.sid, _sociatyUid ,new CallBack<ErlArray>((ErlArray arr) =>
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MonarchSelectSociatyView);
        }));
    }

    private void CanclePolice()
    {
        GameNetBase.getNet<MonarchNet>().CanclePolice(showData.sid, showData.sociatyUid, null);
    }

    private void OnTimer()
    {
        // A destroyed component compares equal to null in Unity, so a late tick returns without
        // rescheduling and the loop ends.
        if (this == null || gameObject == null)
        {
            return;
        }
        long timer = showData.GetStateEndTime();
        // An end time of 0 clears both texts and returns before rescheduling, which also ends the
        // loop.
        if(timer == 0)
        {
            timerTip.text = "";
            coldDownTip.text = "";
            return;
        }
        // Seconds left: an end of 1000 and a now of 940 give 60, which is formatted into the
        // Prepare or ColdDown text. In Valid, no text is written here.
        long tmp = timer - TimeKit.GetSecondTime();
        if (tmp > 0)
        {
            string leftTimeStr = GameUtils.GetTimeFormatForChinese(tmp, 3, 1);
            if (showData.state == MonarchQueueState.Prepare)
            {
                timerTip.text = Lang.get("Monarch_Time_4", leftTimeStr);
            }
            else if (showData.state == MonarchQueueState.ColdDown)
            {
                coldDownTip.text = Lang.get("Monarch_Time_3", leftTimeStr);
            }
        }
        else
        {
            // Once the time runs out, both texts are cleared, but the timer below still re-arms
            // every second.
            timerTip.text = "";
            coldDownTip.text = "";
        }
        // Removing before adding keeps a single registration, even when RefreshItem restarts the
        // loop while it is running.
        TimerManager.RemoveTimer(OnTimer);
        TimerManager.AddTimer(1, OnTimer);
    }
}
