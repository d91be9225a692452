/*
 * Shows a single mail, passed in as the window's first start argument. Initialization caches that
 * mail, and InitView fills the header, the body and the delete and favorite buttons. InitView then
 * builds the attachment grid and a claim button that depends on AttachmentState, and switches to
 * AttackCityPanel for attack-city mails. Delete and claim go through MailModel and MailNet,
 * broadcast DeletMail or GetAttachment on the global event bus, and close the window; MailView
 * handles DeletMail by dropping the mail from its selection and rebuilding its list.
 */
using YoukiaCore;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using ShowWindowManagerNS;
using DG.Tweening;
using YoukiaUnity.HttpWww;
using RenderHeads.Media.AVProVideo;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.App;

public class ReadMailWindow : GuiTreeController
{
    private AorWindowBase m_kAorWindow;
    private AorButton m_BtnDelet;
    private AorButton m_BtnFavorite;
    private Transform m_panel;
    private Text m_tittleName;
    private MailData m_currentMailData;
    private Transform m_Transform;
    private Transform m_RectTsf;
    private Transform m_AttackCityTsf;
    private MyScrollList m_MyScrollRank;
    private MyScrollList m_SociatyWallScrollRank;
    private MyScrollList m_SociatyNpcScrollRank;
    private AorText m_AttackTitle;
    public override void OnAwake()
    {
        base.OnAwake();
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(this.transform.Find("Window#").GetComponent<RectTransform>());
        }
    }
    protected override void Initialization()
    {
        base.Initialization();
        m_Transform = this.transform;
        m_tittleName = m_Transform.Find("Window#/title/Tittle/Text").GetComponent<Text>();
        AorButton closeBtn = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        closeBtn.onClick.AddListener(Close);
        m_kAorWindow = this.GetComponent<AorWindowBase>();
        // The caller must pass a MailData as the first start argument, because everything in
        // InitView reads from it.
        m_currentMailData = m_kAorWindow.StartArgs[0] as MailData;
        InitView();
    }

    private void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.ReadMailWindow, null);
    }

    /// <summary>
    /// Row prefabs for the personal rank list and for both guild rank lists in the attack-city
    /// panel.
    /// </summary>
    private string MyAttackItemPath = "TSUprefabs/MailView/MyAttackItem";
    private string SociatyAttackItemPath = "TSUprefabs/MailView/SociatyAttackItem";

    /// <summary>
    /// The localized labels are resolved when the window object is constructed. There are four
    /// labels, one per personal-rank row.
    /// </summary>
    private string[] m_MyAttackStrList = { Lang.get("MyAttackRank_1"), Lang.get("MyAttackRank_2"), Lang.get("MyAttackRank_3"), Lang.get("MyAttackRank_4") };
    /// <summary>
    /// Must match the label array's length and the four content slots (3 to 6) that AttackCityPanel
    /// reads.
    /// </summary>
    private static int MyAttackStrListCount = 4;

    private void InitView()
    {
        m_panel = m_Transform.Find("Window#/Panel");
        m_BtnDelet = m_Transform.Find("Window#/BtnDelet").GetComponent<AorButton>();
        m_BtnFavorite = m_Transform.Find("Window#/BtnFavorite").GetComponent<AorButton>();
        Transform rectPanel = m_Transform.Find("Window#/Rect/view/Panel");
        // Default layout: the attachment panel and the attack-city panel are hidden and the text
        // area is shown. Later sections re-enable whichever applies.
        rectPanel.gameObject.SetActive(false);

        m_AttackCityTsf = m_Transform.Find("Window#/AttackCity/panel");
        m_AttackCityTsf.gameObject.SetActive(false);

        m_RectTsf = m_Transform.Find("Window#/Rect");
        m_RectTsf.gameObject.SetActive(true);

        Text theme = m_Transform.Find("Window#/Theme").GetComponent<Text>();
        Text sendTime = m_Transform.Find("Window#/SendTime").GetComponent<Text>();
        Text senderName = m_Transform.Find("Window#/SenderName").GetComponent<Text>();
        AorTextIncSprites content = m_Transform.Find("Window#/Rect/view/Content").GetComponent<AorTextIncSprites>();
        Text themeInfo = m_Transform.Find("Window#/Rect/view/Panel/Back/Text").GetComponent<Text>();

        m_AttackTitle = m_AttackCityTsf.Find("title/Text").GetComponent<AorText>();
        m_MyScrollRank = m_AttackCityTsf.Find("AwardScroll/MyAttackRank/ScrollList").GetComponent<MyScrollList>();
        m_SociatyWallScrollRank = m_AttackCityTsf.Find("AwardScroll/SociatyAttackRank/WallScrollList").GetComponent<MyScrollList>();
        m_SociatyNpcScrollRank = m_AttackCityTsf.Find("AwardScroll/SociatyAttackRank/NpcScrollList").GetComponent<MyScrollList>();
        // Mails from the Sociaty source show the sender's name and one title. All other mails show
        // a red system label and the other title.
        m_tittleName.text = (m_currentMailData.Source.Equals(MailSourceType.Sociaty) ? Lang.get("ReadMailWindow_1") : Lang.get("ReadMailWindow_2"));
        sendTime.text = GameUtils.GetTimeDescExtra(m_currentMailData.StartTime);
        senderName.text = (m_currentMailData.Source.Equals(MailSourceType.Sociaty) ? m_currentMailData.SenderName : ColorTools.HandlerTextAddColor(UnityEngine.Color.red, Lang.get("System")));

        // The body is built in three steps: the formatted content, then the GM sentence parse,
        // then location decoding. The result may contain links that feed onHrefClick.
        content.text = GameUtils.DecodeLocationText(GameUtils.ParseGMSentence(m_currentMailData.GetContentFormat()));
        
        // Handlers are cleared before adding, so calling InitView again does not stack link or
        // delete handlers.
        content.onHrefClick.RemoveAllListeners();
        content.onHrefClick.AddListener(OnJumpClick);

        themeInfo.text = m_currentMailData.GetThemeFormat();

        m_BtnDelet.onClick.RemoveAllListeners();
        m_BtnDelet.onClick.AddListener(() =>
        {
            // A mail with an unclaimed attachment cannot be deleted from here.
            if (m_currentMailData.AttachmentState.Equals((int)MailAttachState.UnTakenAttachment))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("MailItem_1"));
            }
            else
            {
                // The single mail is wrapped in a list because both Delet and the DeletMail event
                // take lists.
                List<MailData> list = new List<MailData>();
                list.Add(m_currentMailData);
                MailModel.Instance.Delet(list, delegate ()
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eName.DeletMail, list);
                    Close();
                });
            }
        });

        GameUtils.JustAddOneButtonEvent(m_BtnFavorite, () =>
        {
            // The callback reads Collected only after SetFlag completes, so the star reflects the
            // model's updated flag.
            CallBack callBack = delegate ()
            {
                m_BtnFavorite.transform.Find("FavoriteBack/Favorite").gameObject.SetActive(m_currentMailData.Collected);
            };
            MailModel.Instance.SetFlag(m_currentMailData, callBack);
        });

        // Mails without attachments skip the grid and the claim button entirely.
        if (!m_currentMailData.AttachmentState.Equals((int)MailAttachState.None))
        {
            rectPanel.gameObject.SetActive(true);
            Transform gridTf = rectPanel.Find("Scroll/Grid");

            // Clears any previous grid items before the asynchronous loads add new ones.
            GameUtils.ClearChildren(gridTf);
            ErlArray erlArray = m_currentMailData.Attachment as ErlArray;
            List<AwardData> _lis = PlayerModel.Inst.ParseAward(erlArray, 1);
            List<long> _itemSidList = new List<long>();
            for (int i = 0; i < _lis.Count; i++)
            {
                // A per-iteration copy of the loop index, so each load callback reads its own
                // reward rather than the final value of the shared loop variable.
                int _index = i;
                ItemPref.LoadPref(delegate (GameObject go)
                {
                    // The prefab may finish loading after the window has been destroyed. Unity's
                    // overloaded == reports a destroyed object as null, so that late load is
                    // skipped.
                    if (this == null)
                    {
                        return;
                    }
                    ItemPref itemPref = go.GetComponent<ItemPref>();
                    itemPref.ShowDebris(false);
                    itemPref.ShowFavor(false);
                    itemPref.SetData(_lis[_index], true, false);
                    itemPref.ShowCount(true);
                    itemPref.SetCount(_lis[_index].num.ToString(), TextAnchor.MiddleRight);
                }
                , gridTf, ItemPref.ItemPrefType.prop);

                // Month cards are left out of the list used for the bag-space check.
                if (GameUtils.GetTypeWithAwardType(_lis[i].type) != ObjectType.Month_card)
                {
                    _itemSidList.Add(_lis[i].sid);
                }
            }

            AorButton getBtn = rectPanel.Find("BtnGet").GetComponent<AorButton>();
            if (m_currentMailData.AttachmentState.Equals((int)MailAttachState.None))
            {
                getBtn.SetGray(true);
                GameUtils.JustAddOneButtonEvent(getBtn, () =>
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("ReadMailWindow_3"));
                });
            }
            else if (m_currentMailData.AttachmentState.Equals((int)MailAttachState.UnTakenAttachment))
            {
                getBtn.SetGray(false);
                GameUtils.JustAddOneButtonEvent(getBtn, () =>
                {
                    bool BagIsFull = !BagManager.Inst.CanBagAddItems(_itemSidList);
                    if (!BagIsFull)
                    {
                        // On the server's reply, the mail is marked locally as read and taken and
                        // the unread/unclaimed counts are recomputed. Then the rewards parsed from
                        // the reply's first element are shown, the window is closed, and
                        // GetAttachment is broadcast with the updated mail.
                        GameNetBase.getNet<MailNet>().TakeMailAttachment(m_currentMailData.Uid.ToString(), (ErlArray resultArray) => {
                            m_currentMailData.State = (int)MailMessageState.ReadedAndTakeAttachment;
                            m_currentMailData.AttachmentState = (int)MailAttachState.TraceableAttachment;
                            MailModel.Instance.GetAllUnreadOrUnattachCount();
                            ErlArray obj = resultArray.Value[0] as ErlArray;
                            GetAwardManager.Instance.ShowGetAwardWindow(PlayerModel.Inst.ParseAward(obj, (int)ItemLimitType.LimitType_Mail), null);
                            Close();
                            Main.Inst.GlobalEvent.DispatchEvent(eName.GetAttachment, m_currentMailData);
                        });
                    }
                    else
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("ReadMailWindow_4"));
                    }
                });
            }
            else if (m_currentMailData.AttachmentState.Equals((int)MailAttachState.TraceableAttachment))
            {
                getBtn.SetGray(true);
                GameUtils.JustAddOneButtonEvent(getBtn, () =>
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("ReadMailWindow_5"));
                });
            }

            // The check button starts hidden for every mail.
            AorButton checkBtn = rectPanel.Find("BtnCheck").GetComponent<AorButton>();
            checkBtn.gameObject.SetActive(false);
            if (m_currentMailData.Source.Equals(MailSourceType.Activity))
            {
                checkBtn.onClick.RemoveAllListeners();
                checkBtn.onClick.AddListener(() =>
                {
                });
            }
        }

        // Attack-city mails replace the text area with the ranking panel, as long as their content
        // parses.
        if (m_currentMailData.Source == MailSourceType.AttackCity)
        {
            AttackCityPanel(m_currentMailData);
        }

    }

    /// <summary>
    /// A clicked link is handed to the chat model's special-function handler, and the mail window
    /// is closed.
    /// </summary>
    private void OnJumpClick(string link)
    {
        ChatModel.Instance.OnClickSpecFuntion(link);
        Close();
    }

    private void AttackCityPanel(MailData _mailData)
    {
        // If the content is not an ErlArray, the method returns early and the normal text area
        // stays visible.
        ErlArray _erlArray = _mailData.Content as ErlArray;
        if (_erlArray == null)
        {
            return;
        }

        m_RectTsf.gameObject.SetActive(false);
        m_AttackCityTsf.gameObject.SetActive(true);

        // The title is built from content slot 1, then "Lv." followed by slot 2, then the
        // localized suffix.
        m_AttackTitle.text = _erlArray.Value[1].getValueString() + " Lv." + _erlArray.Value[2].getValueString() + " " + Lang.get("AttackCityMail");

        // Four fixed rows: row n shows label n and content slot n+3. So row 0 reads slot 3 and row
        // 3 reads slot 6.
        m_MyScrollRank.StartUpdataDragInfo(MyAttackStrListCount, delegate (Transform _trs, int _num)
        {
            AorText _itemtext = _trs.Find("Title").GetComponent<AorText>();
            _itemtext.text = m_MyAttackStrList[_num];

            AorText _itemNum = _trs.Find("Num").GetComponent<AorText>();
            _itemNum.text = _erlArray.Value[_num + 3].getValueString();
        }, MyAttackItemPath);

        // Slot 7 holds a list of entries, each read as [0] number and [1] name.
        ErlArray _erl7 = _erlArray.Value[7] as ErlArray;

        // Adds one row for the header at row 0. With 3 entries there are 4 rows, and row 2 shows
        // entry 1 with rank 2.
        m_SociatyWallScrollRank.StartUpdataDragInfo(_erl7.Value.Length + 1, delegate (Transform _trs, int _num)
        {
            AorText _itemRa = _trs.Find("Rank").GetComponent<AorText>();
            AorText _itemName = _trs.Find("Name").GetComponent<AorText>();
            AorText _itemNum = _trs.Find("Num").GetComponent<AorText>();

            if (_num == 0)
            {
                _itemRa.text = Lang.get("SociatyRankItem_1");
                _itemName.text = Lang.get("SociatyRankItem_2");
                _itemNum.text = Lang.get("SociatyRankItem_3");
                return;
            }

            ErlArray _erl6 = _erl7.Value[_num - 1] as ErlArray;

            _itemRa.text = _num.ToString();
            _itemName.text = _erl6.Value[1].getValueString();
            _itemNum.text = _erl6.Value[0].getValueString();
        }, SociatyAttackItemPath);


        // Slot 8 has the same entry layout. It differs from the list above only in the header text
        // of the third column.
        ErlArray _erl8 = _erlArray.Value[8] as ErlArray;

        m_SociatyNpcScrollRank.StartUpdataDragInfo(_erl8.Value.Length + 1, delegate (Transform _trs, int _num)
        {
            AorText _itemRa = _trs.Find("Rank").GetComponent<AorText>();
            AorText _itemName = _trs.Find("Name").GetComponent<AorText>();
            AorText _itemNum = _trs.Find("Num").GetComponent<AorText>();

            if (_num == 0)
            {
                _itemRa.text = Lang.get("SociatyRankItem_1");
                _itemName.text = Lang.get("SociatyRankItem_2");
                _itemNum.text = Lang.get("SociatyRankItem_4");
                return;
            }

            ErlArray _erl6 = _erl8.Value[_num - 1] as ErlArray;

            _itemRa.text = _num.ToString();
            _itemName.text = _erl6.Value[1].getValueString();
            _itemNum.text = _erl6.Value[0].getValueString();
        }, SociatyAttackItemPath);
    }
}
