/*
 * Draws one row of the cross-server spy queue list. The window calls one of three refresh methods
 * for each row: the int-key overload for a stationed spy, the army overload for a spy march, or
 * RefreshDefaultData for an idle slot. Both data overloads look up a message-queue entry, keep it
 * in msgQueData and fall back to the idle layout when there is none. SerTimeSlider reads
 * msgQueData to draw progress and reschedules itself every second through TimerManager. It stops
 * once msgQueData is null or the component has been destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaCore;

public class MapCrossServerSpyItem : MonoSwitch
{
    private AorImage indexIcon;
    private AorImage stateIcon;
    private Text nameText;
    private Text infoText1;
    private Text infoText2;
    private AorButton posBtn;
    private Text posTitleText;
    private Text posText;
    private Slider timeSlider;
    private Text timeText;
    private AorButton gotoBtn;

    /// <summary>
    /// Queue entry currently shown in this row, shared between the refresh methods and the
    /// SerTimeSlider timer loop; null when the row is idle.
    /// </summary>
    private MSGQueueItemData msgQueData;

    public override void OnAwake()
    {
        base.OnAwake();

        Transform trans = this.transform;
        indexIcon = trans.Find("Icon").GetComponent<AorImage>();
        stateIcon = trans.Find("State").GetComponent<AorImage>();
        nameText = trans.Find("Name").GetComponent<Text>();
        infoText1 = trans.Find("Desc1").GetComponent<Text>();
        infoText2 = trans.Find("Desc2").GetComponent<Text>();
        posBtn = trans.Find("Pos").GetComponent<AorButton>();
        posTitleText = posBtn.GetComponent<Text>();
        posText = posBtn.transform.Find("Text").GetComponent<Text>();
        timeSlider = trans.Find("Progress").GetComponent<Slider>();
        timeText = timeSlider.transform.Find("NeedTime").GetComponent<Text>();

        gotoBtn = trans.Find("GotoBtn").GetComponent<AorButton>();
    }

    //开始侦查
    public void RefreshData(MapArmyData _armyData, int _index)
    {
        // Looked up by the army's sid in the spy queue; the target position below comes from the
        // entry's Arg, while the state icon uses the army passed in.
        msgQueData = MSGQuequeManager.Inst.GetMSGQueue(_armyData.armySid, MSGQueueType.MapSpyQueue);
        if (msgQueData != null)
        {
            MapArmyData _armydata = msgQueData.Arg as MapArmyData;
            SetNameTitle(_index);
            infoText1.text = Lang.get("SpyWindow_Tip_3", MapCrossServerSpyModel.SpyOnceCost);
            posTitleText.text = Lang.get("Map_Army_Taget");
            infoText2.text = "";

            // The icon name uses a 1-based number, so index 0 loads "Formation1".
            indexIcon.LoadImage("Ui/TagIcon/TagIcon2_RGB", "Formation" + (_index + 1));
            stateIcon.LoadImage("Ui/FormationAtlas/FormationAtlas_RGB", GameUtils.GetFormationStateIcon(_armyData.State));

            SerTimeSlider();

            // The casts truncate the end-position coordinates toward zero before they are shown
            // and used for the jump.
            posText.text = Lang.get("Common_PositionShow", (int)_armydata.endPos.x, (int)_armydata.endPos.y);
            // Replacing the click event instead of only adding a listener means a row refreshed
            // again keeps just the handler for its current data.
            posBtn.onClick = new Button.ButtonClickedEvent();
            posBtn.gameObject.SetActive(true);
            posBtn.onClick.AddListener(() =>
            {
                MapViewController.JumpMapPoint((int)_armydata.endPos.x, (int)_armydata.endPos.y, MapJumpType.OpenMenu);
            });

            gotoBtn.onClick = new Button.ButtonClickedEvent();
            gotoBtn.gameObject.SetActive(true);
            gotoBtn.onClick.AddListener(() =>
            {
                _armydata.UseArmyFunction(PlayerMapFunc.DingWeiQianWang);
            });
        }
        else
        {
            RefreshDefaultData(_index);
        }
    }

    //开始侦查
    public void RefreshData(int key, int _index)
    {
        // Here the key is a packed map position; MapUtils.IntToUV turns it back into the x and y
        // used for the label and both jumps.
        msgQueData = MSGQuequeManager.Inst.GetMSGQueue(key, MSGQueueType.MapSpyStationQueue);
        if (msgQueData != null)
        {
            SetNameTitle(_index);
            infoText1.text = Lang.get("SpyWindow_Tip_3", MapCrossServerSpyModel.SpyOnceCost);
            infoText2.text = "";
            posTitleText.text = Lang.get("Common_Position");

            indexIcon.LoadImage("Ui/TagIcon/TagIcon2_RGB", "Formation" + (_index + 1));
            stateIcon.LoadImage("Ui/FormationAtlas/FormationAtlas_RGB", "zhenchazhong");

            SerTimeSlider();

            posBtn.onClick = new Button.ButtonClickedEvent();
            posBtn.gameObject.SetActive(true);

            Vector2 pos = MapUtils.IntToUV(key);
            posText.text = Lang.get("Common_PositionShow", (int)pos.x, (int)pos.y);

            posBtn.onClick.AddListener(() =>
            {
                MapViewController.JumpMapPoint((int)pos.x, (int)pos.y, MapJumpType.OpenMenu);
            });

            gotoBtn.onClick = new Button.ButtonClickedEvent();
            gotoBtn.gameObject.SetActive(true);
            // For a station, the go-to button and the position button jump to the same map point.
            gotoBtn.onClick.AddListener(() =>
            {
                MapViewController.JumpMapPoint((int)pos.x, (int)pos.y, MapJumpType.OpenMenu);
            });
        }
        else
        {
            RefreshDefaultData(_index);
        }
    }

    /// <summary>
    /// Idle slot: shows the total spy count, hides both buttons, and lets SerTimeSlider hide the
    /// progress bar when msgQueData is null.
    /// </summary>
    public void RefreshDefaultData(int _index)
    {
        SetNameTitle(_index);
        infoText1.text = Lang.get("SpyWindow_Tip_7", MapCrossServerSpyModel.Inst.TotalSpyNum);
        infoText2.text = Lang.get("SpyWindow_Tip_8");
        posBtn.gameObject.SetActive(true);

        indexIcon.LoadImage("Ui/TagIcon/TagIcon2_RGB", "Formation" + (_index + 1));
        stateIcon.LoadImage("Ui/FormationAtlas/FormationAtlas_RGB", "daimingzhong2");

        SerTimeSlider();

        posBtn.gameObject.SetActive(false);
        gotoBtn.gameObject.SetActive(false);
    }

    public void SetNameTitle(int index)
    {
        // The row title uses a 1-based number, so index 2 shows as slot 3.
        nameText.text = Lang.get("SpyWindow_Tip_2", index + 1);
    }

    public void SerTimeSlider()
    {
        // Unity's overloaded `==` makes a destroyed component compare equal to null, so a pending
        // timer callback ends here instead of touching destroyed UI.
        if (this == null)
        {
            return;
        }

        timeSlider.gameObject.SetActive(msgQueData != null);
        if (msgQueData == null)
        {
            return;
        }

        // The slider runs from 0 to NeedTime and is filled to SpendTime; for example, NeedTime 60
        // and SpendTime 15 shows it a quarter full, next to LeftTime formatted as h:m:s.
        timeSlider.maxValue = msgQueData.NeedTime;
        timeSlider.value = msgQueData.SpendTime;
        timeText.text = GameUtils.ConvertSecondSTo_h_m_s(msgQueData.LeftTime);

        // Schedules the next call one second later, forming a once-per-second loop that ends only
        // through the two early returns above.
        TimerManager.AddTimer(1f, SerTimeSlider);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
