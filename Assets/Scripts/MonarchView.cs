/*
 * Shows the monarch panel. Initialization hooks the close button and loads the info prefab into
 * the Info child asynchronously. Only after that load does it bind the widgets, draw the view,
 * subscribe to MonarchUpdate and register OnTimer on a 1 s timer. UpdateView chooses between the
 * capital-occupied background and the normal one. OnTimer fills in the current national policy
 * name and countdown. The front and back panels open the monarch office and chamberlain windows,
 * and OnDestroy removes the timer and the event listener.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using YoukiaUnity.App;

public class MonarchView :YoukiaUnity.GUI.GuiTreeController
{
    private AorButton m_btnHide;

    private GameObject m_objInfoParent;
    /// <summary>
    /// Instance of the loaded info prefab. It is null until the load callback runs, and the widget
    /// fields below are all bound from it.
    /// </summary>
    private GameObject m_objInfo;
    private AorButton m_btnBack;
    private AorButton m_btnFront;

    private GameObject m_objBack_1;
    private AorRawImage m_imgBack_1;
    private Text m_txtBack_1_Tip_1;
    private Text m_txtBack_1_Tip_2;

    private Text m_txtPolicyName;
    private Text m_txtPolicyTime;
    //这一部分是背景
    private GameObject m_objBack_2;
    private AorRawImage m_imgBack_2;
    private Text m_txtBack_2_Tip;
    private AorImage m_imgCountry;

    private AorRawImage m_imgFront;
    private Text m_txtFrontTip;



    protected override void Initialization()
    {
        base.Initialization();

        GameObject _go = this.gameObject;

        m_btnHide = GameUtils.GetChild<AorButton>(_go, "closeBtn");
        m_btnHide.onClick.AddListener(OnBtnCloseClick);

        m_objInfoParent = GameUtils.GetChild(_go, "Info");

        YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject("TSUprefabs/MonarchView/MonarchView_Info",
            (YoukiaCore.CallBack<object>)((obj) =>
            {
                // A failed load leaves the panel empty, with no event or timer registered.
                if (obj == null)
                    return;

                // If the view was destroyed during the load, the loaded instance is destroyed
                // instead of being attached.
                if(this == null)
                {
                    GameObject.Destroy((obj as FrameWork.FResourceRefKeeper).gameObject);
                    return;
                }
                    // Parented with worldPositionStays false, so it keeps the prefab's local
                    // layout under Info.
                    FrameWork.FResourceRefKeeper refKeeper = obj as FrameWork.FResourceRefKeeper;
                refKeeper.transform.SetParent(m_objInfoParent.transform, false);
                m_objInfo = refKeeper.gameObject;
                //设置UI
                WidgetInit();
                // Must come after WidgetInit, because UpdateView and OnTimer write to the fields
                // it binds.
                UpdateView();
                
                //注册事件
                Main.Inst.GlobalEvent.AddEvent(eName.MonarchUpdate, OnReceiveMonarchUpdate);
                // Registered only after the widgets are bound, so the timer's OnTimer calls find
                // their text fields set.
                YoukiaCore.TimerManager.AddTimer(1, OnTimer, false);

            }));
    }  

    //刷新主窗口
    private void OnReceiveMonarchUpdate(params object[] arg)
    {
        UpdateView();
    }

    //初始化控件
    private void WidgetInit()
    {
        // Paths are relative to the loaded info instance. Back holds the alternative backgrounds 1
        // and 2, and Back and Front themselves carry the panel buttons.
        GameObject _objBack = GameUtils.GetChild(m_objInfo, "Back");
        m_objBack_1 = GameUtils.GetChild(_objBack, "1");
        m_imgBack_1 = GameUtils.GetChild<AorRawImage>(m_objBack_1, "RawImage");
        m_txtBack_1_Tip_1 = GameUtils.GetChild<Text>(m_objBack_1, "Txt_Tip");
        m_txtBack_1_Tip_2 = GameUtils.GetChild<Text>(m_objBack_1, "Txt_Tip_2");
        m_txtPolicyName = GameUtils.GetChild<Text>(m_objBack_1, "Txt_Policy");
        m_txtPolicyTime = GameUtils.GetChild<Text>(m_objBack_1, "Txt_PolicyTime");

        m_objBack_2 = GameUtils.GetChild(_objBack, "2");
        m_imgBack_2 = GameUtils.GetChild<AorRawImage>(m_objBack_2, "RawImage");
        m_txtBack_2_Tip = GameUtils.GetChild<Text>(m_objBack_2, "Txt_Tip");
        m_imgCountry = GameUtils.GetChild<AorImage>(m_objBack_2, "Img_Country");



        GameObject _objFront = GameUtils.GetChild(m_objInfo, "Front");
        m_imgFront = GameUtils.GetChild<AorRawImage>(_objFront, "RawImage");
        m_txtFrontTip = GameUtils.GetChild<Text>(_objFront, "Txt_Tip");

        m_txtBack_1_Tip_1.text = Lang.get("Monarch_Tip_1");
        m_txtFrontTip.text = Lang.get("Monarch_Tip_4");

        m_imgBack_1.LoadImage("Textures/Monarch/Back_1");
        m_imgBack_2.LoadImage("Textures/Monarch/Back_2");
        m_imgFront.LoadImage("Textures/Monarch/Front");

        m_btnFront = _objFront.GetComponent<AorButton>();
        m_btnFront.onClick.AddListener(OnBtnFrontClick);


        m_btnBack = _objBack.GetComponent<AorButton>();
        m_btnBack.onClick.AddListener(OnBtnBackClick);

    }

    //刷新界面
    private void UpdateView()
    {
        // The player's own country name, used only in the tip shown while the monarch appointment
        // is pending.
        string _country = GameUtils.GetCountryName(PlayerModel.Inst.Country);

        //如果首都被占领
        if (MonarchModel.Instance.CheckCapitaclIsOccupyByOtherCountry()) 
        {
            m_objBack_1.SetActive(false);
            m_objBack_2.SetActive(true);

            // In the occupied case the tip and the flag show the occupying country taken from the
            // capital data, not the player's country.
            MiniMapTownData _capitalData = MonarchModel.Instance.GetCapitalData();

            string _capitalCountry = GameUtils.GetCountryName((PlayerCountry)_capitalData.Country);

            m_txtBack_2_Tip.text = Lang.get("Monarch_Tip_3", _capitalData.config.name, _capitalCountry);
            m_imgCountry.LoadImage("Ui/Common_New/Common_New_RGB" , GameUtils.GetCountryFlagSpriteName((PlayerCountry)_capitalData.Country) , null , "Ui/Common_New/CommonMat_New");

        }
        else
        {
            m_objBack_1.SetActive(true);
            m_objBack_2.SetActive(false);

            //如果已任命国王
            if(MonarchModel.Instance.CheckCapitaclHasAssignMonarch())
            {
                m_txtBack_1_Tip_2.text = "";
            }
            else
            {
                //修改为等待任命国王
                MiniMapTownData _capitalData = MonarchModel.Instance.GetCapitalData();

                //切换显示
                m_txtBack_1_Tip_2.text = Lang.get("Monarch_Tip_2", _capitalData.config.name, _country);

            }
        }

        //刷新国策显示
        OnTimer();
    }

    //计时器
    private void OnTimer()
    {
        MonarchQueueData _data = MonarchModel.Instance.GetCurNationPolicy();

        // With no active policy both texts are cleared, so no stale countdown stays on screen.
        if (_data == null)
        {
            m_txtPolicyName.text = "";
            m_txtPolicyTime.text = "";
        }
        else
        {
            //计算倒计时
            m_txtPolicyName.text = MonarchModel.Instance.GetNationalPolicyName(_data.Sid);
            m_txtPolicyTime.text = MonarchModel.Instance.GetMonarchTimeDesc(_data , true);
        }
    }

    //打开国君
    private void OnBtnFrontClick()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MonarchOfficeView);
    }

    //打开御膳房
    private void OnBtnBackClick()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.ChamberlainView);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Called whether or not the load callback registered the timer and the event.
        YoukiaCore.TimerManager.RemoveTimer(OnTimer);
        Main.Inst.GlobalEvent.RemoveEvent(eName.MonarchUpdate, OnReceiveMonarchUpdate);
    }

    private void OnBtnCloseClick()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MonarchView, null);
    }
}
