/*
 * Shows every official rank as a paged scroll list. Each item lists the level, holder count and
 * feat requirements, three attribute rewards, salary items, and for higher ranks a button that
 * opens a first-promotion reward popup. Initialization copies the configs from OfficialModel,
 * finds the player's rank index, builds the list starting near it, wires the buttons, and
 * subscribes to two global events that OnDestroy unsubscribes. Each frame, OnUpdate copies the
 * shown index from the scroll list and updates the arrow buttons. Rank events recompute the
 * player's index and redraw the visible items through RefreshItem, the per-item callback
 * MyScrollList uses.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

internal class OfficialWindow : YoukiaUnity.GUI.GuiTreeController
{
    YoukiaUnity.GUI.AorUI.layout.AorWindowBase mAorWindowBase = null;

    AorButton mCloseBtn = null;

    MyScrollList mMyScrollList = null;
    AorScrollRect mAorScrollRect = null;
    AorButton mLeftBtn = null;
    AorButton mRightBtn = null;

    GameObject mUpAwardNode = null;
    Transform mUpAwardContentTrans = null;
    Transform mUpAwardContent = null;

    /// <summary>
    /// Positions in this list are the scroll list item indexes, in the order the dictionary yields
    /// its values.
    /// </summary>
    List<OfficialConfig> mAllOffical = null;
    /// <summary>
    /// Keeps its previous value, 0 at first, when no config id matches the player's OfficialLv.
    /// </summary>
    int mSelfOfficialIndex = 0;
    int mCurrentSelectedIndex = 0;

    protected override void Initialization()
    {
        base.Initialization();
        mAorWindowBase = transform.GetComponent<YoukiaUnity.GUI.AorUI.layout.AorWindowBase>();
        mCloseBtn = transform.Find("CloseBtn").GetComponent<AorButton>();
        mMyScrollList = transform.Find("ScrollView").GetComponent<MyScrollList>();
        mAorScrollRect = transform.Find("ScrollView").GetComponent<AorScrollRect>();
        // mLeftBtn is bound to the child named RightBtn and mRightBtn to LeftBtn; OnLeftBtn steps
        // the index forward and OnRightBtn steps it back.
        mLeftBtn = transform.Find("RightBtn").GetComponent<AorButton>();
        mRightBtn = transform.Find("LeftBtn").GetComponent<AorButton>();
        mUpAwardNode = transform.Find("UpAwardPanel").gameObject;
        mUpAwardContentTrans = mUpAwardNode.transform.Find("UpAwardContent").GetComponent<Transform>();
        mUpAwardContent = mUpAwardContentTrans.transform.Find("Content");

        mAllOffical = new List<OfficialConfig>(OfficialModel.Instance.BaseDataDic.Values);

        RefreshSelfOffcialIndex();

        InitView();

        mLeftBtn.onClick.AddListener(OnLeftBtn);
        mRightBtn.onClick.AddListener(OnRightBtn);

        mCloseBtn.onClick.AddListener(CloseView);

        // Tapping the popup panel hides it again.
        mUpAwardNode.GetComponent<AorButton>().onClick.AddListener(() =>
        {
            mUpAwardNode.SetActive(false);
        });

        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.AddEvent(eName.PlayerOfficial_Update, OnReceiveOfficalUpdate, false, false);
        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.AddEvent(eName.OfficialRank_Update, OnReceiveOfficialRankUpdate, false, false);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        // Follows manual dragging so the arrow buttons stay in step with what is shown.
        mCurrentSelectedIndex = mMyScrollList.NowShowIndex();
        RefreshBtnState();
    }

    void OnLeftBtn()
    {
        // Stops inertia first so the jump below is not overridden by leftover scrolling.
        mAorScrollRect.StopMovement();

        mCurrentSelectedIndex = mMyScrollList.NowIndex;
        ++mCurrentSelectedIndex;
        // Count - 2 is the highest index stepped to; with 10 configs the index stops at 8.
        if (mCurrentSelectedIndex >= mAllOffical.Count - 2)
        {
            mCurrentSelectedIndex = mAllOffical.Count - 2;
        }

        RefreshBtnState();

        mMyScrollList.ResetItemListShow(mCurrentSelectedIndex);
    }

    void OnRightBtn()
    {
        mAorScrollRect.StopMovement();

        mCurrentSelectedIndex = mMyScrollList.NowIndex;
        --mCurrentSelectedIndex;
        if (mCurrentSelectedIndex <= 0)
        {
            mCurrentSelectedIndex = 0;
        }

        RefreshBtnState();

        mMyScrollList.ResetItemListShow(mCurrentSelectedIndex);
    }

    void RefreshBtnState()
    {
        mLeftBtn.gameObject.SetActive(mCurrentSelectedIndex < mAllOffical.Count - 2);
        // The back arrow also shows at index 0 once at least 15% of the first item is showing.
        mRightBtn.gameObject.SetActive(mCurrentSelectedIndex > 0 || (mCurrentSelectedIndex == 0 && mMyScrollList.FirstItemShowRatio >= 0.15f));
    }

    void OnReceiveOfficalUpdate(params object[] obj)
    {
        RefreshSelfOffcialIndex();
        RefreshView();
    }

    void OnReceiveOfficialRankUpdate(params object[] args)
    {
        RefreshSelfOffcialIndex();
        // Redraws in the callback passed to SendGetOfficialInfo rather than right away, unlike the
        // PlayerOfficial_Update handler.
        OfficialModel.Instance.SendGetOfficialInfo(
            RefreshView
            );
    }

    void InitView()
    {
        // A player on the last rank starts at Count - 2, matching the forward cap; with 10
        // configs, index 9 becomes 8.
        mCurrentSelectedIndex = mSelfOfficialIndex == mAllOffical.Count - 1 ? mAllOffical.Count - 2 : mSelfOfficialIndex;
        RefreshBtnState();
        mMyScrollList.StartUpdataDragInfo(mAllOffical.Count, RefreshItem, "TSUprefabs/subs/2rdOfficialWindow_ItemPref", mCurrentSelectedIndex, null);
    }

    void RefreshView()
    {
        this.mMyScrollList.RefreshAllShowItem();
    }

    void RefreshItem(Transform _ThisTrans, int _index)
    {
        OfficialConfig curConfig = this.mAllOffical[_index];

        {
            // The player's own rank title keeps its default color; every other title is white.
            _ThisTrans.Find("Title/Writing").GetComponent<Text>().text = (_index == this.mSelfOfficialIndex) ? curConfig.name : ColorTools.HandlerTextAddColor(Def.WhiteColor, curConfig.name);
        }

        string displayStr = "";
        {
            Text conditionLvText = _ThisTrans.Find("Top/Condition1/Value").GetComponent<Text>();
            // Shown as "current/needed", with the current level in red when too low; Lv 30 needing
            // 40 shows a red 30 over 40.
            displayStr = PlayerModel.Inst.Lv >= curConfig.needLv ? PlayerModel.Inst.Lv + "/" + curConfig.needLv : ColorTools.HandlerTextAddColor(Def.RedColor, PlayerModel.Inst.Lv.ToString()) + "/" + curConfig.needLv;
            conditionLvText.text = displayStr;
        }

        {
            Text conditionNum = _ThisTrans.Find("Top/Condition2/Value").GetComponent<Text>();
            // A maxNum of 0 shows the Common_Null text instead of a holder count.
            displayStr = (curConfig.maxNum == 0) ? Lang.get("Common_Null") : OfficialModel.Instance.GetOfficialNumByOffice(PlayerModel.Inst.Country, curConfig.id) + "/" + curConfig.maxNum;
            conditionNum.text = displayStr;
        }

        {
            Text conditionFeat = _ThisTrans.Find("Top/Condition3/Value").GetComponent<Text>();
            displayStr = PlayerModel.Inst.GetCoinCount(ResType.Res_Feats) >= curConfig.needFeat ? PlayerModel.Inst.GetCoinCount(ResType.Res_Feats) + "/" + curConfig.needFeat : ColorTools.HandlerTextAddColor(Def.RedColor, PlayerModel.Inst.GetCoinCount(ResType.Res_Feats).ToString()) + "/" + curConfig.needFeat;
            conditionFeat.text = displayStr;
        }
        {
            Text subFeat = _ThisTrans.Find("Top/Benefit").GetComponent<Text>();
            // subFeat is in hundredths of a percent, so 250 displays as 2.5%; 0 leaves the label
            // empty.
            displayStr = curConfig.subFeat == 0 ? "" : Lang.get("playerInfo_FeatSub_2", curConfig.subFeat / 100f + "%");
            subFeat.text = displayStr;
        }

        // Only the current rank (normal color) and the next rank (grayed) show the hint badge.
        if (_index == this.mSelfOfficialIndex || _index == this.mSelfOfficialIndex + 1)
        {
            _ThisTrans.Find("Top/Hint").gameObject.SetActive(true);
            if (_index == this.mSelfOfficialIndex)
            {
                _ThisTrans.Find("Top/Hint/Writing").GetComponent<Text>().text = Lang.get("Common_Current");
                _ThisTrans.Find("Top/Hint").GetComponent<AorImage>().SetGray(false);
            }
            else
            {
                _ThisTrans.Find("Top/Hint/Writing").GetComponent<Text>().text = Lang.get("Common_NextLV");
                _ThisTrans.Find("Top/Hint").GetComponent<AorImage>().SetGray(true);
            }
        }
        else
        {
            _ThisTrans.Find("Top/Hint").gameObject.SetActive(false);
        }

        var allEffectList = AddAttrModel.Instance.GetOfficeDesc(curConfig.attr, true, true);
        // Expects at least three entries from GetOfficeDesc, filling Reward1 to Reward3.
        for (int i = 0; i < 3; ++i)
        {
            _ThisTrans.Find("Down/Reward" + (i + 1)).GetComponent<Text>().text = allEffectList[i].Key;
            _ThisTrans.Find("Down/Reward" + (i + 1) + "/Value").GetComponent<Text>().text = allEffectList[i].Value;
        }

        Transform awardContent = _ThisTrans.Find("Down/Salary/Content");
        // Items are recycled by the scroll list, so the old salary icons are removed before new
        // ones load.
        GameUtils.ClearChildren(awardContent);
        List<ItemData> resultItemDataS = BagManager.Inst.GetItemListForConfig(curConfig.award, 1);
        for (int i = 0; i < resultItemDataS.Count; ++i)
        {
            // Copies the loop variable because a C# for-loop variable is shared by every closure
            // created in the loop.
            int tempIndex = i;
            ItemPref.LoadPref((go) =>
            {
                // Unity's overloaded null check catches a window destroyed before the load
                // callback runs.
                if (this == null)
                    return;
                ItemPref itemPrefScript = go.GetComponent<ItemPref>();
                go.transform.localScale = Vector3.one * 0.9f;
                itemPrefScript.SetData(resultItemDataS[tempIndex], true, false);
                itemPrefScript.ShowName(false, false, null);
            }, awardContent, ItemPref.ItemPrefType.prop);
        }

        _ThisTrans.Find("Down/HasGet").gameObject.SetActive(false);
        // Ranks above the player's own get the first-reward button; old listeners are cleared
        // first because recycled items keep them.
        if (_index > this.mSelfOfficialIndex)
        {
            _ThisTrans.Find("Down/UpAwardBtn").gameObject.SetActive(true);
            _ThisTrans.Find("Down/UpAwardBtn").GetComponent<AorButton>().onClick.RemoveAllListeners();
            _ThisTrans.Find("Down/UpAwardBtn").GetComponent<AorButton>().onClick.AddListener(() =>
            {
                GameUtils.ClearChildren(mUpAwardContent);
                List<ItemData> firstAwards = BagManager.Inst.GetItemListForConfig(curConfig.firstAward, 1);
                for (int i = 0; i < firstAwards.Count; ++i)
                {
                    int tempIndex = i;
                    ItemPref.LoadPref((go) =>
                    {
                        if (this == null)
                            return;
                        ItemPref itemPrefScript = go.GetComponent<ItemPref>();
                        go.transform.localScale = Vector3.one * 0.9f;
                        itemPrefScript.SetData(firstAwards[tempIndex], true, false);
                        itemPrefScript.ShowName(false, false, null);
                    }, mUpAwardContent, ItemPref.ItemPrefType.prop);
                }

                // Moves the popup content to the button's world position before showing it.
                mUpAwardContentTrans.position = _ThisTrans.Find("Down/UpAwardBtn").position;
                mUpAwardNode.SetActive(true);

            }
            );
        }
        else
        {
            _ThisTrans.Find("Down/UpAwardBtn").gameObject.SetActive(false);
        }
    }

    void RefreshSelfOffcialIndex()
    {
        // The first config whose id matches the player's OfficialLv wins.
        for (int i = 0; i < mAllOffical.Count; ++i)
        {
            if (mAllOffical[i].id == PlayerModel.Inst.OfficialLv)
            {
                mSelfOfficialIndex = i;
                return;
            }
        }
    }

    void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.Official2rdWindow);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.RemoveEvent(eName.PlayerOfficial_Update, OnReceiveOfficalUpdate);
        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OfficialRank_Update, OnReceiveOfficialRankUpdate);
    }
}
