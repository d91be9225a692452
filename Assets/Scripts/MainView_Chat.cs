/*
 * Shows a swipeable strip on the main screen with the newest chat lines of several channels, one
 * page per channel, and opens the full chat panel for the centred page. Initialization picks the
 * channel set by whether the player is in the cross-server battle, builds one SpecChatChannel per
 * page and subscribes to the global chat and union events that OnDestroy removes again. The
 * parallel lists m_nChannelList, m_ChannelList, m_objTipsBg and m_objTips share one index, so page
 * i, its channel and its tip markers line up. m_nCurIndex and ChatModel.MainViewShowChannel hold
 * the centred page as a 1-based number taken from the page object's name.
 */
using System.Collections.Generic;
using YoukiaUnity.GUI;
using YoukiaUnity.App;
using UnityEngine;

/// <summary>
/// 在主界面显示聊天频道
/// </summary>
public class MainView_Chat : GuiTreeController
{
    #region 基本坐标信息

    /// <summary>
    /// 中心对齐组件
    /// </summary>
    private CenterOnChild m_kCenter;

    #endregion

    /// <summary>
    /// Tip background per page; UpdateView shows as many of them as there are visible pages.
    /// </summary>
    List<GameObject> m_objTipsBg = new List<GameObject>();
    /// <summary>
    /// Highlight marker inside each tip background; OnCenterOn keeps only the centred page's marker
    /// active.
    /// </summary>
    List<GameObject> m_objTips = new List<GameObject>();
    List<SpecChatChannel> m_ChannelList = new List<SpecChatChannel>();
    List<ChatChannel> m_nChannelList = new List<ChatChannel>();
    /// <summary>
    /// 1-based number of the centred page, starting on the first page; OnCenterOn resets it from
    /// the page object's name.
    /// </summary>
    int m_nCurIndex = 1;
    AorButton m_btnChat;
    AorButton m_btnChatContent;

    #region 初始化

    protected override void Initialization()
    {
        base.Initialization();
        m_kCenter = gameObject.GetChild<CenterOnChild>("chatList");
        // Swiping the strip reports the newly centred page object to OnCenterOn.
        m_kCenter.onCenter = OnCenterOn;

        // In the cross-server battle only the Cross and Union pages exist; otherwise there are
        // World, Country, Union and Private pages. Pages are named "1" to "4" under the panel
        // while tip markers are "0" to "3", which is why the page path uses i + 1.
        if (CrossBattleModel.Inst.IsInServer)
        {
            ChatChannel[] channelArr = new ChatChannel[] { ChatChannel.Cross, ChatChannel.Union };
            m_nChannelList.AddRange(channelArr);
            for (int i = 0; i < channelArr.Length; i++)
            {
                GameObject obj = gameObject.GetChild("chatList/Panel#/" + (i + 1));
                SpecChatChannel script = new SpecChatChannel(obj, this, channelArr[i]);
                m_ChannelList.Add(script);
                m_objTipsBg.Add(gameObject.GetChild(string.Format("Tip/{0}", i)));
                m_objTipsBg[i].SetActive(true);
                m_objTips.Add(gameObject.GetChild(string.Format("Tip/{0}/Tip", i)));
                m_objTips[i].SetActive(true);
            }
            // The layout has four page slots, and slots beyond the channel count are turned off;
            // with the two cross-server channels, slots 3 and 4 are hidden.
            for (int i = channelArr.Length; i < 4; i++)
            {
                GameObject obj = gameObject.GetChild("chatList/Panel#/" + (i + 1));
                obj.SetActive(false);
                GameObject tipbgObj = gameObject.GetChild(string.Format("Tip/{0}", i));
                tipbgObj.SetActive(false);
                GameObject tipObj = gameObject.GetChild(string.Format("Tip/{0}/Tip", i));
                tipbgObj.SetActive(false);
            }
        }
        else
        {
            ChatChannel[] channelArr = new ChatChannel[] { ChatChannel.World, ChatChannel.Country, ChatChannel.Union, ChatChannel.Private };
            m_nChannelList.AddRange(channelArr);
            for (int i = 0; i < channelArr.Length; i++)
            {
                GameObject obj = gameObject.GetChild("chatList/Panel#/" + (i + 1));
                SpecChatChannel script = new SpecChatChannel(obj, this, channelArr[i]);
                m_ChannelList.Add(script);
                m_objTipsBg.Add(gameObject.GetChild(string.Format("Tip/{0}", i)));
                m_objTipsBg[i].SetActive(true);
                m_objTips.Add(gameObject.GetChild(string.Format("Tip/{0}/Tip", i)));
                m_objTips[i].SetActive(true);
            }
            for (int i = channelArr.Length; i < 4; i++)
            {
                GameObject obj = gameObject.GetChild("chatList/Panel#/" + (i + 1));
                obj.SetActive(false);
                GameObject tipbgObj = gameObject.GetChild(string.Format("Tip/{0}", i));
                tipbgObj.SetActive(false);
                GameObject tipObj = gameObject.GetChild(string.Format("Tip/{0}/Tip", i));
                tipbgObj.SetActive(false);
            }
        }
                
        // The background sprite and the button over the list both open the chat panel for the
        // centred channel.
        m_btnChat = gameObject.GetChild<AorButton>("spr");
        m_btnChat.onClick.AddListener(OnBtnChatClick);
        m_btnChatContent = gameObject.GetChild<AorButton>("chatList/Btn");
        m_btnChatContent.onClick.AddListener(OnBtnChatClick);
        //聊天频道事件
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.ChatView_NewestMsgUpdate, OnReceiveUpdate);
        // Joining or leaving a union switches the Union page between its messages and the
        // not-joined hint.
        YKApplication.Instance.GlobalEvent.AddEvent(eName.SociatyJoinSuccessfully, OnRecieveUnionUpdate);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.SociatyQuitSuccessfully, OnRecieveUnionUpdate);
        // Runs last, once every page and event handler is in place.
        UpdateView();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Mirrors the three AddEvent calls in Initialization, passing the same handlers.
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.ChatView_NewestMsgUpdate, OnReceiveUpdate);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.SociatyJoinSuccessfully, OnRecieveUnionUpdate);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.SociatyQuitSuccessfully, OnRecieveUnionUpdate);
    }

    /// <summary>
    /// Refreshes every page, then shows one tip background per visible page, lights only the first
    /// marker and centres on the stored channel. With four channels and the Country page hidden,
    /// GetShowNum returns 3, so tip backgrounds 0 to 2 show and 3 is hidden. MainViewShowChannel is
    /// 1-based, hence index - 1 for CenterOnIndex.
    /// </summary>
    private void UpdateView()
    {
        for (int i = 0; i < m_nChannelList.Count; i++)
        {
            m_ChannelList[i].UpdateData();
        }
        int show = GetShowNum();
        for (int i = 0; i < m_objTipsBg.Count; i++)
        {
            m_objTipsBg[i].SetActive(i < show);
            m_objTips[i].SetActive(i == 0);
        }
        int index = ChatModel.Instance.MainViewShowChannel;
        m_kCenter.CenterOnIndex(index - 1);
    }

    /// <summary>
    /// One page of the strip: its game object, its channel and the three text lines "Txt_1" to
    /// "Txt_3". m_bShow records whether the page is visible, and GetShowNum counts it.
    /// </summary>
    private class SpecChatChannel
    {
        GameObject m_objItem;
        MainView_Chat m_parent;
        public ChatChannel m_CurChannel;
        List<AorTextIncSprites> m_txtDatas = new List<AorTextIncSprites>();

        public bool m_bShow = true;

        public SpecChatChannel(GameObject obj, MainView_Chat parent, ChatChannel channel)
        {
            m_objItem = obj;
            m_parent = parent;
            m_CurChannel = channel;
            for (int i = 0; i < 3; i++)
            {
                AorTextIncSprites txt = m_objItem.GetChild<AorTextIncSprites>(string.Format("Txt_{0}", i + 1));
                m_txtDatas.Add(txt);
            }
        }

        public void UpdateData()
        {
            // The Country page is hidden while the player's country is 0.
            if (m_CurChannel == ChatChannel.Country && PlayerModel.Inst.Country == 0)
            {
                Hide();
                return;
            }
            // The Union page shows messages only inside a union; otherwise its first line shows
            // the not-joined hint.
            if (m_CurChannel == ChatChannel.Union)
            {
                if (SociatySystemModel.Inst.HasSociaty())
                {
                    UpdateView();
                }
                else
                {
                    UpdateTip(Lang.get("Tips_HaveNotJoinUnion"));
                }
            }
            else
            {
                UpdateView();
            }
        }

        private void UpdateView()
        {
            m_bShow = true;
            m_objItem.SetActive(true);
            List<string> list = ChatModel.Instance.GetNewestDataByChannel(m_CurChannel);
            for (int i = 0; i < m_txtDatas.Count; i++)
            {
                if (list.Count > i)
                {
                    m_txtDatas[i].text = list[i];
                }
                else
                    m_txtDatas[i].text = "";
            }
            if (list.Count == 0)
            {
                for (int i = 0; i < m_txtDatas.Count; i++)
                {
                    if (i == 0)
                    {
                        m_txtDatas[i].text = string.Format("  {0}", Lang.get("Tips_NotChatMsg"));
                    }
                    else
                        m_txtDatas[i].text = "";
                }
            }
        }

        /// <summary>
        /// Also makes the page visible, since it sets m_bShow and activates the object.
        /// </summary>
        public void UpdateTip(string tip)
        {
            m_bShow = true;
            m_objItem.SetActive(true);
            for (int i = 0; i < m_txtDatas.Count; i++)
            {
                if (i == 0)
                {
                    m_txtDatas[i].text = string.Format("  {0}", tip);
                }
                else
                    m_txtDatas[i].text = "";
            }
        }

        public void Hide()
        {
            m_bShow = false;
            m_objItem.SetActive(false);
        }
    }

    /// <summary>
    /// The first argument is the channel that got a message, and only pages of that channel
    /// refresh. An event without arguments is ignored.
    /// </summary>
    private void OnReceiveUpdate(params object[] args)
    {
        if (args != null && args.Length > 0)
        {
            ChatChannel channel = (ChatChannel)args[0];
            for (int i = 0; i < m_ChannelList.Count; i++)
            {
                if (m_ChannelList[i].m_CurChannel == channel)
                {
                    m_ChannelList[i].UpdateData();
                }
            }
        }
    }

    private void OnRecieveUnionUpdate(params object[] args)
    {
        // Membership is judged here by the union uid differing from "0". A member gets a full
        // refresh through UpdateData; anyone else gets the not-joined hint.
        int unionIndex = m_nChannelList.IndexOf(ChatChannel.Union);
        if (SociatySystemModel.Inst.MySociatyData.Uid != "0")
        {
            m_ChannelList[unionIndex].UpdateData();
        }
        else
        {
            m_ChannelList[unionIndex].UpdateTip(Lang.get("Tips_HaveNotJoinUnion"));
        }
    }

    #endregion

    private void OnBtnChatClick()
    {
        // m_nCurIndex is 1-based; when it is 0 or beyond the channel count, the World channel
        // opens instead.
        if (m_nChannelList.Count > m_nCurIndex - 1 && m_nCurIndex > 0)
        {
            ChatModel.Instance.OpenPanel(m_nChannelList[m_nCurIndex - 1]);
        }
        else
        {
            ChatModel.Instance.OpenPanel(ChatChannel.World);
        }
    }

    /// <summary>
    /// Called when the strip settles on a page. The page's name ("1" to "4") gives the 1-based
    /// index, which lights tip marker index - 1. The index is then stored in ChatModel so
    /// UpdateView re-centres on it later.
    /// </summary>
    private void OnCenterOn(GameObject obj)
    {
        m_nCurIndex = GameUtils.Str2Int(obj.name);
        for (int i = 0; i < m_objTips.Count; i++)
        {
            m_objTips[i].SetActive(i == m_nCurIndex - 1);
        }
        ChatModel.Instance.MainViewShowChannel = m_nCurIndex;
    }

    /// <summary>
    /// Counts the pages whose m_bShow is set; a hidden Country page lowers the count by one.
    /// </summary>
    private int GetShowNum()
    {
        int ret = 0;
        for (int i = 0; i < m_ChannelList.Count; i++)
        {
            if (m_ChannelList[i].m_bShow)
            {
                ret++;
            }
        }
        return ret;
    }
}
