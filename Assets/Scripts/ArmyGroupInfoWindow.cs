/*
 * Shows a read-only info panel for one army group, taken from the window's first start argument.
 * The panel lists the group's name, commander, rank, city count, members against the cap for its
 * level, level, notice text and join condition. OnAwake caches every child widget by fixed path,
 * and Initialization later wires the two buttons and calls Init, so those lookups must already
 * have run. The connect button looks up the commander by uid and opens a private chat with them,
 * and it is hidden while CrossBattleModel reports being in server. Links clicked in the notice are
 * passed to ChatModel, and then the window closes.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaCore;

public class ArmyGroupInfoWindow : GuiTreeController
{
    AorWindowBase mAorWindowBase;
    Transform mArmyGroupFlag;
    Text mArmyGroupName;
    Text mArmyGroupCommander;
    Text mArmyGroupRanking;
    Text mArmyGroupCityCount;
    Text mArmyGroupMemberCount;
    Text mArmyGroupLV;
    AorTextIncSprites mArmyGroupNoticeBoard;
    Text mArmyGroupApplyCondition;
    AorButton mCommanderConnect;
    AorButton mCloseBtn;

    SociatyData mSociatyData;

    public override void OnAwake()
    {
        base.OnAwake();
        // The window component found here holds the StartArgs that Init reads the SociatyData
        // from.
        mAorWindowBase = this.transform.GetComponent<AorWindowBase>();
        mArmyGroupFlag = transform.Find("InfoRoot/Flag");
        mArmyGroupName = transform.Find("InfoRoot/SociatyName/Text").GetComponent<Text>();
        mArmyGroupCommander = transform.Find("InfoRoot/PresidentName/Text").GetComponent<Text>();
        mArmyGroupRanking = transform.Find("InfoRoot/SociatyRank/Text").GetComponent<Text>();
        mArmyGroupCityCount = transform.Find("InfoRoot/SociatyCityCount/Text").GetComponent<Text>();
        mArmyGroupMemberCount = transform.Find("InfoRoot/SociatyMemberCount/Text").GetComponent<Text>();
        mArmyGroupLV = transform.Find("InfoRoot/SociatyLevel/Text").GetComponent<Text>();
        mArmyGroupNoticeBoard = transform.Find("NoticePanel/Content").GetComponent<AorTextIncSprites>();
        mArmyGroupApplyCondition = transform.Find("InfoRoot/Condition/Text").GetComponent<Text>();
        mCommanderConnect = transform.Find("BtnConnect").GetComponent<AorButton>();
        mCloseBtn = transform.Find("CloseBtn").GetComponent<AorButton>();
    }

    /// <summary>
    /// ≥ű ľĽĮ
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        mCommanderConnect.onClick.AddListener(OnCommanderConnect);
        // The listener is added before this check, so hiding the button only makes it unreachable
        // and leaves the listener in place.
        if (CrossBattleModel.Inst.IsInServer)
        {
            mCommanderConnect.gameObject.SetActive(false);
        }
        mCloseBtn.onClick.AddListener(OnCloseClick);
        Init();
    }

    private void Init()
    {
        // The first start argument must be a SociatyData; the 'as' cast yields null for any other
        // type, and every field read below would then throw.
        mSociatyData = this.mAorWindowBase.StartArgs[0] as SociatyData;
        SociatyData.SetFlag(mArmyGroupFlag, mSociatyData.Icon);
        mArmyGroupName.text = mSociatyData.Name;
        mArmyGroupCommander.text = mSociatyData.masterName;
        mArmyGroupRanking.text = mSociatyData.Rank.ToString();
        mArmyGroupCityCount.text = mSociatyData.cityCount.ToString();
        // Shows current members over the cap for the group's level; e.g. 12 members at a level
        // capped at 30 gives "12/30".
        mArmyGroupMemberCount.text = mSociatyData.memberCount.ToString() + "/" + SociatySystemModel.GetMaxMemberCount(mSociatyData.Level);
        mArmyGroupLV.text = mSociatyData.Level.ToString();
        mArmyGroupNoticeBoard.text = GameUtils.DecodeLocationText(mSociatyData.publicNotice);
        // Clearing the listeners first stops repeated Init calls from stacking duplicate
        // OnJumpClick handlers on the same text component.
        mArmyGroupNoticeBoard.onHrefClick.RemoveAllListeners();
        mArmyGroupNoticeBoard.onHrefClick.AddListener(OnJumpClick);
        mArmyGroupApplyCondition.text = mSociatyData.GetJoinLimitDesc();
    }

    private void OnCommanderConnect()
    {
        // masterUid is held as a string and converted to long for the lookup; the private chat
        // opens only when the callback delivers the user data.
        CommonModel.Inst.SendFindUserData(GameUtils.Str2Long(mSociatyData.masterUid), (userData) =>
        {
            //˝«©±®∂‘ œ«–µΩňĹļű÷–
            ChatModel.Instance.OpenPanel(ChatChannel.Private, userData);
        });
    }

    private void OnCloseClick()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.ArmyGroupInfoWindow);
    }

    private void OnJumpClick(string link)
    {
        ChatModel.Instance.OnClickSpecFuntion(link);
        OnCloseClick();
    }
}
