/*
 * Drives one reusable row of a chat list, built over a prefab that holds four alternative layouts:
 * the local player's message, another player's message, a GM or system notice, and a one-line
 * red-packet claim record. The constructor finds every child widget by path once and wires its
 * click handlers. After that, UpdateData can be called any number of times with new messages: it
 * turns on exactly one layout, fills it, and returns the row height so the owning list can place
 * the row with UpdatePos. Click handlers read the message last passed to UpdateData, and the
 * m_bIsJump flag lets a handled link or map jump suppress the content click that follows it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaUnity.Communication;
using System;
using DG.Tweening;
using Unity.Linq;
using JalbenoClient.Login;
using JalbenoClient.Scripts.Game.Activity.Data;
using JalbenoClient.Scripts.Game.Crash;
using YoukiaCore;

/// <summary>
/// Plain class, not a MonoBehaviour; it only holds references into the prefab instance given to the
/// constructor, so it has no Unity lifecycle of its own.
/// </summary>
public class ChatView_SpecMsgItem
{
    /// <summary>
    /// Root of the row; UpdateData activates it and HideItem deactivates it.
    /// </summary>
    public GameObject m_objItem;
    RectTransform m_rectItem;
    /// <summary>
    /// Its minHeight is set to the computed row height on every UpdateData so a layout group sizes
    /// the row to match.
    /// </summary>
    LayoutElement m_LayoutElement;

    #region Self
    GameObject m_objSelf;
    ItemPref m_kSelfIcon;
    /// <summary>
    /// Three border objects under the icon, indexed 0..2 for child names "1".."3"; at most one is
    /// shown, picked by the country's integer value.
    /// </summary>
    GameObject[] m_objSelfIconBorder = new GameObject[3];
    Text m_txtSelfName;
    Text m_txtSelfVip;
    /// <summary>
    /// Speech-bubble background image; its rect height drives the row height for self messages.
    /// </summary>
    AorImage m_rectSelfContent;
    Text m_txtSelfTime;
    AorImage m_imgSelfCountry;
    /// <summary>
    /// Message text component; it raises href events for rich-text links and also carries its own
    /// button.
    /// </summary>
    AorTextIncSprites m_txtSelfContent;
    ContentSizeFitter m_contentSelfContent;
    /// <summary>
    /// Battle-report marker inside the text object, shown only for battle-report messages.
    /// </summary>
    GameObject m_objSelfReportTip;

    AorButton m_btnSelfContent;

    /// <summary>
    /// Voice-message block, shown instead of the text for non-text messages.
    /// </summary>
    GameObject m_objSelfAudio;
    Text m_txtSelfAudioLength;
    /// <summary>
    /// Unheard-audio dot; the self layout always hides it.
    /// </summary>
    AorImage m_imgSelfAudioRedPoint;
    AorButton m_btnSelfText;
    Outline m_kOutline_Self;

    //红包
    Transform m_SelfRedPackRoot;
    /// <summary>
    /// Red-packet button and record button in the self layout; both share handlers with their Other
    /// counterparts.
    /// </summary>
    AorButton m_SelfRedPackBtn;
    AorButton m_SelfRedPackRecord;
    AorText m_SelfRedPackDesc;
    #endregion

    #region Other
    GameObject m_objOther;
    ItemPref m_kOtherIcon;
    GameObject[] m_objOtherIconBorder = new GameObject[3];
    Text m_txtOtherName;
    Text m_txtOtherVip;
    /// <summary>
    /// Speech-bubble background for other players; its rect height drives the row height in the
    /// other layout.
    /// </summary>
    AorImage m_rectOtherContent;
    Text m_txtOtherTime;
    AorImage m_imgOtherCountry;
    AorTextIncSprites m_txtOtherContent;
    ContentSizeFitter m_contentOtherContent;
    GameObject m_objOtherReportTip;

    AorButton m_btnOtherConent;

    GameObject m_objOtherAudio;
    Text m_txtOtherAudioLength;
    /// <summary>
    /// Unheard-audio dot, shown while the message's IsLook is false and hidden once the audio is
    /// played from this row.
    /// </summary>
    AorImage m_imgOtherAudioRedPoint;
    AorButton m_btnOtherText;
    Outline m_kOutline_Other;

    //红包
    Transform m_OtherRedPackRoot;
    /// <summary>
    /// Red-packet widgets of the other layout, mirroring the self set.
    /// </summary>
    AorButton m_OtherRedPackBtn;
    AorButton m_OtherRedPackRecord;
    AorText m_OtherRedPackDesc;
    #endregion

    #region System
    GameObject m_objSystem;
    Text m_txtSystemTime;
    /// <summary>
    /// Background rect of the system notice, resized around the text in UpdateSystemData.
    /// </summary>
    RectTransform m_rectSystemContent;
    AorTextIncSprites m_txtSystemContent;
    AorButton m_btnSysatemContent;
    AorButton m_btnSysatemText;
    #endregion
    #region 喇叭动效

    /// <summary>
    /// Roots of the animated speaker icons for the self and other layouts; each has three child
    /// frames loaded in the constructor.
    /// </summary>
    private AorImage _trumpet0;
    private AorImage _trumpet1;

    /// <summary>
    /// Speaker icon that showVoice animates; assigned only when an audio message is displayed and
    /// null before the first one.
    /// </summary>
    private Transform _trumpet;

    #endregion

    #region "red pack record"
    GameObject m_RedPackRecordRoot;
    AorText m_RedPackRecordTxt;
    #endregion

    /// <summary>
    /// Extra marks next to the icons; the self one is hidden in the constructor and never shown
    /// again, the other one only for one skin id.
    /// </summary>
    AorImage m_selfALiIcon;
    AorImage m_otherAliIcon;

    /// <summary>
    /// Message shown by this row; every click handler reads it, so handlers assume UpdateData has
    /// run at least once.
    /// </summary>
    ChatBaseData m_ChatBaseData = null;

    /// <summary>
    /// Which layout the last UpdateData chose; UpdateWidgetHeight reads both flags to pick the
    /// height formula.
    /// </summary>
    bool m_bIsSelf = false;
    bool m_bIsGM = false;
    /// <summary>
    /// Set when a link click or map jump has already handled a tap, so the next OnContentClick
    /// returns early and clears it.
    /// </summary>
    bool m_bIsJump;

    /// <summary>
    /// Identifier passed to ChatModel.PlayerAudio when audio is played from this row.
    /// </summary>
    public int Id_Item = 0;
    /// <summary>
    /// Last computed row height; stays at the initial 100 until the first UpdateData.
    /// </summary>
    public float m_nWidgetHeight = 100;

    /// <summary>
    /// Binds every widget by fixed child path and registers all listeners once, so rebinding data
    /// later never adds duplicate handlers.
    /// </summary>
    public ChatView_SpecMsgItem(GameObject obj)
    {
        m_objItem = obj;
        m_rectItem = m_objItem.GetComponent<RectTransform>();
        m_LayoutElement = m_objItem.GetComponent<LayoutElement>();

        #region Self

        m_objSelf = GameUtils.GetChild(m_objItem, "Self");
        m_kSelfIcon = GameUtils.GetChild<ItemPref>(m_objSelf, "ItemPref");
        // The icon is switched to user-icon mode before SetData is called on it in UpdateSelfData.
        m_kSelfIcon.PrefType = ItemPref.ItemPrefType.userIcon;
        m_selfALiIcon = GameUtils.GetChild<AorImage>(m_objSelf, "ContryMark");
        m_selfALiIcon.gameObject.SetActive(false);
        // Border objects are found under "PropItemBase/1" to "PropItemBase/3" inside the icon.
        for (int i = 0; i < 3; i++)
        {
            m_objSelfIconBorder[i] = GameUtils.GetChild(m_kSelfIcon.gameObject,
                string.Format("PropItemBase/{0}", (i + 1).ToString()));
        }
        m_txtSelfName = GameUtils.GetChild<Text>(m_objSelf, "Txt_Name");
        m_txtSelfVip = GameUtils.GetChild<Text>(m_objSelf, "Txt_Vip");
        m_txtSelfTime = GameUtils.GetChild<Text>(m_objSelf, "Txt_Time");
        m_rectSelfContent = GameUtils.GetChild(m_objSelf, "Content/Content").GetComponent<AorImage>();
        AorButton btnReport = GameUtils.GetChild<AorButton>(m_objSelf, "Content/Txt_Content/Img_Report");
        // The report icon and the text body both lead to a battle report, through
        // OnBattleReportClick and OnContentClick.
        btnReport.onClick.AddListener(OnBattleReportClick);
        m_imgSelfCountry = GameUtils.GetChild<AorImage>(m_objSelf, "Img_Country");
        m_txtSelfContent = GameUtils.GetChild<AorTextIncSprites>(m_objSelf, "Content/Txt_Content");
        m_kOutline_Self = m_txtSelfContent.GetComponent<Outline>();
        m_contentSelfContent = m_txtSelfContent.GetComponent<ContentSizeFitter>();
        // A rich-text link click goes to OnHrefClick, which may set m_bIsJump for the content
        // click that follows.
        m_txtSelfContent.onHrefClick.AddListener(OnHrefClick);
        m_objSelfReportTip = GameUtils.GetChild(m_objSelf, "Content/Txt_Content/Img_Report");
        m_btnSelfContent = GameUtils.GetChild<AorButton>(m_objSelf, "Content/Content");
        m_btnSelfContent.onClick.AddListener(OnContentClick);

        m_objSelfAudio = GameUtils.GetChild(m_objSelf, "Audio");
        // The speaker frames are loaded once here so showVoice only toggles visibility and never
        // loads sprites.
        _trumpet0 = GameUtils.GetChild<AorImage>(m_objSelf, "Audio/trumpet0");

        _trumpet0.LoadImage("Ui/HeroWindowAtlas/HeroWindowAtlas_RGB", "trumpet0", null, "Ui/HeroWindowAtlas/HeroWindowAtlas_mat");

        // Loads the child frames "trumpet1" to "trumpet3" beneath the speaker root; showVoice
        // later steps through the root's children by index.
        for (int i = 0; i < 3; i++)
        {
            string name = "trumpet" + (i + 1);
            AorImage trumpet1 = GameUtils.GetChild<AorImage>(_trumpet0.gameObject, name);
            trumpet1.LoadImage("Ui/HeroWindowAtlas/HeroWindowAtlas_RGB", name, null, "Ui/HeroWindowAtlas/HeroWindowAtlas_mat");
        }

        m_txtSelfAudioLength = GameUtils.GetChild<Text>(m_objSelf, "Audio/Txt_Time");
        m_imgSelfAudioRedPoint = GameUtils.GetChild<AorImage>(m_objSelf, "Content/Content/RedPoint");
        m_imgSelfAudioRedPoint.LoadImage("Ui/Common_New/Common_New_RGB", "Common_RedPoint", null, "Ui/Common_New/CommonMat_New");
        // The text has its own button so taps on the words and taps on the bubble both reach
        // OnContentClick.
        m_btnSelfText = m_txtSelfContent.GetComponent<AorButton>();
        m_btnSelfText.onClick.AddListener(OnContentClick);

        //红包
        m_SelfRedPackRoot = m_objSelf.transform.Find("RedPack");
        m_SelfRedPackBtn = GameUtils.GetChild<AorButton>(m_SelfRedPackRoot, "Btn");
        // Both red-packet layouts share OnRedBtnClick and OnRedPackRecordClick, which act on the
        // current message rather than on which layout was tapped.
        m_SelfRedPackBtn.onClick.AddListener(OnRedBtnClick);
        m_SelfRedPackRecord = GameUtils.GetChild<AorButton>(m_SelfRedPackRoot, "Reord");
        m_SelfRedPackRecord.onClick.AddListener(OnRedPackRecordClick);
        m_SelfRedPackDesc = GameUtils.GetChild<AorText>(m_SelfRedPackRoot, "Btn/Txt_Tip");

        #endregion

        #region Other

        m_objOther = GameUtils.GetChild(m_objItem, "Other");
        m_kOtherIcon = GameUtils.GetChild<ItemPref>(m_objOther, "ItemPref");
        // Tapping another player's icon opens their profile, but the handler is registered only
        // when the map type is Local at the moment this row is built.
        if (MapModel.Inst.currMapType == MapType.Local)
        {
            m_kOtherIcon.SetClick(OnItemClick);
        }
        for (int i = 0; i < 3; i++)
        {
            m_objOtherIconBorder[i] = GameUtils.GetChild(m_kOtherIcon.gameObject,
                string.Format("PropItemBase/{0}", (i + 1).ToString()));
        }


        m_kOtherIcon.PrefType = ItemPref.ItemPrefType.userIcon;
        m_txtOtherName = GameUtils.GetChild<Text>(m_objOther, "Txt_Name");
        m_txtOtherVip = GameUtils.GetChild<Text>(m_objOther, "Txt_Vip");
        m_txtOtherTime = GameUtils.GetChild<Text>(m_objOther, "Txt_Time");
        m_rectOtherContent = GameUtils.GetChild(m_objOther, "Content/Content").GetComponent<AorImage>();
        m_contentOtherContent = m_rectOtherContent.GetComponent<ContentSizeFitter>();

        AorButton btnOtherReport = GameUtils.GetChild<AorButton>(m_objOther, "Content/Txt_Content/Img_Report");
        btnOtherReport.onClick.AddListener(OnBattleReportClick);
        m_imgOtherCountry = GameUtils.GetChild<AorImage>(m_objOther, "Img_Country");
        m_otherAliIcon = GameUtils.GetChild<AorImage>(m_objOther, "ContryMark");
        m_otherAliIcon.gameObject.SetActive(false);
        m_txtOtherContent = GameUtils.GetChild<AorTextIncSprites>(m_objOther, "Content/Txt_Content");
        m_kOutline_Other = m_txtOtherContent.GetComponent<Outline>();
        m_txtOtherContent.onHrefClick.AddListener(OnHrefClick);
        m_objOtherReportTip = GameUtils.GetChild(m_objOther, "Content/Txt_Content/Img_Report");
        m_btnOtherConent = GameUtils.GetChild<AorButton>(m_objOther, "Content/Content");
        m_btnOtherConent.onClick.AddListener(OnContentClick);
        m_objOtherAudio = GameUtils.GetChild(m_objOther, "Audio");
        m_txtOtherAudioLength = GameUtils.GetChild<Text>(m_objOther, "Audio/Txt_Time");
        _trumpet1 = GameUtils.GetChild<AorImage>(m_objOther, "Audio/trumpet0");
        _trumpet1.LoadImage("Ui/HeroWindowAtlas/HeroWindowAtlas_RGB", "trumpet0", null, "Ui/HeroWindowAtlas/HeroWindowAtlas_mat");
        for (int i = 0; i < 3; i++)
        {
            string name = "trumpet" + (i + 1);
            AorImage trumpet1 = GameUtils.GetChild<AorImage>(_trumpet1.gameObject, name);
            trumpet1.LoadImage("Ui/HeroWindowAtlas/HeroWindowAtlas_RGB", name, null, "Ui/HeroWindowAtlas/HeroWindowAtlas_mat");
        }
        m_imgOtherAudioRedPoint = GameUtils.GetChild<AorImage>(m_objOther, "Content/Content/RedPoint");
        m_imgOtherAudioRedPoint.LoadImage("Ui/Common_New/Common_New_RGB", "Common_RedPoint", null, "Ui/Common_New/CommonMat_New");
        m_btnOtherText = m_txtOtherContent.GetComponent<AorButton>();
        m_btnOtherText.onClick.AddListener(OnContentClick);

        //红包
        m_OtherRedPackRoot = m_objOther.transform.Find("RedPack");
        m_OtherRedPackBtn = GameUtils.GetChild<AorButton>(m_OtherRedPackRoot, "Btn");
        m_OtherRedPackBtn.onClick.AddListener(OnRedBtnClick);
        m_OtherRedPackRecord = GameUtils.GetChild<AorButton>(m_OtherRedPackRoot, "Reord");
        m_OtherRedPackRecord.onClick.AddListener(OnRedPackRecordClick);
        m_OtherRedPackDesc = GameUtils.GetChild<AorText>(m_OtherRedPackRoot, "Btn/Txt_Tip");

        #endregion

        #region System

        // The system layout has no icon, name or audio widgets, only time and content.
        m_objSystem = GameUtils.GetChild(m_objItem, "System");
        m_txtSystemTime = GameUtils.GetChild<Text>(m_objSystem, "Txt_Time");
        m_rectSystemContent = GameUtils.GetChild(m_objSystem, "Content").GetComponent<RectTransform>();
        m_txtSystemContent = GameUtils.GetChild<AorTextIncSprites>(m_objSystem, "Content/Txt_Content");
        m_txtSystemContent.onHrefClick.AddListener(OnHrefClick);
        m_btnSysatemContent = GameUtils.GetChild<AorButton>(m_objSystem, "Content/Content");
        m_btnSysatemContent.onClick.AddListener(OnContentClick);

        m_btnSysatemText = m_txtSystemContent.GetComponent<AorButton>();
        m_btnSysatemText.onClick.AddListener(OnContentClick);

        #endregion

        #region "Red Pack Record"

        // Record layout: one text line, filled by UpdateRedPackRecord.
        m_RedPackRecordRoot = GameUtils.GetChild(m_objItem, "RedPackRecord");
        m_RedPackRecordTxt = GameUtils.GetChild<AorText>(m_RedPackRecordRoot, "Content/Content/Txt_Content");

        #endregion
    }

    /// <summary>
    /// Rows are laid out downward from the top, so a distance y from the top becomes a negative
    /// anchored y.
    /// </summary>
    public void UpdatePos(float y)
    {
        m_rectItem.anchoredPosition = new Vector2(0, -y);
    }

    /// <summary>
    /// Chooses the layout in a fixed order: a red-packet record first, then a message whose sender
    /// uid matches the local player, then GM notices, then other players. Fills it, recomputes the
    /// height and returns it so the caller can place the next row. msg is not used here.
    /// </summary>
    public float UpdateData(ChatBaseData data, ChatView_Msg msg = null)
    {
        m_objItem.SetActive(true);
        m_ChatBaseData = data;
        // Clears any leftover jump flag from the previous message this row showed.
        m_bIsJump = false;


        // Record entries are checked before the uid test, so m_bIsSelf and m_bIsGM keep their
        // previous values in this case; UpdateWidgetHeight returns early for records and never
        // reads them.
        if (m_ChatBaseData.IsRedPackRecord)
        {
            UpdateRedPackRecord();
        }
        else if (m_ChatBaseData.UserInfo.Uid == PlayerModel.Inst.Uid)
        {
            m_bIsSelf = true;
            m_bIsGM = false;
            UpdateSelfData();
        }
        else
        {
            m_bIsSelf = false;
            if (!m_ChatBaseData.IsGM)
            {
                m_bIsGM = false;
                UpdateOtherData();
            }
            else
            {
                m_bIsGM = true;
                UpdateSystemData();
            }
        }

        // Must run after the layout methods, because it reads the bubble rects and text heights
        // they just set.
        UpdateWidgetHeight();

        return m_nWidgetHeight;
    }

    public void HideItem()
    {
        m_objItem.SetActive(false);
    }

    /// <summary>
    /// Fills the right-aligned layout for the local player's own messages, using the skin's
    /// right-side offsets and its second bubble sprite.
    /// </summary>
    void UpdateSelfData()
    {
        m_objSelf.SetActive(true);
        m_objOther.SetActive(false);

        m_objSystem.SetActive(false);

        m_RedPackRecordRoot.SetActive(false);
        // Resets the red-packet view to the normal bubble; the red-packet branch below flips it
        // back if the message is a packet.
        m_SelfRedPackRoot.gameObject.SetActive(false);
        m_rectSelfContent.transform.parent.gameObject.SetActive(true);

        UserIconConfig c = UserIconModel.Instance.GetConfig(m_ChatBaseData.UserInfo.Style);
        m_kSelfIcon.SetData(c, false, false);
        // The union name in brackets, coloured by country, is appended only when the sender has a
        // union and the message is not in the Union channel.
        if (m_ChatBaseData.UserInfo.HasUnion() && m_ChatBaseData.Channel != ChatChannel.Union)
        {
            m_txtSelfName.text = string.Format("{0}{1}", m_ChatBaseData.UserInfo.Name, ColorTools.HandlerTextAddColor(GameUtils.GetColor32ByCountry(m_ChatBaseData.UserInfo.Country), "[" + m_ChatBaseData.UserInfo.UnionName + "]"));
        }
        else
        {
            m_txtSelfName.text = m_ChatBaseData.UserInfo.Name;
        }

        // An empty flag name means a country without a flag sprite, so the flag image is hidden
        // instead of loaded.
        string strCountry = GetFlagName(m_ChatBaseData.UserInfo.Country);
        if (strCountry != "")
        {
            m_imgSelfCountry.gameObject.SetActive(true);
            m_imgSelfCountry.LoadImage("Ui/Common_New/Common_New_RGB", strCountry, null, "Ui/Common_New/CommonMat_New");
        }
        else
        {
            m_imgSelfCountry.gameObject.SetActive(false);
        }
        // Shows the border whose index plus one equals the country's integer value; countries
        // outside 1..3 show no border.
        for (int i = 0; i < 3; i++)
        {
            m_objSelfIconBorder[i].SetActive(i + 1 == (int)m_ChatBaseData.UserInfo.Country);
        }
        m_txtSelfTime.text = m_ChatBaseData.SendTime;
        m_txtSelfVip.text = string.Format("VIP{0}", m_ChatBaseData.UserInfo.Vip);

        // Outline, text colour, offsets and bubble padding all come from the message's chat skin.
        m_kOutline_Self.enabled = m_ChatBaseData.SkinConfig.showOutLine;
        ChatSkinValueData _val = m_ChatBaseData.SkinConfig.ChatSkinValueData;
        //右边
        m_rectSelfContent.LoadImage("Ui/ChatView/Atlas_ChatView_RGB", m_ChatBaseData.SkinConfig.path[1]);

        if (m_ChatBaseData.Type == ChatMsgType.Text)
        {
            m_txtSelfContent.gameObject.SetActive(true);
            m_txtSelfContent.text = m_ChatBaseData.Content;
            m_objSelfReportTip.SetActive(m_ChatBaseData.IsBattleReport);
            // Four leading spaces are added only when the report icon inside the text is shown.
            if (m_ChatBaseData.IsBattleReport)
            {
                m_txtSelfContent.text = string.Format("    {0}", m_txtSelfContent.text);
            }

            m_objSelfAudio.SetActive(false);
            // Text width is the preferred width capped at 545 minus the skin's horizontal padding.
            // Example: padding 45 and preferred width 600 give 500, and the bubble below becomes
            // 545 wide; a short line of 80 gives a bubble of max(BgRect.x, 125).
            float width = Mathf.Min(m_txtSelfContent.preferredWidth, 545 - _val.BgRect.width);
            m_txtSelfContent.rectTransform.anchoredPosition = _val.TextOffect_R;
            m_txtSelfContent.rectTransform.sizeDelta = new Vector2(width, 30);
            m_txtSelfContent.color = _val.TextColor;
            m_rectSelfContent.rectTransform.anchoredPosition = _val.ImageOffect_R;
            // BgRect.x and BgRect.y act as minimum bubble sizes, and BgRect.width and
            // BgRect.height as padding around the text; the height is read after the text width
            // has been set just above.
            m_rectSelfContent.rectTransform.sizeDelta = new Vector2(Mathf.Max(_val.BgRect.x, width + _val.BgRect.width), Mathf.Max(_val.BgRect.y, m_txtSelfContent.preferredHeight + _val.BgRect.height));

            m_imgSelfAudioRedPoint.gameObject.SetActive(false);

            // A red packet hides the normal bubble's parent and shows the packet widget; its label
            // depends on whether the packet's itemUid is in the activity's receive list.
            if (m_ChatBaseData.IsRedPack)
            {
                bool isGrab = false;
                RedPackActivityData _activityData = ActivityModel.Inst.GetActivityByScriptName("active_spring_red_packet") as RedPackActivityData;

                // A linear scan; isGrab stays true once any entry matches.
                if(_activityData.receiveList.Count > 0)
                {
                    long _itemUid = m_ChatBaseData.GetRedPackData.itemUid;
                    foreach (var grabId in _activityData.receiveList)
                    {
                        if (_itemUid == grabId)
                            isGrab = true;
                    }
                }

                m_SelfRedPackRoot.gameObject.SetActive(true);
                m_rectSelfContent.transform.parent.gameObject.SetActive(false);
                m_SelfRedPackDesc.text = isGrab ? Lang.@get("Chat_RedPack_Desc_2") : Lang.@get("Chat_RedPack_Desc_1");
            }

        }
        else
        {
            // Audio path: hides the text, shows the voice block, and points _trumpet at this
            // layout's speaker so showVoice animates the right icon.
            m_objSelfReportTip.SetActive(false);
            m_txtSelfContent.gameObject.SetActive(false);
            m_objSelfAudio.SetActive(true);
            _trumpet = _trumpet0.transform;
            // Shows the audio length followed by a double-quote mark.
            m_txtSelfAudioLength.text = string.Format("{0}{1}", m_ChatBaseData.AudioLength, '\"');
            m_txtSelfAudioLength.color = _val.TextColor;
            m_imgSelfAudioRedPoint.gameObject.SetActive(false);
            m_objSelfAudio.GetComponent<RectTransform>().anchoredPosition = _val.TalkOffect_R;
            // Audio bubbles have a fixed size of 140 by 70, which makes the row height max(70 +
            // 70, 140) = 140.
            m_rectSelfContent.rectTransform.sizeDelta = new Vector2(140, 70);
        }
    }

    /// <summary>
    /// Speaker animation coroutine, a 0.2 s tick that never ends by itself; only stopping the
    /// coroutine ends it. It hides all frames and then reveals them one by one: ticks 1 to 3 show
    /// children 0, 1 and 2, and tick 4 hides them all again, for a 0.8 s cycle.
    /// </summary>
    public IEnumerator showVoice()
    {
        // Nothing to animate until an audio message has set _trumpet.
        if (_trumpet == null) yield break;

        for (var i = 0; i < _trumpet.childCount; i++)
        {
            _trumpet.GetChild(i).gameObject.SetActive(false);
        }

        int _index = 0;

        while (true)
        {
            if (_index < 3)
            {
                _trumpet.GetChild(_index).gameObject.SetActive(true);
            }

            _index++;

            // _index reaches 4 on the fourth tick; that tick activates nothing and then resets
            // everything, giving a blank frame between cycles.
            if (_index > 3)
            {
                _index = 0;

                for (var i = 0; i < _trumpet.childCount; i++)
                {
                    _trumpet.GetChild(i).gameObject.SetActive(false);
                }
            }

            yield return new WaitForSeconds(.2f);
        }
    }

    /// <summary>
    /// Fills the left-aligned layout for other players' messages. Unlike the self layout, it places
    /// the VIP label after the name, can show the extra mark for one skin id and shows the
    /// unheard-audio dot.
    /// </summary>
    void UpdateOtherData()
    {
        m_objSelf.SetActive(false);
        m_objOther.SetActive(true);
        m_objSystem.SetActive(false);

        m_RedPackRecordRoot.SetActive(false);
        m_OtherRedPackRoot.gameObject.SetActive(false);
        m_rectOtherContent.transform.parent.gameObject.SetActive(true);

        UserIconConfig c = UserIconModel.Instance.GetConfig(m_ChatBaseData.UserInfo.Style);
        m_kOtherIcon.SetData(c, false, false);
        if (m_ChatBaseData.UserInfo.HasUnion() && m_ChatBaseData.Channel != ChatChannel.Union)
        {
            m_txtOtherName.text = string.Format("{0}{1}", m_ChatBaseData.UserInfo.Name, ColorTools.HandlerTextAddColor(GameUtils.GetColor32ByCountry(m_ChatBaseData.UserInfo.Country), "[" + m_ChatBaseData.UserInfo.UnionName + "]"));
        }
        else
        {
            m_txtOtherName.text = m_ChatBaseData.UserInfo.Name;
        }

        m_txtOtherVip.text = string.Format("VIP{0}", m_ChatBaseData.UserInfo.Vip);
        // Puts the VIP label 15 units right of the name's text end. Example: name at x 100 with
        // preferred width 80 puts the VIP label at x 195.
        m_txtOtherVip.transform.localPosition = new Vector3(m_txtOtherName.transform.localPosition.x + m_txtOtherName.preferredWidth + 15, m_txtOtherVip.transform.localPosition.y, 0);


        string strCountry = GetFlagName(m_ChatBaseData.UserInfo.Country);
        if (strCountry != "")
        {
            m_imgOtherCountry.gameObject.SetActive(true);
            m_imgOtherCountry.LoadImage("Ui/Common_New/Common_New_RGB", strCountry, null, "Ui/Common_New/CommonMat_New");
        }
        else
        {
            m_imgOtherCountry.gameObject.SetActive(false);
        }

        // Only for this one skin id, a mark is loaded whose sprite name is the flag name followed
        // by "guo".
        if (m_ChatBaseData.SkinConfig.id == 22303)
        {
            m_otherAliIcon.gameObject.SetActive(true);
            m_otherAliIcon.LoadImage("Ui/ChatView/Atlas_ChatView_RGB", strCountry + "guo");
        }
        else
        {
            m_otherAliIcon.gameObject.SetActive(false);
        }
        for (int i = 0; i < 3; i++)
        {
            m_objOtherIconBorder[i].SetActive(i + 1 == (int)m_ChatBaseData.UserInfo.Country);
        }
        m_txtOtherTime.text = m_ChatBaseData.SendTime;
        m_kOutline_Other.enabled = m_ChatBaseData.SkinConfig.showOutLine;
        ChatSkinValueData _val = m_ChatBaseData.SkinConfig.ChatSkinValueData;
        // Sprite index 0 is the left-side bubble.
        m_rectOtherContent.LoadImage("Ui/ChatView/Atlas_ChatView_RGB", m_ChatBaseData.SkinConfig.path[0]);
        if (m_ChatBaseData.Type == ChatMsgType.Text)
        {
            m_txtOtherContent.gameObject.SetActive(true);
            m_objOtherAudio.SetActive(false);
            m_txtOtherContent.text = m_ChatBaseData.Content;
            if (m_ChatBaseData.IsBattleReport)
            {
                m_txtOtherContent.text = string.Format("    {0}", m_txtOtherContent.text);
            }
            m_objOtherReportTip.SetActive(m_ChatBaseData.IsBattleReport);
            // Same width clamp and bubble sizing as the self layout, using the left-side offsets.
            float width = Mathf.Min(m_txtOtherContent.preferredWidth, 545 - _val.BgRect.width);
            m_txtOtherContent.rectTransform.anchoredPosition = _val.TextOffect_L;
            m_txtOtherContent.rectTransform.sizeDelta = new Vector2(width, 30);
            m_txtOtherContent.color = _val.TextColor;
            m_rectOtherContent.rectTransform.anchoredPosition = _val.ImageOffect_L;
            m_rectOtherContent.rectTransform.sizeDelta = new Vector2(Mathf.Max(_val.BgRect.x, width + _val.BgRect.width), Mathf.Max(_val.BgRect.y, m_txtOtherContent.preferredHeight + _val.BgRect.height));

            m_imgOtherAudioRedPoint.gameObject.SetActive(false);

            // Same red-packet state check as the self layout, writing to the other layout's
            // widgets.
            if (m_ChatBaseData.IsRedPack)
            {
                bool isGrab = false;
                RedPackActivityData _activityData = ActivityModel.Inst.GetActivityByScriptName("active_spring_red_packet") as RedPackActivityData;

                if (_activityData.receiveList.Count > 0)
                {
                    long _itemUid = m_ChatBaseData.GetRedPackData.itemUid;
                    foreach (var grabId in _activityData.receiveList)
                    {
                        if (_itemUid == grabId)
                            isGrab = true;
                    }
                }

                m_OtherRedPackRoot.gameObject.SetActive(true);
                m_rectOtherContent.transform.parent.gameObject.SetActive(false);
                m_OtherRedPackDesc.text = isGrab ? Lang.@get("Chat_RedPack_Desc_2") : Lang.@get("Chat_RedPack_Desc_1");
            }

        }
        else
        {
            m_objOtherReportTip.SetActive(false);
            m_txtOtherContent.gameObject.SetActive(false);
            m_objOtherAudio.SetActive(true);
            _trumpet = _trumpet1.transform;
            m_txtOtherAudioLength.text = string.Format("{0}{1}", m_ChatBaseData.AudioLength, '\"');
            m_txtOtherAudioLength.color = _val.TextColor;
            // The dot shows while the message has not been heard; OnContentClick hides it after
            // playback starts.
            m_imgOtherAudioRedPoint.gameObject.SetActive(!m_ChatBaseData.IsLook);
            m_objOtherAudio.GetComponent<RectTransform>().anchoredPosition = _val.TalkOffect_L;
            // Other players' audio bubbles are 160 by 70, 20 wider than the self layout's.
            m_rectOtherContent.rectTransform.sizeDelta = new Vector2(160, 70);
        }
    }

    /// <summary>
    /// GM and system notices: full-width text with no icon or name, indented by four full-width
    /// spaces.
    /// </summary>
    void UpdateSystemData()
    {
        m_objSystem.SetActive(true);
        m_objSelf.SetActive(false);
        m_objOther.SetActive(false);
        m_RedPackRecordRoot.SetActive(false);

        m_txtSystemContent.text = string.Format("　　　　{0}", m_ChatBaseData.Content);
        m_txtSystemTime.text = m_ChatBaseData.SendTime;

        // Caps the width at 645; the background gets 15 units of padding on each axis. Example:
        // preferred width 700 gives text 645 and background 660.
        float width = m_txtSystemContent.preferredWidth > 645 ? 645 : m_txtSystemContent.preferredWidth;
        m_txtSystemContent.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(width, 30);
        m_rectSystemContent.sizeDelta = new Vector2(width + 15, m_txtSystemContent.preferredHeight + 15);
    }

    /// <summary>
    /// Builds the one-line claim notice. The string item id is converted to a long, the activity's
    /// data for that item is found, its RedPackConfig is read by activitySid, and the item config
    /// supplies the display name.
    /// </summary>
    void UpdateRedPackRecord()
    {
        m_objSystem.SetActive(false);
        m_objSelf.SetActive(false);
        m_objOther.SetActive(false);
        m_RedPackRecordRoot.SetActive(true);


        RedPackActivityData _activityData = ActivityModel.Inst.GetActivityByScriptName("active_spring_red_packet") as RedPackActivityData;

        RedPackSociatyData _sociatyData = _activityData.GetSociatyDataForItemID(GameUtils.Str2Long(m_ChatBaseData.RedPackRecordItemId));
        RedPackConfig _config = ConfigManager.Instance.GetConfigFromDic<RedPackConfig>(_sociatyData.activitySid);
        ItemConfig _itemConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(_config.itemId);

        string _redPackName = _itemConfig.name;

        // Without a king name the receiver, sender, packet name and count are shown; otherwise a
        // king variant shows the sender, king name and king count.
        if (m_ChatBaseData.RedPackRecordKing == string.Empty)
        {
            m_RedPackRecordTxt.text = Lang.@get("Chat_RedPackRecord", m_ChatBaseData.RedPackRecordReceiverName, m_ChatBaseData.RedPackRecordSender,
                   _redPackName, m_ChatBaseData.RedPackRecordCount);
        }
        else
        {
            m_RedPackRecordTxt.text = Lang.@get("Chat_RedPackRecordKing", m_ChatBaseData.RedPackRecordSender,
                                         m_ChatBaseData.RedPackRecordKing, m_ChatBaseData.RedPackRecordKingCount);
        }
    }

    /// <summary>
    /// Height rules: records are a fixed 25; player messages are the bubble height plus 70, at
    /// least 140; system notices use the text height.
    /// </summary>
    void UpdateWidgetHeight()
    {
        if (m_ChatBaseData.IsRedPackRecord)
        {
            m_nWidgetHeight = 25;
            m_LayoutElement.minHeight = m_nWidgetHeight;
            return;
        }

        if (!m_bIsGM)
        {
            if (m_bIsSelf)
            {
                // Example: a 50-high bubble gives max(120, 140) = 140, and a 100-high bubble gives
                // 170.
                m_nWidgetHeight = Mathf.Max(m_rectSelfContent.rectTransform.rect.height + 70, 140);
                m_LayoutElement.minHeight = m_nWidgetHeight;
            }
            else
            {
                m_nWidgetHeight = Mathf.Max(m_rectOtherContent.rectTransform.rect.height + 70, 140);
                m_LayoutElement.minHeight = m_nWidgetHeight;
            }
        }
        else
        {
            // Parsed as (46 + h < 90) ? 90 : 56 + h. Example: text height 30 gives 76, under 90,
            // so the row is 90; height 60 gives 106, so the row is 116.
            m_nWidgetHeight = 46 + m_txtSystemContent.preferredHeight < 90 ? 90 : 56 + m_txtSystemContent.preferredHeight;
            m_LayoutElement.minHeight = m_nWidgetHeight;
        }
    }

    /// <summary>
    /// Registered only in Local map mode; opens the clicked player's profile through the uid parsed
    /// to a long.
    /// </summary>
    void OnItemClick(GameObject o)
    {
        if (m_ChatBaseData.IsGM == false)
        {
            long _param = GameUtils.Str2Long(m_ChatBaseData.UserInfo.Uid);
            CommonModel.Inst.SendFindUserDataAndShowView(_param);
        }
    }

    /// <summary>
    /// A link the chat model handles marks the tap as consumed, so the content click from the same
    /// tap is skipped.
    /// </summary>
    void OnHrefClick(string link)
    {
        if (ChatModel.Instance.OnClickSpecFuntion(link))
        {
            m_bIsJump = true;
        }
    }

    /// <summary>
    /// Opens the report only when the message has a non-zero battle uid and a sender uid.
    /// </summary>
    void OnBattleReportClick()
    {
        if (m_ChatBaseData.IsBattleReport)
        {
            if (m_ChatBaseData.BattleUid != 0 && !string.IsNullOrEmpty(m_ChatBaseData.UserInfo.Uid))
            {
                ChatModel.Instance.ShowBattleReport(m_ChatBaseData.UserInfo.Uid, m_ChatBaseData.BattleUid);
            }
        }
    }

    /// <summary>
    /// Shared handler for the bubble and text buttons of all three layouts. It acts on the message
    /// type in priority order: audio, battle report, union recommendation, union defence location.
    /// </summary>
    void OnContentClick()
    {
        // Consumes the flag set by a link or jump, skipping exactly one click.
        if (m_bIsJump)
        {
            m_bIsJump = false;
            return;
        }
        if (m_ChatBaseData.Type == ChatMsgType.Audio)
        {
            ChatModel.Instance.PlayerAudio(m_ChatBaseData.AudioUrl, m_ChatBaseData.AudioLength, Id_Item);
            // Only another player's audio is marked as listened; the dot being hidden is the other
            // layout's, the only one that can show it.
            if (m_ChatBaseData.UserInfo.Uid != PlayerModel.Inst.Uid)
            {
                m_ChatBaseData.UpdateListenState(true);
                m_imgOtherAudioRedPoint.gameObject.SetActive(false);
            }
        }
        else if (m_ChatBaseData.IsBattleReport)
        {
            if (m_ChatBaseData.BattleUid != 0 && !string.IsNullOrEmpty(m_ChatBaseData.UserInfo.Uid))
            {
                ChatModel.Instance.ShowBattleReport(m_ChatBaseData.UserInfo.Uid, m_ChatBaseData.BattleUid);
            }
        }
        else if (m_ChatBaseData.IsUnionMsg)
        {
            if (!string.IsNullOrEmpty(m_ChatBaseData.UnionMsg_UID))
            {
                ChatModel.Instance.ShowUnionRecommend(m_ChatBaseData.UnionMsg_UID, m_ChatBaseData.UnionMsg_Country);
            }
        }
        else if (m_ChatBaseData.IsUnionDefenceMsg)
        {
            // Index 0 and index 1 of the location are passed as the two map coordinates. The jump
            // closes the chat, minimap and national windows before moving the map view.
            bool b = MapViewController.CheckEnableJump(m_ChatBaseData.UnionDefenceLocalization[0], m_ChatBaseData.UnionDefenceLocalization[1]);
            if (b)
            {
                YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.ChatView_Close);
                YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.MiniMapWindowClose);
                YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.NationalWindowClose);
                FunctionGuide.Instance.GuideMapView_Pos(m_ChatBaseData.UnionDefenceLocalization[0], m_ChatBaseData.UnionDefenceLocalization[1], null, MapJumpType.JustShowSelect);
                // Marks the tap as consumed, so the next content click on this row is skipped
                // once.
                m_bIsJump = true;
            }
        }
    }

    #region RedPack

    //点击红包
    void OnRedBtnClick()
    {
        // Claim attempt: each refusal shows a short float message and stops, checked in order for
        // missing data, no claims left, already claimed by the player, and the player's own
        // packet. Only then is the network request sent.
        RedPackSociatyData _data = m_ChatBaseData.GetRedPackData;
        RedPackActivityData _activityData = ActivityModel.Inst.GetActivityByScriptName("active_spring_red_packet") as RedPackActivityData;

        if (_data == null)
        {
            Debug.LogError("红包数据为空");
            return;
        }

        if (_data.receive_times < 1)
        {
            PopViewManager.Instance.ShowFloatView(Lang.@get("RedPack_Received_Times"), 0.5f);
            return;
        }

        if (_activityData.IsReceive(m_ChatBaseData.GetRedPackData.itemUid))
        {
            PopViewManager.Instance.ShowFloatView(Lang.@get("RedPack_Received"), 0.5f);
            return;
        }

        if (_data.senderUid == GameUtils.Str2Long(PlayerModel.Inst.Uid))
        {
            PopViewManager.Instance.ShowFloatView(Lang.@get("Chat_RedPackSelf"), 0.5f);
            return;
        }

        // On success both layouts' labels change to the claimed text (only one is visible) and the
        // packet's remaining claim count goes down by one locally.
        GameNetBase.getNet<ActivityNet>().ReceiveRedPack(_activityData.sid, _data.activitySid,
                                                         _data.itemUid, () =>
                                                         {
                                                             m_SelfRedPackDesc.text = Lang.@get("Chat_RedPack_Desc_2");
                                                             m_OtherRedPackDesc.text = Lang.@get("Chat_RedPack_Desc_2");
                                                             _data.receive_times -= 1;
                                                         });
    }

    //点击记录
    void OnRedPackRecordClick()
    {
        // Opens the claim-history window for this packet with the activity sid, the packet's
        // activity sid and its item uid.
        RedPackSociatyData _data = m_ChatBaseData.GetRedPackData;
        RedPackActivityData _activityData = ActivityModel.Inst.GetActivityByScriptName("active_spring_red_packet") as RedPackActivityData;

        ShowWindowManager.Instance.OpenUI(Def.eWindowType.RedPackRecordWindow, _activityData.sid, _data.activitySid, _data.itemUid);
    }

    #endregion

    /// <summary>
    /// Maps the three named countries to flag sprite names and returns an empty string for any
    /// other value, which callers treat as "no flag".
    /// </summary>
    string GetFlagName(PlayerCountry country)
    {
        if (country == PlayerCountry.Wei)
        {
            return "Wei";
        }
        else if (country == PlayerCountry.Shu)
        {
            return "Shu";
        }
        else if (country == PlayerCountry.Wu)
        {
            return "Wu";
        }

        return "";
    }
}
