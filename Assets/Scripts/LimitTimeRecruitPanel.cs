/*
 * Fills a scroll list with at most three rank rows for the lottery activity. The rows come either
 * from the activity's configured rank-award brackets or from live ranking entries. Each row gets a
 * new LimitTimeRecruitItem whose Refresh overload matches the source: a bracket shows a rank range
 * and its first award, and a ranking entry shows a name and score. Clicking a row opens the award
 * or ranking window for the activity.
 */
using UnityEngine;
using YoukiaUnity.App;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using YoukiaUnity.DataModule;

public class LimitTimeRecruitPanel : MonoSwitch
{
    private MyScrollList scrollList;

    public override void OnAwake()
    {
        base.OnAwake();
        scrollList = transform.Find("ScrollList").GetComponent<MyScrollList>();
    }
    //服务器配表
    public void RefreshListView(ActivityDataLottery _activityData)
    {
        List<ActivityRankData> _rankAwardData = _activityData.rankAwards;
        // Mathf.Min caps the rows at three and keeps the count within shorter lists; the callback
        // receives each row's transform and index.
        scrollList.StartUpdataDragInfo(Mathf.Min(_rankAwardData.Count, 3), (_item, _index) =>
        {
            ActivityRankData rankData = _rankAwardData[_index];
            // A new wrapper is built on each row fill and looks up its children again.
            LimitTimeRecruitItem pi = new LimitTimeRecruitItem(_item);
            pi.Refresh(new int[] { rankData.Num0, rankData.Num1 }, rankData.PreAwardDataList, _activityData);
        });
    }
    public void RefreshRecruit1Info()
    {
        
    }

   //排行表
    public void RefreshListView(ActivityDataLottery _activityData,List<RankData> _rankData)
    {
        scrollList.StartUpdataDragInfo(Mathf.Min(_rankData.Count, 3), (_item, _index) =>
        {
           
            LimitTimeRecruitItem pi = new LimitTimeRecruitItem(_item);
            pi.Refresh(_rankData,_index, _activityData);
        });
    }
    public void RefreshRecruit2Info()
    {

    }

    class LimitTimeRecruitItem
    {
        private Transform transform;
        private AorButton btn;
        private AorImage indexIcon;
        private Text indexText;

        private ItemPref propItem;
        private Text info1;
        private Text info2;

        public LimitTimeRecruitItem(Transform _item)
        {
            this.transform = _item;
            this.btn = this.transform.GetComponent<AorButton>();
            this.indexIcon = this.transform.Find("Index").GetComponent<AorImage>();
            this.indexText = indexIcon.transform.Find("Text").GetComponent<Text>();

            this.propItem = GameUtils.GetChild<ItemPref>(this.transform, "BagItem");
            this.info1 = GameUtils.GetChild<Text>(this.transform, "Info1");
            this.info2 = GameUtils.GetChild<Text>(this.transform, "Info2");
        }

        public void Refresh(int[] _key, List<AwardData> _value, ActivityDataLottery _activityData)
        {
            // A single rank (one value or equal bounds) below 4 gets a medal sprite, so {2,2}
            // loads RankOrder_2, while {4,10} or {1,3} shows the text 4-10 or 1-3.
            if ((_key.Length == 1 || _key[0] == _key[1]) && _key[0] < 4)
            {
                this.indexIcon.enabled = true;
                indexIcon.LoadImage("Ui/TagIcon/TagIcon2_RGB", "RankOrder_" + _key[0], null, "Ui/TagIcon/TagIcon4");
                this.indexText.text = "";
            }
            else
            {
                this.indexIcon.enabled = false;
                indexText.text = string.Format("{0}-{1}", _key[0], _key[1]);
            }


            // Only the first award is shown, so the award list must not be empty.
            this.propItem.SetData(_value[0]);
            this.info1.text = string.Format("x{0}", _value[0].num);

            // Replacing the event drops listeners left from earlier fills of this row.
            this.btn.onClick = new Button.ButtonClickedEvent();
            this.btn.onClick.AddListener(() =>
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.LimitTimeRecruiteAwardCheckWindow, _activityData);
            });
        }

        public void Refresh(List<RankData> _list, int _index, ActivityDataLottery _activityData)
        {
            // Entries are expected to be LimitTimeRecruitRankData; the view removes the player's
            // own entry before passing the list in.
            LimitTimeRecruitRankData data = _list[_index] as LimitTimeRecruitRankData;

            // Orders below 4 get a medal sprite; others show the number as text.
            if (data.Order < 4)
            {
                this.indexIcon.enabled = true;
                this.indexIcon.LoadImage("Ui/TagIcon/TagIcon2_RGB", "RankOrder_" + data.Order,null, "Ui/TagIcon/TagIcon4");
                this.indexText.text = "";
            }
            else
            {
                this.indexIcon.enabled = false;
                this.indexText.text = data.Order.ToString();
            }
            this.info1.text = data.name;
            this.info2.text = Lang.get("LimitTimeRecruit_3", data.num);
            this.btn.onClick = new Button.ButtonClickedEvent();
            this.btn.onClick.AddListener(() =>
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.LimitTimeRecruiteRankWindow, _activityData);
            });
        }
    }
}
