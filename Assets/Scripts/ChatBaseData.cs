using UnityEngine;

/// <summary>
/// 基础聊天信息数据
/// </summary>
public class ChatBaseData
{
    ChatChannel m_Channel;
    UserData m_Data;
    string m_nSendTime;
    long m_nTime;
    string m_nContent;
    ChatMsgType m_Type = ChatMsgType.Text;
	bool m_bIsLook = true;
    public ChatChannel Channel { get { return m_Channel; } }
    public UserData UserInfo { get { return m_Data; } }
    public string SendTime { get { return m_nSendTime; } set { m_nSendTime = value; } }
    public long Time { get { return m_nTime; } set { m_nTime = value; } }
    public string Content { get { return m_nContent; } set { m_nContent = value; } }
    public ChatMsgType Type { get { return m_Type; } }
    public bool IsLook { get { return m_bIsLook; } }
    /// <summary>
    /// 是否是战报
    /// </summary>
    bool m_bBattleReport = false;
    public bool IsBattleReport { get { return m_bBattleReport; } }
    /// <summary>
    /// 战报id
    /// </summary>
    long m_nBattleUid = 0;
    public long BattleUid { get { return m_nBattleUid; } }
    bool m_redpack = false;

    // 红包记录内容 type=2
    private string m_redpack_record_sender = "";
    private string m_redpack_record_itemid = "";
    private string m_redpack_record_receiver_name = "";
    private string m_redpack_record_count = "";
    private string m_redpack_record_king = "";
    private string m_redpack_record_king_count = "";

    RedPackSociatyData m_redpackData;
    public bool IsRedPack { get { return m_redpack; } }
    public RedPackSociatyData  GetRedPackData 
    { 
        get 
        { 
            return m_redpackData; 
        } 
    }
    public bool IsRedPackRecord { get { return m_redpack_record; } }
    public string RedPackRecordSender { get { return m_redpack_record_sender; } }
    public string RedPackRecordItemId { get { return m_redpack_record_itemid; } }
    public string RedPackRecordReceiverName { get { return m_redpack_record_receiver_name; } }
    public string RedPackRecordCount { get { return m_redpack_record_count; } }
    public string RedPackRecordKing { get { return m_redpack_record_king; } }
    public string RedPackRecordKingCount { get { return m_redpack_record_king_count; } }
    bool m_redpack_record;
    /// <summary>
    /// 是否是本地信息
    /// </summary>
    bool m_bIsLocalizationMsg = false;
    public bool IsLocalizationMsg { get { return m_bIsLocalizationMsg; } }
    bool m_bIsUnionMsg = false;
    public bool IsUnionMsg { get { return m_bIsUnionMsg; } }

    bool m_bIsUnionDefenceMsg = false;
    public bool IsUnionDefenceMsg { get { return m_bIsUnionDefenceMsg; } }

    int [] m_nUnionDefenceLocalization = new int[2];
    public int [] UnionDefenceLocalization { get { return m_nUnionDefenceLocalization; } }

    string m_strUnionMsgUid;
    PlayerCountry m_nUnionMsg_Country;
    public string UnionMsg_UID { get { return m_strUnionMsgUid; } }
    public PlayerCountry UnionMsg_Country { get { return m_nUnionMsg_Country; } }
    bool m_bIsGM = false;
    public bool IsGM { get { return m_bIsGM; } }

    string m_strAuioUrl;
    int m_nAudioLength;
    public string AudioUrl { get { return m_strAuioUrl; } }
    public int AudioLength { get { return m_nAudioLength; } }
    bool m_bIsListen = true;
    public bool IsListner { get { return m_bIsListen; } }

    long m_skinSid;
    public long SkinSid { get { return m_skinSid; } }
    ResSkinConfig m_skinConfig;
    public ResSkinConfig SkinConfig
    {
        get
        {
            if(m_skinConfig == null)
            {
                m_skinConfig = ResSkinModel.Inst.GetConfig(ResSkinType.Chat, m_skinSid);
            }
            return m_skinConfig;
        }
    }

    public ChatBaseData()
    {
        m_Data = new UserData();
    }

    /// <summary>
    /// 更新已读状态
    /// </summary>
    public void UpdateLookState(bool bIsLook)
    {
        m_bIsLook = bIsLook;
    }
    public void UpdateListenState(bool bIsListen)
    {
        m_bIsListen = bIsListen;
    }
    /// <summary>
    /// 聊天信息
    /// </summary>
    public void UpdateSelfData(ChatChannel channel, string content, long time, ChatMsgType type, long skinId)
    {
        m_Data.UpdateData(PlayerModel.Inst.Uid,
                          PlayerModel.Inst.Nickname,
                          (int)PlayerModel.Inst.Icon.id,
                          PlayerModel.Inst.VipLv,
                          SociatySystemModel.Inst.MySociatyData.Uid,
                          SociatySystemModel.Inst.MySociatyData.Name,
                          PlayerModel.Inst.Country,
                          FormationManager.Instance.GetAllFightingInFormation(),
                          PlayerModel.Inst.Lv,
                          0, 0);
        m_Channel = channel;
        m_nTime = time;
        m_nSendTime = GameUtils.GetTime(m_nTime);
        m_nContent = content;
        m_Type = type;
        m_bIsGM = false;
        m_skinSid = skinId;
    }
    public void UpdateOtherData(ChatChannel channel, string userUid, int userIcon, string userName, PlayerCountry userCountry, int userLv, int userVip, int sendTime, string content, long skinSid,
                                string unionUid = "", string unionName = "" ,int fightValue = 0)
    {
        m_Channel = channel;
        m_nTime = sendTime;
        m_nSendTime = GameUtils.GetTime(m_nTime);
        m_nContent = content;
        m_Data.UpdateData(userUid, userName, userIcon, userVip,unionUid,unionName,userCountry, fightValue,userLv, 0, 0);
        m_bIsGM = userUid == "-1";
        m_skinSid = skinSid;
    }

    public void UpdateBattleReport(bool bBattleReport, long battleUid)
    {
        m_bBattleReport = bBattleReport;
        m_nBattleUid = battleUid;
    }

    public void UpdateRedPack(bool bRed, RedPackSociatyData _data)
    {
        m_redpack = bRed;
        m_redpackData = _data;
    }
    // 更新红包记录内容
    public void UpdateRedPackRecord(bool bRedRecord, string sender, string itemId, string receiverName, string count, string king, string kingCount)
    {
        m_redpack_record = bRedRecord;
        m_redpack_record_sender = sender;
        m_redpack_record_itemid = itemId;
        m_redpack_record_receiver_name = receiverName;
        m_redpack_record_count = count;
        m_redpack_record_king = king;
        m_redpack_record_king_count = kingCount;
    }

    public void UpdateLocaliationState(bool bLocalizationMsg)
    {
        m_bIsLocalizationMsg = bLocalizationMsg;
    }

    public void UpdateUnionMsg(bool bUnionMsg, string unionUid,PlayerCountry country)
    {
        m_bIsUnionMsg = bUnionMsg;
        m_strUnionMsgUid = unionUid;
        m_nUnionMsg_Country = country;
    }

    public void UpdateAudioMsg(string url, int audioLength)
    {
        m_Type = ChatMsgType.Audio;
        m_strAuioUrl = url;
        m_nAudioLength = audioLength;
    }

    public void UpdateUnionDefenceMsg(bool bUnionDefenceMsg,int x, int y)
    {
        m_bIsUnionDefenceMsg = bUnionDefenceMsg;
        m_nUnionDefenceLocalization[0] = x;
        m_nUnionDefenceLocalization[1] = y;
    }
}

public enum ChatMsgType
{
    Text,
    Audio
}
