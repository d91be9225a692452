using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using FrameWork;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.Resource;
using YoukiaUnity.App;
using YoukiaBridge;
using YoukiaUnity.GUI.AorUI.Core;
using System.Collections.Concurrent;

using YoukiaUnity.GUI.AorUI.layout;

class LimitTimeRecruitAwardCheckWindow : MonoSwitch
{
    AorWindowBase window;
    Text myOrderText;
    AorButton myOrderBtn;

    AorButton hehpBtn;
    MyScrollList scrollList;

    public override void OnAwake()
    {
        base.OnAwake();
        window = GetComponent<AorWindowBase>();
        Transform closeBtn = transform.Find("closeBtn");
        closeBtn.GetComponent<AorButton>().onClick.AddListener(CloseView);
        myOrderText = transform.Find("MyRankOrder").GetComponent<Text>();
        myOrderBtn = myOrderText.GetComponent<AorButton>();
        hehpBtn = transform.Find("HelpBtn").GetComponent<AorButton>();
        scrollList = transform.Find("ScrollList").GetComponent<MyScrollList>();
    }
    protected override void Initialization()
    {
        base.Initialization();
        object[] startArgy = window.StartArgs;

        ActivityDataLottery _activityData = startArgy[0] as ActivityDataLottery;

        List<ActivityRankData> _rankDatas = _activityData.rankAwards;

        string _myOrder = _activityData.NowOrder.ToString();
        // A rank of zero or less is shown as the localized no-rank text.
        if (_activityData.NowOrder <= 0)
        {
            _myOrder = Lang.get("LimitTimeRecruit_0");
        }
        myOrderText.text = Lang.get("LimitTimeRecruit_1") + ColorTools.HandlerTextAddColor(new Color32(127, 176, 94, 1), _myOrder);
        // Replacing the event drops any listener attached earlier, so a click runs only this
        // handler.
        myOrderBtn.onClick = new Button.ButtonClickedEvent();
        myOrderBtn.onClick.AddListener(() =>
        {
            int _targetIndex = _activityData.GetRankAwardIndexByOrder(_activityData.NowOrder);
            scrollList.ResetItemListShow(_targetIndex);
        });

        scrollList.StartUpdataDragInfo(_rankDatas.Count, (_trans, _index) =>
        {
            ActivityRankData _rankData = _activityData.rankAwards[_index];
            AorImage _indexIcon = _trans.Find("Index").GetComponent<AorImage>();
            Text _indexText = _indexIcon.transform.Find("Text").GetComponent<Text>();
            // Equal bounds mean a single rank; ranks 1 to 3 use the "RankOrder_" icon and hide the
            // text, e.g. rank 2 loads "RankOrder_2".
            if (_rankData.Num0 == _rankData.Num1)
            {
                if (_rankData.Num0 < 4)
                {
                    _indexIcon.enabled = true;
                    _indexIcon.LoadImage("Ui/TagIcon/TagIcon2_RGB","RankOrder_" + _rankData.Num0,null,"Ui/TagIcon/TagIcon4");
                    _indexText.text = "";
                }
                else
                {
                    _indexIcon.enabled = false;
                    _indexText.text = string.Format("{0}", _rankData.Num0);
                }
            }
            else
            {
                _indexIcon.enabled = false;
                // A band of ranks is written as a range, e.g. Num0 4 and Num1 10 shows "4-10".
                _indexText.text = string.Format("{0}-{1}", _rankData.Num0, _rankData.Num1);
            }

            var _awardDataList = _rankData.PreAwardDataList;
            Transform _grids = _trans.Find("Grid");
            // Item slots are fixed children of the Grid; slots beyond the award count are hidden,
            // and awards beyond the slot count are not shown.
            for (int i = 0; i < _grids.childCount; i++)
            {
                Transform _tempTrans = _grids.GetChild(i);
                _tempTrans.gameObject.SetActive(i < _awardDataList.Count);
                if (i < _awardDataList.Count)
                    _tempTrans.GetComponent<ItemPref>().SetData(_awardDataList[i]);
            }
        });
    }

    void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.LimitTimeRecruiteAwardCheckWindow);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
