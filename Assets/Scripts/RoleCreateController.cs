/*
 * Runs the country-selection page shown while creating a role, in either a normal mode or a
 * merged-server mode. In merged-server mode the mode, the barred country, the current country and
 * a sociaty name come from the window's start arguments. Initialization wires the buttons and
 * loads the portraits. Normal mode then asks the server which countries carry an award and
 * preselects one, while merged-server mode preselects the current country at once. Every selection
 * goes through SetNowChoose, which animates the portraits, updates button states and shows the
 * award text, all keyed on the shared m_nNowCountry. Submitting sends a country request, loads
 * player data when it isn't loaded yet, and opens the map view or the main page; a reconnect event
 * can take the same exit.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;
using YoukiaUnity;
using YoukiaUnity.GUI;
using YoukiaUnity.App;
using YoukiaCore;
using DG.Tweening;
using YoukiaUnity.Stage;

/// <summary>
/// Each three-slot array below is indexed 0..2, and slot i stands for the country whose numeric
/// value is i + 1, matching the child objects named Country1..Country3 and Role_1..Role_3.
/// </summary>
public class RoleCreateController : GuiTreeController
{
    GameObject[] m_objContent = new GameObject[3];
    Text[] m_txtAward = new Text[3] ;
    GameObject[] m_objAward = new GameObject[3] ;

    AorButton m_btnWei;//选择魏
    AorButton m_btnShu;//选择蜀
    AorButton m_btnWu;//选择吴

    AorButton m_btnSubmit;

    RectTransform[] m_rectRole = new RectTransform[3];
    /// <summary>
    /// Start and rest positions of a hero portrait: a newly chosen portrait is placed at x = -900
    /// and slides to x = -288, keeping y = -8.
    /// </summary>
    Vector2 m_nOriginPos = new Vector2(-900, -8);
    Vector2 m_nEndPos = new Vector2(-288, -8);

    /// <summary>
    /// The selected country, which drives every display method; it keeps the enum default until the
    /// first selection, and UpdateRoleShow treats PlayerCountry.None as "nothing shown yet".
    /// </summary>
    PlayerCountry m_nNowCountry;

    /// <summary>
    /// Stays true until the first automatic selection, so the server reply and the null-award
    /// fallback each pick a country only once and don't override a choice already made.
    /// </summary>
    bool m_bInit = true;

    bool m_bHaveAwarad = true; 

    GameObject mMergeCountryTip;          //合服的推荐国家物体

    /// <summary>
    /// Gold and VIP level parsed from the award list of the current country; both are reset to 0 on
    /// each parse.
    /// </summary>
    int m_nPresented_Gold;

    int m_nPresented_Vip;

    //合服的
    private bool m_MergeIsServer = false;
    /// <summary>
    /// Country the player may not join on a merged server; choosing it only shows a message.
    /// </summary>
    private PlayerCountry m_MergeCanTJoinCountry;
    private PlayerCountry m_MergeCurCountry;
    private string m_MergeSociatyName = "";

    //老角色系统
    protected override void Initialization()
    {
        // Base initialization runs first.
        base.Initialization();

        //初始化合服的这些队列 
        object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.RoleCreatePage);

        // A non-empty argument array must hold four entries, in order: a boxed bool, two boxed
        // ints and an object whose ToString gives the sociaty name; fewer entries or other types
        // throw.
        if (args != null && args.Length > 0)
        {
            m_MergeIsServer = (bool)args[0];
            m_MergeCanTJoinCountry = (PlayerCountry)(int)args[1];
            m_MergeCurCountry = (PlayerCountry)(int)args[2];
            m_MergeSociatyName = args[3].ToString();
            // Starts the selection on the current country so the merge path can preselect it
            // without a server reply.
            m_nNowCountry = m_MergeCurCountry;
        }
        m_btnWei = GameUtils.GetChild<AorButton>(gameObject, "Country1", true);
        m_btnShu = GameUtils.GetChild<AorButton>(gameObject, "Country2", true);
        m_btnWu = GameUtils.GetChild<AorButton>(gameObject, "Country3", true);
        m_btnSubmit = GameUtils.GetChild<AorButton>(gameObject, "okBtn", true);
        mMergeCountryTip = GameUtils.GetChild(gameObject, "MergeCountryTip", true);
        mMergeCountryTip.transform.Find("Writing").GetComponent<Text>().text = Lang.get("CreateCountry_Tip_5");
        // The recommended-country tip is visible only on a merged server.
        mMergeCountryTip.SetActive(m_MergeIsServer);

        // Each country button reports the same BI step and then selects its own country.
        m_btnWei.onClick.AddListener(delegate()
        {
            SDKHandler.inst.SendBIStep(eBIStep.EnterCountryChoose);
            SetNowChoose(PlayerCountry.Wei);
        });
        m_btnShu.onClick.AddListener(delegate()
        {
            SDKHandler.inst.SendBIStep(eBIStep.EnterCountryChoose);
            SetNowChoose(PlayerCountry.Shu);
        });
        m_btnWu.onClick.AddListener(delegate()
        {
            SDKHandler.inst.SendBIStep(eBIStep.EnterCountryChoose);
            SetNowChoose(PlayerCountry.Wu);
        });

        m_btnSubmit.onClick.AddListener(OnClickCreateRoleBtn);

        // Finds the child objects for countries 1..3 by name and loads each hero texture into its
        // portrait image.
        for (int i = 0; i < 3; ++i)
        {
            m_objContent[i] = transform.Find(string.Format("Country{0}/Content", i + 1)).gameObject;
            m_objAward[i] = transform.Find(string.Format("Country{0}/Award", i + 1)).gameObject;
            m_txtAward[i] = GameUtils.GetChild<Text>(m_objAward[i], "Award", true) ;
            m_rectRole[i] = GameUtils.GetChild(gameObject, string.Format("Role/Role_{0}", i + 1), true).GetComponent<RectTransform>();
            AorImage m_imgExpBg = GameUtils.GetChild<AorImage>(gameObject, string.Format("Role/Role_{0}", i + 1), true);
            m_imgExpBg.LoadImage(string.Format("Textures/Login/RoleSelect_Hero_{0}_RGB", i + 1), string.Format("RoleSelect_Hero_{0}_RGB", i + 1));
            // Only the slot of the merge current country shows a MergeTip; with no start arguments
            // that field holds the enum default 0, so no slot matches and every tip is hidden.
            if (i + 1 == (int)m_MergeCurCountry)
            {
                transform.Find(string.Format("Country{0}/MergeTip", i + 1)).gameObject.SetActive(true);
                string showMsg = "";
                // With a sociaty name the tip text includes it; otherwise a generic text is used.
                if (!string.IsNullOrEmpty(m_MergeSociatyName))
                    showMsg = Lang.get("CreateCountry_Tip_7", m_MergeSociatyName);
                else
                    showMsg = Lang.get("CreateCountry_Tip_9");
                transform.Find(string.Format("Country{0}/MergeTip/Writing", i + 1)).GetComponent<Text>().text = showMsg;
            }
            else
            {
                transform.Find(string.Format("Country{0}/MergeTip", i + 1)).gameObject.SetActive(false);
            }
        }


        // Normal mode waits for the asynchronous award-country reply before choosing anything;
        // merged-server mode selects right away.
        if (m_MergeIsServer == false)
            GameNetBase.getNet<LoginNet>().GetAwardCountry(OnReceviveAwardCountry);
        else
            OnReceiveMergeAwardCountry();



        // Closes the loading screen now that the page is built.
        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompleteClose);

        // Listens for reconnect results so a role created just before a disconnect still enters
        // the game; OnDestroy removes this listener.
        Main.Inst.GlobalEvent.AddEvent(eName.OnReconnectGetInfoBack, OnReceiveReconnect);
        SDKHandler.inst.SendBIStep(eBIStep.EnterCountrySelectUI);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnReconnectGetInfoBack, this.OnReceiveReconnect);
    }

    /// <summary>
    /// 老角色系统
    /// </summary>
    /// <param name="bGetCountry"></param>
    private void OnReceviveAwardCountry(bool bGetCountry)
    {
        // The flag is stored, but the recommended country is chosen only on the first reply while
        // m_bInit is still true.
        m_bHaveAwarad = bGetCountry;
        if (m_bInit)
            ShowRecommendCountry();
    }

    private void OnReceiveMergeAwardCountry()
    {
        // Clears m_bInit before selecting so the normal-mode recommendation logic never runs here.
        m_bInit = false;
        SetNowChoose(m_nNowCountry);
    }

    /// <summary>
    /// UpdateRoleShow must run before the assignment because it needs the previous country to
    /// shrink the old portrait and slide in the new one.
    /// </summary>
    private void SetNowChoose(PlayerCountry country)
    {
        UpdateRoleShow(m_nNowCountry, country);
        m_nNowCountry = country;
        ShowCurCountry();
    }

    /// <summary>
    /// The normal path locks the submit button at once, and an 8-second timer unlocks it whatever
    /// the outcome; the merge path locks it only after the player confirms a dialog.
    /// </summary>
    private void OnClickCreateRoleBtn()
    {
        SDKHandler.inst.SendBIStep(eBIStep.EnterContryChooseSelect);
        if (m_MergeIsServer) MergeCreateCountry();
        else
        {
            m_btnSubmit.interactable = false;
            TimerManager.AddTimer(8f, SetSubmintInterable);
            NormalCreateCountry();
        }
    }
    private void MergeCreateCountry()
    {
        // Three cases: confirming the current country, choosing the barred country, or confirming
        // a switch to another country.
        if (m_nNowCountry == m_MergeCurCountry)
        {
            PopViewManager.Instance.ShowConfirmView(Lang.get("CreateCountry_Tip_1"), "", "", delegate (object[] _Get) {
                m_btnSubmit.interactable = false;
                TimerManager.AddTimer(8f, SetSubmintInterable);
                GameNetBase.getNet<ChangeCountryNet>().SendChangeCountr2((int)m_nNowCountry, delegate ()
                {
                    GetUserInfoAndGoToMainPage();
                });
            });
        }
        else if (m_nNowCountry == m_MergeCanTJoinCountry)
        {
            // The barred country only shows a half-second float message; no request is sent and
            // the button stays enabled.
            PopViewManager.Instance.ShowFloatView(Lang.get("CreateCountry_Tip_2"), 0.5f);
        }
        else
        {
            // The confirm text depends on whether a sociaty name was supplied, but both
            // confirmations lead to the same MergeChangeCountry call.
            if (string.IsNullOrEmpty(m_MergeSociatyName))
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("CreateCountry_Tip_3", GameUtils.GetCountryName(m_nNowCountry)), "", "", delegate (object[] _Get) {
                    m_btnSubmit.interactable = false;
                    TimerManager.AddTimer(8f, SetSubmintInterable);
                    MergeChangeCountry();
                });
            }
            else
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("CreateCountry_Tip_4", GameUtils.GetCountryName(m_nNowCountry)), "", "", delegate (object[] _Get) {
                    m_btnSubmit.interactable = false;
                    TimerManager.AddTimer(8f, SetSubmintInterable);
                    MergeChangeCountry();
                });
            }
        }
    }

    private void NormalCreateCountry()
    {
        int country = (int)m_nNowCountry;
        // On failure only the failed BI step is sent; the page stays open and the 8-second timer
        // re-enables submit.
        RoleCreateModel.Instance.SelectCountry(country, delegate(bool state) 
        {
            if(state)
                SDKHandler.inst.SendBIStep(eBIStep.EnterContryChooseSelectSuccess);
            else
                SDKHandler.inst.SendBIStep(eBIStep.EnterContryChooseSelectFailed);
          
            if (state)
            {
                m_btnSubmit.interactable = false;
                // When player data isn't loaded yet, it is fetched first and the create-role and
                // enter-game SDK events are sent only after it arrives.
                if (PlayerModel.Inst.InitFinish == false)
                {
                    SDKHandler.inst.SendBIStep(eBIStep.LoginGetUserData);
                    new PlayerNetController().InitData(() =>
                    {
                        SDKHandler.inst.SendBIStep(eBIStep.LoginGetUserDataSuccess);
                        SDKHandler.inst.SendCreateRole();
                        SDKHandler.inst.SendEnterGame();
                        YKApplication.Instance.GetManager<StageManager>().CurrentStage.ShowLoading(() =>
                        {
                            // When the tutorial is to be shown, a dummy map parameter is set and
                            // the map view opens instead of the main page.
                            if (Main.Inst.IsShowTeach)
                            {
                                SDKHandler.inst.SendBIStep(eBIStep.LoadingToMapView);
                                MapModel.Inst.SetDummyMapParam();
                                ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapViewPage);
                            }
                            else
                            {
                                ShowWindowManager.Instance.OpenUI("TS_MainPage");
                            }
                        });
                    });
                }
                else
                {
                    SDKHandler.inst.SendCreateRole();
                    SDKHandler.inst.SendEnterGame();

                    // Only this branch, where data is already loaded, writes the chosen country
                    // into the player model directly.
                    PlayerModel.Inst.Country = (PlayerCountry)country;

                    YKApplication.Instance.GetManager<StageManager>().CurrentStage.ShowLoading(() =>
                    {
                        if (Main.Inst.IsShowTeach)
                        {
                            MapModel.Inst.SetDummyMapParam();
                            SDKHandler.inst.SendBIStep(eBIStep.LoadingToMapView);
                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapViewPage);
                        }
                        else
                        {
                            ShowWindowManager.Instance.OpenUI("TS_MainPage");
                        }

                    });
                }
            }
        });

    }

    /// <summary>
    /// Sends the change-country request and, on its callback, shows a half-second notice and
    /// continues to GetUserInfoAndGoToMainPage.
    /// </summary>
    private void MergeChangeCountry()
    {
        int country = (int)m_nNowCountry;
        GameNetBase.getNet<ChangeCountryNet>().SendChangeCountr2(country,delegate()
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("CreateCountry_Tip_8"), 0.5f);
            GetUserInfoAndGoToMainPage();
        });
    }

    /// <summary>
    /// Imports map area data first and only then loads player data; this path always opens the main
    /// page, never the tutorial map view.
    /// </summary>
    private void GetUserInfoAndGoToMainPage()
    {
        Main.Inst.importMapAreaData(() => 
        {
            m_btnSubmit.interactable = false;
            if (PlayerModel.Inst.InitFinish == false)
            {
                SDKHandler.inst.SendBIStep(eBIStep.LoginGetUserData);

                new PlayerNetController().InitData(() =>
                {
                    SDKHandler.inst.SendBIStep(eBIStep.LoginGetUserDataSuccess);

                    SDKHandler.inst.SendCreateRole();
                    SDKHandler.inst.SendEnterGame();
                    YKApplication.Instance.GetManager<StageManager>().CurrentStage.ShowLoading(() =>
                    {
                        ShowWindowManager.Instance.OpenUI("TS_MainPage");
                    });
                });
            }
            else
            {
                // With player data already loaded, this path logs an error and opens no page.
                Log.Error("RoleCreateControllershuju cuowu1");
            }
        });
    }
    /// <summary>
    /// Acts only when the player model already holds a country, meaning a role was created before
    /// the reconnect; it then follows the same steps as a successful normal submit, except that it
    /// doesn't set the country.
    /// </summary>
    private void OnReceiveReconnect(params object[] args)
    {
        if (PlayerModel.Inst.Country != PlayerCountry.None)
        {
            SDKHandler.inst.SendBIStep(eBIStep.EnterContryChooseSelectSuccess);

            if (PlayerModel.Inst.InitFinish == false)
            {
                SDKHandler.inst.SendBIStep(eBIStep.LoginGetUserData);

                new PlayerNetController().InitData(() =>
                {
                    SDKHandler.inst.SendBIStep(eBIStep.LoginGetUserDataSuccess);

                    SDKHandler.inst.SendCreateRole();
                    SDKHandler.inst.SendEnterGame();
                    YoukiaUnity.App.YKApplication.Instance.GetManager<StageManager>().CurrentStage.ShowLoading(() =>
                    {
                        if (Main.Inst.IsShowTeach)
                        {
                            MapModel.Inst.SetDummyMapParam();
                            SDKHandler.inst.SendBIStep(eBIStep.LoadingToMapView);
                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapViewPage);
                        }
                        else
                        {
                            ShowWindowManager.Instance.OpenUI("TS_MainPage");
                        }
                    });
                });
            }
            else
            {
                SDKHandler.inst.SendCreateRole();
                SDKHandler.inst.SendEnterGame();

                YoukiaUnity.App.YKApplication.Instance.GetManager<StageManager>().CurrentStage.ShowLoading(() =>
                {
                    if (Main.Inst.IsShowTeach)
                    {
                        MapModel.Inst.SetDummyMapParam();
                        SDKHandler.inst.SendBIStep(eBIStep.LoadingToMapView);
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapViewPage);
                    }
                    else
                    {
                        ShowWindowManager.Instance.OpenUI("TS_MainPage");
                    }
                });
            }
        }
    }

    /// <summary>
    /// Called by the 8-second timer, which can fire after the page is destroyed; Unity's overloaded
    /// null check is false for a destroyed button, so the write is skipped then.
    /// </summary>
    private void SetSubmintInterable()
    {
        if (m_btnSubmit != null)
        {
            m_btnSubmit.interactable = true;
        }
    }

    #region 显示选中按钮状态
    void ShowCurCountry()
    {
        // The selected country's button is made non-interactable, so the player can't select the
        // current country again.
        m_btnWei.interactable = (m_nNowCountry != PlayerCountry.Wei);
        m_btnShu.interactable = (m_nNowCountry != PlayerCountry.Shu);
        m_btnWu.interactable = (m_nNowCountry != PlayerCountry.Wu);

        for (int i = 0; i < 3; ++i)
        {
            // Only the content panel of the selected country is shown.
            m_objContent[i].SetActive((int)m_nNowCountry == (i + 1));
        }
        ShowCurCountryAward();
    }

    /// <summary>
    /// 显示推荐国家
    /// </summary>
    void ShowRecommendCountry()
    {
        // Marking init done first stops ShowCurCountryAward, which SetNowChoose calls, from making
        // a second random pick.
        m_bInit = false;
        // With no award data a random country is chosen; otherwise the first of countries 1..3
        // that has an award entry is selected, and if none has one, nothing is selected.
        if (RoleCreateModel.Instance.CountryAward == null)
        {
            PlayerCountry county = (PlayerCountry)UnityEngine.Random.Range(1, 3);
            SetNowChoose(county);
        }
        else
        {
            for (int i = 0; i < 3; ++i)
            {
                if (RoleCreateModel.Instance.CountryAward.ContainsKey((PlayerCountry)(i + 1)))
                {
                    PlayerCountry country = (PlayerCountry)(i + 1);
                    SetNowChoose(country);
                    break;
                }
            }
        }
    }

    void ShowCurCountryAward()
    {
        // The random fallback here applies only while m_bInit is true; it clears the flag before
        // SetNowChoose, which calls back into this method, so the call happens once.
        if (RoleCreateModel.Instance.CountryAward == null)
        {
            if (m_bInit)
            {
                m_bInit = false;
                SetNowChoose((PlayerCountry)UnityEngine.Random.Range(1, 3));
            }
        }
        else
        {
            for (int i = 0; i < 3; ++i)
            {
                // An award panel is shown only in the slot of the current country, and only when
                // that country has an entry; every other slot's panel is hidden.
                bool bShowAward = RoleCreateModel.Instance.CountryAward.ContainsKey(m_nNowCountry) && (int)m_nNowCountry == (i + 1);
                m_objAward[i].SetActive(bShowAward);
                if (bShowAward)
                {
                    List<AwardData> cacheList = RoleCreateModel.Instance.CountryAward[m_nNowCountry];
                    m_nPresented_Vip = 0;
                    m_nPresented_Gold = 0;

                    // For repeated types the last "vip_exp" or "rmb" entry wins; VIP experience is
                    // converted to a level, while gold is used as given.
                    for (int j = 0; j < cacheList.Count; j++)
                    {
                        if (cacheList[j].type == "vip_exp")
                        {
                            m_nPresented_Vip = GameUtils.VipExpToLv(cacheList[j].num);
                        }
                        else if (cacheList[j].type == "rmb")
                        {
                            m_nPresented_Gold = cacheList[j].num;
                        }
                    }

                    StringBuilder sbb = new StringBuilder();
                    // Example: an entry whose experience maps to level 3 plus "rmb" 100 gives
                    // "VIP3 100" followed by the Res_Rmb text; gold alone gives the same text with
                    // a leading space.
                    if (m_nPresented_Vip != 0)
                    {
                        sbb.Append(string.Format("VIP{0}", m_nPresented_Vip));
                    }
                    if (m_nPresented_Gold != 0)
                    {
                        sbb.Append(string.Format(" {0}{1}", m_nPresented_Gold, Lang.get("Res_Rmb")));
                    }

                    // If neither value is non-zero, the award text object is hidden rather than
                    // showing an empty line.
                    if (sbb.ToString() != "")
                    {
                        m_txtAward[i].gameObject.SetActive(true);
                        m_txtAward[i].text = sbb.ToString();
                    }
                    else
                    {
                        m_txtAward[i].gameObject.SetActive(false);
                    }
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Places the portrait of the chosen country at the rest position and every other portrait at
    /// the start position, with no animation.
    /// </summary>
    private void InitRoleShow(PlayerCountry curCountry)
    {
        for (int i = 0; i < 3; ++i)
        {
            if (i + 1 == (int)curCountry)
            {
                m_rectRole[i].localPosition = m_nEndPos;
            }
            else
            {
                m_rectRole[i].localPosition = m_nOriginPos;
            }
        }
    }

    /// <summary>
    /// The first selection, with nothing shown yet, snaps the portraits into place. A later one
    /// moves the previous portrait to the back of the sibling order and shrinks it to scale 0 over
    /// 0.5 s. The new portrait is reset to scale 1 at x = -900 and slides to x = -288 over 0.5 s;
    /// the third portrait is left untouched.
    /// </summary>
    private void UpdateRoleShow(PlayerCountry cacheShow, PlayerCountry nowShow)
    {
        if (cacheShow == PlayerCountry.None)
        {
            InitRoleShow(nowShow);
        }
        else
        {
            for (int i = 0; i < 3; ++i)
            {
                if (i + 1 == (int)cacheShow)
                {
                    m_rectRole[i].SetSiblingIndex(0);
                    // Pauses tweens still running on this portrait so an unfinished move or scale
                    // doesn't compete with the new one.
                    DG.Tweening.DOTween.Pause(m_rectRole[i]);
                    m_rectRole[i].DOScale(0, 0.5f);
                }
                else if (i + 1 == (int)nowShow)
                {
                    DG.Tweening.DOTween.Pause(m_rectRole[i]);
                    m_rectRole[i].localScale = Vector2.one;
                    m_rectRole[i].localPosition = m_nOriginPos;
                    m_rectRole[i].DOLocalMoveX(m_nEndPos.x, 0.5f);
                }
            }
        }
    }
}
