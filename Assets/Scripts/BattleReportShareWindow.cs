/*
 * Lets the player post either a battle report or a map coordinate into a chat channel picked from
 * tabs. Initialization reads the window's start args: the first element selects the share type and
 * the second is an object array holding the payload. If there is no second element, the window
 * closes itself at once. Every tab handler funnels into OnTogChange, which stores the channel and,
 * for private chat, shows the recent-player list and chooses a target. OnBtnShareClick reads the
 * shared m_nChannel and m_nTargetUid, checks the private target, and hands off to ChatModel. In
 * cross-server mode the world tab maps to the Cross channel, and the country and private tabs are
 * hidden.
 */
using init.proto;
using UnityEngine;
using YoukiaUnity.Language;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.StandardTypes;
using UnityEngine.UI;

// 战报分享窗口
public class BattleReportShareWindow : GuiTreeController
{
    Toggle m_togWorld;
    Toggle m_togCountry;
    Toggle m_togUnion;
    Toggle m_togPrivate;
    AorInputField m_inputContent;
    AorButton m_btnUnionMask;
    AorButton m_btnShare;
    AorButton m_btnClose;

    AorWindowBase m_kWindowBase;

    ChatView_RecentlyPlayer m_kRecord;
    /// <summary>
    /// Default channel only; Initialization always overwrites it according to the cross-server
    /// state.
    /// </summary>
    ChatChannel m_nChannel = ChatChannel.World;
    /// <summary>
    /// An empty string means no private target is chosen, and OnBtnShareClick refuses private
    /// shares in that state.
    /// </summary>
    string m_nTargetUid = "";

	/// <summary>
	/// Holds the coordinates for Localization shares, built from two boxed ints in the start args.
	/// </summary>
	Vector2 m_sharePos;
    /// <summary>
    /// Used only when m_ShareType is BattleReport.
    /// </summary>
    MailData m_nMailData;

	ShareType m_ShareType ;
    /// <summary>
    /// Read once here; the tab handlers later use this cached value instead of asking
    /// CrossBattleModel again.
    /// </summary>
    bool m_bIsInServer;
    protected override void Initialization()
    {
        base.Initialization();

        m_bIsInServer = CrossBattleModel.Inst.IsInServer;
        //初始化在线路由通道，跨服中为跨服通道
        if (!m_bIsInServer)
        {
            m_nChannel = ChatChannel.World;
        }
        else
        {
            m_nChannel = ChatChannel.Cross;
        }
        m_kWindowBase = gameObject.GetComponent< AorWindowBase>();
        m_togWorld = GameUtils.GetChild<Toggle>(gameObject, "Tab/Toggle_1");
        m_togWorld.onValueChanged.AddListener(OnTogWorld);
        m_togCountry = GameUtils.GetChild<Toggle>(gameObject, "Tab/Toggle_2");
        m_togCountry.onValueChanged.AddListener(OnTogCountry);
        m_togUnion = GameUtils.GetChild<Toggle>(gameObject, "Tab/Toggle_3");
        m_togUnion.onValueChanged.AddListener(OnTogUnion);
        m_togPrivate = GameUtils.GetChild<Toggle>(gameObject, "Tab/Toggle_4");
        m_togPrivate.onValueChanged.AddListener(OnTogPrivate);
        m_btnUnionMask = GameUtils.GetChild<AorButton>(gameObject, "Tab/Btn_Mask_3");
        m_btnUnionMask.onClick.AddListener(OnBtnMaskUnionClick);

        m_inputContent = GameUtils.GetChild<AorInputField>(gameObject, "InputField");
        m_btnShare = GameUtils.GetChild<AorButton>(gameObject, "Btn_Share");
        m_btnShare.onClick.AddListener(OnBtnShareClick);
        m_btnClose = GameUtils.GetChild<AorButton>(gameObject, "Btn_Close");
        m_btnClose.onClick.AddListener(OnBtnCloseClick);

        m_kRecord = GameUtils.GetChild<ChatView_RecentlyPlayer>(gameObject, "Player");
        // StartArgs must hold at least one element, a boxed ShareType, because it is read before
        // the Length check below.
        m_ShareType = (ShareType)m_kWindowBase.StartArgs[0];

        if (m_kWindowBase.StartArgs.Length > 1)
        {
			// For Localization the array holds x then y as ints; for BattleReport index 0 holds
			// the MailData. Example: {ShareType.Localization, new object[]{120, 45}} gives
			// m_sharePos (120, 45).
			var object_s = m_kWindowBase.StartArgs[1] as object[];
			
			if (m_ShareType == ShareType.Localization)
            {
				

				var x = (int)object_s[0];
				var y = (int)object_s[1];

				m_sharePos = new Vector2(x, y);
			}
			else if (m_ShareType == ShareType.BattleReport)
			{
				m_nMailData = object_s[0] as MailData;
			}
			

            InitView();
            if (m_bIsInServer)
            {
                m_togCountry.gameObject.SetActive(false);
                m_togPrivate.gameObject.SetActive(false);
                // With the country and private tabs hidden, the union tab is moved to a fixed
                // local position to fill the gap.
                m_togUnion.transform.localPosition = new Vector3(-123, 74, 0);
            }

        }
        else
        {
            // With no payload there is nothing to share, so the window closes itself.
            OnBtnCloseClick();
        }
        
    }
    void InitView()
    {
        // Registers OnClickPlayer as the callback for the recent-player list, then hides the list
        // until the private tab is chosen.
        m_kRecord.Init(OnClickPlayer, false, 6, 60);
        m_kRecord.Hide();
        // A player without a country gets a greyed, non-interactive country tab.
        if (PlayerModel.Inst.Country == PlayerCountry.None)
        {
            m_togCountry.interactable = false;
            GameUtils.SetTogGray(m_togCountry, true);
        }
        else
        {
            m_togCountry.interactable = true;
            GameUtils.SetTogGray(m_togCountry, false);
        }

        // When HasSociaty is false, the mask button is shown over the disabled union tab, so a tap
        // shows a tip through OnBtnMaskUnionClick instead of doing nothing.
        if (!SociatySystemModel.Inst.HasSociaty())
        {
            m_togUnion.interactable = false;
            GameUtils.SetTogGray(m_togUnion, true);
            m_btnUnionMask.gameObject.SetActive(true);
        }
        else
        {
            m_togUnion.interactable = true;
            GameUtils.SetTogGray(m_togUnion, false);
            m_btnUnionMask.gameObject.SetActive(false);
        }
    }

    void OnTogWorld(bool value)
    {
        // Toggles fire both when turned on and when turned off; only the newly selected tab acts.
        if (!value) return;
        if(!m_bIsInServer)
            OnTogChange(ChatChannel.World);
        else
            OnTogChange(ChatChannel.Cross);
    }
    void OnTogCountry(bool value)
    {
        if (!value) return;
        OnTogChange(ChatChannel.Country);
    }
    void OnTogUnion(bool value)
    {
        if (!value) return;
        OnTogChange(ChatChannel.Union);
    }
    void OnTogPrivate(bool value)
    {
        if (!value) return;
        OnTogChange(ChatChannel.Private);
    }
    void OnTogChange(ChatChannel channel)
    {
        m_nChannel = channel;
        if (m_nChannel == ChatChannel.Private)
        {
            // Preselects the newest recent chat user. If there is none, m_nTargetUid keeps its
            // previous value, which is empty unless a target was chosen earlier.
            UserData data = ChatModel.Instance.GetNewestRecentlyChatUser();
            m_kRecord.Show();
            m_kRecord.UpdateRecentlyData(data, true);
            if (data != null)
                m_nTargetUid = data.Uid;
        }
        else
        {
            m_kRecord.Hide();
            // Clears the target so a later switch back to private does not reuse a stale one
            // unnoticed.
            m_nTargetUid = "";
        }
    }

    void OnBtnMaskUnionClick()
    {
        PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HaveNotJoinUnion"), 0.5f, 0, false);
    }

    void OnClickPlayer(UserData role)
    {
        // A null pick opens player search, and the target stays empty until OnSearchUser supplies
        // one.
        if (role == null)
        {
            CommonModel.Inst.ShowSearchPlayerWindow(SearchUserOp.CallBackUserData, OnSearchUser, false);
            m_nTargetUid = "";
        }
        else
            m_nTargetUid = role.Uid;
    }

    void OnSearchUser(UserData data)
    {
        // Choosing yourself in search is refused with a tip, and the current target is left
        // unchanged.
        if (data.Uid == PlayerModel.Inst.Uid)
        {
            PopViewManager.Instance.ShowPopView(Lang.get("Tips_ChatSelf"));
            return;
        }
        // Adds the found player to the private chat list and shows them in the recent list, so the
        // chosen target is visible.
        ChatModel.Instance.AddPrivateChatPlayer(data);
        m_kRecord.Show();
        m_kRecord.UpdateRecentlyData(data, true);
        m_nTargetUid = data.Uid;
    }

    void OnBtnShareClick()
    {
        // Both checks apply only to private chat; other channels send with an empty target uid.
        if (m_nChannel == ChatChannel.Private && m_nTargetUid == PlayerModel.Inst.Uid)
        {
            PopViewManager.Instance.ShowPopView(Lang.get("Tips_ChatSelf"));
            return;
        }
        if (m_nChannel == ChatChannel.Private && m_nTargetUid == "")
        {
            PopViewManager.Instance.ShowPopView(Lang.get("Chat_TipSelectPrivateChatPlayer"));
            return;
        }

		if (m_ShareType == ShareType.BattleReport)
        {
            ChatModel.Instance.ShareBattleReport(m_nMailData, m_inputContent.text, m_nChannel, m_nTargetUid);
        }
        else if (m_ShareType == ShareType.Localization)
        {
			string str = "";
            // Example: text "Here" at (120, 45) becomes "Here 120,45"; empty text becomes
            // "120,45".
            if (m_inputContent.text != "")
                str = string.Format("{0} {1},{2}", m_inputContent.text, m_sharePos.x, m_sharePos.y);
            else
                str = string.Format("{0},{1}",  m_sharePos.x, m_sharePos.y);

			// Only the Localization branch shows a success tip in this window, and it does so from
			// the send callback.
			ChatModel.Instance.SendChatData(m_nChannel, ChatMsgType.Text,str, m_nTargetUid, false, (data) =>
			{
				PopViewManager.Instance.ShowFloatView(Lang.get("Tips_ShareSucceed"), 0.5f, 0, false);
			});
        }
    }

    void OnBtnCloseClick()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.BattleReportShareWindow);
    }
}
