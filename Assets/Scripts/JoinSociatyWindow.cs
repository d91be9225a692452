/*
 * Switches one window among three panels: a recommended or searched club list, an invitation list
 * and a creation form. m_currentIndex is set to 0, 1 or 2, and the matching tab buttons and panels
 * are toggled. Initialization binds the buttons, subscribes to three global events, draws a random
 * three-digit icon, opens the list panel and registers UpdateTimer with TimerManager; OnDestroy
 * removes the timer and the events. RefreshListPanel branches on m_currentIndex to fetch from the
 * server or reuse SociatySystemModel's cached lists. It then gives nowDataList's count to the
 * scroll list, whose RefreshItem callback binds each row. Search results and server
 * recommendations share the model's recommend list, and m_isClickedSearchBtn decides whether a
 * refresh refetches it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.App;
using System;
using YoukiaCore;

public class JoinSociatyWindow : MonoSwitch
{
    AorWindowBase m_AorWindowBase;

    //当前列表
    MyScrollList scroll;
    //当前列表的数据源
    List<SociatyData> nowDataList;
    /// <summary>
    /// Uid sent with GetRecommend. It is taken from the first start argument when one exists,
    /// otherwise "0", and is reset to "0" on the first recommend reply, so only the first fetch
    /// uses the argument.
    /// </summary>
    string m_nGetRecommondUid = "0";

    AorButton m_searchBtn;
    //是否点击过搜索按钮
    bool m_isClickedSearchBtn = false;

    /// <summary>
    /// Panel showing: 0 is the join list, 1 the invitation list, 2 the creation form.
    /// RefreshListPanel, RefreshItem and UpdateTimer all branch on this.
    /// </summary>
    int m_currentIndex = 0;

    AorButton m_btnCreate;
    AorButton m_btnJoin;
    AorButton m_btnInvation;
    GameObject m_objCreatePanel;
    GameObject m_objJoinPanel;
    GameObject m_objInvationPanel;

    Text m_txtTime;

    public override void OnAwake()
    {
        base.OnAwake();
        // The paths here must match the prefab's children: if transform.Find returns null, the
        // following GetComponent call throws.
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Background").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Panel0").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Panel1").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Panel2").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("closeBtn").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Grid").GetComponent<RectTransform>());
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Txt_Time").GetComponent<RectTransform>());
        }
    }

    protected override void Initialization()
    {
        base.Initialization();
        m_AorWindowBase = GetComponent<AorWindowBase>();
        // The first start argument is cast to String, so a non-string value there throws
        // InvalidCastException.
        if(m_AorWindowBase.StartArgs!=null&&m_AorWindowBase.StartArgs.Length>0)
        {
            m_nGetRecommondUid = ((String)m_AorWindowBase.StartArgs[0]);
        }

        AorButton btn_close = transform.Find("closeBtn").GetComponent<AorButton>();
        btn_close.onClick.AddListener(OnClickCloseBtn);

        m_objJoinPanel = transform.Find("Panel0").gameObject;
        m_objInvationPanel = transform.Find("Panel1").gameObject;
        m_objCreatePanel = transform.Find("Panel2").gameObject;
        scroll = transform.Find("Panel0/ScrollList").GetComponent<MyScrollList>();

        m_btnCreate = transform.Find("Grid/CreateBtn").GetComponent<AorButton>();
        AorImage m_imgCreate = m_btnCreate.transform.Find("Image").GetComponent<AorImage>();
        m_imgCreate.LoadImage("Ui/TagIcon/TagIcon2_RGB", "UnMember", null, "Ui/TagIcon/TagIcon4");
        m_btnCreate.onClick.AddListener(BuildSociatyBtn);
        m_btnJoin = transform.Find("Grid/JoinBtn").GetComponent<AorButton>();
        AorImage m_imgJoin = m_btnJoin.transform.Find("Image").GetComponent<AorImage>();
        m_imgJoin.LoadImage("Ui/TagIcon/TagIcon2_RGB", "UnFetter", null, "Ui/TagIcon/TagIcon4");
        m_btnJoin.onClick.AddListener(JoinBtn);
        m_btnInvation = transform.Find("Grid/CheckInvatationBtn").GetComponent<AorButton>();
        AorImage m_imgInvation = m_btnInvation.transform.Find("Image").GetComponent<AorImage>();
        m_imgInvation.LoadImage("Ui/TagIcon/TagIcon2_RGB", "UnApplyFor", null, "Ui/TagIcon/TagIcon4");
        m_btnInvation.onClick.AddListener(CheckInvatationBtn);
        m_txtTime = transform.Find("Txt_Time").GetComponent<Text>();

        // OnDestroy removes these three handlers; any subscription added here needs a matching
        // removal there.
        YKApplication.Instance.GlobalEvent.AddEvent(eName.SociatyInvitationUpdate, SociatyInvitationUpdate);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.SociatyJoinSuccessfully, SociatyJoinSuccessfully);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.SociatyDismiss, SociatyDismiss);

        // Random.Range with int bounds excludes the upper bound, so each digit is 1 to 5; digits
        // 3, 1 and 5 give 315. BuildSociatyBtn draws this value and Create submits it.
        SociatySystemModel.Inst.MySociatyData.Icon = UnityEngine.Random.Range(1, 6) * 100 + UnityEngine.Random.Range(1, 6) * 10 + UnityEngine.Random.Range(1, 6);

        // Starts on the join panel, which sets m_currentIndex to 0, binds search and issues the
        // first list refresh.
        JoinBtn();

        TimerManager.AddTimer(1, UpdateTimer);
    }

    /// <summary>
    /// Shows the remaining wait before joining again on the list panels and hides it on the
    /// creation panel.
    /// </summary>
    void UpdateTimer()
    {
        if (m_currentIndex != 2)
        {
            // Remaining = JoinCDTime minus the time elapsed since QuitTime. With JoinCDTime 3600,
            // QuitTime 1000 and now 1600, elapsed is 600 and 3000 is shown; once elapsed reaches
            // JoinCDTime the text hides.
            long lastTime = SociatySystemModel.Inst.MySociatyData.JoinCDTime - (TimeKit.GetNowUnixTime() - SociatySystemModel.Inst.MySociatyData.QuitTime);
            if (lastTime > 0)
            {
                m_txtTime.gameObject.SetActive(true);
                m_txtTime.text = Lang.get("Chat_Tip_JoinSociaty_2", GameUtils.GetTimeDesc(lastTime, 3));
            }
            else
            {
                m_txtTime.gameObject.SetActive(false);
            }
        }
        else
        {
            m_txtTime.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Clearing the search flag makes the join-panel refresh ask the server for recommendations
    /// again instead of keeping search results.
    /// </summary>
    void SociatyInvitationUpdate(params object[] args)
    {
        m_isClickedSearchBtn = false;
        RefreshListPanel();
    }

    /// <summary>
    /// Base data is fetched first, and only in its reply does the window close, call SociatyButton
    /// and request ally data with an empty callback.
    /// </summary>
    void SociatyJoinSuccessfully(params object[] args)
    {
        GameNetBase.getNet<SociatySystemNet>().GetSociatyBase(() =>
        {
            OnClickCloseBtn();
            SociatySystemModel.Inst.SociatyButton();
            GameNetBase.getNet<SociatySystemNet>().GetSociatyAllyData(() =>
            {

            });
        });

    }

    /// <summary>
    /// Reloads whichever list panel is showing; on the creation panel RefreshListPanel has no
    /// branch and does nothing.
    /// </summary>
    void SociatyDismiss(params object[] args)
    {
        string uid = (string)args[0];
        RefreshListPanel();
    }

    /// <summary>
    /// Sets nowDataList for the current panel and restarts the scroll list with its count and the
    /// row prefab for that panel.
    /// </summary>
    public void RefreshListPanel()
    {
        if (m_currentIndex.Equals(0))
        {
            CallBack _callBack = delegate()
            {
                scroll.StartUpdataDragInfo(nowDataList.Count, RefreshItem, "TSUprefabs/SociatySystemView/Item/SociatyRecommendItem");
            };

            // The server is asked only when no search result is showing and the player has no
            // club. Otherwise the cached recommend list is shown as it stands, and it may hold
            // search results.
            if (!m_isClickedSearchBtn && !SociatySystemModel.Inst.HasSociaty())
            {
                GameNetBase.getNet<SociatySystemNet>().GetRecommend(m_nGetRecommondUid, delegate(ErlArray erlArry)
                {
                    m_nGetRecommondUid = "0";
                    SociatySystemModel.Inst.SociatyRecommendList.Clear();

                    // The reply holds two arrays: element 0 lists recommended clubs and element 1
                    // lists uids of clubs in an invited state. Each club entry is read by position
                    // in the order uid, name, level, icon, member count, then a sixth array.
                    ErlArray e0 = erlArry.Value[0] as ErlArray;
                    //解析1：保存数据
                    for (int i = 0; i < e0.Value.Length; i++)
                    {
                        ErlArray arry = e0.Value[i] as ErlArray;
                        SociatyData data = new SociatyData();
                        int index = 0;
                        //俱乐部ID
                        data.Uid = arry.Value[index++].getValueString();
                        //俱乐部名称
                        data.Name = arry.Value[index++].getValueString();
                        //俱乐部等级
                        data.Level = GameUtils.Str2Int(arry.Value[index++].getValueString());
                        //俱乐部图标
                        data.Icon = GameUtils.Str2Int(arry.Value[index++].getValueString());
                        //俱乐部人数
                        data.memberCount = GameUtils.Str2Int(arry.Value[index++].getValueString());
                        ErlArray union = arry.Value[index++] as ErlArray;
                        //俱乐部联盟相关限制信息
                        data.InitSociatyLimit(union);
                        SociatySystemModel.Inst.SociatyRecommendList.Add(data);
                    }
                    //解析2：保存被邀请状态的俱乐部ID
                    ErlArray e1 = erlArry.Value[1] as ErlArray;
                    SociatySystemModel.Inst.RecommendUidList.Clear();
                    // Duplicate uids are skipped, so RecommendUidList holds each uid once.
                    for (int j = 0; j < e1.Value.Length; j++)
                    {
                        string temp = e1.Value[j].getValueString();
                        if (!SociatySystemModel.Inst.RecommendUidList.Contains(temp))
                        {
                            SociatySystemModel.Inst.RecommendUidList.Add(temp);
                        }
                    }
                    // nowDataList refers to the model's list itself, so a later Clear of
                    // SociatyRecommendList by a search empties what this panel counts.
                    nowDataList = SociatySystemModel.Inst.SociatyRecommendList;
                    _callBack();
                });
            }
            else
            {
                nowDataList = SociatySystemModel.Inst.SociatyRecommendList;
                _callBack();
            }
        }
        else if (m_currentIndex.Equals(1))
        {
            // The model's invitation list is used first; only when it is empty is GetInitation
            // called.
            nowDataList = SociatySystemModel.Inst.GetSociatyInvitationList();
            CallBack _callBack = delegate()
            {
                scroll.StartUpdataDragInfo(nowDataList.Count, RefreshItem, "TSUprefabs/SociatySystemView/Item/SociatyInvitationItem");
            };
            if (nowDataList.Count.Equals(0))
            {
                GameNetBase.getNet<SociatySystemNet>().GetInitation(delegate(ErlArray erlArry)
               {
                   // Invitation entries are read by position with four fields; member count and
                   // limit data are not read for them.
                   List<SociatyData> tempList = new List<SociatyData>();
                   for (int i = 0; i < erlArry.Value.Length; i++)
                   {
                       ErlArray arry = erlArry.Value[i] as ErlArray;
                       SociatyData data = new SociatyData();
                       int index = 0;
                       data.Uid = arry.Value[index++].getValueString();
                       data.Name = arry.Value[index++].getValueString();
                       data.Level = GameUtils.Str2Int(arry.Value[index++].getValueString());
                       data.Icon = GameUtils.Str2Int(arry.Value[index++].getValueString());
                       tempList.Add(data);
                   }
                   // Parsed entries go to the model through AddInvitationList before the scroll
                   // list is rebuilt.
                   SociatySystemModel.Inst.AddInvitationList(tempList);
                   _callBack();
               });
            }
            else
            {
                _callBack();
            }

        }
    }

    /// <summary>
    /// Row callback from MyScrollList, where index is a position in nowDataList. m_currentIndex
    /// picks the item component, so the prefab path given in RefreshListPanel must carry the
    /// matching component.
    /// </summary>
    void RefreshItem(Transform t, int index)
    {
        if (m_currentIndex.Equals(0))
        {
            SociatyRecommendItem item = t.GetComponent<SociatyRecommendItem>();
            item.InitView(nowDataList[index], this);
        }
        else if (m_currentIndex.Equals(1))
        {
            SociatyInvitationItem item = t.GetComponent<SociatyInvitationItem>();
            item.InitView(nowDataList[index], this);
        }

    }

    /// <summary>
    /// Panel 0: hides its own tab button, shows the other two, and rebinds the search button.
    /// </summary>
    void JoinBtn()
    {
        m_currentIndex = 0;
        UpdateTimer();
        m_btnCreate.gameObject.SetActive(true);
        m_btnInvation.gameObject.SetActive(true);
        m_btnJoin.gameObject.SetActive(false);

        m_objJoinPanel.gameObject.SetActive(true);
        m_objInvationPanel.gameObject.SetActive(false);
        m_objCreatePanel.gameObject.SetActive(false);

        m_searchBtn = m_objJoinPanel.transform.Find("search/Btn").GetComponent<AorButton>();
        // Listeners are cleared first so switching to this panel repeatedly does not stack search
        // handlers.
        m_searchBtn.onClick.RemoveAllListeners();
        m_searchBtn.onClick.AddListener(() =>
        {
            Text inputName = m_objJoinPanel.transform.Find("search/InputField/Text").GetComponent<Text>();
            InputField input = m_objJoinPanel.transform.Find("search/InputField").GetComponent<InputField>();

            // Checks run in order and each stops on failure: spaces, then special characters (both
            // rewritten in the field), empty text, a width over 12, then deny words.
            if (DenyWordModel.Instance.IsExistSpace(input.text))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HasDenyWord_SpecialCharcter"), 0.5f, 0, false);
                input.text = DenyWordModel.Instance.ReplaceSpace(input.text);
                return;
            }

            if (DenyWordModel.Instance.HasSpecialCharcter(input.text))
            {
                input.text = DenyWordModel.Instance.ReplaceSpecialCharcter(input.text);
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HasDenyWord_SpecialCharcter"), 0.5f, 0, false);
                return;
            }

            if (string.IsNullOrEmpty(inputName.text))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_2"), 0.5f, 0f);
                return;
            }

            int len = inputName.text.GetUWidthLength();

            if (len>12)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_3"), 0.5f, 0f);
                return;
            }

            //检查俱乐部名称是否含有屏蔽字--不包括特殊字符
            if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(inputName.text))
            {
                KeyValuePair<string, string> words = DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(inputName.text);
                inputName.text = words.Key;
                PopViewManager.Instance.ShowPopView(Lang.get("Tips_HasDenyWord_SpecWord", words.Value), "", "", "", 0);
                return;
            }

            // Search entries use the same positional layout as recommendations. An empty reply
            // shows a tip and leaves the current list and the flag unchanged.
            GameNetBase.getNet<SociatySystemNet>().Search(inputName.text, delegate(ErlArray erlArry)
            {
                int length = erlArry.Value.Length;
                if (length.Equals(0))
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_5"), 0.5f, 0f);
                    return;
                }
                SociatySystemModel.Inst.SociatyRecommendList.Clear();
                // With the flag set, the RefreshListPanel call below skips GetRecommend and
                // redraws these results from the shared recommend list.
                m_isClickedSearchBtn = true;
                for (int i = 0; i < length; i++)
                {
                    ErlArray arry = erlArry.Value[i] as ErlArray;
                    SociatyData data = new SociatyData();
                    data.Uid = arry.Value[0].getValueString();
                    data.Name = arry.Value[1].getValueString();
                    data.Level = GameUtils.Str2Int(arry.Value[2].getValueString());
                    data.Icon = GameUtils.Str2Int(arry.Value[3].getValueString());
                    data.memberCount = GameUtils.Str2Int(arry.Value[4].getValueString());
                    ErlArray union = arry.Value[5] as ErlArray;
                    data.InitSociatyLimit(union);
                    SociatySystemModel.Inst.SociatyRecommendList.Add(data);
                }
                nowDataList = SociatySystemModel.Inst.SociatyRecommendList;
                RefreshListPanel();
            });

        });

        // scroll is pointed at the visible panel's list on every switch, because RefreshListPanel
        // writes into whatever scroll refers to.
        scroll = m_objJoinPanel.transform.Find("ScrollList").GetComponent<MyScrollList>();
        RefreshListPanel();
    }

    /// <summary>
    /// Panel 1: shows the invitation list, and the model's cached invitations are used when
    /// present.
    /// </summary>
    void CheckInvatationBtn()
    {
        m_currentIndex = 1;
        UpdateTimer();
        m_btnCreate.gameObject.SetActive(true);
        m_btnInvation.gameObject.SetActive(false);
        m_btnJoin.gameObject.SetActive(true);

        m_objJoinPanel.gameObject.SetActive(false);
        m_objInvationPanel.gameObject.SetActive(true);
        m_objCreatePanel.gameObject.SetActive(false);

        scroll = m_objInvationPanel.transform.Find("ScrollList").GetComponent<MyScrollList>();
        RefreshListPanel();
    }


    /// <summary>
    /// Panel 2: clears the search flag so that returning to panel 0 refetches recommendations. It
    /// then binds the form's three buttons, clearing listeners each time because the flag editor's
    /// callback runs this method again.
    /// </summary>
    void BuildSociatyBtn()
    {
        m_currentIndex = 2;
        UpdateTimer();
        m_isClickedSearchBtn = false;
        m_btnCreate.gameObject.SetActive(false);
        m_btnInvation.gameObject.SetActive(true);
        m_btnJoin.gameObject.SetActive(true);

        m_objJoinPanel.gameObject.SetActive(false);
        m_objInvationPanel.gameObject.SetActive(false);
        m_objCreatePanel.gameObject.SetActive(true);

        //随机生成名称
        Text _name = m_objCreatePanel.transform.Find("inputName/InputField/Text").GetComponent<Text>();
        InputField _input = m_objCreatePanel.transform.Find("inputName/InputField").GetComponent<InputField>();
        AorButton autoNameBtn = m_objCreatePanel.transform.Find("inputName/Btn").GetComponent<AorButton>();
        autoNameBtn.onClick.RemoveAllListeners();
        autoNameBtn.onClick.AddListener(() =>
        {
            InputField inputz = m_objCreatePanel.transform.Find("inputName/InputField").GetComponent<InputField>();
            inputz.text = (GameUtils.GetRandonSociatyName());           
        });
        
        //标志
        SociatyData.SetFlag(m_objCreatePanel.transform.Find("editIcon/iconRoot"), SociatySystemModel.Inst.MySociatyData.Icon);
        AorButton ediIconBtn = m_objCreatePanel.transform.Find("editIcon/Btn").GetComponent<AorButton>();
        ediIconBtn.onClick.RemoveAllListeners();
        ediIconBtn.onClick.AddListener(() =>
        {
            // When the flag window calls back, BuildSociatyBtn runs again and redraws the flag
            // from MySociatyData.Icon.
            CallBack callback = delegate() { BuildSociatyBtn(); };
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyEditFlagWindow, callback);
        });

        //开团
        AorButton builtBtn = m_objCreatePanel.transform.Find("built/Btn").GetComponent<AorButton>();
        builtBtn.onClick.RemoveAllListeners();
        builtBtn.onClick.AddListener(() =>
        {
            // Creation is refused while the time elapsed since QuitTime is at most JoinCDTime, so
            // at exactly JoinCDTime it is still refused.
            if (TimeKit.GetNowUnixTime() - SociatySystemModel.Inst.MySociatyData.QuitTime <= SociatySystemModel.Inst.MySociatyData.JoinCDTime)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_1"), 0.5f, 0f);
            }
            else if (!FunctionModel.Instance.IsOpen(FUNCTION_ID.SociatySystem, true))
            {
            }
            else
            {
                if (DenyWordModel.Instance.IsExistSpace(_input.text))
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HasDenyWord_SpecialCharcter"), 0.5f, 0, false);
                    _input.text = DenyWordModel.Instance.ReplaceSpace(_input.text);
                    return;
                }

                if (DenyWordModel.Instance.HasSpecialCharcter(_input.text))
                {
                    _input.text = DenyWordModel.Instance.ReplaceSpecialCharcter(_name.text);
                    PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HasDenyWord_SpecialCharcter"), 0.5f, 0, false);
                    return;
                }

                string _nameText = _name.text;

                // 500 of Res_Rmb must be held before the name checks run; the same 500 is deducted
                // locally only in Create's success callback.
                if (PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, 500, false))
                {

                    if (string.IsNullOrEmpty(_nameText))
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_2"), 0.5f, 0f);
                        return;
                    }

                    // The name limit here is 18 UTF-8 bytes rather than the search's width of 12.
                    // Six 3-byte CJK characters make 18 and pass; seven make 21 and fail.
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(_nameText);
                    if (bytes.Length > 18)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_3"), 0.5f, 0f);
                        return;
                    }

                    if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(_nameText))
                    {
                        KeyValuePair<string, string> words = DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(_name.text);
                        _input.text = words.Key;
                        PopViewManager.Instance.ShowPopView(Lang.get("Tips_HasDenyWord_SpecWord", words.Value), "", "", "", 0);
                        return;
                    }

                    // On success the model records the name, the uid returned by the server and
                    // the current icon.
                    GameNetBase.getNet<SociatySystemNet>().Create(_nameText, SociatySystemModel.Inst.MySociatyData.Icon, delegate(string _uid)
                    {
                        SociatySystemModel.Inst.MySociatyData.CreatSuccessfully(_nameText, _uid, SociatySystemModel.Inst.MySociatyData.Icon);
                        PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, 500);
                        PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_6"), 0.5f, 0f);
                    });
                }
                else
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_7"), 0.5f, 0);
                }
            }
        });

    }

    /// <summary>
    /// Closes through ShowWindowManager; SociatyJoinSuccessfully also uses this path.
    /// </summary>
    public void OnClickCloseBtn()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.JoinSociatyWindow);
    }
    /// <summary>
    /// Removes the timer and the three event handlers added in Initialization.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        TimerManager.RemoveTimer(UpdateTimer);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.SociatyInvitationUpdate, SociatyInvitationUpdate);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.SociatyJoinSuccessfully, SociatyJoinSuccessfully);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.SociatyDismiss, SociatyDismiss);
    }

}
