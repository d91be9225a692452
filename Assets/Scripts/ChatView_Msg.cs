/*
 * Shows a scrolling chat history inside a Unity ScrollRect by stacking pooled message widgets from
 * the top of a panel, and keeps the view pinned to the newest message. Show loads the item
 * template once, then copies the channel's stored messages into a pending list and lays them all
 * out. Later messages arrive through AddChatData and are either laid out again in full or appended
 * one at a time behind a scroll tween. The pending list, the widget pool, the used-item count and
 * the running layout offset are shared by every layout method. Past an upper pool size the oldest
 * widgets are destroyed and the rest restacked.
 */
using DG.Tweening;
using FrameWork;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity;
using YoukiaUnity.App;
using YoukiaUnity.Resource;

public class ChatView_Msg : MonoSwitch
{
    /// <summary>
    /// Widgets in layout order; entries below m_nUseItemNum hold messages and later ones are hidden
    /// for reuse.
    /// </summary>
    List<ChatView_SpecMsgItem> m_kMsgList = new List<ChatView_SpecMsgItem>();
    private GameObject m_objWgt;
    private GameObject m_objMsgItem;
    private RectTransform m_rectPanel;
    private ScrollRect m_scrollRect;
    private RectTransform m_rectScroll;
    /// <summary>
    /// Authored scroll view height, reapplied on each Show so the private-channel reduction does
    /// not accumulate.
    /// </summary>
    private float m_nSvHeight;
    private bool m_bShowAll;
    /// <summary>
    /// Set once UpdateMsgItem has drained the pending list; from then on AddChatData appends single
    /// messages through ShowCacheMsg instead of laying out everything again.
    /// </summary>
    private bool m_bHasShowAll;

    /// <summary>
    /// Messages not yet laid out; UpdateMsgItem empties it and ShowCacheMsg consumes it from the
    /// front.
    /// </summary>
    private List<ChatBaseData> m_nChatMsgList = new List<ChatBaseData>();

    private bool m_bAutoMove = true;
    private bool useFadeAnimation = false;
    /// <summary>
    /// Running downward offset for the next widget, also used as the panel height.
    /// </summary>
    private float _createPos = 0;

    /// <summary>
    /// When the pool exceeds 40 widgets, the oldest are destroyed until 20 remain.
    /// </summary>
    private int ChatItemLimitMax = 40;
    private int ChatItemLimitMin = 20;
    private int ChatInitShowNum = 5;
    private int m_nUseItemNum = 0;
    /// <summary>
    /// True while the panel tweens to the bottom; ShowCacheMsg does nothing meanwhile, and the
    /// tween's completion calls it again to take the next pending message.
    /// </summary>
    private bool m_bIsPlayingAnimation = false;

    private float PanelMoveAnimation_duration = 0.5f;
    private float FadeAnimation_start_offset = -100f;
    private float FadeAnimation_duration = 1f;
    /// <summary>
    /// Vertical gap between stacked widgets.
    /// </summary>
    private int _interval = 2;
    public override void OnAwake()
    {
        base.OnAwake();
        m_objWgt = gameObject;
        m_scrollRect = GameUtils.GetChild<ScrollRect>(m_objWgt, "ScrollView", true);

        m_rectScroll = m_scrollRect.GetComponent<RectTransform>();
        m_nSvHeight = m_rectScroll.sizeDelta.y;

        m_rectPanel = GameUtils.GetChild(m_scrollRect.gameObject, "Panel", true).GetComponent<RectTransform>();

        // Voice playback events, unsubscribed in OnDestroy.
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.ChatplayerStart, ShowAudioPlayerEffect);
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.ChatplayerEnd, CloseAudioPlayerEffect);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.ChatplayerStart, ShowAudioPlayerEffect);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.ChatplayerEnd, CloseAudioPlayerEffect);
    }

    void ShowAudioPlayerEffect(params object[] args)
    {
        // The first argument indexes m_kMsgList; running coroutines are stopped first so only one
        // voice effect plays.
        int i = (int)args[0];
        StopAllCoroutines();
        if (m_kMsgList[i] != null)
        {
            StartCoroutine(m_kMsgList[i].showVoice());
        }

    }

    void CloseAudioPlayerEffect(params object[] args)
    {
        StopAllCoroutines();
    }
    /// <summary>
    /// 界面显示调用
    /// </summary>
    public void Show(ChatChannel channel, UserData role, bool forceShowAll = false)
    {
        // Layout step, run at once if the template exists, otherwise after it loads.
        CallBack back = () =>
        {
            m_nChatMsgList.Clear();
            m_objWgt.SetActive(true);
            string uid = "";
            if (role != null)
            {
                uid = role.Uid;
            }
            if (channel == ChatChannel.Private)
            {
                // Private chat is 40 units shorter, e.g. an authored 600 becomes 560.
                m_rectScroll.sizeDelta = new Vector2(m_rectScroll.sizeDelta.x, m_nSvHeight - 40);
            }
            else
            {
                m_rectScroll.sizeDelta = new Vector2(m_rectScroll.sizeDelta.x, m_nSvHeight);
            }
            // With no role the lookup uses an empty uid.
            ChatData chatData = ChatModel.Instance.GetChatData(channel, uid);
            if (chatData != null)
            {
                m_nChatMsgList.AddRange(chatData.ChatMsgList);
            }
            UpdateMsgItem();
        };
        if (m_objMsgItem == null)
        {

            // The template is loaded once, parented under the panel and kept inactive;
            // CreateNewMsg clones it.
            YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/ChatView/ChatView_SpecMsg",
                (obj) => {
                    if (obj == null)
                        return;
                    // Unity's null check on a destroyed view; the loaded instance is destroyed
                    // instead of used.
                    if (this == null)
                    {
                        GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                        return;
                    }
                    FResourceRefKeeper keeper = obj as FResourceRefKeeper;
                    keeper.transform.SetParent(m_rectPanel.transform, false);
                    m_objMsgItem = keeper.gameObject;
                    m_objMsgItem.SetActive(false);
                    back.Invoke();
                });
        }
        else
        {
            back.Invoke();
        }
    }
    /// <summary>
    /// 新增聊天信息
    /// </summary>
    /// <param name="chatMsg"></param>
    /// <param name="bSelf"></param>
    public void AddChatData(ChatBaseData chatMsg, bool bSelf = false)
    {
        // Messages added before the template loads are queued, but Show's callback clears the
        // queue and replaces it with the channel's stored messages.
        m_nChatMsgList.Add(chatMsg);
        if (m_objMsgItem != null)
        {
            // After a full layout only the new message is appended; bSelf forces a scroll to the
            // bottom.
            if (m_bHasShowAll)
            {
                ShowCacheMsg(bSelf);
            }
            else
            {
                UpdateMsgItem();
            }
        }
    }

    void ShowCacheMsg(bool bForceMove = false)
    {
        if (m_nChatMsgList.Count <= 0)
        {
            return;
        }
        if (m_bIsPlayingAnimation == true)
        {
            return;
        }
        // Takes the oldest pending message and reuses the next unused widget, creating one when
        // the pool is exhausted.
        ChatBaseData chatData = m_nChatMsgList[0];
        ChatView_SpecMsgItem item = null;
        if (m_kMsgList.Count > m_nUseItemNum)
        {
            item = m_kMsgList[m_nUseItemNum];
            item.Id_Item = m_nUseItemNum;
        }
        else
        {
            item = CreateNewMsg();
            item.Id_Item = m_kMsgList.Count;

            m_kMsgList.Add(item);
        }
        m_nUseItemNum++;

        GenerateMsgItem(item, chatData, true, bForceMove);

        // Removed only after layout, so a message skipped while a tween runs stays queued.
        m_nChatMsgList.RemoveAt(0);

    }

    /// <summary>
    /// Lays out only the newest ChatInitShowNum messages and leaves the pending list intact: with
    /// 12 pending, chatNum is 5 and widgets 0 to 4 get messages 7 to 11.
    /// </summary>
    void InitMsgItem()
    {
        _createPos = 0;
        m_nUseItemNum = 0;

        int chatNum = Mathf.Min(m_nChatMsgList.Count, ChatInitShowNum);

        for (int i = 0; i < chatNum; i++)
        {
            if (m_kMsgList.Count <= i)
            {
                ChatView_SpecMsgItem item = CreateNewMsg();
                item.Id_Item = m_kMsgList.Count;
                m_kMsgList.Add(item);
            }
            GenerateMsgItem(m_kMsgList[i], m_nChatMsgList[m_nChatMsgList.Count - chatNum + i], false);
            m_nUseItemNum++;
        }

        for (int i = chatNum; i < m_kMsgList.Count; i++)
        {
            m_kMsgList[i].HideItem();
        }
        MoveToPanelBottom(false);
        m_bHasShowAll = false;
    }

    public void ShowAllMsg()
    {
        // Triggers a full layout only the first time, before any full layout has happened.
        if (m_bShowAll == false && m_bHasShowAll == false)
        {
            UpdateMsgItem();
        }
        m_bShowAll = true;
    }

    /// <summary>
    /// Widget i receives pending message i, surplus widgets are hidden, the list is emptied and the
    /// view jumps to the bottom without a tween.
    /// </summary>
    void UpdateMsgItem()
    {
        _createPos = 0;
        m_nUseItemNum = 0;
        for (int i = 0; i < m_nChatMsgList.Count; i++)
        {
            ChatView_SpecMsgItem item;
            if (m_kMsgList.Count <= i)
            {
                item = CreateNewMsg();
                item.Id_Item = m_kMsgList.Count;
                m_kMsgList.Add(item);
            }
            else
            {
                item = m_kMsgList[i];
            }
            GenerateMsgItem(item, m_nChatMsgList[i], false);
            m_nUseItemNum++;
        }
        for (int i = m_nChatMsgList.Count; i < m_kMsgList.Count; i++)
        {
            m_kMsgList[i].HideItem();
        }
        m_nChatMsgList.Clear();
        MoveToPanelBottom(false);
        m_bHasShowAll = true;
    }


    /// <summary>
    /// UpdateData returns the widget height; with heights 60 then 80 and gap 2, widgets sit at 0
    /// and -62 and the panel becomes 144 tall.
    /// </summary>
    void GenerateMsgItem(ChatView_SpecMsgItem item, ChatBaseData data, bool needMove, bool forceMove = false)
    {
        item.m_objItem.SetActive(true);
        float Height = item.UpdateData(data, this);
        AddItemMove(Height, item.m_objItem, -_createPos);
        _createPos += Height + _interval;
        m_rectPanel.sizeDelta = new Vector2(0, _createPos);
        bool IsOnBottom = false;
        // Counts as at the bottom when the viewport's lower edge is within the new widget's height
        // plus 100 of the panel's end.
        if (m_rectPanel.anchoredPosition.y + m_rectScroll.rect.height > m_rectPanel.rect.height - Height - 100)
        {
            IsOnBottom = true;
        }
        // Forced moves scroll whenever auto move is on; otherwise scrolling needs the view at the
        // bottom and a caller asking for movement, and the fallback only trims the pool.
        if (m_bAutoMove && forceMove == true)
        {
            MoveToPanelBottom(true);
        }
        else
        {
            if (m_bAutoMove == true && IsOnBottom == true && needMove == true)
            {
                MoveToPanelBottom(true);
            }
            else
            {
                checkItemNumLimt();
            }
        }
    }
    ChatView_SpecMsgItem CreateNewMsg()
    {
        GameObject obj = GameUtils.addChild(m_objMsgItem, m_rectPanel.transform, true);
        return new ChatView_SpecMsgItem(obj);
    }

    /// <summary>
    /// The target offset is panel height minus viewport height, e.g. 900 minus 500 gives 400; a
    /// panel no taller than the viewport is pinned at 0.
    /// </summary>
    void MoveToPanelBottom(bool bUseAnimation)
    {
        if (m_rectPanel.rect.height > m_rectScroll.rect.height)
        {
            float AnchoredPos = m_rectPanel.rect.height - m_rectScroll.rect.height;
            if (bUseAnimation)
            {
                // The completion handler clears the flag, trims, then pulls the next pending
                // message, chaining one tween per queued message.
                m_bIsPlayingAnimation = true;
                m_rectPanel.DOAnchorPosY(AnchoredPos, PanelMoveAnimation_duration, true).OnComplete(() =>
                {
                    m_bIsPlayingAnimation = false;
                    checkItemNumLimt();
                    ShowCacheMsg();
                });
            }
            else
            {
                // Stops ScrollRect inertia so it does not override the snapped position.
                m_scrollRect.StopMovement();
                m_rectPanel.anchoredPosition = new Vector2(m_rectPanel.anchoredPosition.x, AnchoredPos);
                checkItemNumLimt();
            }
        }
        else
        {
            m_scrollRect.StopMovement();
            m_rectPanel.anchoredPosition = new Vector2(m_rectPanel.anchoredPosition.x, 0);
        }
    }

    void checkItemNumLimt()
    {
        // E.g. 41 widgets: the 21 oldest are destroyed, leaving 20, then the survivors are
        // restacked.
        if (m_kMsgList.Count > ChatItemLimitMax)
        {
            while (m_kMsgList.Count > ChatItemLimitMin)
            {
                ChatView_SpecMsgItem msgItem = m_kMsgList[0];
                msgItem.Id_Item = 0;
                m_kMsgList.RemoveAt(0);
                GameObject.DestroyImmediate(msgItem.m_objItem);
            }
            resetChatItemPos();
        }
    }

    /// <summary>
    /// Restacks widgets from their stored heights, resizes the panel and snaps the view to the
    /// bottom.
    /// </summary>
    void resetChatItemPos()
    {
        _createPos = 0;

        for (int i = 0; i < m_kMsgList.Count; i++)
        {
            m_kMsgList[i].UpdatePos(_createPos);
            _createPos += m_kMsgList[i].m_nWidgetHeight + _interval;
        }
        m_rectPanel.sizeDelta = new Vector2(0, _createPos);
        if (m_rectPanel.rect.height > m_rectScroll.rect.height)
        {
            float AnchoredPos = m_rectPanel.rect.height - m_rectScroll.rect.height;
            m_rectPanel.anchoredPosition = new Vector2(m_rectPanel.anchoredPosition.x, AnchoredPos);
        }
        else
        {
            m_rectPanel.anchoredPosition = new Vector2(m_rectPanel.anchoredPosition.x, 0);
        }
    }

    /// <summary>
    /// Places a widget at posY and sets its height; with fading on, it starts 100 units lower at
    /// zero alpha and tweens up and in over one second.
    /// </summary>
    private void AddItemMove(float height, GameObject obj, float posY)
    {
        RectTransform item = obj.GetComponent<RectTransform>();
        item.localPosition = new Vector3(0, posY, 0);
        if (useFadeAnimation)
        {
            CanvasGroup group = obj.AddComponent<CanvasGroup>();
            group.alpha = 0;
            item = obj.GetComponent<RectTransform>();
            item.localPosition = new Vector2(0, posY + FadeAnimation_start_offset);
            item.sizeDelta = new Vector2(item.sizeDelta.x, height);
            item.DOAnchorPosY(posY, FadeAnimation_duration, true);
            group.DOFade(1, FadeAnimation_duration);
        }
        else
        {
            item.sizeDelta = new Vector2(item.sizeDelta.x, height);
        }
    }

    /// <summary>
    /// 界面隐藏调用
    /// </summary>
    public void Hide()
    {
        // Only deactivates the view; widgets, pending messages and event subscriptions remain.
        m_objWgt.SetActive(false);
    }

}
