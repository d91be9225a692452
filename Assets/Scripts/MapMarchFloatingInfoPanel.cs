/*
 * Floating info panel for a marching army on the map. SetPanel hides the panel for three
 * non-player army types. Otherwise it asks CommonModel for the owner's user data and fills name,
 * union, flag and power in the reply callback. The start and target coordinate buttons are set at
 * once. It then starts OnTimerForArmyLine, which refreshes the remaining march time every second
 * from the army's message queue using the stored _armyData.
 */
using UnityEngine;
using YoukiaUnity.App;
using YoukiaCore;
using UnityEngine.UI;
using YoukiaGame.Def;
using YoukiaGame.Interface;

public class MapMarchFloatingInfoPanel : MonoSwitch
{
    AorButton _btnLook;
    AorImage _countryIcon;
    Text _nameSelf;
    Text _nameOther;
    AorText _power;
    AorText _groupName;
    AorText _noGroupText;
    Text _remainMarchTime;
    Slider _marchTimeSlider;
    AorButton _btnStartPos;
    AorButton _btnTargetPos;
    AorText _startPos;
    AorText _targetPos;
    MapArmyData _armyData;

    public override void OnAwake()
    {
        base.OnAwake();
        _btnLook = transform.Find("BtnLook").GetComponent<AorButton>();
        _countryIcon = transform.Find("Country").GetComponent<AorImage>();
        _nameSelf = transform.Find("Txt_name_self").GetComponent<Text>();
        _nameOther = transform.Find("Txt_name_other").GetComponent<Text>();
        _power = transform.Find("Txt_power").GetComponent<AorText>();
        _groupName = transform.Find("Txt_groupName").GetComponent<AorText>();
        _noGroupText = transform.Find("Txt_NotUnion").GetComponent<AorText>();

        _marchTimeSlider = transform.Find("TimeProgress").GetComponent<Slider>();
        _remainMarchTime = _marchTimeSlider.transform.Find("Txt_time").GetComponent<Text>();

        _btnStartPos = transform.Find("StartPosBtn").GetComponent<AorButton>();
        _btnTargetPos = transform.Find("TargetPosBtn").GetComponent<AorButton>();
        _startPos = _btnStartPos.transform.Find("Text").GetComponent<AorText>();
        _targetPos = _btnTargetPos.transform.Find("Text").GetComponent<AorText>();



    }

    public void SetPanel(MapArmyData data)
    {
        _armyData = data;
        // YS_Army, Town_Patrol and Sociaty_ChongChe armies get no panel; the method returns before
        // any field is set.
        if (data.armyType == MapArmyData.ArmyType.YS_Army
            || data.armyType == MapArmyData.ArmyType.Town_Patrol
            || data.armyType == MapArmyData.ArmyType.Sociaty_ChongChe)
        {
            gameObject.SetActive(false);
            return;
        }
        // The uid string is turned into a long for the lookup. Everything inside this callback
        // fills in when the user data arrives, so coordinates and timer may show before name and
        // power.
        CommonModel.Inst.SendFindUserData(GameUtils.Str2Long(data.userUid), (UserData userData) =>
        {
            // Exactly one of the two name labels is visible: the self label for the local player's
            // army, the other label for anyone else.
            if (userData.Uid == PlayerModel.Inst.Uid)
            {
                _nameOther.gameObject.SetActive(false);
                _nameSelf.gameObject.SetActive(true);
                _nameSelf.text = userData.Name;
            }
            else
            {
                _nameSelf.gameObject.SetActive(false);
                _nameOther.gameObject.SetActive(true);
                _nameOther.text = userData.Name;
            }
            // The look button opens that user's detail view with the data already fetched.
            _btnLook.onClick.AddListener(() =>
           {
               CommonModel.Inst.SendFindUserDataAndShowView(userData, false, true);
           });
            // The "no union" label shows only when UnionName is empty. The group text below is
            // still written in that case.
            if (!string.IsNullOrEmpty(userData.UnionName))
            {
                _noGroupText.gameObject.SetActive(false);
            }
            else
            {
                _noGroupText.gameObject.SetActive(true);
            }
            _groupName.text = Lang.get("MarchInfoPanel_2", ColorTools.HandlerTextAddColor(Def.WeiHintColor, userData.UnionName));
            _countryIcon.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetCountryFlagSpriteName(userData.Country));
            _power.text = Lang.get("MarchInfoPanel_1", userData.FightValue);
        });
        _startPos.text = string.Format("{0},{1}", data.startPos.x, data.startPos.y);
        _targetPos.text = string.Format("{0},{1}", data.endPos.x, data.endPos.y);
        _btnStartPos.onClick.AddListener(() =>
        {
            // Stored positions are floats and are truncated to int tile coordinates. The map jump
            // only shows the selection there.
            FunctionGuide.Instance.GuideMapView_Pos((int)data.startPos.x, (int)data.startPos.y, null, MapJumpType.JustShowSelect);
        });
        _btnTargetPos.onClick.AddListener(() =>
        {
            FunctionGuide.Instance.GuideMapView_Pos((int)data.endPos.x, (int)data.endPos.y, null, MapJumpType.JustShowSelect);
        });
        OnTimerForArmyLine();
    }

    void OnTimerForArmyLine()
    {
        // Stops silently once there is no army or the component has been destroyed.
        if (_armyData == null || this == null)
        {
            return;
        }
        // An inactive panel drops its timer and ends the loop, so a hidden panel stops polling.
        if (!gameObject.activeInHierarchy)
        {
            TimerManager.RemoveTimer(OnTimerForArmyLine);
            return;
        }
        // The next tick is scheduled before the queue lookup, so the loop survives ticks where the
        // queue is not found yet.
        TimerManager.AddTimer(1f, OnTimerForArmyLine, true);

        var queue = MSGQuequeManager.Inst.GetMSGQueue(_armyData.armySid, _armyData.QueueType);
        if (queue == null)
        {
            return;
        }
        _remainMarchTime.text = GameUtils.ConvertSecondSTo_h_m_s(queue.LeftTime);
        // The slider runs from full down to empty as LeftTime drops. For example, NeedTime 120
        // with LeftTime 30 leaves the bar at a quarter.
        _marchTimeSlider.maxValue = queue.NeedTime;
        _marchTimeSlider.value = queue.LeftTime;
    }

}
