/*
 * Shows the current season's schedule as two scrolling lists: one tag per round ("ground") and,
 * for the selected ground, its teams with their sociaty and server names. OnAwake caches the child
 * widgets. Initialization marks the window as seen, wires the buttons and requests season info for
 * the current ground. When that reply arrives, CurSeasonData's values are copied into mShowInfo
 * and both lists are drawn. Clicking a tag requests data for that ground and redraws both lists.
 * Ground orders are 1-based, while mCurSelectGroundIndex is the 0-based index into mShowInfo.
 */
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.ResourceInternal;
using YoukiaUnity.Resource;
using YoukiaUnity;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using UnityEngine.UI;

/// <summary>
/// Cross battle info window.
/// </summary>
public class CrossBattleInfoWindow : GuiTreeController
{
    private AorRawImage mTitileIcon;
    private Text       mSeasonTitle;

    private MyScrollList mTopPageScrollList;
    private MyScrollList mInfoMyScrollList;

    private Text       mGrounpName;

    private AorButton mCloseBtn;
    private AorButton mInfoBtn;
    private AorButton mInfoHelpPanel;
    private Text      mInfoHelpContent;

    /// <summary>
    /// Built from CurSeasonData.Values after each request, so its order follows that collection's
    /// enumeration and is indexed by the 0-based ground index.
    /// </summary>
    public List<CrossBattleRound> mShowInfo;
    /// <summary>
    /// Zero-based. For example, ground order 3 is index 2.
    /// </summary>
    private int mCurSelectGroundIndex;


    public override void OnAwake()
    {
        base.OnAwake();

        mTitileIcon        = transform.Find("Background/TitleIcon").GetComponent<AorRawImage>();
        mTopPageScrollList = transform.Find("TagPanel").GetComponent<MyScrollList>();
        mInfoMyScrollList  = transform.Find("InfoPanel").GetComponent<MyScrollList>();
        mSeasonTitle      = transform.Find("Season/Writing").GetComponent<Text>();

        mGrounpName       = transform.Find("GroupName/Title/Writing").GetComponent<Text>();

        mCloseBtn         = transform.Find("CloseBtn").GetComponent<AorButton>();
        mInfoBtn          = transform.Find("InfoBtn").GetComponent<AorButton>();
        mInfoHelpPanel    = transform.Find("InfoHelpPanel").GetComponent<AorButton>();
        mInfoHelpContent  = mInfoHelpPanel.transform.Find("Bg/Text").GetComponent<Text>();
    }

    protected override void Initialization()
    {
        base.Initialization();

        // The seen flag is stored in player prefs, so the red-point refresh is dispatched only the
        // first time the window opens.
        if (!PlayerPrefsManager.Instance.GetCrossBattleViewHasLooked())
        {
            PlayerPrefsManager.Instance.SetCrossBattleViewHasLooked();
            YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.CrossBattleView_RedPointUpdate);
        }

        mTitileIcon.LoadImage("Textures/CrossBattleBG", null, "");

        mSeasonTitle.text = Lang.get("CrossBattle_Seaon_Title_2", CrossBattleModel.Inst.CurSeasonOrder);
        mInfoBtn.onClick.AddListener(OnHelpBtn);
        mInfoHelpPanel.onClick.AddListener(OnInfoHelpPanelBtn);
        mCloseBtn.onClick.AddListener(OnCloseBtn); 
        // The reply arrives asynchronously; the this == null test uses Unity's destroyed-object
        // comparison to skip the refresh if the window has closed.
        CrossBattleModel.Inst.GetCrossBattleSeasonInfoByGround(CrossBattleModel.Inst.CurGroundOrder, () =>
        {
            if (this == null)
            {
                return;
            }
            mShowInfo = new List<CrossBattleRound>(CrossBattleModel.Inst.CurSeasonData.Values);
            RefreshView();
        });
    }

    private void OnInfoHelpPanelBtn()
    {
        mInfoHelpPanel.gameObject.SetActive(false);
    }

    private void OnHelpBtn()
    {
        mInfoHelpPanel.gameObject.SetActive(true);
        mInfoHelpContent.text = Lang.get("CrossBattle_Info_Window_HelpInfo");
    }

    private void OnCloseBtn()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.CrossBattleInfoWindow);
    }

    private void RefreshView()
    {
        // Converts the 1-based current ground to an index. For example, CurGroundOrder 3 gives 2,
        // which is also handed to the tag list's StartUpdataDragInfo call.
        mCurSelectGroundIndex = CrossBattleModel.Inst.CurGroundOrder - 1;
        mTopPageScrollList.StartUpdataDragInfo(mShowInfo.Count, RefreshTagItem, null, mCurSelectGroundIndex);
        RefreshInfoPanel();
    }

    private void RefreshTagItem(Transform _Trans,int index)
    {
        // The 1-based ground this tag stands for; the click handler below captures it.
        int curGround = index + 1;
        _Trans.Find("SelectLight").gameObject.SetActive(index == mCurSelectGroundIndex);
        _Trans.Find("Ground").GetComponent<Text>().text = Lang.get("CrossBattle_Seaon_Ground_Name", CrossBattleModel.Inst.CurSeasonOrder, index + 1);

        var mStateImage = _Trans.Find("Icon").GetComponent<AorImage>();
        mStateImage.gameObject.SetActive(true);
        // Icon rules against the model's current ground and state. Earlier grounds, or the current
        // one while resting, show End. The next ground while resting, or the current one while
        // preparing, shows Preparing. The current ground while opened shows Opening, and anything
        // else hides the icon. For example, with CurGroundOrder 2 and state Rest, grounds 1 and 2
        // show End, ground 3 shows Preparing and ground 4 shows no icon.
        if(curGround < CrossBattleModel.Inst.CurGroundOrder || (curGround == CrossBattleModel.Inst.CurGroundOrder && CrossBattleModel.Inst.CurState == CrossBattleState.Rest))
        {
            mStateImage.LoadImage("Ui/CrossBattle/CrossBattle_png_RGB", "CrossBattle_End");
        }
        else if((curGround == CrossBattleModel.Inst.CurGroundOrder +1 && CrossBattleModel.Inst.CurState == CrossBattleState.Rest) ||( curGround == CrossBattleModel.Inst.CurGroundOrder && CrossBattleModel.Inst.CurState == CrossBattleState.preparing))
        {
            mStateImage.LoadImage("Ui/CrossBattle/CrossBattle_png_RGB", "CrossBattle_Preparing");
        }
        else if(curGround == CrossBattleModel.Inst.CurGroundOrder && CrossBattleModel.Inst.CurState == CrossBattleState.Opened)
        {
            mStateImage.LoadImage("Ui/CrossBattle/CrossBattle_png_RGB", "CrossBattle_Opening");
        }
        else
        {
            mStateImage.gameObject.SetActive(false);
        }

        var mRnding = mShowInfo[index];

        _Trans.Find("Data").GetComponent<Text>().text = Lang.get("CrossBattle_Seaon_Ground_Data", GameUtils.GetCrossShowTime(mRnding.OpenTime), GameUtils.GetCrossShowTime(mRnding.EndTime));
        // This method can run again on the same transform, for example after RefreshAllShowItem,
        // so old handlers are cleared first to keep a single handler per tag.
        _Trans.GetComponent<AorButton>().onClick.RemoveAllListeners();
        _Trans.GetComponent<AorButton>().onClick.AddListener(() =>
        {
            // Grounds beyond the current one are refused here with a floating tip, and no request
            // is sent.
            if (curGround > CrossBattleModel.Inst.CurGroundOrder || CrossBattleModel.Inst.CurGroundOrder == index && CrossBattleModel.Inst.CurState == CrossBattleState.Rest)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("CrossBattle_Season_Tip_1"),0.5f,0f,false);
                return;
            }

            // Set before the request because RefreshInfoPanel and RefreshItem read it once the
            // reply arrives.
            mCurSelectGroundIndex = index;
            CrossBattleModel.Inst.GetCrossBattleSeasonInfoByGround(mCurSelectGroundIndex + 1, () =>
            {
                if (this == null)
                {
                    return;
                }
                mShowInfo = new List<CrossBattleRound>(CrossBattleModel.Inst.CurSeasonData.Values);
                // Redraws every tag so SelectLight moves to the newly selected index.
                mTopPageScrollList.RefreshAllShowItem();
                RefreshInfoPanel();
            });
        });
    }

    private void RefreshInfoPanel()
    {
        // mCurSelectGroundIndex must be a valid index into mShowInfo, so the data is expected to
        // hold an entry for every ground up to the selected one.
        var mGroupData = mShowInfo[mCurSelectGroundIndex];

        mGrounpName.text = Lang.get("CrossBattle_Seaon_Title_1", mGroupData.GounpOrder);
        mInfoMyScrollList.StartUpdataDragInfo(mGroupData.AllTeam.Count, RefreshItem, null);
    }

    private void RefreshItem(Transform _Trans,int _index)
    {
        var mData = mShowInfo[mCurSelectGroundIndex].AllTeam[_index];


        bool mIsShowHiLight = false;
        // Highlights the player's own sociaty only while joining is allowed and the player belongs
        // to a sociaty.
        if (CrossBattleModel.Inst.canJoin && SociatySystemModel.Inst.HasSociaty() &&
            SociatySystemModel.Inst.MySociatyData.Uid == mData.SociatyUID)
        {
            mIsShowHiLight = true;
        }

        _Trans.Find("BGSpecial").gameObject.SetActive(mIsShowHiLight);
        _Trans.Find("Sociaty").GetComponent<Text>().text = mData.SociatyName;
        _Trans.Find("Server").GetComponent<Text>().text = mData.ServerName;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

    }
}
