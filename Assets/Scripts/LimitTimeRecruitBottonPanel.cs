/*
 * Draws a score-milestone strip for a lottery activity: a slider tracks the player's score between
 * thresholds, with one box per threshold that can be claimed or previewed. Refresh walks the
 * activity's scoreAwards, reusing or creating GiftItem wrappers. It works out slider progress and
 * which box is highlighted. It also spaces the grid so the boxes line up with slider steps. A
 * claimable box requests its award over the network; any other box runs a callback from Refresh,
 * which moves the shared reward preview panel under it and closes it through the mask window.
 */
using UnityEngine;
using YoukiaUnity.App;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using YoukiaUnity.DataModule;
using YoukiaCore;

public class LimitTimeRecruitBottonPanel : MonoSwitch
{
    
    private Slider progress;
    private GameObject giftPref;
    private GridLayoutGroup grid;
    /// <summary>
    /// Wrappers kept across Refresh calls; index i matches the i-th scoreAwards entry.
    /// </summary>
    private List<GiftItem> giftItems;

    /// <summary>
    /// One preview panel shared by all boxes, reparented under whichever box was clicked.
    /// </summary>
    private Transform checkAwardPanel;
    private Transform checkAwardGrid;
    public override void OnAwake()
    {
        base.OnAwake();
        progress = transform.Find("Slider").GetComponent<Slider>();
        giftPref = transform.Find("Item").gameObject;
        grid = transform.Find("Grid").GetComponent<GridLayoutGroup>();
        checkAwardPanel = transform.Find("rewardRoot");
        checkAwardGrid = checkAwardPanel.Find("grid");
        giftItems = new List<GiftItem>();
    }
    public void Refresh(ActivityDataLottery _activityData)
    {
        // A dictionary's Keys and Values enumerate in the same order, so index i pairs an award id
        // with its (score threshold, award list) value.
        List<long> tempKeyList = new List<long>(_activityData.scoreAwards.Keys);
        List<KeyValuePair<int, List<AwardData>>> tempValueList = new List<KeyValuePair<int, List<AwardData>>>(_activityData.scoreAwards.Values);
        float curProgress = 0;

        int lastGiftValue = 0;
        for (int i = 0; i < tempKeyList.Count; i++)
        {
            GiftItem gitItem = null;
            // Wrappers are created only when the list is shorter than the entry count; existing
            // ones are rebound below.
            if (i + 1 > giftItems.Count)
            {
                GameObject itemGo = GameUtils.addChild(this.giftPref, grid.transform, true);
                gitItem = new GiftItem(itemGo);
                this.giftItems.Add(gitItem);
            }
            else
            {
                gitItem = giftItems[i];
            }
            

            // Cleared first because the next iteration may highlight this box as the previous one.
            gitItem.SetSelect(false);
            // Progress is counted in boxes: segment i fills as the score moves from threshold i-1
            // (0 for the first) to threshold i. With thresholds 100, 200, 300 and score 150, i=1
            // gives 1 + 50/100 = 1.5 and box 0 is highlighted; i=2 is skipped because 150 < 200.
            if (_activityData.NowMySocre >= lastGiftValue)
            {
                curProgress = i;
                int curGiftValue = tempValueList[i].Key;
                if (_activityData.NowMySocre <= curGiftValue)
                {
                    curProgress += (_activityData.NowMySocre - lastGiftValue) / (float)(curGiftValue - lastGiftValue);
                    if (_activityData.NowMySocre ==curGiftValue)
                    {
                        gitItem.SetSelect(true);
                    }
                    else if (i > 0)
                    {
                        giftItems[i-1].SetSelect(true);
                    }
                }
                else if (i + 1 == tempKeyList.Count && _activityData.NowMySocre > curGiftValue)
                {
                    // Past the last threshold the bar is full, at a value equal to the entry
                    // count, and the last box is highlighted; score 350 with the thresholds above
                    // gives 3.
                    curProgress++;
                    gitItem.SetSelect(true);
                }
            }
            lastGiftValue = tempValueList[i].Key;

            gitItem.showItem(_activityData, tempKeyList[i]);
            // Copy of i for the closure, since a lambda capturing the for variable sees its final
            // value.
            int _tempI = i;
            gitItem.SetClick(()=> {
                checkAwardPanel.gameObject.SetActive(true);
                GrayManager.SetGaryWithAllChildren(checkAwardPanel, false);
                List<AwardData> _dataList = tempValueList[_tempI].Value;
                for (int chileI = 0; chileI < checkAwardGrid.childCount; chileI++)
                {
                    Transform child = checkAwardGrid.GetChild(chileI);
                    // Awards beyond the grid's existing child count are not shown, and unused
                    // children are hidden.
                    child.gameObject.SetActive(chileI < _dataList.Count);
                    if (chileI < _dataList.Count)
                    {
                        child.GetComponent<ItemPref>().SetData(_dataList[chileI],true);
                    }
                }
                // With worldPositionStays false and a zero anchored position, the panel sits at
                // its anchor inside the clicked box.
                checkAwardPanel.SetParent(gitItem.transform, false);
                checkAwardPanel.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                NowChekBoxIndex = _tempI;
                // The mask's close callback clears the open index and hides the panel again.
                MaskWindowModel.Inst.OpenPanel(delegate 
                {
                    NowChekBoxIndex = -1;
                    checkAwardPanel.gameObject.SetActive(false);
                }, true);
            });
        }
        
        // One slider unit per box, matching the box-based curProgress.
        progress.maxValue = tempKeyList.Count;
        progress.value = curProgress;

        RectTransform gridRect = grid.GetComponent<RectTransform>();
        Vector2 lengRect = gridRect.sizeDelta;
        // Spreads the leftover width over n gaps; with right alignment box k ends at (k+1)/n of
        // the grid width. Width 800, cell 100 and 4 boxes give spacing 100, so box 0 spans 100 to
        // 200, a quarter of the width, like slider value 1 of 4.
        float ret = (lengRect.x - grid.cellSize.x * tempKeyList.Count) / tempKeyList.Count;
        grid.spacing = new Vector2(ret, 0);

        grid.childAlignment = TextAnchor.UpperRight;
        
    }
    private int NowChekBoxIndex = -1;

    public class GiftItem
    {
        private AorButton btn;
        private Transform selectBG;
        private AorRawImage boxIcon;
        private Text valueText;

        private ActivityDataLottery activityData;
        public Transform transform;
        private long id;
        public GiftItem(GameObject _item)
        {
            this.transform = _item.transform;
            this.btn = this.transform.GetComponent<AorButton>();
            this.selectBG = this.transform.Find("Select");
            this.boxIcon = this.transform.Find("Icon").GetComponent<AorRawImage>();
            this.valueText = this.transform.Find("ValueBG/Text").GetComponent<Text>();
        }

        public void showItem(ActivityDataLottery _activityDataint, long _id)
        {
            this.activityData = _activityDataint;
            this.id = _id;
            // State is read from the activity, so calling showItem again after a claim redraws the
            // box; claimed boxes load the _open texture.
            TaskAwardBoxState state = activityData.GetScoreArardBoxState(id);
            this.btn.SetGray(state == TaskAwardBoxState.CanTGetAward);
            string path = "Textures/Common/box_level2";
            if (state == TaskAwardBoxState.HasGetAward)
            {
                path += "_open";
            }
            this.boxIcon.LoadImage(path);
            // Shows the score threshold stored with this id.
            this.valueText.text = activityData.scoreAwards[id].Key.ToString();
        }

        public void SetClick(CallBack _callback)
        {
            // A fresh event drops earlier listeners so repeated Refresh calls do not stack
            // handlers.
            this.btn.onClick = new Button.ButtonClickedEvent();
            this.btn.onClick.AddListener(() => 
            {
                // State is read again at click time rather than taken from when the box was drawn.
                TaskAwardBoxState state = activityData.GetScoreArardBoxState(id);
                if (state == TaskAwardBoxState.CanGetAward)
                {
                    
                    // Ids already recorded as claimed are ignored.
                    if (activityData.GotScoreList.IndexOf(id) >= 0)
                    {
                        return;
                    }
                    // On reply the awards are shown, the id is added to GotScoreList and the box
                    // is redrawn.
                    GameNetBase.getNet<ActivityNet>().Get(activityData.sid,(int)id,0,delegate(ErlArray erlArray)
                    {
                        var _list = PlayerModel.Inst.ParseAward(erlArray);
                        GetAwardManager.Instance.ShowGetAwardWindow(_list);
                        activityData.GotScoreList.Add(id);
                        showItem(activityData, id);
                    });
                }
                else
                {
                    // Any state other than claimable opens the preview through the callback from
                    // Refresh.
                    if (_callback != null)
                    {
                        _callback();
                    }
                }
            });
        }

        public void SetSelect(bool _isSelect)
        {
            this.selectBG.gameObject.SetActive(_isSelect);
        }
    }
}
