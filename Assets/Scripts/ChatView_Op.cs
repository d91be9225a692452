/*
 * Drives a chat view's input bar. It switches between a shared panel for every non-private channel
 * and a private panel that has a recent-player picker, and inside each panel between text and
 * audio modes. The owning view calls UpdateData when the channel or private target changes. That
 * call stores the channel, resets the visible input, toggles the blocking mask and refreshes the
 * send-button cooldown. Text sends and finished recordings go back to the owning view with the
 * stored channel and the selected player uid, and m_bIsRecording is shared by the record, stop,
 * resume and failure handlers.
 */
using UnityEngine;
using YoukiaUnity.Gui;
using YoukiaUnity.GUI.AorUI.events;
using UnityEngine.EventSystems;
using YoukiaUnity.App;
using DG.Tweening;
using YoukiaCore;
using UnityEngine.UI;

public class ChatView_Op
{
    private GameObject m_objWgt;
    private ChatView m_parent;

    private GameObject m_objCommon;
    private GameObject m_objCommonText;
    private AorButton m_btnCommonText;
    private AorButton m_btnCommonText_Skin;
    private AorButton m_btnCommonText_Send;
    private Image m_btnCommonText_SendMask;
    private Text m_btnCommonText_SendCDText;
    private Text m_btnCommonText_SendText;
    private Text m_btnCommonText_SendCostText;
    private AorInputField m_inputCommonText;
    private Text m_txtInputCommonPlaceHolder;
    private GameObject m_objCommonAudio;
    private AorButton m_btnCommonAudio_Skin;
    private AorButton m_btnCommonAudio;
    private AorUIEventListener m_btnCommonAudio_Record;
    private AorButton m_btnCommonAudio_Send;

    private GameObject m_objPrivate;
    private GameObject m_objPrivateText;
    private AorButton m_btnPrivateText;
    private AorButton m_btnPrivateText_Skin;
    private AorButton m_btnPrivateText_Send;
    private AorInputField m_inputPrivateText;
    private GameObject m_objPrivateAudio;
    private AorButton m_btnPrivateAudio;
    private AorButton m_btnPrivateAudio_Skin;
    private AorUIEventListener m_btnPrivateAudio_Record;
    private AorButton m_btnPrivateAudio_Send;

    private GameObject m_objAudioTip;
    private ChatView_RecentlyPlayer m_kRecord;
    private AorButton m_btnMask;

    /// <summary>
    /// Channel last passed to UpdateData. It selects the cooldown rule in UpdateSendBtnMask, is
    /// attached to forwarded recordings and is re-checked when the mask is clicked.
    /// </summary>
    private ChatChannel m_CurChannel;
    /// <summary>
    /// Uid of the selected private-chat partner. The empty string means no partner is chosen, which
    /// makes private send and private record show a prompt and return.
    /// </summary>
    private string m_nCurChatUserUid = "";

    /// <summary>
    /// Set when a record button is pressed and cleared by its release or by a game resume. A
    /// release calls StopRecordVedio only while this is set.
    /// </summary>
    private bool m_bIsRecording = false;

    /// <summary>
    /// Finds every child widget by path under the given root and wires its listeners, so the prefab
    /// must contain each named child. Every skin button in both panels opens the same skin window.
    /// </summary>
    public  ChatView_Op(UnityEngine.GameObject obj, ChatView parent)
    {
        m_objWgt = obj;
        m_parent = parent;
        //公共聊天界面
        m_objCommon = GameUtils.GetChild(m_objWgt, "Common", true);
        //文字界面
        m_objCommonText = GameUtils.GetChild(m_objCommon, "Text", true);
        m_btnCommonText = GameUtils.GetChild<AorButton>(m_objCommonText.gameObject, "Text", true);
        m_btnCommonText.onClick.AddListener(OnBtnCommonTextClick);
        m_btnCommonText_Send = GameUtils.GetChild<AorButton>(m_objCommonText, "Btn_Send", true);
        m_btnCommonText_SendMask = GameUtils.GetChild<Image>(m_btnCommonText_Send.transform, "Mask", true);
        m_btnCommonText_SendCDText = GameUtils.GetChild<Text>(m_btnCommonText_Send.transform, "CD", true);
        m_btnCommonText_SendText = GameUtils.GetChild<Text>(m_btnCommonText_Send.transform, "Text", true);
        m_btnCommonText_SendCostText = GameUtils.GetChild<Text>(m_btnCommonText_Send.transform, "Cost", true);
        m_btnCommonText_Send.onClick.AddListener(OnBtnCommonSendClick);
        m_btnCommonText_Skin = GameUtils.GetChild<AorButton>(m_objCommonText.transform, "SkinBtn", true);
        m_btnCommonText_Skin.onClick.AddListener(ChangeSkinBtn);
        m_inputCommonText = GameUtils.GetChild<AorInputField>(m_objCommonText, "InputField", true);
        m_txtInputCommonPlaceHolder = GameUtils.GetChild<Text>(m_inputCommonText.gameObject, "Placeholder", true);
        //音频界面
        m_objCommonAudio = GameUtils.GetChild(m_objCommon, "Audio", true);
        m_btnCommonAudio = GameUtils.GetChild<AorButton>(m_objCommonAudio.gameObject, "Audio", true);
        m_btnCommonAudio.onClick.AddListener(OnBtnCommonAudioClick);
        m_btnCommonAudio_Skin = GameUtils.GetChild<AorButton>(m_objCommonAudio, "SkinBtn", true);
        m_btnCommonAudio_Skin.onClick.AddListener(ChangeSkinBtn);
        m_btnCommonAudio_Record = GameUtils.GetChild<AorUIEventListener>(m_objCommonAudio, "Btn_Record", true);
        // Recording is press-and-hold: pointer-down starts it and pointer-up ends it. The event
        // arguments are ignored.
        m_btnCommonAudio_Record.onEventDown.AddListener(delegate(GameObject go, PointerEventData p) { OnBtnCommonRecordClick(); });
        m_btnCommonAudio_Record.onEventUp.AddListener(delegate(GameObject go, PointerEventData p) { OnBtnCommonStopRecordClick(); });
        m_btnCommonAudio_Send = GameUtils.GetChild<AorButton>(m_objCommonAudio, "Btn_Send", true);

        //非世界非群组聊天
        m_objPrivate = GameUtils.GetChild(m_objWgt, "Private", true);
        //文字界面
        m_objPrivateText = GameUtils.GetChild(m_objPrivate, "Text", true);
        m_btnPrivateText = GameUtils.GetChild<AorButton>(m_objPrivateText.gameObject, "Text", true);
        m_btnPrivateText.onClick.AddListener(OnBtnPrivateTextClick);
        m_btnPrivateText_Send = GameUtils.GetChild<AorButton>(m_objPrivateText, "Btn_Send", true);
        m_btnPrivateText_Send.onClick.AddListener(OnBtnPrivateSendClick);
        m_btnPrivateText_Skin = GameUtils.GetChild<AorButton>(m_objPrivateText.transform, "SkinBtn", true);
        m_btnPrivateText_Skin.onClick.AddListener(ChangeSkinBtn);
        m_inputPrivateText = GameUtils.GetChild<AorInputField>(m_objPrivateText, "InputField", true);
        //音频界面
        m_objPrivateAudio = GameUtils.GetChild(m_objPrivate, "Audio", true);
        m_btnPrivateAudio = GameUtils.GetChild<AorButton>(m_objPrivateAudio.gameObject, "Audio", true);
        m_btnPrivateAudio.onClick.AddListener(OnBtnPrivateAudioClick);
        m_btnPrivateAudio_Skin = GameUtils.GetChild<AorButton>(m_objPrivateAudio, "SkinBtn", true);
        m_btnPrivateAudio_Skin.onClick.AddListener(ChangeSkinBtn);
        m_btnPrivateAudio_Record = GameUtils.GetChild<AorUIEventListener>(m_objPrivateAudio, "Btn_Record", true);
        m_btnPrivateAudio_Record.onEventDown.AddListener(delegate(GameObject go, PointerEventData p) { OnBtnPrivateRecordClick(); });
        m_btnPrivateAudio_Record.onEventUp.AddListener(delegate(GameObject go, PointerEventData p) { OnBtnStopPrivateRecordClick(); });
        m_btnPrivateAudio_Send = GameUtils.GetChild<AorButton>(m_objPrivateAudio, "Btn_Send", true);

        m_kRecord = GameUtils.GetChild<ChatView_RecentlyPlayer>(m_objPrivate, "Player", true);
        // The picker reports selections through OnBtnPlayerClick. The arguments turn on its
        // message tip, allow 10 recent players before the list scrolls and use 50 as the row
        // height for sizing.
        m_kRecord.Init(OnBtnPlayerClick, true, 10, 50);

        m_objAudioTip = GameUtils.GetChild(m_objWgt, "AudioTip", true);

        // Shown whenever chat is unavailable for the current channel. Clicking it re-runs the
        // availability check.
        m_btnMask = GameUtils.GetChild<AorButton>(m_objWgt, "Mask", true);
        m_btnMask.onClick.AddListener(OnBtnMaskClick);
    }

    /// <summary>
    /// 打开皮肤窗口
    /// </summary>
    public void ChangeSkinBtn()
    {
        ResSkinModel.Inst.OpenView(ResSkinType.Chat);
    }

    /// <summary>
    /// Shows the bar for a channel. The mask follows the availability check and any grey left by
    /// Hide is removed. The matching panel is shown with its input cleared. For the private channel
    /// the picker is refreshed, and the uid of data becomes the target, or the target is cleared
    /// when data is null. The send-button cooldown is refreshed last because it reads m_CurChannel,
    /// which is set here.
    /// </summary>
    public void  UpdateData(ChatChannel channel, UserData data, bool bFirstOpen)
    {
        m_objWgt.SetActive(true);
        //检查是否可以聊天
        if(ChatModel.Instance.CheckChatFunctionIsOpen(channel, false))
        {
            m_btnMask.gameObject.SetActive(false);
        }
            
        else
        {
            m_btnMask.gameObject.SetActive(true);
        }

        //清除聊天灰白态
        GrayManager.SetGaryWithAllChildren(m_objCommon.transform, false);
        GrayManager.SetGaryWithAllChildren(m_objPrivate.transform, false);

        m_CurChannel = channel;
        if (channel != ChatChannel.Private)
        {
            //世界、群组、跨服聊天
            m_objCommon.SetActive(true);
            m_objPrivate.SetActive(false);
            m_inputCommonText.text = "";
        }
        else
        {
            //私聊
            m_objCommon.SetActive(false);
            m_objPrivate.SetActive(true);
            m_inputPrivateText.text = "";
            m_kRecord.UpdateRecentlyData(data, bFirstOpen);
            if(data != null)
                m_nCurChatUserUid = data.Uid;
            else
                m_nCurChatUserUid = "";
        }
        UpdateSendBtnMask();
    }

    /// <summary>
    /// Puts the bar into an inactive look: both inputs are emptied, the common panel stays visible
    /// while the private one is hidden, both panels are greyed and the mask is shown. The next
    /// UpdateData removes the grey and decides the mask again.
    /// </summary>
    public void Hide()
    {
        m_inputCommonText.text = "";
        m_inputPrivateText.text = "";
        m_objPrivate.SetActive(false);
        m_objCommon.SetActive(true);
        //设置聊天灰白态
        GrayManager.SetGaryWithAllChildren(m_objCommon.transform, true);
        GrayManager.SetGaryWithAllChildren(m_objPrivate.transform, true);
        m_btnMask.gameObject.SetActive(true);
    }

    /// <summary>
    /// Uses m_CurChannel as it stands when this is called.
    /// </summary>
    public void OnReceiveRecordSucceed(string url, int time, string targetUid)
    {
        m_parent.SendAudioChatData(m_CurChannel, url, time, targetUid);
    }

    /// <summary>
    /// 游戏继续
    /// </summary>
    public void OnReceiveResumeGame()
    {
        //检查恢复前是否在录制
        if(m_bIsRecording && m_objAudioTip.activeSelf == true)
        {
            m_objAudioTip.SetActive(false);
            m_bIsRecording = false;
        }
    }

    /// <summary>
    /// 语音录制失败
    /// </summary>
    public void OnReceiveRecordFail()
    {
        // Only the tip is hidden. m_bIsRecording keeps its value, so a later pointer-up still
        // calls StopRecordVedio if the press had set it.
        m_objAudioTip.SetActive(false);
    }

    #region 按钮处理
    /// <summary>
    /// Refreshes the common send button. Only world, country and cross have a speaking cooldown.
    /// The method reads the channel's cooldown length and the elapsed interval since the last
    /// message, then either removes the mask and restores the normal send label, or shows the mask
    /// with the time left.
    /// </summary>
    public void UpdateSendBtnMask()
    {
        //检查是否存在发言CD
        if(m_CurChannel == ChatChannel.World || m_CurChannel == ChatChannel.Country || m_CurChannel == ChatChannel.Cross)
        {
            int nCD = 0;
            if (m_CurChannel == ChatChannel.World)
                nCD = ChatModel.Instance.CHAT_TIME_INTERNAL_WORLD;
            else if (m_CurChannel == ChatChannel.Cross)
                nCD = ChatModel.Instance.CHAT_TIME_INTERNAL_CROSS;
            else
                nCD = ChatModel.Instance.CHAT_TIME_INTERNAL_COUNTRY;
            //检查之前是否发言过
            long nLastTime = ChatModel.Instance.GetLastChatTimeInterval(m_CurChannel);
            // A zero interval is treated as no earlier message on this channel, and the button
            // stays usable.
            if(nLastTime == 0)
            {
                // The hide runs only while activeInHierarchy is true. That also requires every
                // parent of the mask, including the common panel, to be active.
                if (m_btnCommonText_SendMask.gameObject.activeInHierarchy)
                {
                    m_btnCommonText_SendMask.gameObject.SetActive(false);
                    m_btnCommonText_SendCDText.gameObject.SetActive(false);

                }
                UpdateCommonSendText();
                return;
            }

            // Once the elapsed value reaches the cooldown length, the cooldown counts as finished;
            // equal values count as finished too.
            if(nLastTime >= nCD)
            {
                if (m_btnCommonText_SendMask.gameObject.activeInHierarchy)
                {
                    m_btnCommonText_SendMask.gameObject.SetActive(false);
                    m_btnCommonText_SendCDText.gameObject.SetActive(false);
                    
                }
                UpdateCommonSendText();
                return;
            }

            // Time left is cooldown minus elapsed: a cooldown of 30 with 12 elapsed passes 18 to
            // the localized text. The text is rewritten on every call. The toggles below run only
            // when the mask is not yet visible, and they hide the send and cost labels behind it.
            m_btnCommonText_SendCDText.text = Lang.get("ChatView_Op_1", nCD - nLastTime);
            if(!m_btnCommonText_SendMask.gameObject.activeInHierarchy)
            {
                m_btnCommonText_SendMask.gameObject.SetActive(true);
                m_btnCommonText_SendCDText.gameObject.SetActive(true);
                m_btnCommonText_SendText.gameObject.SetActive(false);
                m_btnCommonText_SendCostText.gameObject.SetActive(false);
            }
            UpdateCommonInputFieldPlaceText();
        }
        else
        {
            if (m_btnCommonText_SendMask.gameObject.activeInHierarchy)
            {
                m_btnCommonText_SendMask.gameObject.SetActive(false);
                m_btnCommonText_SendCDText.gameObject.SetActive(false);
            }
            UpdateCommonSendText();
        }
    }

    /// <summary>
    /// Shows the send label, hides the cost label and sets the input placeholder. The world case
    /// and the default case set the same values.
    /// </summary>
    private void UpdateCommonSendText()
    {
        //获取剩余的免费次数
        int nRemainFreeTime = ChatModel.Instance.GetRemainFreeTime();
        switch(m_CurChannel)
        {
            case ChatChannel.World:
                m_btnCommonText_SendText.gameObject.SetActive(true);
                m_btnCommonText_SendCostText.gameObject.SetActive(false);

                m_txtInputCommonPlaceHolder.text = Lang.get("Chat_Input_Tip_2");

                break;
            default:
                m_btnCommonText_SendText.gameObject.SetActive(true);
                m_btnCommonText_SendCostText.gameObject.SetActive(false);
                m_txtInputCommonPlaceHolder.text = Lang.get("Chat_Input_Tip_2");
                break;
        }
    }

    private void UpdateCommonInputFieldPlaceText()
    {
        m_txtInputCommonPlaceHolder.text = Lang.get("Chat_Input_Tip_2");
    }

    /// <summary>
    /// 世界发言
    /// </summary>
    private void OnBtnCommonSendClick()
    {
        // Sends the raw input text with an empty target uid, unlike the private send, which passes
        // the selected uid. The input field is left as it is.
        m_parent.SendTextChatData(m_inputCommonText.text, "");
    }

    /// <summary>
    /// 非私聊录音
    /// </summary>
    private void OnBtnCommonRecordClick()
    {
        Log.Debug("StarRecord~~ ");
        m_objAudioTip.SetActive(true);
        m_bIsRecording = true;
        // An empty uid is passed for non-private recordings, matching the empty target used by the
        // common text send.
        ChatModel.Instance.StarRecordAudio("");
    }

    /// <summary>
    /// 非私聊发送语音
    /// </summary>
    private void OnBtnCommonStopRecordClick()
    {
        // Calls StopRecordVedio only for a recording that is still flagged, so a release after a
        // resume does not stop again. The tip is hidden either way.
        if(m_bIsRecording == true)
        {
            m_bIsRecording = false;
            ChatModel.Instance.StopRecordVedio();
        }
        m_objAudioTip.SetActive(false);
    }

    /// <summary>
    /// 世界文字界面点击
    /// </summary>
    private void OnBtnCommonTextClick()
    {
        // Tapping the text-mode button switches to audio mode and drops any typed text. The
        // audio-mode button switches back.
        m_inputCommonText.text = "";
        m_objCommonText.SetActive(false);
        m_objCommonAudio.SetActive(true);
    }

    /// <summary>
    /// 世界音频界面点击
    /// </summary>
    private void OnBtnCommonAudioClick()
    {
        m_objCommonText.SetActive(true);
        m_objCommonAudio.SetActive(false);
    }

    /// <summary>
    /// 非世界私聊发送
    /// </summary>
    private void OnBtnPrivateSendClick()
    {
        // Without a chosen partner the send is refused with a floating prompt, and nothing is
        // sent.
        if(m_nCurChatUserUid == "")
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Chat_Tip_PrivateNotSelectPlayer"), 0.5f, 0.0f, false);
            return;
        }
        m_parent.SendTextChatData(m_inputPrivateText.text, m_nCurChatUserUid);
    }

    /// <summary>
    /// 非世界私聊录音
    /// </summary>
    private void OnBtnPrivateRecordClick()
    {
        // Refused before the flag is set, so the matching release only hides the tip and makes no
        // stop call.
        if (m_nCurChatUserUid == "")
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Chat_Tip_PrivateNotSelectPlayer"), 0.5f, 0.0f, false);
            return;
        }
        m_objAudioTip.SetActive(true);
        m_bIsRecording = true;
        ChatModel.Instance.StarRecordAudio(m_nCurChatUserUid);
    }

    /// <summary>
    /// 非世界私聊发送语音
    /// </summary>
    private void OnBtnStopPrivateRecordClick()
    {
        if(m_bIsRecording == true)
        {
            m_bIsRecording = false;
            ChatModel.Instance.StopRecordVedio();
        }
        m_objAudioTip.SetActive(false);
    }

    /// <summary>
    /// 非世界文字界面点击
    /// </summary>
    private void OnBtnPrivateTextClick()
    {
        m_inputPrivateText.text = "";
        m_objPrivateText.SetActive(false);
        m_objPrivateAudio.SetActive(true);
    }

    /// <summary>
    /// 非世界音频界面点击
    /// </summary>
    private void OnBtnPrivateAudioClick()
    {
        m_objPrivateText.SetActive(true);
        m_objPrivateAudio.SetActive(false);
    }

    /// <summary>
    /// 遮罩点击
    /// </summary>
    private void OnBtnMaskClick()
    {
        // Re-runs the availability check for the current channel with its second argument true.
        // The mask itself is hidden only by the next UpdateData.
        ChatModel.Instance.CheckChatFunctionIsOpen(m_CurChannel, true);
    }

    /// <summary>
    /// 好友选中点击
    /// </summary>
    private void OnBtnPlayerClick(UserData role)
    {
        // Null comes from the picker when it has no recent players, or from its add slot, and
        // opens the player search. A real player becomes the private target and is passed to the
        // owning view.
        if (role == null)
        {
            CommonModel.Inst.ShowSearchPlayerWindow(SearchUserOp.ShowUserData, null, true);
        }
            
        else
        {
            m_nCurChatUserUid = role.Uid;
            m_parent.UpdatePrivateChatPlayer(role);
        }
            
        
    }
    #endregion

    #region 私聊玩家代码
    /// <summary>
    /// Row of a recent-player list bound to this bar. A row either shows one player with an unread
    /// count or, with null data, acts as an add slot whose click leads to the player search.
    /// </summary>
    private class SpecRecentItem
    {
        private GameObject m_objItem;
        private ChatView_Op m_parent;
        private AorButton m_btnItem;
        private GameObject m_objAdd;
        private Text m_txtName;
        private GameObject m_objUnreadTip;
        private Text m_txtUnreadCount;
        private GameObject m_objPlayerBg;
        private GameObject m_objSelectBg;

        private UserData m_nData;

        public SpecRecentItem(GameObject obj, ChatView_Op parent)
        {
            m_objItem = obj;
            m_parent = parent;


            m_btnItem = m_objItem.GetComponent<AorButton>();
            m_btnItem.onClick.AddListener(OnBtnItemClick);
            m_objAdd = GameUtils.GetChild(m_objItem, "Add", true);
            m_txtName = GameUtils.GetChild<Text>(m_objItem, "Name", true);
            m_objUnreadTip = GameUtils.GetChild(m_objItem, "red", true);
            m_txtUnreadCount = GameUtils.GetChild<Text>(m_objUnreadTip, "Text", true);
            m_objPlayerBg = GameUtils.GetChild(m_objItem, "PlayerBg", true);
            m_objSelectBg = GameUtils.GetChild(m_objItem, "SelectBg", true);
            m_objSelectBg.SetActive(false);
        }

        public void UpdateData(UserData roleData)
        {
            m_nData = roleData;
            m_objItem.SetActive(true);
            m_objAdd.SetActive(false);
            m_txtName.gameObject.SetActive(true);
            m_txtName.text = roleData.Name;
            m_objPlayerBg.SetActive(true);

            // The count of unread private messages for this player's uid drives the badge. The
            // badge is shown only above zero, but the count text is written even when the badge is
            // hidden.
            int nUnread = ChatModel.Instance.GetUnreadMsgCountByChannelAndUid(ChatChannel.Private, m_nData.Uid);
            m_objUnreadTip.SetActive(nUnread > 0);
            m_txtUnreadCount.text = nUnread.ToString();
        }

        public void UpdateAddData()
        {
            // Null data makes this row's click pass null to OnBtnPlayerClick, which opens the
            // player search.
            m_nData = null;
            m_objItem.SetActive(true);
            m_objPlayerBg.SetActive(false);
            m_objAdd.SetActive(true);
            m_txtName.gameObject.SetActive(false);
            m_objUnreadTip.SetActive(false);
        }

        public void Hide()
        {
            m_objItem.SetActive(false);
        }

        private void OnBtnItemClick()
        {
            m_parent.OnBtnPlayerClick(m_nData);
        }
    }
    #endregion
}
