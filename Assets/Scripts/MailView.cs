/*
 * Drives a mail window with three tabs. Each tab shows one mail list from MailModel in a recycled
 * scroll list, along with its read counter and select-all hook. Initialization wires the buttons
 * and tabs, fetches mail and/or battle reports over the network only when MailModel flags them as
 * needed, and then fills the current tab. Each tab keeps its own selection list in m_SelectedDic,
 * and SelectedList always points at the active tab's list. Selection, deletion and reading flow
 * through global events, which are subscribed at the end of Initialization and removed in
 * OnDestroy.
 */
using YoukiaCore;
using YoukiaUnity.GUI;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using ShowWindowManagerNS;
using YoukiaVm;
using System.Security.Cryptography;
using YoukiaUnity.App;

public class MailView : GuiTreeController
{
    private MyScrollList scrollList;
    private List<MailData> nowDataList;
    /// <summary>
    /// An alias of the active tab's list inside m_SelectedDic, not a copy, so clearing or editing
    /// it changes that tab's stored selection.
    /// </summary>
    public List<MailData> SelectedList;
    /// <summary>
    /// Drives the tick shown on the select-all button. It is recomputed from the counts whenever
    /// the list or the selection changes.
    /// </summary>
    private bool IsSelectedAll = false;
    private PageTagManager m_PageTagManager = null;
    private Text m_tittle;
    /// <summary>
    /// Starts at the enum's default value, which serves as both the initially selected tag and the
    /// first selection key.
    /// </summary>
    private MailBtnType m_currentMailBtnType;

    private AorButton m_btnSelectAll;
    private Transform m_panel;

    /// <summary>
    /// Holds one selection list per key, from 0 up to (but not including) MailBtnType.end. Because
    /// of this, switching tabs keeps each tab's ticks.
    /// </summary>
    public Dictionary<int, List<MailData>> m_SelectedDic = new Dictionary<int, List<MailData>>();

    private AorButton m_BtnDeletSelected;
    private AorButton m_BtnReaded;
    public override void OnAwake()
    {

        base.OnAwake();
        // Only adapted layouts re-pivot the window root.
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(this.transform.Find("Window#").GetComponent<RectTransform>());
        }

    }
    private Transform m_Transform;

    private Text m_Count;
    protected override void Initialization()
    {
        base.Initialization();
        m_Transform = this.transform;

        AorButton closeBtn = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        closeBtn.onClick.AddListener(delegate ()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MailView, null);
        });
        m_tittle = m_Transform.Find("Window#/title/Tittle/Text").GetComponent<Text>();
        m_tittle.text = Lang.get("BattleReport");
        m_panel = m_Transform.Find("Window#/Panel");

        m_Count = m_Transform.Find("Window#/CountBack/Count").GetComponent<Text>();

        m_btnSelectAll = m_panel.Find("BtnSelectAll").GetComponent<AorButton>();
        m_BtnDeletSelected = m_panel.Find("BtnDelet").GetComponent<AorButton>();
        m_BtnReaded = m_panel.Find("BtnReaded").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(m_btnSelectAll, BtnSelectAll);
        GameUtils.JustAddOneButtonEvent(m_BtnDeletSelected, BtnDeletSelected);
        GameUtils.JustAddOneButtonEvent(m_BtnReaded, BtnReaded);
        // Must run before the next line, otherwise the lookup of the current type's key would
        // throw.
        for (int i = 0; i < ((int)MailBtnType.end); i++)
        {
            m_SelectedDic.Add(i, new List<MailData>());
        }
        SelectedList = m_SelectedDic[(int)m_currentMailBtnType];

        scrollList = m_Transform.Find("Window#/Scroll").GetComponent<MyScrollList>();
        List<string> tittle = new List<string> { Lang.get("BattleReport"), Lang.get("System"), Lang.get("MSGQueue_Sociaty") };
        List<string> default_Images = new List<string>()
        {
            GameUtils.GetTagIconName(TagIconType.ReportMail,TagState.UnSelect),
            GameUtils.GetTagIconName(TagIconType.SystemMail,TagState.UnSelect),
            GameUtils.GetTagIconName(TagIconType.SociatyMail,TagState.UnSelect)
        };
        List<string> selected_Images = new List<string>()
        {
            GameUtils.GetTagIconName(TagIconType.ReportMail,TagState.Select),
            GameUtils.GetTagIconName(TagIconType.SystemMail,TagState.Select),
            GameUtils.GetTagIconName(TagIconType.SociatyMail,TagState.Select)
        };
        m_PageTagManager = GameUtils.GetChild<PageTagManager>(transform, "Window#/Tab/RightPageTagPref", true);
        m_PageTagManager.IconAtlasMatPath = "Ui/TagIcon/TagIcon4";
        // The initially highlighted tag index is the current mail type cast to int, which is the
        // same key used for SelectedList above.
        m_PageTagManager.InitData(tittle, default_Images, selected_Images, OnTagChange, null, new Vector2(0.0f, -100f), (int)m_currentMailBtnType, false, "Ui/TagIcon/TagIcon2_RGB");
        // Four cases: both kinds needed means the two requests are chained so the list refreshes
        // once, after both return; only one needed means a single request; neither means the list
        // is built straight from the cached model. Each request passes the model's current highest
        // uid as a string.
        if (MailModel.Instance.NeedRequesMail && MailModel.Instance.NeedRequesBattleReport)
        {
            GameNetBase.getNet<MailNet>().GetAllMail(MailModel.Instance.MailMaxUid.ToString(), delegate ()
            {
                GameNetBase.getNet<BattleReportNet>().GetAllReports(MailModel.Instance.BattleReportMaxUid.ToString(), delegate ()
                {
                    RefreshListPanel();
                });
            });
        }
        else if (MailModel.Instance.NeedRequesMail && !MailModel.Instance.NeedRequesBattleReport)
        {
            GameNetBase.getNet<MailNet>().GetAllMail(MailModel.Instance.MailMaxUid.ToString(), delegate ()
            {
                RefreshListPanel();
            });
        }
        else if (!MailModel.Instance.NeedRequesMail && MailModel.Instance.NeedRequesBattleReport)
        {
            GameNetBase.getNet<BattleReportNet>().GetAllReports(MailModel.Instance.BattleReportMaxUid.ToString(), delegate ()
            {
                RefreshListPanel();
            });
        }
        else
        {
            RefreshListPanel();
        }
        // Listeners are added only after the list setup above and are removed one-for-one in
        // OnDestroy.
        Main.Inst.GlobalEvent.AddEvent(eName.DeletMail, DeletMail);
        Main.Inst.GlobalEvent.AddEvent(eName.SelectedMail, SelectedMail);
        Main.Inst.GlobalEvent.AddEvent(eName.ReadMail, ReadMail);
    }

    private void BtnSelectAll()
    {
        // The selection is cleared first, then every mail in the tab is re-broadcast with the new
        // state. Each dispatch reaches SelectedMail below, so with six mails and select-all turned
        // on, the list ends with six entries; turning it off leaves the list empty.
        IsSelectedAll = !IsSelectedAll;
        this.m_btnSelectAll.transform.Find("hook").gameObject.SetActive(IsSelectedAll);
        SelectedList.Clear();
        for (int i = 0; i < nowDataList.Count; i++)
        {
            Main.Inst.GlobalEvent.DispatchEvent(eName.SelectedMail, nowDataList[i], IsSelectedAll);
        }
    }

    private void BtnDeletSelected()
    {
        // With nothing selected, a prompt is shown and no request is made.
        if (SelectedList.Count.Equals(0))
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("MailView_4"));
            return;
        }

        // Counts the selected mails whose attachment is still unclaimed. If, for example, 2 of 5
        // have one, a message quoting 2 is shown and none of the five is deleted.
        int NeedConfirm = 0;
        for (int i = 0; i < SelectedList.Count; i++)
        {
            MailData _data = SelectedList[i];

            bool _isReward = _data.AttachmentState.Equals((int)MailAttachState.UnTakenAttachment);

            if (_isReward)
            {
                NeedConfirm++;
            }
        }

        if (NeedConfirm > 0)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("MailView_5") + NeedConfirm + Lang.get("MailView_6"));
        }
        else
        {
            // After the model confirms, other listeners are told first. The selection and the tick
            // are then reset, and a success message is shown.
            MailModel.Instance.Delet(SelectedList, delegate ()
            {
                Main.Inst.GlobalEvent.DispatchEvent(eName.DeletMail, SelectedList);
                SelectedList.Clear();
                IsSelectedAll = false;
                this.m_btnSelectAll.transform.Find("hook").gameObject.SetActive(IsSelectedAll);
                PopViewManager.Instance.ShowFloatView(Lang.get("MailView_7"));
            });
        }
    }

    private void BtnReaded()
    {
        if (SelectedList.Count.Equals(0))
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("MailView_4"));
            return;
        }
        // No callback is given, so this view does not refresh its own list after marking mails as
        // read.
        MailModel.Instance.SetReaded(SelectedList, null);
    }


    private void RefreshListPanel()
    {
        List<GameObject> tagObjs = m_PageTagManager.GetTagObjects();
        // Assumes at least three tag objects. Tag 0 gets the battle-report red point, tag 1 the
        // system one, and tag 2 the normal one.
        for (int i = 0; i < 3; i++)
        {
            RedPointPref redPointPref = GameUtils.GetChild<RedPointPref>(tagObjs[i], "RedPointPref", true);
            if (i.Equals(0))
            {
                redPointPref.Init(RedPointType.Mail_BattleReport);
            }
            else if (i.Equals(1))
            {
                redPointPref.Init(RedPointType.Mail_System);
            }
            else
            {
                redPointPref.Init(RedPointType.Mail_Normal);
            }
        }

        nowDataList = MailModel.Instance.GetMailListByType(m_currentMailBtnType);
        // With 5 mails and 5 selected, the tick is set; with 0 mails it is always off, even though
        // 0 equals 0.
        IsSelectedAll = (nowDataList.Count == 0 ? false : SelectedList.Count.Equals(nowDataList.Count));
        this.m_btnSelectAll.transform.Find("hook").gameObject.SetActive(IsSelectedAll);
        // Rows are built on demand through RefreshItem from the given prefab path, one row per
        // mail in nowDataList.
        scrollList.StartUpdataDragInfo(nowDataList.Count, RefreshItem, "TSUprefabs/MailView/MailItem");
        ShowCount();
    }

    public void ShowCount()
    {
        int TempCount = 0;
        for (int i = 0; i < nowDataList.Count; i++)
        {
            if (nowDataList[i].Readed)
            {
                TempCount += 1;
            }
        }
        // Shows unread first, then the total. For example, 10 mails with 3 read gives 7 and then
        // 10, joined by the localized fragments.
        m_Count.text = (nowDataList.Count- TempCount) + Lang.get("MailView_8") + Lang.get("MailView_9") + nowDataList.Count + Lang.get("MailView_10");
   }

    private void RefreshItem(Transform t, int index)
    {
        MailItem mailItem = t.GetComponent<MailItem>();
        // The second argument restores each recycled row's checkbox from the active selection.
        mailItem.InitView(nowDataList[index], SelectedList.Contains(nowDataList[index]));
    }

    private void OnTagChange(int index, GameObject newObj, GameObject oldObj)
    {
        // An index outside 0 to 2 changes neither the title nor the type, but it is still used as
        // the selection key below.
        if (index == 0)
        {
            m_tittle.text = Lang.get("BattleReport");
            m_currentMailBtnType = MailBtnType.BattleReport;
        }
        else if (index == 1)
        {
            m_tittle.text = Lang.get("System");
            m_currentMailBtnType = MailBtnType.System;
        }
        else if (index == 2)
        {
            m_tittle.text = Lang.get("Normal");
            m_currentMailBtnType = MailBtnType.Normal;
        }
        // Rebinds SelectedList to the new tab's own list before the rebuild, so the tick and row
        // checkboxes reflect that tab.
        SelectedList = m_SelectedDic[index];
        RefreshListPanel();
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        Main.Inst.GlobalEvent.RemoveEvent(eName.DeletMail, DeletMail);
        Main.Inst.GlobalEvent.RemoveEvent(eName.SelectedMail, SelectedMail);
        Main.Inst.GlobalEvent.RemoveEvent(eName.ReadMail, ReadMail);
    }

    private void DeletMail(params object[] args)
    {
        // The first argument is expected to be a list of mails. Any other value makes the cast
        // null and the handler does nothing.
        List<MailData> mailDatas = args[0] as List<MailData>;
        if (SelectedList != null && mailDatas != null)
        {
            for (int i = 0; i < mailDatas.Count; i++)
            {
                if (SelectedList.Contains(mailDatas[i]))
                {
                    SelectedList.Remove(mailDatas[i]);
                }
            }
            RefreshListPanel();
        }
    }

    private void SelectedMail(params object[] args)
    {
        MailData mailData = args[0] as MailData;
        // The second argument must be a bool, because the direct cast throws on anything else.
        bool isSelected = (bool)args[1];

        if (isSelected)
        {
            // Duplicates are ignored. With 4 mails, selecting the third leaves the count at 3 and
            // the tick off; selecting the fourth makes the count 4 and turns it on.
            if (!SelectedList.Contains(mailData))
            {
                SelectedList.Add(mailData);
                if (SelectedList.Count.Equals(nowDataList.Count))
                {
                    IsSelectedAll = true;
                }
            }
        }
        else
        {
            // Removing a mail that is not in the list changes nothing. Any count below the total
            // clears the tick.
            SelectedList.Remove(mailData);
            if (!SelectedList.Count.Equals(nowDataList.Count))
            {
                IsSelectedAll = false;
            }
        }
        this.m_btnSelectAll.transform.Find("hook").gameObject.SetActive(IsSelectedAll);

    }

    private void ReadMail(params object[] args)
    {
        // Only the unread counter is recomputed; the list rows are left as they are.
        ShowCount();
    }
}
