/*
 * Holds one in-memory chat state for the game client and links the chat view, the network layer
 * and the values stored through PlayerPrefsManager. Server data arrives as positional ErlArray
 * values and is parsed into ChatBaseData. DecodeSpecialText then turns inline tags such as
 * {face:N} or {battle:...} into display text and flags. Messages are stored per channel in
 * ChatData, and private conversations sit in a contact list whose last entry is the most recent.
 * Outgoing text goes the other way: SendChatData checks and normalises it, ParseSpecialText turns
 * faces and coordinates into tags, and OnReceiveMyChatData stores the player's copy. Init must run
 * before the limits are read, and OnReceiveAllChatInfo must finish before pushed messages are
 * accepted.
 */
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;

public class ChatModel : ModelBase
{
    /// <summary>
    /// Created by Instance on first access and set back to null by Dispose, so the next Instance
    /// call builds a fresh model that needs Init again.
    /// </summary>
    private static ChatModel m_Instance = null;
    /// <summary>
    /// Caps the per-channel newest-message list that UpdateNewestMsg keeps for the main view. With
    /// 3, a fourth message pushes out the oldest.
    /// </summary>
    private int MAINPAGE_SHOWCOUNT = 3;

    /// <summary>
    /// Set to true inside the loading callback of ShowBattleReport, just before the battle page
    /// opens. Nothing in this class reads it or resets it.
    /// </summary>
    public static bool FromChatModel = false;
    /// <summary>
    /// Builds the model lazily the first time it is read, not when the type loads.
    /// </summary>
    public static ChatModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new ChatModel();
            }
            return m_Instance;
        }
    }

    #region 配置
    /// <summary>
    /// Row 1 of ChatConfig, loaded by Init. The properties below copy its fields once, so they read
    /// as 0 until Init has run.
    /// </summary>
    public ChatConfig m_nConfig { get; private set; }
    /// <summary>
    /// History cap for each public channel. Once a ChatMsgList reaches this count, RemoveOldChatMsg
    /// runs before every add.
    /// </summary>
    public int CHAT_MSG_MAX_COUNT { get; private set; }
    public int AUDIO_MAX_LENGTH { get; private set; }
    public int AUDIO_QUALITY { get; private set; }
    /// <summary>
    /// Cap on private contacts. ClearRedudantRecentChatMsg uses it for the contact list, and
    /// SaveChatLastOpenTime uses it for the saved list of last-open times.
    /// </summary>
    public int PRIVATE_CACHE_USER_COUNT { get; private set; }
    /// <summary>
    /// The same kind of cap, applied to each single private conversation by
    /// OnReceivePrivateChatData and AddPrivateChatPlayer.
    /// </summary>
    public int PRIVATE_CACHE_MSG_COUNG { get; private set; }
    public int BLACKLIST_MAX_COUNT { get; private set; }
    /// <summary>
    /// Cooldowns are compared in CheckChatTimeLimit against the difference of two
    /// TimeKit.GetNowUnixTime values, so they are in that clock's unit.
    /// </summary>
    public int CHAT_TIME_INTERNAL_WORLD { get; private set; }
    public int CHAT_TIME_INTERNAL_CROSS { get; private set; }
    public int CHAT_TIME_INTERNAL_COUNTRY { get; private set; }
    public int CHAT_TIME_INTERNAL_UNION { get; private set; }
    public int CHAT_TIME_INTERNAL_PRIVATE { get; private set; }
    /// <summary>
    /// Gold cost that GetCurWorldChatCost returns once the free world messages for the day are used
    /// up.
    /// </summary>
    public int WORLD_CHAT_COST { get; private set; }
    #endregion

    #region 私有成员
    /// <summary>
    /// Set at the end of OnReceiveAllChatInfo. Until then OnReceiveOthersChatData drops every
    /// pushed message, so pushes cannot mix into history that is still loading.
    /// </summary>
    private bool m_bIsInitFinish = false;
    /// <summary>
    /// Base address set by InitChatAudioServer. StarRecordAudio appends the upload paths to it, so
    /// it has to be set before any recording starts.
    /// </summary>
    private string CHAT_AUDIO_SERVER;

    /// <summary>
    /// Music volume saved before muting for a recording or a playback. It is written back when
    /// playback ends, or when recording stops, succeeds or fails.
    /// </summary>
    private float m_bCacheMusicVolume;
    private float m_bCacheSoundVolume;
    /// <summary>
    /// True while a voice clip plays. It lets a second clip start without overwriting the saved
    /// volumes with the muted zeros.
    /// </summary>
    private bool m_bIsPlayingAudio = false;
    /// <summary>
    /// Clip length stored by PlayerAudio. OnStartPlayAudio reads it to time the volume restore.
    /// </summary>
    private int m_nCacheAudioLength;
    /// <summary>
    /// Set by OpenPanel and cleared by ClosePanel and Dispose. SelectUserToChat uses it to choose
    /// between opening ChatView and dispatching an event to the view that is already open.
    /// </summary>
    private bool m_bIsUIOpen = false;
    /// <summary>
    /// First-in, first-out queue of recording targets. StarRecordAudio enqueues one uid per
    /// recording, and the success or failure callback dequeues it, so starts and results pair up in
    /// order. Dequeue on an empty queue throws InvalidOperationException.
    /// </summary>
    private Queue<string> m_strCacheSendUid = new Queue<string>();

    //各频道时间记录
    private Dictionary<ChatChannel, int> m_nChatTimes = new Dictionary<ChatChannel, int>();
    //各频道上次聊天时间
    private Dictionary<ChatChannel, long> m_nLastChatTime = new Dictionary<ChatChannel, long>();
    //各频道聊天记录
    private Dictionary<ChatChannel, ChatData> m_nDataDic = new Dictionary<ChatChannel, ChatData>();
    //私聊最近联系人聊天列表
    private List<KeyValuePair<UserData, ChatData>> m_nRecentData = new List<KeyValuePair<UserData, ChatData>>();
    //黑名单列表
    private List<UserData> m_nBlackList = new List<UserData>();
    //黑名单UidList
    private List<string> m_nBlackUidList = new List<string>();
    //私聊最近聊天Record列表
    private List<KeyValuePair<string, long>> m_nCachePrivateChatRecord = new List<KeyValuePair<string, long>>();
    //各种频道的最新的聊天记录
    private Dictionary<ChatChannel, List<ChatBaseData>> m_nNewestChatMsg = new Dictionary<ChatChannel, List<ChatBaseData>>();
    //上一次打开的频道
    private ChatChannel m_PreShowChannel = ChatChannel.World;
    /// <summary>
    /// Only stored and returned through MainViewShowChannel; nothing else in this class reads it.
    /// </summary>
    private int m_MainViewShowChannel = 1;

    #endregion

    #region  表情 超链接
    /// <summary>
    /// Filled by Init with "emoji (1)" to "emoji (33)". ParseSpecialText uses the array index plus
    /// one as the N of each {face:N} tag.
    /// </summary>
    string[] m_nFaceNameList = new string[33];
    /// <summary>
    /// Rich-text quad that DecodeFaceText fills with the number taken from a {face:N} tag.
    /// </summary>
    string m_strFace_ReplaceText = "<quad name=emoji ({0}) size=32 />";
    string m_strLocalization_ReplaceText = "<a href={0}>{1}</a>";
    #endregion

    #region 广告记录
    /// <summary>
    /// 聊天广告记录
    /// </summary>
    Dictionary<uint, int> ADRecordDatas = new Dictionary<uint, int>();
    /// <summary>
    /// 聊天广告ADler32顺序Key
    /// </summary>
    List<uint> AdRecordOrderKeys = new List<uint>();

    /// <summary>
    /// Default that Init overwrites from GlobalConfig. It bounds how many different checksums
    /// CheckIsADStatement remembers, and the oldest is evicted first.
    /// </summary>
    int AdMaxRecordCount = 8;
    /// <summary>
    /// Default that Init overwrites from GlobalConfig. A checksum counted more times than this is
    /// reported as an advert.
    /// </summary>
    int AdCanRepeatCount = 2;
    #endregion
    /// <summary>
    /// Full UserData entries filled by OnReceiveBlackList. Filtering does not use this list; it
    /// uses the separate uid-only list.
    /// </summary>
    public List<UserData> BlackList {
        get { return m_nBlackList; }
    }
    /// <summary>
    /// Channel that ChatView should show first. OpenPanel and SelectUserToChat set it, and
    /// ClosePanel resets it.
    /// </summary>
    public ChatChannel PreShowChannel {
        get { return m_PreShowChannel; }
    }
    /// <summary>
    /// Plain get and set of m_MainViewShowChannel, with no side effects.
    /// </summary>
    public int MainViewShowChannel
    {
        get
        {
            return m_MainViewShowChannel;
        }
        set
        {
            m_MainViewShowChannel = value;
        }
    }

    //聊天状态
    bool IsCanChat = true;

    public ChatModel()
    {
    }

    /// <summary>
    /// Must run before StarRecordAudio, which builds both upload addresses from this value.
    /// </summary>
    public void InitChatAudioServer(string url)
    {
        CHAT_AUDIO_SERVER = url;
    }

    /// <summary>
    /// Loads the limits, face names, day-change handler and advert settings. Until it has run,
    /// every cap and cooldown in this class reads as 0.
    /// </summary>
    public void Init()
    {
        m_nConfig = ConfigManager.Instance.GetConfigFromDic<ChatConfig>(1, null);

        CHAT_MSG_MAX_COUNT = m_nConfig.worldRecordNum;
        AUDIO_MAX_LENGTH = m_nConfig.audioMaxLength;
        AUDIO_QUALITY = m_nConfig.audioQuality;
        PRIVATE_CACHE_USER_COUNT = m_nConfig.privateChatPlayerNum;
        PRIVATE_CACHE_MSG_COUNG = m_nConfig.privateChatRecordNum;
        BLACKLIST_MAX_COUNT = m_nConfig.blackNum;
        CHAT_TIME_INTERNAL_WORLD = m_nConfig.worldCD;
        CHAT_TIME_INTERNAL_CROSS = m_nConfig.crossCD;
        CHAT_TIME_INTERNAL_COUNTRY = m_nConfig.countryCD;
        CHAT_TIME_INTERNAL_UNION = m_nConfig.unionCD;
        CHAT_TIME_INTERNAL_PRIVATE = m_nConfig.privateCD;
        WORLD_CHAT_COST = m_nConfig.worldChatCost;

        //获取所有频道最后一次聊天时间
        m_nCachePrivateChatRecord = PlayerPrefsManager.Instance.GetChatPrivateLastTime();
        //初始化表情文本
        for (int i = 0; i < m_nFaceNameList.Length; ++i)
        {
            // For i = 0 this gives "emoji (1)", and for i = 32 it gives "emoji (33)". These are
            // the literal strings ParseSpecialText searches for in outgoing text.
            m_nFaceNameList[i] = string.Format("emoji ({0})", (i + 1));
        }
        
        //聊天跨天事件
        Main.Inst.GlobalEvent.AddEvent(eName.OnAcrossDay, OnReceiveAcrossDay);

        //初始化广告词
        ADRecordDatas.Clear();
        // Both advert settings are stored as strings in GlobalConfig and go through
        // GameUtils.Str2Int.
        AdMaxRecordCount = GameUtils.Str2Int(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(54).value);
        AdCanRepeatCount = GameUtils.Str2Int(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(55).value);

        // Only while PlayerModel has not finished its init does this post the welcome line to
        // World and save the open-server day. Saving the day stops AddWelcomMsg from posting again
        // on the same day.
        if (!PlayerModel.Inst.InitFinish)
        {
            
            string strContent = "";
            // The SDK branch and the other branch post the same text.
            if (Main.Inst.IsSDK)
            {
                strContent = Lang.getLang("ChatWelcomeMsg", Lang.get("AppName"));
                AddSystemChatRecord(ChatChannel.World, TimeKit.GetNowUnixTime(), strContent);
            }
            else
            {
                strContent = Lang.getLang("ChatWelcomeMsg", Lang.get("AppName"));  
                AddSystemChatRecord(ChatChannel.World, TimeKit.GetNowUnixTime(), strContent);
                
            }
            // AddWelcomMsg later compares its own day count against the day saved here.
            int Days = CommonModel.Inst.GetOpenServerPassDay();
            PlayerPrefsManager.Instance.SetCurrentDay(Days);
        }
    }

    /// <summary>
    /// Clears the per-channel send counts when the day changes. GetRemainFreeTime and
    /// GetCurWorldChatCost then start a fresh day of free world messages.
    /// </summary>
    void OnReceiveAcrossDay(params object[] args)
    {
        m_nChatTimes.Clear();
    }

    /// <summary>
    /// 得到频率剩余时间
    /// </summary>
    /// <param name="channel"></param>
    /// <returns></returns>
    public int GetChatTime(ChatChannel channel)
    {
        // A channel with no count since login or since the last day change counts as 0.
        if (m_nChatTimes.ContainsKey(channel))
        {
            return m_nChatTimes[channel];
        }
        return 0;
    }

    /// <summary>
    /// 添加频道时间记录
    /// </summary>
    /// <param name="channel"></param>
    public void AddChatTime(ChatChannel channel)
    {
        // Counts sends per channel for the free-message rules. For example, after two world sends
        // the count is 2, and a third send makes it 3.
        int msg = 0;
        if (m_nChatTimes.ContainsKey(channel))
        {
            msg = m_nChatTimes[channel];
        }
        m_nChatTimes[channel] = msg + 1;
    }

    #region 接收数据
    /// <summary>
    /// Fills the model from the login packet, whose positions are fixed. Index 0 holds send counts;
    /// 1, 2 and 3 hold world, cross and country history; 4 holds private conversations; 5 holds
    /// blocked uids; 6 holds the chat skin id; 7 holds the ban flag.
    /// </summary>
    public void OnReceiveAllChatInfo(ErlArray dataArray)
    {
        //1、获取聊天频率信息
        ErlArray Times = dataArray.Value[0] as ErlArray;
        InitChatTime(Times);
        //2、聊天记录信息
        ErlArray WorldMsgs = dataArray.Value[1] as ErlArray;
        ErlArray CrossMsgs = dataArray.Value[2] as ErlArray;
        ErlArray CountryMsgs = dataArray.Value[3] as ErlArray;
        ErlArray PrivateMsgs = dataArray.Value[4] as ErlArray;
        ErlArray BlackUids = dataArray.Value[5] as ErlArray;
        // Clears old public history, so a second login does not merge two accounts' channels.
        m_nDataDic.Clear();//清除上一个账户数据

        // The blacklist must load before the histories, because both history parsers skip senders
        // found in m_nBlackUidList.
        InitBlackList(BlackUids);
        InitPublicChatRecord(WorldMsgs);
        InitPublicChatRecord(CrossMsgs);
        InitPublicChatRecord(CountryMsgs);
        InitPrivateChatRecord(PrivateMsgs);
        //聊天皮肤
        long skinID = GameUtils.Str2Long(dataArray.Value[6].getValueString());
        //聊天禁言
        IsCanChat = GameUtils.Str2Int(dataArray.Value[7].getValueString()) == 0 ? true : false;
        // A value of 0 at index 7 means chatting is allowed. Here the stored banned flag is only
        // set, never cleared; OnReceiveChatLimit writes it both ways.
        if (!IsCanChat) {
            PlayerPrefsManager.Instance.SetClientBanded(true);
        }
        // The skin id from index 6 goes to ResSkinModel. SendChatData later reads it back as
        // mineChatSkinSid.
        ResSkinModel.Inst.ParseMineChatSkin(skinID);

        // From this point pushed messages are accepted.
        m_bIsInitFinish = true;
    }

    /// <summary>
    /// Posts the welcome text to World and Country at most once per open-server day. For example,
    /// if the last saved day is 4 and today is 5, both messages are added and 5 is saved, so a
    /// second call on the same day adds nothing.
    /// </summary>
    public void AddWelcomMsg()
    {
        int openDay = CommonModel.Inst.GetOpenServerPassDay();
        int lastDay = PlayerPrefsManager.Instance.GetLastDay();
        if (openDay != lastDay)
        {
            string strContent = "";
            if (Main.Inst.IsSDK)
            {
                strContent = Lang.getLang("ChatWelcomeMsg", Lang.get("AppName"));
                AddSystemChatRecord(ChatChannel.World, TimeKit.GetNowUnixTime(), strContent);
                AddSystemChatRecord(ChatChannel.Country, TimeKit.GetNowUnixTime(), strContent);
            }
            else
            {
                strContent = Lang.getLang("ChatWelcomeMsg", Lang.get("AppName"));
                AddSystemChatRecord(ChatChannel.World, TimeKit.GetNowUnixTime(), strContent);
                AddSystemChatRecord(ChatChannel.Country, TimeKit.GetNowUnixTime(), strContent);
            }
            PlayerPrefsManager.Instance.SetCurrentDay(openDay);
        }
    }

    /// <summary>
    /// Each entry is a pair [channel number, count] that restores the send counts the server holds
    /// for today.
    /// </summary>
    void InitChatTime(ErlArray array)
    {
        int count = array.Value.Length;
        for (int i = 0; i < count; i++)
        {
            ErlArray arr = array.Value[i] as ErlArray;
            ChatChannel channle = (ChatChannel)GameUtils.Str2Int(arr.Value[0].getValueString());
            int time = GameUtils.Str2Int(arr.Value[1].getValueString());
            m_nChatTimes[channle] = time;
        }
    }

    /// <summary>
    /// Used for all three public histories. Each message's own channel field decides where it is
    /// stored, not the array it came from.
    /// </summary>
    void InitPublicChatRecord(ErlArray msgs)
    {
        int length = msgs.Value.Length;
        for (int i = 0; i < length; ++i)
        {
            ErlArray array = msgs.Value[i] as ErlArray;
            ChatBaseData data = ParseOthersChatMsg(array);

            // Blocked senders are dropped before anything is stored, counted or marked.
            if (m_nBlackUidList.Contains(data.UserInfo.Uid))
            {
                continue;
            }

            ChatChannel key = data.Channel;
            if (!m_nDataDic.ContainsKey(key))
            {
                ChatData chatdata = new ChatData(key);
                m_nDataDic[key] = chatdata;
            }
            // The trim happens before the add, so the new message is never the one removed.
            if (m_nDataDic[key].ChatMsgList.Count >= CHAT_MSG_MAX_COUNT)
            {
                m_nDataDic[key].RemoveOldChatMsg();
            }

            m_nDataDic[key].AddChatMsg(data);
            // Read state comes from the saved last-open time of the channel. History seen in an
            // earlier session therefore shows no unread mark.
            UpdateIsReadState(data, key);
            UpdateNewestMsg(key, data);
        }

        
    }

    /// <summary>
    /// Builds a message with sender uid "-1" and an empty name. It then runs the same decode,
    /// store, read-state and newest-list steps as server history.
    /// </summary>
    void AddSystemChatRecord(ChatChannel channel, long sendTime, string content)
    {
        ChatBaseData data = new ChatBaseData();
        data.UpdateOtherData(channel, "-1", 1, "", PlayerCountry.None, 1, 0, (int)sendTime, content, 0, "", "",0);

        DecodeSpecialText(data);

        ChatChannel key = channel;
        if (!m_nDataDic.ContainsKey(key))
        {
            ChatData chatdata = new ChatData(key);
            m_nDataDic[key] = chatdata;
        }
        if (m_nDataDic[key].ChatMsgList.Count >= CHAT_MSG_MAX_COUNT)
        {
            m_nDataDic[key].RemoveOldChatMsg();
        }

        m_nDataDic[key].AddChatMsg(data);
        UpdateIsReadState(data, key);
        UpdateNewestMsg(key, data);
    }

    /// <summary>
    /// Rebuilds the private contact list from the login packet. Each conversation carries the
    /// partner's profile fields in a fixed order, followed by an array of records.
    /// </summary>
    void InitPrivateChatRecord(ErlArray msgs)
    {
        int count = msgs.Value.Length;
        //清除上一个账户数据
        m_nRecentData.Clear();
        for (int i = 0; i < count; ++i)
        {
            ErlArray msg = msgs.Value[i] as ErlArray;
            int times = 0;

            // The times index reads the fields one after another, so this read order must match
            // the server layout exactly.
            string uid = msg.Value[times++].getValueString();
            if (m_nBlackUidList.Contains(uid))
            {
                //在屏蔽列表中的私聊不显示
                continue;
            }

            int head = GameUtils.Str2Int(msg.Value[times++].getValueString());
            string userName = msg.Value[times++].getValueString();
            PlayerCountry country = (PlayerCountry)GameUtils.Str2Int(msg.Value[times++].getValueString());
            string country_name = msg.Value[times++].getValueString();
            string office_name = msg.Value[times++].getValueString();
            int userLevel = GameUtils.Str2Int(msg.Value[times++].getValueString());
            int vipLv = GameUtils.Str2Int(msg.Value[times++].getValueString());
            ErlArray records = msg.Value[times++] as ErlArray;

            int count2 = records.Value.Length;
            UserData data = new UserData();
            ////(string uid, string name, int head, int officeLv, string country_name, string office_name, PlayerCountry country, long lastOfflicalTime, int level, int worldStatus, int siegeStatus)
            data.UpdateData(uid, userName, head, vipLv, country_name, office_name, country, 0, userLevel,0,0);

            ChatData cData = new ChatData(ChatChannel.Private);
            // Inserting at index 0 reverses the server order. The first conversation in the packet
            // ends up last, which is the most recent slot read by GetNewestRecentlyChatUser.
            m_nRecentData.Insert(0, new KeyValuePair<UserData, ChatData>(data,cData));

            // Records are read from the end backwards. For example, records [r0, r1, r2] are added
            // as r2, then r1, then r0.
            for (int j = 0; j < count2; ++j)
            {
                ErlArray recordMsg = records.Value[count2 - j - 1] as ErlArray;
                string msgUserUid = recordMsg.Value[0].getValueString();
                int msgHead = GameUtils.Str2Int(recordMsg.Value[1].getValueString());
                string msgContent = recordMsg.Value[2].getValueString();
                long msgSendTime = GameUtils.Str2Long(recordMsg.Value[3].getValueString());

                ChatBaseData chatData = new ChatBaseData();
                // A record whose uid equals the player's own uid is built as a self message. Any
                // other record is built from the partner's profile fields.
                if (msgUserUid == PlayerModel.Inst.Uid)
                {
                    chatData.UpdateSelfData(ChatChannel.Private, msgContent, msgHead, ChatMsgType.Text, msgSendTime);
                }
                else
                {
                    chatData.UpdateOtherData(ChatChannel.Private, uid, head, userName, country, userLevel, vipLv, msgHead, msgContent, msgSendTime, country_name, office_name, 0);
                }
                DecodeSpecialText(chatData);
                // Private read state looks up the partner uid in the saved list of last-open times
                // per contact.
                UpdateIsReadState(chatData, ChatChannel.Private, uid);
                cData.AddChatMsg(chatData);

                UpdateNewestMsg(ChatChannel.Private, chatData);
            }
        }
    }

    /// <summary>
    /// Replaces the uid blacklist that every receive path uses as a filter. m_nBlackList, which
    /// holds full profiles, is filled separately.
    /// </summary>
    void InitBlackList(ErlArray roleUids)
    {
        int count = roleUids.Value.Length;
        m_nBlackUidList.Clear();
        for (int i = 0; i < count; ++i)
        {
            m_nBlackUidList.Add(roleUids.Value[i].getValueString());
        }
    }
    #endregion

    #region 频道
    /// <summary>
    /// Maps each channel to its feature gate and passes showLog through to FunctionModel. A channel
    /// not listed here returns false.
    /// </summary>
    public bool CheckChatFunctionIsOpen(ChatChannel channel, bool showLog = true)
    {
        if (channel == ChatChannel.World)
            return FunctionModel.Instance.IsOpen(FUNCTION_ID.Chat_World, showLog);

        if (channel == ChatChannel.Country)
            return FunctionModel.Instance.IsOpen(FUNCTION_ID.Chat_Country, showLog);

        if (channel == ChatChannel.Union)
            return FunctionModel.Instance.IsOpen(FUNCTION_ID.Chat_Union, showLog);

        if (channel == ChatChannel.Private)
            return FunctionModel.Instance.IsOpen(FUNCTION_ID.Chat_Private, showLog);

        if (channel == ChatChannel.Cross)
            return FunctionModel.Instance.IsOpen(FUNCTION_ID.Chat_Cross, showLog);

        return false;
    }
    #endregion

    #region 发送数据
    /// <summary>
    /// 发送聊天信息
    /// </summary>
    /// <param name="channel"></param>
    /// <param name="type"></param>
    /// <param name="content"></param>
    /// <param name="targetUid"></param>
    /// <param name="isNormalChat">false：定时器定时发出 true：用户触发发出</param>
    /// <param name="back"></param>
    public void SendChatData(ChatChannel channel, ChatMsgType type, string content, string targetUid, bool isNormalChat, CallBack<object> back)
    {

        // Checks run in this order: feature gate, union membership, empty text, private target,
        // then cooldown. Each failure shows a tip and returns without sending or calling back.
        if (!CheckChatFunctionIsOpen(channel))
            return;

        if (channel == ChatChannel.Union && !SociatySystemModel.Inst.HasSociaty())
        {
            PopViewManager.Instance.ShowFloatView( Lang.get("Chat_Tip_QuitUnion"));
            return;
        }

        //消息为空
        content = content.Replace("\n", "");//屏蔽回车
        // Newlines were already removed, so text made only of line breaks is also rejected here.
        // This check removes ASCII spaces; the next one removes full-width spaces.
        if (string.IsNullOrEmpty(content.Replace(" ", "")))
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Chat_Tip_ContentNull"));
            return;
        }
        if (string.IsNullOrEmpty(content.Replace("　","")))
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Chat_Tip_ContentNull"));
            return;
        }
        //替换掉输入空格
        content = System.Text.RegularExpressions.Regex.Replace(content, @"\s+", " ");
        //替换掉中文空格
        content = System.Text.RegularExpressions.Regex.Replace(content, @"\　+", " ");

        //私聊检测
        if (!string.IsNullOrEmpty(targetUid))
        {
            // A non-empty targetUid marks a private message. Sending to oneself or to a blocked
            // uid is refused.
            if (targetUid == PlayerModel.Inst.Uid)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_ChatSelf"));
                return;
            }
            if (m_nBlackUidList.Contains(targetUid))
            {
                PopViewManager.Instance.ShowPopView(Lang.get("Chat_TipCannotChatToBlackList"));
                return;
            }
        }

        //检验发送条件
        long lastTime = GetLastChatTime(channel);
        // lastTime is 0 for a channel with no send this session. The elapsed time is then large
        // enough to pass any cooldown.
        if (!CheckChatTimeLimit(lastTime, channel))
            return;


        //检验内容里有没有特殊的文本，并替换文本
        content = ParseSpecialText(content);
        // Rich-text removal and deny-word replacement apply only to Text. An {audio:...} tag from
        // SendAuidoMsg has already been through ParseSpecialText, but it skips these two steps.
        if (type == ChatMsgType.Text)
        {
            //must remove this visible huanhang flag.
            content = GameUtils.DeleteRichTextSymbolInText(content);
            // Text containing a denied word is rewritten by DenyWordModel, not refused.
            if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(content))
            {
                content = DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacter(content);
            }
        }

        // The skin id is read now, before the network round trip, and handed to the callback.
        long skinId = ResSkinModel.Inst.mineChatSkinSid;
        // Common end step of a send: raise the channel's send count, then store the player's own
        // copy.
        CallBack<long> sendCallBack = new CallBack<long>((long skinSID) =>
        {
            AddChatTime(channel);
            OnReceiveMyChatData(channel, type, content, skinSID, targetUid, back);
        });

        // When the server has muted the account, the message is stored locally and counted, but it
        // is not passed to ChatNet.
        if (!IsCanChat) {
            sendCallBack(skinId);
            return;
        }

        // When the stored banned flag is set, the message is stored locally without going to
        // ChatNet and without raising the send count.
        if (PlayerPrefsManager.Instance.GetIsClientBanded())
        {
            OnReceiveMyChatData(channel, type, content, skinId, targetUid, back);
        }
        else
        {
            // On the normal path the local copy and the count are added only in the network
            // callback.
            GameNetBase.getNet<ChatNet>().SendChatInfo((int)channel, content, targetUid, () => { sendCallBack(skinId); });
        }

        
    }

    /// <summary>
    /// Returns false and shows the remaining wait while the channel's cooldown is still running.
    /// For example, with a world cooldown of 10, a last send at 100 and now at 104, it shows 10 - 4
    /// = 6. A channel with no branch here always passes.
    /// </summary>
    bool CheckChatTimeLimit(long lastTime, ChatChannel channel)
    {
        if (channel == ChatChannel.World && TimeKit.GetNowUnixTime() - lastTime < CHAT_TIME_INTERNAL_WORLD)
        {
            int time = Mathf.CeilToInt(CHAT_TIME_INTERNAL_WORLD - (TimeKit.GetNowUnixTime() - lastTime));
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_ChatFrequency",time));
            return false;
        }
        else if (channel == ChatChannel.Cross)
        {
            if (TimeKit.GetNowUnixTime() - lastTime < CHAT_TIME_INTERNAL_CROSS)
            {
                int time = Mathf.CeilToInt(CHAT_TIME_INTERNAL_CROSS - (TimeKit.GetNowUnixTime() - lastTime));
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_ChatFrequency", time));
                return false;
            }
        }
        else if (channel == ChatChannel.Country)
        {
            if (TimeKit.GetNowUnixTime() - lastTime < CHAT_TIME_INTERNAL_COUNTRY)
            {
                int time = Mathf.CeilToInt(CHAT_TIME_INTERNAL_COUNTRY - (TimeKit.GetNowUnixTime() - lastTime));
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_ChatFrequency", time));
                return false;
            }
        }
        else if (channel == ChatChannel.Union)
        {
            if (TimeKit.GetNowUnixTime() - lastTime < CHAT_TIME_INTERNAL_UNION)
            {
                int time = Mathf.CeilToInt(CHAT_TIME_INTERNAL_UNION - (TimeKit.GetNowUnixTime() - lastTime));
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_ChatFrequency", time));
                return false;
            }
        }
        else if (channel == ChatChannel.Private && TimeKit.GetNowUnixTime() - lastTime < CHAT_TIME_INTERNAL_PRIVATE)
        {
            int time = Mathf.CeilToInt(CHAT_TIME_INTERNAL_PRIVATE - (TimeKit.GetNowUnixTime() - lastTime));
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_ChatFrequency", time));
            return false;
        }
        return true;
    }

    /// <summary>
    /// 检查是否广告词
    /// </summary>
    /// <param name="content"></param>
    /// <returns>true:广告词 false:正常</returns>
    bool CheckIsADStatement(string content)
    {
        // Counts repeats of the same text by its GameUtils.Adler32 checksum. For example, with
        // AdCanRepeatCount 2, the first and second sends return false and the third returns true.
        byte[] contentBytes = System.Text.Encoding.Default.GetBytes(content);
        uint contentAdler = GameUtils.Adler32(contentBytes);

        int CurCountTimes;
        if (ADRecordDatas.TryGetValue(contentAdler, out CurCountTimes))
        {
            CurCountTimes ++;
            ADRecordDatas[contentAdler] = CurCountTimes;
            if (CurCountTimes> AdCanRepeatCount)
            {
                //广告词
                return true;
            }
            return false;
        }
        else
        {
            // At capacity, the oldest checksum in AdRecordOrderKeys is removed from both
            // collections before the new one is recorded. This keeps the dictionary and the order
            // list in step.
            if (ADRecordDatas.Count >= AdMaxRecordCount)
            {
                //超过记录数
                ADRecordDatas.Remove(AdRecordOrderKeys[0]);
                AdRecordOrderKeys.RemoveAt(0);
            }
            //本字符第一次出现
            ADRecordDatas.Add(contentAdler,1);
            AdRecordOrderKeys.Add(contentAdler);
            return false;
        }
    }

    /// <summary>
    /// Stores the player's own message. Setting m_nLastChatTime here starts the cooldown that the
    /// next SendChatData checks.
    /// </summary>
    public void OnReceiveMyChatData(ChatChannel channel, ChatMsgType type, string content, long skinId, string targetUid, CallBack<object> back)
    {
        //封装自己数据，并将自己的消息添加到消息缓存
        ChatBaseData data = ParseMyChatMsg(channel, content, type, skinId);
        ChatData chatdata = null;
        //保存最后聊天时间
        m_nLastChatTime[channel] = TimeKit.GetNowUnixTime();
        // Public messages are trimmed and stored like pushed ones, without a read-state update.
        // Private messages go through the contact list under targetUid.
        if (channel != ChatChannel.Private)
        {
            ChatChannel key = channel;
            if (!m_nDataDic.ContainsKey(key))
            {
                ChatData chatData = new ChatData(key);
                m_nDataDic[key] = chatData;
            }
            chatdata = m_nDataDic[key];
            if (chatdata.ChatMsgList.Count >= CHAT_MSG_MAX_COUNT)
            {
                chatdata.RemoveOldChatMsg();
            }
            chatdata.AddChatMsg(data);

            UpdateNewestMsg(channel, data);
        }
        else
        {
            OnReceivePrivateChatData(data, targetUid);
        }

        // back receives the stored ChatBaseData.
        if (back != null)
            back(data);
    }

    /// <summary>
    /// A value of 0 allows chat, and the stored banned flag is set to the opposite. This is the one
    /// place where that flag can be cleared.
    /// </summary>
    public void OnReceiveChatLimit(ErlByte array)
    {
        IsCanChat = GameUtils.Str2Int(array.getValueString()) == 0 ? true : false;
        PlayerPrefsManager.Instance.SetClientBanded(!IsCanChat);
    }


    /// <summary>
    /// 接受推送的聊天信息
    /// </summary>
    /// <param name="array"></param>
    public void OnReceiveOthersChatData(ErlArray array)
    {
        // Pushes that arrive before the login packet has been processed are dropped. The others
        // are marked unread whatever the saved last-open times say.
        if (!m_bIsInitFinish)
        {
            return;
        }

        List<ChatBaseData> PushMsgs = new List<ChatBaseData>();

        int count = array.Value.Length;
        for (int i = 0; i < count; i++)
        {
            ErlArray arr = array.Value[i] as ErlArray;
            ChatBaseData data = ParseOthersChatMsg(arr);
            //从推送过来的聊天消息，从未读取过
            data.UpdateLookState(false);
            ChatData chatdata = null;

            //如果在黑名单里，就不弹
            if (m_nBlackUidList.Contains(data.UserInfo.Uid))
            {
                continue;
            }

            //去除自己的推送
            if (PlayerModel.Inst.Uid == data.UserInfo.Uid) {
                continue;
            }
            // The player's own pushes were skipped just above. Their local copy comes from
            // OnReceiveMyChatData.
            if (data.Channel != ChatChannel.Private)
            {
                ChatChannel key = data.Channel;
                if (!m_nDataDic.ContainsKey(key))
                {
                    ChatData chatData = new ChatData(key);
                    m_nDataDic[key] = chatData;
                }
                chatdata = m_nDataDic[key];
                if (chatdata.ChatMsgList.Count >= CHAT_MSG_MAX_COUNT)
                {
                    chatdata.RemoveOldChatMsg();
                }
                chatdata.AddChatMsg(data);

                UpdateNewestMsg(data.Channel, data);
            }
            else
            {
                // For a pushed private message the sender is the conversation partner, so the
                // sender's uid picks the contact.
                OnReceivePrivateChatData(data, data.UserInfo.Uid);
            }
            PushMsgs.Add(data);
        }
        // One event carries every message that was accepted. Nothing is dispatched when all of
        // them were filtered out.
        if (PushMsgs.Count > 0)
        {
            YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.ChatView_MsgUpdate, PushMsgs);
        }
    }

    /// <summary>
    /// Adds a union red-pack message. DecodeSpecialText turns its {redpack:sid} tag into localized
    /// text. isNet limits the float tip to red packs from other players.
    /// </summary>
    public void OnReceiveRedPackData(RedPackSociatyData _data, bool isNet)
    {
        ChatBaseData data;
        ChatData chatData = null;
        //保存最后聊天时间
        List<ChatBaseData> PushMsgs = new List<ChatBaseData>();
        // A red pack also sets the union send time, so it restarts the union cooldown.
        m_nLastChatTime[ChatChannel.Union] = TimeKit.GetNowUnixTime();

        string redPackMsg = "{redpack:" + _data.activitySid  + "}";
        if (_data.senderUid.ToString() == PlayerModel.Inst.Uid)
        {
            //自身发红包
            data = ParseMyChatMsg(ChatChannel.Union, redPackMsg, ChatMsgType.Text, 0);
            // The own-message parser stamps the current time. That time is replaced with the red
            // pack's send time and the display string built from it.
            data.Time = _data.sendTime;
            data.SendTime = GameUtils.GetTime(data.Time);
        }
        else
        {
            //别人的红包
            data = new ChatBaseData();
            data.UpdateOtherData(ChatChannel.Union, _data.senderUid.ToString(), _data.head, _data.senderName, (PlayerCountry)_data.country, _data.senderLv, _data.vipLv, _data.sendTime, redPackMsg, 0, "", "", 0);
            DecodeSpecialText(data);
            data.UpdateLookState(false);
        }

        if (!m_nDataDic.ContainsKey(ChatChannel.Union))
        {
            //对第一条聊天进行初始化
            ChatData cData = new ChatData(ChatChannel.Union);
            m_nDataDic[ChatChannel.Union] = cData;
        }
        //加入红包信息
        data.UpdateRedPack(true, _data);
        // The red-pack details were attached just above, after decoding, and the message is stored
        // after the usual trim.
        chatData = m_nDataDic[ChatChannel.Union];
        if (chatData.ChatMsgList.Count >= CHAT_MSG_MAX_COUNT)
        {
            chatData.RemoveOldChatMsg();
        }
        chatData.AddChatMsg(data);

        //拼戏信息用于更新聊天界面的红包
        UpdateNewestMsg(ChatChannel.Union, data);
        PushMsgs.Add(data);
        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.ChatView_MsgUpdate, PushMsgs);

        // These config lookups run only after the message has been stored and dispatched.
        RedPackConfig activityConfig = ConfigManager.Instance.GetConfigFromDic<RedPackConfig>(_data.activitySid);
        string redpackName = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(activityConfig.itemId).name;


        if (isNet && _data.senderUid.ToString() != PlayerModel.Inst.Uid)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("RedPack_Tips", _data.senderName, redpackName));
        }
    }

    /// <summary>
    /// Needs at least six values: sender name, item id, receiver name, receiver amount, king name
    /// and king amount. They are joined with ';' into a {redpackRecord:...} tag. For example, A, 7,
    /// B, 3, an empty name and 0 give {redpackRecord:A;7;B;3;;0}.
    /// </summary>
    public void OnRedPackRecordData(ErlArray array) {
        if (array.Value.Length < 6)
        {
            Log.Error("红包记录推送数据错误");
            return;
        }
        string _senderName = array.Value[0].getValueString();
        long _itemId = GameUtils.Str2Long(array.Value[1].getValueString());
        string receicerName = array.Value[2].getValueString();
        int mineCount = GameUtils.Str2Int(array.Value[3].getValueString());
        string _kingName = array.Value[4].getValueString();
        int _kingCount = GameUtils.Str2Int(array.Value[5].getValueString());
        string dataContente = _senderName + ";" + _itemId + ";" + receicerName + ";" + mineCount + ";" + _kingName + ";" + _kingCount;


        string redPackRecordMsg = "{redpackRecord:" + dataContente + "}";
        ChatBaseData data;
        ChatData chatData = null;
        //保存最后聊天时间
        List<ChatBaseData> PushMsgs = new List<ChatBaseData>();
        // Like OnReceiveRedPackData, this also restarts the union cooldown clock.
        m_nLastChatTime[ChatChannel.Union] = TimeKit.GetNowUnixTime();
        //加入红包记录信息
        data = ParseMyChatMsg(ChatChannel.Union, redPackRecordMsg, ChatMsgType.Text, 0);

        // The record was built just above as the player's own message, with skin 0 and the current
        // time.
        if (!m_nDataDic.ContainsKey(ChatChannel.Union))
        {
            //对第一条聊天进行初始化
            ChatData cData = new ChatData(ChatChannel.Union);
            m_nDataDic[ChatChannel.Union] = cData;
        }

        chatData = m_nDataDic[ChatChannel.Union];
        if (chatData.ChatMsgList.Count >= CHAT_MSG_MAX_COUNT)
        {
            chatData.RemoveOldChatMsg();
        }
        chatData.AddChatMsg(data);

        //拼戏信息用于更新聊天界面的红包
        UpdateNewestMsg(ChatChannel.Union, data);
        PushMsgs.Add(data);
        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.ChatView_MsgUpdate, PushMsgs);

    }

    #endregion

    #region 操作频道
    /// <summary>
    /// Removes a public channel's history and its newest list, then tells the view. Private
    /// conversations live in m_nRecentData and are not touched here.
    /// </summary>
    public void ClearChatRecordByChannel(ChatChannel channel)
    {
        if (m_nDataDic.ContainsKey(channel))
        {
            m_nDataDic.Remove(channel);
        }
        if (m_nNewestChatMsg.ContainsKey(channel))
        {
            m_nNewestChatMsg.Remove(channel);
        }
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ChatView_MsgUpdate);
        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.ChatView_NewestMsgUpdate, channel);
    }

    /// <summary>
    /// Finds or creates the conversation for targetUid, moves it to the most recent end, trims it
    /// and appends the message. A new contact is already added at the end, so it needs no
    /// reordering.
    /// </summary>
    void OnReceivePrivateChatData(ChatBaseData data, string targetUid)
    {
        ChatData chatData = GetRecentlyChatData(targetUid);
        if (chatData == null)
        {
            chatData = new ChatData(ChatChannel.Private);
            // The profile stored for a new contact is data.UserInfo, the profile carried by the
            // message.
            m_nRecentData.Add(new KeyValuePair<UserData, ChatData>(data.UserInfo, chatData));
        }
        else
        {
            UpdateRecentlySequence(chatData, data.UserInfo, targetUid);
        }

        if (chatData.ChatMsgList.Count >= PRIVATE_CACHE_MSG_COUNG)
        {
            chatData.RemoveOldChatMsg();
        }

        chatData.AddChatMsg(data);

        UpdateNewestMsg(data.Channel, data);
    }

    /// <summary>
    /// 通过玩家wd查找用户，点击私聊按钮时调用
    /// </summary>
    /// <param name="userUid"></param>
    public void SelectUserToChat(long userUid)
    {
        // Looks the user up on the server by numeric id, then continues with the UserData overload
        // inside the callback.
        CommonModel.Inst.SendFindUserData(userUid, (UserData data) =>
        {
            SelectUserToChat(data);
        });
    }

    /// <summary>
    /// Adds or refreshes the contact. It then opens ChatView on the private tab for this role, or,
    /// if the view is open, tells the view to switch to the role.
    /// </summary>
    public void SelectUserToChat(UserData role)
    {
        AddPrivateChatPlayer(role);
        if (!m_bIsUIOpen)
        {
            m_PreShowChannel = ChatChannel.Private;

            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ChatView, m_PreShowChannel, role);
        }
        else
        {
            YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.ChatView_PrivateChat, role);
        }
    }

    /// <summary>
    /// 在聊天界面添加最近聊天联系人
    /// </summary>
    /// <param name="role"></param>
    public void AddPrivateChatPlayer(UserData role)
    {
        // The same find-or-create as OnReceivePrivateChatData, but it adds no message. The contact
        // therefore appears empty, or moves to the most recent end if it already exists.
        ChatData chatData = GetRecentlyChatData(role.Uid);
        if (chatData == null)
        {
            chatData = new ChatData(ChatChannel.Private);
            m_nRecentData.Add(new KeyValuePair<UserData, ChatData>(role, chatData));
        }
        else
        {
            UpdateRecentlySequence(chatData, role, role.Uid);
        }
        if (chatData.ChatMsgList.Count >= PRIVATE_CACHE_MSG_COUNG)
        {
            chatData.RemoveOldChatMsg();
        }
    }

    /// <summary>
    /// 关闭聊天面板时（在之后不再使用该频道消息），清除过多聊天联系人
    /// </summary>
    void ClearRedudantRecentChatMsg()
    {
        // Trims contacts from the front, which is the least recent end. For example, 12 contacts
        // with a cap of 10 lose the first 2; at exactly 10, nothing is removed.
        if (m_nRecentData.Count >= PRIVATE_CACHE_USER_COUNT)
        {
            m_nRecentData.RemoveRange(0, m_nRecentData.Count - PRIVATE_CACHE_USER_COUNT);
        }
    }

    /// <summary>
    /// Moves the contact at targetUid's index to the end and shifts the others left. For example,
    /// [A, B, C] with A selected becomes [B, C, A].
    /// </summary>
    void UpdateRecentlySequence(ChatData data, UserData user, string targetUid)
    {
        int dataIndex = GetRecentlyChatDataIndex(targetUid);
        if (dataIndex >= 0)
        {
            var previous = m_nRecentData[dataIndex];
            for (int i = dataIndex; i < m_nRecentData.Count-1; ++i)
            {
                m_nRecentData[i] = m_nRecentData[i + 1];
            }
            m_nRecentData[m_nRecentData.Count - 1] = previous;
        }
    }
    #endregion

    #region 播放语音记录
    /// <summary>
    /// Sent back in the ChatplayerStart event, so the view can mark which item is playing.
    /// </summary>
    private int CurChooseItemId;
    /// <summary>
    /// Starts playback through SDKHandler and stores the length and item id that OnStartPlayAudio
    /// reads.
    /// </summary>
    public void PlayerAudio(string vedioUrl, int time, int curItemId)
    {
        m_nCacheAudioLength = time;
        CurChooseItemId = curItemId;
        SDKHandler.inst.playVedio(vedioUrl);
    }

    /// <summary>
    /// On the first clip, saves the current volumes and mutes music and sound. If a clip is already
    /// playing, the saved volumes are kept and the pending finish timer is removed.
    /// </summary>
    public void OnStartPlayAudio()
    {
        // 语音播放期间关闭背景声    双语音时不关闭背景声
        if (!m_bIsPlayingAudio)
        {
            m_bCacheMusicVolume = YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Audio.AudioManager>().MusicVolume;
            m_bCacheSoundVolume = YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Audio.AudioManager>().AudioVolume;
            YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Audio.AudioManager>().MusicVolume = 0f;
            Main.Inst.GetManager<YoukiaUnity.Audio.AudioManager>().AudioVolume = 0f;
        }
        else
        {
            // Removing the earlier timer leaves only one restore pending, timed for the newest
            // clip.
            TimerManager.RemoveTimer(OnPlayAudioFinish);
        }
        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.ChatplayerStart, CurChooseItemId);
        // The restore timer fires after the clip length plus 0.1. For a length of 5 that is 5.1.
        m_bIsPlayingAudio = true;
        //播放完毕后要恢复播放背景音
        TimerManager.AddTimer(m_nCacheAudioLength + 0.1f, OnPlayAudioFinish);
    }

    /// <summary>
    /// Writes back the volumes saved by OnStartPlayAudio and tells the view that playback ended.
    /// </summary>
    void OnPlayAudioFinish()
    {
        // 语音播放完毕后，打开背景声
        m_bIsPlayingAudio = false;
        YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Audio.AudioManager>().MusicVolume = m_bCacheMusicVolume;
        YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Audio.AudioManager>().AudioVolume = m_bCacheSoundVolume;
        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.ChatplayerEnd);
    }

    #endregion

    #region 语音录制
    /// <summary>
    /// Writes back the volumes saved by StarRecordAudio. The queued target uid stays in place for
    /// the success or failure callback.
    /// </summary>
    public void StopRecordVedio( )
    {
        SDKHandler.inst.stopRecordVedio();
        YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Audio.AudioManager>().MusicVolume = m_bCacheMusicVolume;
        YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Audio.AudioManager>().AudioVolume = m_bCacheSoundVolume;
    }

    /// <summary>
    /// Queues the target first. It then starts the recorder with one upload address per mobile
    /// platform, plus quality and maximum length, and finally saves and mutes the volumes.
    /// </summary>
    public void StarRecordAudio(string targetUid = "")
    {
        m_strCacheSendUid.Enqueue(targetUid);

        string serverAndroid = string.Format("{0}{1}", CHAT_AUDIO_SERVER, "/game_center/center_chat/chat_by_android");
        string serverIOS = string.Format("{0}{1}", CHAT_AUDIO_SERVER, "/game_center/center_chat/chat_by_ios");
        SDKHandler.inst.startRecordVedio(serverAndroid,serverIOS,AUDIO_QUALITY,AUDIO_MAX_LENGTH);
        m_bCacheMusicVolume = YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Audio.AudioManager>().MusicVolume;
        m_bCacheSoundVolume = YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Audio.AudioManager>().AudioVolume;
        YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Audio.AudioManager>().MusicVolume = 0f;
        YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Audio.AudioManager>().AudioVolume = 0f;
    }


    /// <summary>
    /// Wraps the url and length as {audio:url=length} and sends it as an Audio message through the
    /// normal SendChatData checks. For example, url "u" and length 12 give {audio:u=12}.
    /// </summary>
    public void SendAuidoMsg(ChatChannel channel, string targetUid, string url, int vedioTime, CallBack<object> callBack)
    {
        string content = string.Format("{0}={1}",url,vedioTime);
        content = "{audio:" + content + "}";

        SendChatData(channel, ChatMsgType.Audio, content, targetUid, false, (object data) =>
        {
            callBack.Invoke(data);
        });
    }

    /// <summary>
    /// Pairs the result with the oldest queued target, restores the volumes and hands the clip to
    /// the view. A clip at or over AUDIO_MAX_LENGTH only triggers a tip and is still dispatched.
    /// </summary>
    public void OnRecordAuioSucceed(string vedioUrl, int vedioTime)
    {
        string sendUid = m_strCacheSendUid.Dequeue();
        YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Audio.AudioManager>().MusicVolume = m_bCacheMusicVolume;
        YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Audio.AudioManager>().AudioVolume = m_bCacheSoundVolume;

        if (vedioTime >= AUDIO_MAX_LENGTH)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Chat_AudioTimeTooLong", AUDIO_MAX_LENGTH));
        }

        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.ChatView_RecordSucceed, vedioUrl, vedioTime, sendUid);
    }

    /// <summary>
    /// Same dequeue and volume restore as the success path, with the failure text shown as a float
    /// tip.
    /// </summary>
    public void OnRecordAudioFail(string failInfo)
    {
        string sendUid = m_strCacheSendUid.Dequeue();
        PopViewManager.Instance.ShowFloatView(failInfo);

        YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Audio.AudioManager>().MusicVolume = m_bCacheMusicVolume;
        YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Audio.AudioManager>().AudioVolume = m_bCacheSoundVolume;

        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.ChatView_RecordFail, sendUid);
    }
    #endregion

    #region 黑名单

    /// <summary>
    /// 从服务器获取黑名单（通过login和主动调用）
    /// </summary>
    /// <param name="back"></param>
    public void SendGetBlackList(CallBack back)
    {
        // Only forwards the request to ChatNet. back is passed through unchanged.
        GameNetBase.getNet<ChatNet>().SendGetBlackList(back);
    }

    /// <summary>
    /// Replaces the profile blacklist, reading eight fields per entry in a fixed order. The uid
    /// filter list is left unchanged.
    /// </summary>
    public void OnReceiveBlackList(ErlArray roles)
    {
        m_nBlackList.Clear();

        int count = roles.Value.Length;
        for (int i = 0; i < count; i++)
        {
            int times = 0;

            ErlArray role = roles.Value[i] as ErlArray;
            string uid = role.Value[times++].getValueString();
            string userName = role.Value[times++].getValueString();
            int head = GameUtils.Str2Int(role.Value[times++].getValueString());
            PlayerCountry country = (PlayerCountry)GameUtils.Str2Int(role.Value[times++].getValueString());
            string country_name = role.Value[times++].getValueString();
            string office_name = role.Value[times++].getValueString();
            int userLevel = GameUtils.Str2Int(role.Value[times++].getValueString());
            int vipLv = GameUtils.Str2Int(role.Value[times++].getValueString());

            UserData data = new UserData();
            //(string uid, string name, int head, int officeLv, string country_name, string office_name, PlayerCountry country, long lastOfflicalTime, int level, int worldStatus, int siegeStatus)
            data.UpdateData(uid, userName, head, vipLv, country_name, office_name, country, 0, 0, userLevel, 0);
            m_nBlackList.Add(data);
            
        }
    }


    /// <summary>
    /// The uid is added locally only after the server call completes. back then runs if one was
    /// given.
    /// </summary>
    public void SendBlackListAdd(string userUid, CallBack back)
    {
        GameNetBase.getNet<ChatNet>().SendBlackList_Add(userUid, () =>
        {
            OnReceiveBlackListAdd(userUid);
            if (back != null)
                back();
        });
    }

    /// <summary>
    /// Only the uid filter list changes, and duplicates are skipped. m_nBlackList keeps its old
    /// profiles until the next OnReceiveBlackList.
    /// </summary>
    void OnReceiveBlackListAdd(string userUid)
    {
        if (!m_nBlackUidList.Contains(userUid))
        {
            m_nBlackUidList.Add(userUid);
        }
    }

    public void SendBlackListRemove(string userUid, CallBack back)
    {
        GameNetBase.getNet<ChatNet>().SendBlackList_Remove(userUid, () =>
        {
            OnReceiveBlackListRemove(userUid);
            if (back != null)
                back();
        });
    }

    /// <summary>
    /// Removes the uid from the filter list, and removes the matching profile from m_nBlackList if
    /// there is one.
    /// </summary>
    void OnReceiveBlackListRemove(string userUid)
    {
        if (m_nBlackUidList.Contains(userUid))
        {
            m_nBlackUidList.Remove(userUid);
        }
        UserData data = GetBlackListUserData(userUid);
        if (data != null)
        {
            m_nBlackList.Remove(data);
        }
    }

    /// <summary>
    /// Checks only the uid filter list, not the profile list.
    /// </summary>
    public bool CheckIsInBlackList(string uid)
    {
        if (m_nBlackUidList.Contains(uid))
        {
            return true;
        }
        return false;
    }
    #endregion

    #region 阅读状态
    /// <summary>
    /// Stores when the player last opened a channel, marks that channel's stored messages as read,
    /// and dispatches ChatView_ClearUnread. Each public channel has its own preference; private
    /// times are kept per contact.
    /// </summary>
    public void SaveChatLastOpenTime(long time, ChatChannel channel, string targetUid = "")
    {
        if (channel == ChatChannel.World)
        {
            PlayerPrefsManager.Instance.SetChatWorldLastTime(time);
        }
        else if (channel == ChatChannel.Cross)
        {
            PlayerPrefsManager.Instance.SetChatCrossLastTime(time);
        }
        else if (channel == ChatChannel.Country)
        {
            PlayerPrefsManager.Instance.SetChatCountryLastTime(time);
        }
        else if (channel == ChatChannel.Union)
        {
            PlayerPrefsManager.Instance.SetChatUnionLastTime(time);
        }
        else if (channel == ChatChannel.Private && !string.IsNullOrEmpty(targetUid))
        {
            //如果存在该玩家，则更新时间，否则就新加一条
            int index = GetRecordIndexInPrivateRecord(m_nCachePrivateChatRecord, targetUid);
            // An existing contact's time is replaced in place. A new contact is appended, and the
            // first entry is dropped when the list is full.
            if (index >= 0)
            {
                m_nCachePrivateChatRecord[index] = new KeyValuePair<string, long>(targetUid, time);
            }
            else
            {
                if (m_nCachePrivateChatRecord.Count >= PRIVATE_CACHE_USER_COUNT)
                {
                    m_nCachePrivateChatRecord.RemoveAt(0);
                }
                m_nCachePrivateChatRecord.Add(new KeyValuePair<string, long>(targetUid, time));
            }

            //保存私聊记录
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // Saved as "uid+time" pairs joined by commas. For example, two contacts give
            // "a+100,b+200".
            for (int i = 0; i < m_nCachePrivateChatRecord.Count; i++)
            {
                builder.Append(string.Format("{0}+{1}", m_nCachePrivateChatRecord[i].Key, m_nCachePrivateChatRecord[i].Value));
                if (i < m_nCachePrivateChatRecord.Count - 1)
                {
                    builder.Append(",");
                }
            }
            PlayerPrefsManager.Instance.SetChatPrivateLastTime(builder.ToString());
        }

        //将对应频道里的记录置为已读
        ClearRecordsUnlookState(channel, targetUid);

        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.ChatView_ClearUnread);
    }

    /// <summary>
    /// 将点击的频道里保存的记录置为已读（取消红点提示）
    /// </summary>
    /// <param name="channel"></param>
    /// <param name="targetUid"></param>
    void ClearRecordsUnlookState(ChatChannel channel, string targetUid)
    {
        // A channel or contact with no stored data is skipped quietly.
        ChatData data = GetChatData(channel, targetUid);
        if (data != null)
        {
            data.ClearUnlookState();
        }
    }

    /// <summary>
    /// Linear search by key. It returns -1 when the uid is absent.
    /// </summary>
    int GetRecordIndexInPrivateRecord(List<KeyValuePair<string, long>> records, string targetUid)
    {
        for (int i = 0; i < records.Count; ++i)
        {
            if (records[i].Key == targetUid)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// 判断消息是否读取过，若读取过再未切换账号，就设置为true
    /// </summary>
    /// <param name="record"></param>
    /// <param name="channel"></param>
    /// <param name="targetUid"></param>
    public void UpdateIsReadState(ChatBaseData record, ChatChannel channel, string targetUid = "")
    {
        // A message counts as read when its time is not later than the saved last-open time. For
        // example, a saved time of 500 marks a message at 500 read and one at 501 unread. A
        // private contact with no saved time is always unread.
        long lastTime = 0;
        if (channel == ChatChannel.World)
        {
            lastTime = PlayerPrefsManager.Instance.GetChatWorldLastTime();
            record.UpdateLookState(record.Time <= lastTime);
        }
        else if (channel == ChatChannel.Cross)
        {
            lastTime = PlayerPrefsManager.Instance.GetChatCrossLastTime();
            record.UpdateLookState(record.Time <= lastTime);
        }
        else if (channel == ChatChannel.Country)
        {
            lastTime = PlayerPrefsManager.Instance.GetChatCountryLastTime();
            record.UpdateLookState(record.Time <= lastTime);
        }
        else if (channel == ChatChannel.Union)
        {
            lastTime = PlayerPrefsManager.Instance.GetChatUnionLastTime();
            record.UpdateLookState(record.Time <= lastTime);
        }
        else if (channel == ChatChannel.Private)
        {
            int index = GetRecordIndexInPrivateRecord(m_nCachePrivateChatRecord, targetUid);
            if (index < 0)
            {
                record.UpdateLookState(false);
            }
            else
            {
                lastTime = m_nCachePrivateChatRecord[index].Value;
                record.UpdateLookState(record.Time <= lastTime);
            }
        }
    }

    /// <summary>
    /// 获取所有频道里未读消息的总数
    /// </summary>
    /// <returns></returns>
    public int GetAllUnreadMsgCount()
    {
        // Adds the unread counts of every public channel and every private conversation.
        int msgCount = 0;
        List<ChatData> datas = new List<ChatData>(m_nDataDic.Values);
        
        for (int i = 0; i < datas.Count; ++i)
        {
            msgCount += datas[i].GetUnreadMsgCount();
        }

        for (int i = 0; i < m_nRecentData.Count; ++i)
        {
            msgCount += m_nRecentData[i].Value.GetUnreadMsgCount();
        }

        return msgCount;
    }

    /// <summary>
    /// 根据频道获取 未读消息 总数
    /// </summary>
    /// <param name="channel"></param>
    /// <returns></returns>
    public int GetUnreadMsgCountByChannelAndUid(ChatChannel channel, string targetUid = "")
    {
        // A public channel uses its ChatData. Private with no uid adds up all contacts; Private
        // with a uid counts that one contact. Missing data counts as 0.
        int msgCount = 0;

        if (channel != ChatChannel.Private)
        {
            ChatData data = GetChatData(channel);
            if (data != null)
            {
                msgCount = data.GetUnreadMsgCount();
            }
        }
        else
        {
            if (string.IsNullOrEmpty(targetUid))
            {
                for (int i = 0; i < m_nRecentData.Count; ++i)
                {
                    msgCount += m_nRecentData[i].Value.GetUnreadMsgCount();
                }
            }
            else
            {
                ChatData data = GetChatData(channel, targetUid);
                if (data != null)
                {
                    msgCount = data.GetUnreadMsgCount();
                }
            }
        }
        return msgCount;
    }

    #endregion

    #region record
    /// <summary>
    /// 解析频道消息中特殊文本
    /// </summary>
    /// <param name="text"></param>
    public string ParseSpecialText(string text)
    {
        //face
        for (int i = 0; i < m_nFaceNameList.Length; ++i)
        {
            // Turns typed face names into {face:N} tags and map coordinates into
            // {localization:x-y} tags before sending. For example, "go 12,34" becomes "go
            // {localization:12-34}" when MapViewController.CheckEnableJump(12, 34) returns true;
            // otherwise the text stays as typed.
            if (text.Contains(m_nFaceNameList[i]))
            {
                string decodeText = string.Format("{0}face:{1}{2}", "{", i + 1, "}");
                // Replace swaps every occurrence, so a face typed twice becomes two tags.
                text = text.Replace(m_nFaceNameList[i], decodeText);
            }
        }
        //标准格式
        System.Text.RegularExpressions.MatchCollection mc = System.Text.RegularExpressions.Regex.Matches(text, @"[0-9]{1,3},[0-9]{1,3}", System.Text.RegularExpressions.RegexOptions.Singleline); //XXX,XXX
        // Matches 1 to 3 digits, an ASCII comma, then 1 to 3 digits. Digits inside longer numbers
        // can match too; for example, "1234,5" yields "234,5".
        foreach (System.Text.RegularExpressions.Match item in mc)
        {
            string value = item.Value;
            string[] array = value.Split(',');
            if (array.Length > 1 && array[0].Length<=4 && array[1].Length<=4)
            {
                int x = GameUtils.Str2Int(array[0]);
                int y = GameUtils.Str2Int(array[1]);
                if (MapViewController.CheckEnableJump(x, y) == true)
                {
                    string localization = string.Format("{0}localization:{1}-{2}{3}", "{", array[0], array[1], "}");
                    // Replace swaps every copy of the matched text at once.
                    text = text.Replace(item.Value, localization);
                }
            }
        }
        //全角格式XXX，XXX
        System.Text.RegularExpressions.MatchCollection mc2 = System.Text.RegularExpressions.Regex.Matches(text, @"[0-9]{1,3}，[0-9]{1,3}", System.Text.RegularExpressions.RegexOptions.Singleline); //XXX,XXX
        // Same handling for a full-width comma. It produces the same tag with a hyphen.
        foreach (System.Text.RegularExpressions.Match item in mc2)
        {
            string value = item.Value;
            string[] array = value.Split('，');
            if (array.Length > 1 && array[0].Length <= 4 && array[1].Length <= 4)
            {
                int x = GameUtils.Str2Int(array[0]);
                int y = GameUtils.Str2Int(array[1]);
                if (MapViewController.CheckEnableJump(x, y) == true)
                {
                    string localization = string.Format("{0}localization:{1}-{2}{3}", "{", array[0], array[1], "}");
                    text = text.Replace(item.Value, localization);
                }
            }
        }
        return text;
    }

    /// <summary>
    /// 解析消息体中的特殊文本
    /// </summary>
    /// <param name="data"></param>
    void DecodeSpecialText(ChatBaseData data)
    {
        // Runs every decoder over the content in a fixed order and writes the final text and flags
        // back onto data. A decoder leaves the text unchanged when its tag is absent. The battle,
        // red-pack and red-pack record decoders can return entirely new text, which drops earlier
        // edits.
        bool bIsReport = false;
        long battleUid = 0;
        bool bLocaliationState = false;
        bool bAudio = false;
        string audioUrl = "";
        int audioLength = 0;
        // Compares the sender uid with the player's own. The result is passed to the battle
        // decoder.
        bool bIsSelf = (data.UserInfo.Uid == PlayerModel.Inst.Uid);
        bool bUnionMsg = false;
        string unionUid = "";
        bool bUnionDefenceMsg = false;
        bool bRedPack = false;
        int redItemId = 0;

        bool bRedRecord = false;
        string recordSenderName = "";
        string recordItemId = "";
        string recordReceicerName = "";
        string recorgMineCount = "";
        string recordKingName = "";
        string recordKingCount = "";

        PlayerCountry unionCountry = PlayerCountry.None;
        //表情解析
        string text = DecodeFaceText(data.Content);

        //解析超级链接信息
        text = DecodeUnionText(text, ref bUnionMsg, ref unionUid, ref unionCountry);

        int unionDefencePosX = 0;
        int unionDefencePosY = 0;
        text = DecodeUnionDefenceText(text, ref bUnionDefenceMsg, ref unionDefencePosX, ref unionDefencePosY);

        text = DecodeLocationText(text, ref bLocaliationState);
        //战报转化
        text = DecodeBattleReportText(text, bIsSelf, ref bIsReport, ref battleUid);
        //语音解析
        text = DecodeAudioMsgText(text, ref bAudio, ref audioUrl, ref audioLength);
        //解析红包
        text = DecodeRedPackText(text, ref bRedPack, ref redItemId, data.UserInfo.Name);
        //解析红包记录
        text = DecodeRedPackRecordText(text, ref bRedRecord, ref recordSenderName, ref recordItemId, ref recordReceicerName, ref recorgMineCount, ref recordKingName, ref recordKingCount);


        // Only audio messages get a url and length. The other flags are written every time, and
        // are false when their tag was absent.
        if (bAudio)
        {
            data.UpdateAudioMsg(audioUrl, audioLength);
        }

        data.Content = text;
        data.UpdateBattleReport(bIsReport, battleUid);
        data.UpdateLocaliationState(bLocaliationState);
        data.UpdateUnionMsg(bUnionMsg, unionUid, unionCountry);
        data.UpdateUnionDefenceMsg(bUnionDefenceMsg, unionDefencePosX, unionDefencePosY);

        data.UpdateRedPackRecord(bRedRecord, recordSenderName, recordItemId, recordReceicerName, recorgMineCount, recordKingName, recordKingCount);
    }
    
    /// <summary>
    /// Replaces each {face:N} with the quad rich text. For example, {face:7} becomes &lt;quad
    /// name=emoji (7) size=32 /&gt;. The i-th match takes the i-th value returned by
    /// GameUtils.ReplaceRegax.
    /// </summary>
    string DecodeFaceText(string text)
    {
        System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("{face:[0-9]+?}");
        if (reg.IsMatch(text))
        {
            List<string> contents = GameUtils.ReplaceRegax(text, "{face:", "}");
            var mc = System.Text.RegularExpressions.Regex.Matches(text, "{face:[0-9]+?}");
            int i = 0;
            foreach (System.Text.RegularExpressions.Match item in mc)
            {
                text = text.Replace(item.Value, string.Format(m_strFace_ReplaceText,contents[i]));
                i++;
            }
        }
        return text;
    }

    /// <summary>
    /// Turns {localization:x-y} into GameUtils.ToCoordText("x,y"). The flag is set when at least
    /// one value was extracted.
    /// </summary>
    string DecodeLocationText(string text,ref bool bLocationzationMsg)
    {
        System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("{localization:[0-9]+?-[0-9]+?}", System.Text.RegularExpressions.RegexOptions.Singleline);
        if (reg.IsMatch(text))
        {
            List<string> contents = GameUtils.ReplaceRegax(text, "{localization:", "}");
            var mc = System.Text.RegularExpressions.Regex.Matches(text, "{localization:[0-9]+?-[0-9]+?}");
            int i = 0;
            foreach (System.Text.RegularExpressions.Match item in mc)
            {
                text = text.Replace(item.Value, GameUtils.ToCoordText(contents[i].Replace('-',',')));
                i++;
            }
            bLocationzationMsg = (contents.Count > 0);
        }
        return text;
    }

    /// <summary>
    /// Removes each {unionMsg:uid,country} tag and appends a join link. Only the first tag supplies
    /// the uid and the country; for example, {unionMsg:88,2} sets unionUid "88" and country 2.
    /// </summary>
    string DecodeUnionText(string text, ref bool bUnionMsg, ref string unionUid,ref PlayerCountry unionCountry)
    {
        System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("{unionMsg:[0-9]+?,[0-9]+?}", System.Text.RegularExpressions.RegexOptions.Singleline);
        if (reg.IsMatch(text))
        {
            List<string> contents = GameUtils.ReplaceRegax(text, "{unionMsg:", "}");
            if (contents.Count <= 0)
            {
                return text;
            }
            //替换掉原本文本
            var mc = System.Text.RegularExpressions.Regex.Matches(text, "{unionMsg:[0-9]+?,[0-9]+?}");
            foreach (System.Text.RegularExpressions.Match item in mc)
            {
                text = text.Replace(item.Value, "");
            }

            //添加xml信息
            text += string.Format(" {0}", string.Format("<a href={0}><color=#73fb3e>{0}</color></a>", Lang.get("Chat_ClickToJoin")));

            string postionDetail = contents[0];

            string[] ary = postionDetail.Split(',');
            // The link text was appended before this check, so it stays even when the flag is not
            // set.
            if (ary.Length < 2)
            {
                return text;
            }

            unionUid = ary[0];
            unionCountry = (PlayerCountry)GameUtils.Str2Int(ary[1]);
            bUnionMsg = true;
        }
        return text;
    }

    /// <summary>
    /// Takes x and y from the first {unionDefenceMsg:x-y} tag, removes every such tag and appends a
    /// defence link. For example, {unionDefenceMsg:10-20} sets 10 and 20.
    /// </summary>
    string DecodeUnionDefenceText(string text, ref bool bUnionDefenceMsg, ref int posX, ref int posY)
    {
        System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("{unionDefenceMsg:[0-9]+?-[0-9]+?}", System.Text.RegularExpressions.RegexOptions.Singleline);
        if (reg.IsMatch(text))
        {
            List<string> contents = GameUtils.ReplaceRegax(text, "{unionDefenceMsg:", "}");
            if (contents.Count <= 0)
            {
                return text;
            }
            //替换掉原本文本
            var mc = System.Text.RegularExpressions.Regex.Matches(text, "{unionDefenceMsg:[0-9]+?-[0-9]+?}");
            List<string> unionDefenceContents = GameUtils.ReplaceRegax(text, "{unionDefenceMsg:", "}");
            if (unionDefenceContents.Count <= 0)
            {
                return text;
            }
            string defenceInfo = unionDefenceContents[0];
            string[] pos = defenceInfo.Split('-');
            // Any result other than exactly two parts leaves the text and the outputs unchanged.
            if (pos.Length != 2)
            {
                return text;
            }

            posX = GameUtils.Str2Int(pos[0]);
            posY = GameUtils.Str2Int(pos[1]);
            bUnionDefenceMsg = true;

            //添加xml信息
            foreach (System.Text.RegularExpressions.Match item in mc)
            {
                text = text.Replace(item.Value, "");
            }
            text += string.Format(" {0}", string.Format("<a href={0}><color=#73fb3e>{0}</color></a>", Lang.get("Chat_ClickToDefence")));
            
        }
        return text;
    }    

    /// <summary>
    /// Expects a {battle:uid,first,rest...} tag at the end of the text. The first field after the
    /// uid becomes the shown line, and the remaining fields are joined with commas on the next
    /// line. For example, {battle:5,Win,nice,game} shows "Win" and then "nice,game", and sets
    /// battleUid to 5.
    /// </summary>
    string DecodeBattleReportText(string text, bool bIsSelf, ref bool bReport, ref long battleUid)
    {
        System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"{battle:[0-9]+?,.*,.*}$", System.Text.RegularExpressions.RegexOptions.Singleline);
        if (!reg.IsMatch(text))
        {
            return text;
        }

        List<string> contents = GameUtils.ReplaceRegax(text, "{battle:", "}");
        if(contents.Count <=0)
        {
            return text;
        }

        string battleResult = contents[0];

        string[] ary = battleResult.Split(',');
        if(ary.Length<3)
        {
            return text;
        }

        battleUid = GameUtils.Str2Long(ary[0]);

        // A battle uid of 0 is treated as no report, and the text is kept as it was.
        if(battleUid == 0)
        {
            return text;
        }

        string shareText = ary[1];//消息内容

        text = shareText;

        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for(int i = 2; i<ary.Length; i++ )
        {
            sb.Append(ary[i]);
            if (ary.Length - 1 > i)
            {
                sb.Append(',');
            }
        }

        string battle = sb.ToString();//战报内容

        // Both branches give the same layout: the first line, then the rest on a new line when
        // there is any.
        if (bIsSelf)
        {
            if (battle != "")
            {
                text = string.Format("{0}\n{1}", text, battle);
            }
            else
            {
                text = string.Format("{0}", text);
            }

        }
        else
        {
            if (battle != "")
            {
                text = string.Format("{0}\n{1}", text, battle);
            }
            else
            {
                text = string.Format("{0}", text);
            }
        }

        bReport = true;

        return text;
    }

    /// <summary>
    /// A {redpack:sid} tag at the end of the text replaces the whole text. The new text is the
    /// localized new-red-pack line naming userName and the item name found through the
    /// RedPackConfig row sid.
    /// </summary>
    string DecodeRedPackText(string text, ref bool bRed, ref int redItemId, string userName)
    {
        System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"{redpack:[0-9]+?}$", System.Text.RegularExpressions.RegexOptions.Singleline);
        if (!reg.IsMatch(text))
        {
            return text;
        }

        List<string> contents = GameUtils.ReplaceRegax(text, "{redpack:", "}");
        if (contents.Count <= 0)
        {
            return text;
        }

        string redResult = contents[0];

        redItemId = GameUtils.Str2Int(redResult);

        bRed = true;

        RedPackConfig activityConfig = ConfigManager.Instance.GetConfigFromDic<RedPackConfig>(redItemId);
        string redpackName = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(activityConfig.itemId).name;
        return Lang.get("Chat_RedPackNewMsg", userName, redpackName);
    }

    /// <summary>
    /// Expects six ';' fields, with the second, fourth and sixth numeric. An empty king name gives
    /// the receiver line; otherwise it gives the king line. For example, "A;7;B;3;;0" gives the
    /// receiver line for B.
    /// </summary>
    string DecodeRedPackRecordText(string text, ref bool bRedRecord, ref string _senderName, ref string _itemId, ref string receicerName, ref string mineCount, ref string _kingName, ref string _kingCount)
    {

        System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"{redpackRecord:.*?;[0-9]+?;.*?;[0-9]+?;.*?;[0-9]+?}$", System.Text.RegularExpressions.RegexOptions.Singleline);
        if (!reg.IsMatch(text))
        {
            return text;
        }

        List<string> contents = GameUtils.ReplaceRegax(text, "{redpackRecord:", "}");
        if (contents.Count <= 0)
        {
            return text;
        }

        string redResult = contents[0];
        string[] ary = redResult.Split(';');
        if (ary.Length < 5)
        {
            Log.Error(text);
            return text;
        }
        bRedRecord = true;
        _senderName = ary[0];
        _itemId = ary[1];
        receicerName = ary[2];
        mineCount = ary[3];
        _kingName = ary[4];
        _kingCount = ary[5];

        string chatString = "";

        // The item id is resolved through the spring red-packet activity to a RedPackConfig row
        // and an item name.
        RedPackActivityData activityData = ActivityModel.Inst.GetActivityByScriptName("active_spring_red_packet") as  RedPackActivityData;
        RedPackSociatyData redpackData = activityData.GetSociatyDataForItemID(GameUtils.Str2Long(_itemId));
        RedPackConfig activityConfig = ConfigManager.Instance.GetConfigFromDic<RedPackConfig>(redpackData.activitySid);
        string redpackName = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(activityConfig.itemId).name;
        if (_kingName == "") {
            chatString = Lang.get("Chat_RedPackRecord", receicerName, _senderName, redpackName, mineCount);
        }
        else
        {
            chatString = Lang.get("Chat_RedPackRecordKing", _senderName, _kingName, _kingCount);
        }

        return chatString;
    }

    /// <summary>
    /// Extracts the url and length from {audio:url=length} without changing the text. It splits on
    /// '=', taking the first part as the url and the second as the length.
    /// </summary>
    string DecodeAudioMsgText(string text, ref bool bAudio, ref string audioUrl, ref int audioLength)
    {
        System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("{audio:.*?=[0-9]+?}", System.Text.RegularExpressions.RegexOptions.Singleline);
        if (reg.IsMatch(text))
        {
            List<string> contents = GameUtils.ReplaceRegax(text, "{audio:", "}");
            if (contents.Count <= 0)
            {
                return text;
            }
            string audioResult = contents[0];
            string[] array = audioResult.Split('=');
            if (array.Length < 2)
            {
                return text;
            }
            bAudio = true;
            audioUrl = array[0];
            audioLength = GameUtils.Str2Int(array[1]);
        }
        return text;
    }

    /// <summary>
    /// 解析特殊功能
    /// </summary>
    /// <returns></returns>
    public bool OnClickSpecFuntion(string link)
    {
        // Handles a clicked link. It strips full-width and ASCII parentheses, then accepts exactly
        // two comma-separated numbers of up to four characters each that pass CheckEnableJump. It
        // closes the chat, minimap and national windows and guides the map there; for example,
        // "(12,34)" jumps to 12, 34. It returns true only when a jump happened.
        link = link.Replace("（", "");
        link = link.Replace("）", "");
        link = link.Replace("(", "");
        link = link.Replace(")", "");
        System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("[0-9]+?,[0-9]+", System.Text.RegularExpressions.RegexOptions.Singleline);
        if (reg.IsMatch(link))
        {
            string[] info = link.Split(',');
            if (info.Length == 2)
            {
                if (info[0].Length <= 4 && info[1].Length <= 4)  //小于5位坐标数字
                {
                    int x = GameUtils.Str2Int(info[0]);
                    int y = GameUtils.Str2Int(info[1]);
                    bool bJumpEnable = MapViewController.CheckEnableJump(x, y);

                    if (bJumpEnable == true)
                    {
                        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.ChatView_Close);
                        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.MiniMapWindowClose);
                        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.NationalWindowClose);

                        FunctionGuide.Instance.GuideMapView_Pos(x, y, null, MapJumpType.JustShowSelect);

                        return true;
                    }
                }
                else
                    Log.Warning("The localization is not available!");
            }
        }
        return false;
    }

    /// <summary>
    /// Builds {battle:uid,shareFormat,comment} from a mail's report and sends it as text.
    /// DecodeBattleReportText on the receiving side shows the share format line first and the
    /// comment below it.
    /// </summary>
    public void ShareBattleReport(MailData mailData,string shareContent, ChatChannel channel, string targetUid = "")
    {
        string chatContent = shareContent;
        BattleReportData reportData = new BattleReportData();
        reportData.InitBattleData(mailData.Uid, mailData.Attachment as ErlArray, mailData);
        long battleUid = reportData.Uid;
        string strInfo = MailData.GetShareFormat(mailData);
        string strBattle = string.Format("{0},{1},{2}", battleUid, strInfo,chatContent);
        chatContent = "{battle:" + strBattle + "}";

        SendChatData(channel, ChatMsgType.Text, chatContent, targetUid, false, (object args) =>
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_ShareSucceed"));
        });
    }

    /// <summary>
    /// Sends {redpack:data} as a text message. The tag is the whole content, and success shows a
    /// tip.
    /// </summary>
    public void ShareRedPack(string redpackData,string shareContent, ChatChannel channel, string targetUid = "")
    {
        string chatContent = shareContent;
        chatContent = "{redpack:" + redpackData +  "}";

        SendChatData(channel, ChatMsgType.Text, chatContent, targetUid, false, (object args) =>
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_RedPackSucceed"));
        });
    }

    /// <summary>
    /// Sends {redpackRecord:data} as a text message, with an empty callback.
    /// </summary>
    public void ShareRedPackRecord(string redpackRecordData, string shareContent, ChatChannel channel, string targetUid = "")
    {
        string chatContent = shareContent;
        chatContent = "{redpackRecord:" + redpackRecordData + "}";

        SendChatData(channel, ChatMsgType.Text, chatContent, targetUid, false, (object args) =>
        {
        });
    }

    /// <summary>
    /// Requests the report detail; in the reply, index 0 is the mail data and index 1 the
    /// attachment. The report view gets a callback that wires the review button to load and open
    /// the battle replay.
    /// </summary>
    public void ShowBattleReport(string roleUid, long battleUid)
    {
        if (string.IsNullOrEmpty(roleUid) || battleUid == 0)
            return;

        GameNetBase.getNet<BattleReportNet>().GetReportDetail(roleUid, battleUid.ToString(),
        (ErlArray erlArray) =>
        {
            UnityEngine.Events.UnityAction showView = () =>
            {
                BattleReportView view = BattleReportView.GetThis().GetComponent<BattleReportView>();
                view.SetBtnReviewCallBack(() =>
                {
                    BattleReportData data = new BattleReportData();
                    data.InitBattleData(battleUid, erlArray.Value[1] as ErlArray, null);
                    // These static fields pass the replay data to the battle page. They are set
                    // before the loading screen starts.
                    SGGame.s_BattleData = data.BattleData;
                    SGGame.IsBattleReport = true;
                    SGGame.ReportBattleRet = data.Result;

                    LoadingController.LoadingImage = "Textures/loadingbg";
                    YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Stage.StageManager>().CurrentStage.ShowLoading(() =>
                    {
                        // Set inside the loading callback, together with hiding the chat and
                        // report windows.
                        FromChatModel = true;
                        ShowWindowManager.Instance.HideWindow(Def.eWindowType.ChatView);
                        ShowWindowManager.Instance.HideWindow(Def.eWindowType.BattleReportView);
                        LoadingController.LoadingImage = "";
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.TS_BattlePage);
                    }, 0, eSceneType.BattleReport);
                });
                view.HideShareBtn();
            };

            MailData mailData = new MailData();
            mailData.ParseData(erlArray.Value[0] as ErlArray);
            mailData.Attachment = erlArray.Value[1] as ErlArray;
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.BattleReportView, mailData, null, showView);
        });
    }

    /// <summary>
    /// Refuses with a tip when the union feature is locked or the union's country differs. If
    /// MySociatyData.Uid shows the player is already in a union, the tip says whether it is the
    /// same union or another. Otherwise it closes chat and opens JoinSociatyWindow.
    /// </summary>
    public void ShowUnionRecommend(string unionUid, PlayerCountry country)
    {
        if (!FunctionModel.Instance.IsOpen(FUNCTION_ID.SociatySystem, false))
        {
            int openLv = FunctionModel.Instance.GetUserLv(FUNCTION_ID.SociatySystem);
            PopViewManager.Instance.ShowFloatView(Lang.get("Chat_Tip_Union_4", openLv));
            return;
        }
        if(PlayerModel.Inst.Country != country)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Chat_Tip_Union_1"));
            return;
        }
        if (SociatySystemModel.Inst.MySociatyData.Uid != "0")
        {
            if (SociatySystemModel.Inst.MySociatyData.Uid == unionUid)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Chat_Tip_Union_3"));
            }
            else
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Chat_Tip_Union_2"));
            }
        }
        else {
            YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.ChatView_Close);
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.JoinSociatyWindow, unionUid);
        }
    }
    #endregion

    #region 主界面接口
    /// <summary>
    /// Keeps a short rolling list per channel for the main view. With MAINPAGE_SHOWCOUNT 3, [a, b,
    /// c] plus d becomes [b, c, d]. Every add dispatches ChatView_NewestMsgUpdate.
    /// </summary>
    void UpdateNewestMsg(ChatChannel channel, ChatBaseData baseData)
    {
        if (!m_nNewestChatMsg.ContainsKey(channel))
        {
            m_nNewestChatMsg[channel] = new List<ChatBaseData>();
        }
        if (m_nNewestChatMsg[channel].Count >= MAINPAGE_SHOWCOUNT)
        {
            m_nNewestChatMsg[channel].RemoveAt(0);
        }
        m_nNewestChatMsg[channel].Add(baseData);
        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.ChatView_NewestMsgUpdate, channel);
    }

    /// <summary>
    /// 根据频道获取 最新缓存数据
    /// </summary>
    /// <param name="channel"></param>
    /// <returns></returns>
    public List<string> GetNewestDataByChannel(ChatChannel channel)
    {
        // Formats the newest list as lines for the main view. Text gets a channel label, sender
        // name and content; other types get a fixed audio label; GM text gets a system prefix with
        // coloured content.
        List<string> datas = new List<string>();
        if (m_nNewestChatMsg.ContainsKey(channel))
        {
            for (int i = 0; i < m_nNewestChatMsg[channel].Count; i++)
            {
                string userName = m_nNewestChatMsg[channel][i].UserInfo.Name;
                string channelName = "";
                if (channel == ChatChannel.World)
                {
                    channelName = Lang.get("Chat_WorldMsg");
                }
                else if (channel == ChatChannel.Union)
                {
                    channelName = Lang.get("Chat_UnionMsg");
                }
                else if (channel == ChatChannel.Country)
                {
                    channelName = Lang.get("Chat_CountryMsg");
                }
                else if (channel == ChatChannel.Private)
                {
                    channelName = Lang.get("Chat_PrivateMsg");
                }
                else if (channel == ChatChannel.Cross)
                {
                    channelName = Lang.get("Chat_CrossMsg");
                }
                if (m_nNewestChatMsg[channel][i].Type == ChatMsgType.Text)
                {
                    if (m_nNewestChatMsg[channel][i].IsGM)
                    {
                        datas.Add(string.Format("{0}<color=#d9c02b>{1}</color>", Lang.get("Chat_SystemName"), m_nNewestChatMsg[channel][i].Content));
                    }
                    else {
                        datas.Add(string.Format("{0}{1}:{2}", channelName, userName, m_nNewestChatMsg[channel][i].Content));
                    }
                }
                else
                {
                    datas.Add(string.Format("{0}{1}:{2}", channelName, userName, Lang.get("Chat_AudioMsg")));
                }
            }
        }
        return datas;
    }
    #endregion

    #region 其他公共接口

    /// <summary>
    /// 获取世界聊天剩下免费次数
    /// </summary>
    /// <returns></returns>
    public int GetRemainFreeTime()
    {
        // Free world messages left today. For example, 5 free and 3 sent gives 2, and 7 sent gives
        // 0 rather than a negative number.
        int vipNum = VIPModel.Inst.GetWorldChatFreeTime();
        int haveChatCount = GetChatTime(ChatChannel.World);
        if (vipNum >= haveChatCount)
        {
            return vipNum - haveChatCount;
        }
        return 0;
    }

    /// <summary>
    /// 获取当前世界聊天要花费的黄金数
    /// </summary>
    public int GetCurWorldChatCost()
    {
        // Charges WORLD_CHAT_COST once the count reaches the free allowance. For example, with 5
        // free, 5 sent already costs and 4 sent is still free.
        int vipNum = VIPModel.Inst.GetWorldChatFreeTime();
        if (GetChatTime(ChatChannel.World) >= vipNum)
            return WORLD_CHAT_COST;
        else
            return 0;
    }
    #endregion

    #region 界面打开方法
    /// <summary>
    /// 打开聊天界面
    /// </summary>
    /// <param name="preShowChannel">默认打开的频道</param>
    /// <param name="user">是否是与玩家聊天</param>
    public void OpenPanel(ChatChannel preShowChannel = ChatChannel.World, UserData user = null)
    {
        // While on a cross server, World, Country and Private requests are redirected to Cross. A
        // Union request without a union shows a tip and leaves the panel state unchanged.
        if(CrossBattleModel.Inst.IsInServer)
        {
            if (preShowChannel == ChatChannel.World || preShowChannel == ChatChannel.Country || preShowChannel == ChatChannel.Private)
            {
                preShowChannel = ChatChannel.Cross;
            }
        }

        if (preShowChannel == ChatChannel.Union && !SociatySystemModel.Inst.HasSociaty())
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Chat_TipUnion"));
            return;
        }
        m_PreShowChannel = preShowChannel;
        

        // With a user, SelectUserToChat opens the view on that conversation or switches the open
        // view to it. Without a user, the view opens only if it is not already open.
        if (user != null)
        {
            SelectUserToChat(user);
        }
        else if(!m_bIsUIOpen)
        { 
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ChatView, preShowChannel);
        }

        m_bIsUIOpen = true;
    }

    /// <summary>
    /// Resets the default channel for next time and trims private contacts down to the cap.
    /// </summary>
    public void ClosePanel()
    {
        if (!CrossBattleModel.Inst.IsInServer)
        {
            m_PreShowChannel = ChatChannel.World;
        }
        else
        {
            m_PreShowChannel = ChatChannel.Cross;
        }
        ClearRedudantRecentChatMsg();
        m_bIsUIOpen = false;
    }
    #endregion

    #region 解析数据
    /// <summary>
    /// Reads twelve fields in a fixed order: channel, uid, head, name, country, country name,
    /// office name, level, vip level, skin head, content and send time.
    /// </summary>
    ChatBaseData ParseOthersChatMsg(ErlArray array)
    {
        ChatBaseData data = new ChatBaseData();
        int times = 0;
        ChatChannel channle = (ChatChannel)GameUtils.Str2Int(array.Value[times++].getValueString());
        string uid = array.Value[times++].getValueString();
        int head = GameUtils.Str2Int(array.Value[times++].getValueString());
        string userName = array.Value[times++].getValueString();
        PlayerCountry country = (PlayerCountry)GameUtils.Str2Int(array.Value[times++].getValueString());
        string country_name = array.Value[times++].getValueString();
        string office_name = array.Value[times++].getValueString();
        int userLevel = GameUtils.Str2Int(array.Value[times++].getValueString());
        int vipLv = GameUtils.Str2Int(array.Value[times++].getValueString());
        int skinHead = GameUtils.Str2Int(array.Value[times++].getValueString());
        string content = array.Value[times++].getValueString();
        long sendTime = GameUtils.Str2Long(array.Value[times++].getValueString());
        
        data.UpdateOtherData(channle, uid, head, userName, country, userLevel, vipLv, skinHead, content, sendTime, country_name, office_name, 0);
        DecodeSpecialText(data);
        return data;
    }

    /// <summary>
    /// Stamps the current time, then decodes tags the same way as for other players' messages.
    /// </summary>
    ChatBaseData ParseMyChatMsg(ChatChannel channel, string content, ChatMsgType type, long skinId)
    {
        ChatBaseData data = new ChatBaseData();
        data.UpdateSelfData(channel, content, TimeKit.GetNowUnixTime(), type, skinId);
        DecodeSpecialText(data);
        return data;
    }
    #endregion

    #region 根据条件获取聊天数据
    /// <summary>
    /// 找到是否有和该uid玩家的私聊记录
    /// </summary>
    /// <param name="roleUid"></param>
    /// <returns></returns>
    ChatData GetRecentlyChatData(string roleUid)
    {
        // Linear search by uid in m_nRecentData. It returns null when there is no conversation
        // with that uid.
        for (int i = 0; i < m_nRecentData.Count; ++i)
        {
            if (m_nRecentData[i].Key.Uid == roleUid)
            {
                return m_nRecentData[i].Value;
            }
        }
        return null;
    }

    /// <summary>
    /// Index form of the same search, used by UpdateRecentlySequence. It returns -1 when the uid is
    /// absent.
    /// </summary>
    int GetRecentlyChatDataIndex(string roleUid)
    {
        for (int i = 0; i < m_nRecentData.Count; ++i)
        {
            if (m_nRecentData[i].Key.Uid == roleUid)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// 根据频道和（私聊）玩家uid获取对应的聊天缓存数据
    /// </summary>
    /// <param name="channel"></param>
    /// <param name="roleUid"></param>
    /// <returns></returns>
    public ChatData GetChatData(ChatChannel channel, string roleUid = "")
    {
        // Public channels come from m_nDataDic, and Private comes from the contact list by uid.
        // Returns null when nothing is stored.
        if (channel != ChatChannel.Private)
        {
            if (m_nDataDic.ContainsKey(channel))
            {
                return m_nDataDic[channel];
            }
        }
        else
        {
            //找到是否有和该uid玩家的私聊记录
            ChatData data = GetRecentlyChatData(roleUid);

            if (data != null)
            {
                return data;
            }
        }

        return null;
    }

    /// <summary>
    /// 根据玩家Uid获取黑名单中的玩家数据
    /// </summary>
    /// <param name="userId"></param>
    /// <returns></returns>
    public UserData GetBlackListUserData(string userId)
    {
        // Searches the profile list, not the uid filter list, so a uid added only through
        // SendBlackListAdd is not found here.
        for (int i = 0; i < m_nBlackList.Count; ++i)
        {
            if (m_nBlackList[i].Uid == userId)
            {
                return m_nBlackList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 获取最近的私聊UserData数据
    /// </summary>
    /// <returns></returns>
    public List<UserData> GetRecentlyChatUsers()
    {
        // Returns profiles newest first by walking m_nRecentData backwards, because the most
        // recent contact sits at the end.
        List<UserData> users = new List<UserData>();
        for (int i = m_nRecentData.Count - 1; i >= 0; --i)
        {
            users.Add(m_nRecentData[i].Key);
        }
        return users;
    }

    /// <summary>
    /// Returns the last contact, which is the most recent one, or null when the list is empty.
    /// </summary>
    public UserData GetNewestRecentlyChatUser()
    {
        if (m_nRecentData.Count > 0)
        {
            return m_nRecentData[m_nRecentData.Count - 1].Key;
        }
        else
            return null;
    }

    /// <summary>
    /// 获取某个频道最后一条聊天消息的时间
    /// </summary>
    /// <param name="channel"></param>
    /// <returns></returns>
    long GetLastChatTime(ChatChannel channel)
    {
        // Returns 0 for a channel with no send this session, which lets CheckChatTimeLimit pass.
        if (m_nLastChatTime.ContainsKey(channel))
        {
            return m_nLastChatTime[channel];
        }
        return 0;
    }

    /// <summary>
    /// Time elapsed since the last send. It is also 0 when the channel has no recorded send.
    /// </summary>
    public long GetLastChatTimeInterval(ChatChannel channel)
    {
        if (m_nLastChatTime.ContainsKey(channel))
        {
            return TimeKit.GetNowUnixTime() - m_nLastChatTime[channel];
        }
        else
            return 0;
    }
    #endregion

    /// <summary>
    /// Clears every cache, unregisters the day-change handler and drops the singleton, so a later
    /// Instance call creates a fresh model.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();

        m_bIsUIOpen = false;

        m_nBlackList.Clear();
        m_nBlackUidList.Clear();
        m_nCachePrivateChatRecord.Clear();
        m_nChatTimes.Clear();
        m_nDataDic.Clear();
        m_nLastChatTime.Clear();
        m_nNewestChatMsg.Clear();
        m_nRecentData.Clear();

        ADRecordDatas.Clear();
        AdRecordOrderKeys.Clear();

        Main.Inst.GlobalEvent.RemoveEvent(eName.OnAcrossDay, OnReceiveAcrossDay);

        m_Instance = null;
    }
}
