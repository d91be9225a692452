/*
 * Runs the bottom menu of the main screen. OnAwake finds the buttons by child path, applies the
 * starting hidden or shown layout and wires the clicks that open windows and panels.
 * Initialization, which uses the camera and image found in OnAwake, sets up a render texture so a
 * mail effect can show on the mail button. Global events then drive the view: new mail turns the
 * effect on, opening a window that is not translucent turns it off, and guild updates switch a
 * lazily loaded effect on the guild button. The static IsHide flag holds the menu's hidden state
 * across instances, and OnDestroy removes the handlers.
 */
using Aor.U3d.Packages.GuideManager;
using DG.Tweening;
using FrameWork;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaGame;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.Components;
using YoukiaUnity.Map;
using YoukiaUnity.Resource;
using YoukiaUnity.Stage;

public class MainButtomView : MonoSwitch
{
    private AorButton countryBtn;
    private AorButton heroBtn;
    private AorButton formatBtn;
    private AorButton bagBtn;
    private AorButton guildBtn;
    private GameObject m_objGuildBtnEffect;
    private GameObject m_objGuildBtnEffectRoot;
    private GameObject m_objGuildBtnEffectRoot_2;
    private AorButton mapViewBtn;
    private AorButton hideBtn;
    private AorButton showBtn;


    private AorButton m_mailBtn;
    private RectTransform node;
    private GameObject mask;
    private RectTransform hideIcon;
    /// <summary>
    /// Static, so every instance shares it; OnAwake sets it from the current stage and
    /// SetMenuLayout updates it on each layout change.
    /// </summary>
    public static bool IsHide = false;

    private AorRawImage m_pigeonImage;
    private Camera m_pigeonCamera;
    private RenderTexture m_pigeonRenderTexture;
    private Transform _effectRoot;
    /// <summary>
    /// Assigned from outside; when it returns true on the map page, the map button recenters on the
    /// player's city instead of switching scene.
    /// </summary>
    public Func<bool> MyCityIsOutView;
    /// <summary>
    /// Set once a map loading starts; while it is true, map button clicks are ignored.
    /// </summary>
    private bool OnChangeSence;


    public override void OnAwake()
    {
        base.OnAwake();

        mapViewBtn = transform.Find("DownMoveNode/mapViewBtn").GetComponent<AorButton>();

        mask = transform.Find("DownMoveNode/Mask").gameObject;

        node = transform.Find("DownMoveNode/Mask/node").GetComponent<RectTransform>();

        showBtn = transform.Find("DownMoveNode/ShowBtn").GetComponent<AorButton>();

        countryBtn = node.Find("countryBtn").GetComponent<AorButton>();
        heroBtn = node.Find("heroBtn").GetComponent<AorButton>();
        formatBtn = node.Find("formatBtn").GetComponent<AorButton>();
        bagBtn = node.Find("bagBtn").GetComponent<AorButton>();
        guildBtn = node.Find("guildBtn").GetComponent<AorButton>();
        m_objGuildBtnEffectRoot = GameUtils.GetChild(guildBtn.gameObject, "EffectNode");
        m_objGuildBtnEffectRoot_2 = GameUtils.GetChild(m_objGuildBtnEffectRoot, "Effect");
        m_objGuildBtnEffectRoot_2.AddComponent<ParticleHideController>().UseActiveHandle();

        hideBtn = node.Find("hideBtn").GetComponent<AorButton>();



        m_mailBtn = transform.Find("DownMoveNode/ChatView/Button").GetComponent<AorButton>();
        m_pigeonImage = transform.Find("DownMoveNode/ChatView/MailEffect/Image").GetComponent<AorRawImage>();
        m_pigeonCamera = transform.Find("DownMoveNode/ChatView/MailEffect/EffectCamera").GetComponent<Camera>();
        _effectRoot = transform.Find("DownMoveNode/ChatView/MailEffect/EffectRoot");
        hideIcon = hideBtn.transform.Find("Image").GetComponent<RectTransform>();

        // The menu starts collapsed on every stage except the main page, and it is laid out
        // without animation here.
        IsHide = ShowWindowManager.Instance.CurrentStage != Def.eWindowType.TS_MainPage;
        SetMenuLayout(IsHide, false);

        //地图按钮的处理
        var mainIcon = mapViewBtn.transform.Find("icon_main");
        var mapIcon = mapViewBtn.transform.Find("icon_map");
        var mainText = mapViewBtn.transform.Find("Text_main");
        var mapText = mapViewBtn.transform.Find("Text_map");
        // The "_main" icon and text show when the menu is expanded, and the "_map" pair shows when
        // it is collapsed.
        mainIcon.gameObject.SetActive(!IsHide);
        mapIcon.gameObject.SetActive(IsHide);
        mainText.gameObject.SetActive(!IsHide);
        mapText.gameObject.SetActive(IsHide);

        var isInCross = CrossBattleModel.Inst.IsInServer;

        //地图按钮处理
        mapViewBtn.gameObject.SetActive(!isInCross);
        // On a cross server, the map button is hidden, the mask moves to world X 135, both corners
        // hide, the show button moves to world X -26 and the country button hides.
        if (isInCross)
        {
            //隐藏地图按钮，左移地图
            var rect = mask.GetComponent<RectTransform>();
            rect.position = new Vector3(135, rect.position.y, rect.position.z);

            //隐藏左右角
            transform.Find("DownMoveNode/LeftCorner").gameObject.SetActive(false);
            transform.Find("DownMoveNode/RightCorner").gameObject.SetActive(false);
            //左移show按钮
            rect = showBtn.GetComponent<RectTransform>();
            rect.position = new Vector3(-26, rect.position.y, rect.position.z);

            //隐藏落地按钮
            countryBtn.gameObject.SetActive(false);
        }

        heroBtn.onClick.AddListener(OnClickHeroBtn);
        countryBtn.onClick.AddListener(OnClickCountryBtn);
        formatBtn.onClick.AddListener(() =>
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationView, 1);
        });
        bagBtn.onClick.AddListener(OnClickBagBtn);
        guildBtn.onClick.AddListener(OnClickGuildBtn);
        mapViewBtn.onClick.AddListener(OnClickMapViewBtn);
        hideBtn.onClick.AddListener(OnClickHideBtn);
        // Both the collapse button inside the strip and the separate show button call the same
        // toggle.
        showBtn.onClick.AddListener(OnClickHideBtn);
        // Clears any listeners already on the mail button, so that only the open-mail handler
        // below remains.
        m_mailBtn.onClick.RemoveAllListeners();
        m_mailBtn.onClick.AddListener(() =>
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MailView);
        });

        YKApplication.Instance.GlobalEvent.AddEvent(eName.NewMail, NewMail);
    }

    #region Override Method
    /// <summary>
    /// 初始化
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.MainMenueLayout, SetMenuLayOutEvent);



        YKApplication.Instance.GlobalEvent.AddEvent(eName.MapBuildingUpdate, UpdateGuildEffectBtn);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.SociatyDefenceCityUpdate, UpdateGuildEffectBtn);
        Main.Inst.GlobalEvent.AddEvent(GameEvent.ui_unity_open_window_from_loading, OnUIOpened, false, true);

        // The effect camera renders into this 512x512, point-filtered texture with a 24-bit depth
        // buffer, and the raw image on the mail button displays it.
        m_pigeonRenderTexture = new RenderTexture(512, 512, 24, RenderTextureFormat.ARGB32);
        m_pigeonRenderTexture.filterMode = FilterMode.Point;
        m_pigeonRenderTexture.antiAliasing = 1;
        m_pigeonCamera.targetTexture = m_pigeonRenderTexture;

        m_pigeonImage.texture = m_pigeonRenderTexture;

        // The mail effect is spawned under _effectRoot below, but its root, image and camera start
        // inactive.
        ShowMailEffectRoot(false);
        UpdateGuildEffectBtn();

        var url = "Effect/Scenes_effect/youjiangezi_effect/youjiangezi_effect";
        GameUtils.ShowEffect(url, 0, _effectRoot, false);
    }
    protected override void OnDisable()
    {
        base.OnDisable();
    }
    #endregion

    private void OnUIOpened(params object[] args)
    {
        // args[1] is the opened window's name; a translucent window leaves the mail effect
        // visible.
        if (!ShowWindowManager.Instance.IslucencyWindow(args[1].ToString()))
        {
            GameUtils.ClearChildren(_effectRoot);
            ShowMailEffectRoot(false);
        }
    }

    private void NewMail(params object[] args)
    {
        // Resets the image tint to white, then respawns the effect so it plays from the start.
        m_pigeonImage.color = Color.white;
        GameUtils.ClearChildren(_effectRoot);
        ShowMailEffectRoot(true);

        var url = "Effect/Scenes_effect/youjiangezi_effect/youjiangezi_effect";
        GameUtils.ShowEffect(url, 0, _effectRoot, false);
    }
    private void ShowMailEffectRoot(bool show)
    {
        // Unity's overloaded equality makes "this" compare equal to null once the component is
        // destroyed, so late events return early.
        if (null == this || null == m_mailBtn)
            return;

        _effectRoot.gameObject.SetActive(show);

        var image = this.transform.Find("DownMoveNode/ChatView/MailEffect/Image");
        var cam = this.transform.Find("DownMoveNode/ChatView/MailEffect/EffectCamera");

        image.gameObject.SetActive(show);
        cam.gameObject.SetActive(show);
    }

    private void UpdateGuildEffectBtn(params object[] arg)
    {
        // The guild effect shows while the guild has a city or map building to defend or to
        // attack.
        if (SociatySystemModel.Inst.CheckHasDefenceCityOrMapBuilding() || SociatySystemModel.Inst.CheckHasAttackCityOrMapBuilding())
        {
            // The effect is loaded only while no instance is stored; the reference is stored
            // inside the load callback.
            if (m_objGuildBtnEffect == null)
            {
                const string effect_path = "Effect/Ui_effect/juntuan_effect/juntuan_effect";


                YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(effect_path, obj =>
                {
                    if (obj == null)
                        return;
                    // If the view was destroyed before loading finished, the loaded instance is
                    // destroyed, not parented.
                    if (this == null)
                    {
                        GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                        return;
                    }
                    var effect = (obj as FResourceRefKeeper);
                    effect.transform.SetParent(m_objGuildBtnEffectRoot_2.transform);
                    effect.transform.localScale = Vector3.one;
                    effect.transform.localPosition = new Vector3(0, 0, 0);
                    effect.transform.localScale = Vector3.one;
                    m_objGuildBtnEffect = effect.gameObject;
                });
            }

            // The root is activated at once, so the effect appears as soon as its asynchronous
            // load arrives.
            m_objGuildBtnEffectRoot.SetActive(true);
        }
        else
        {
            m_objGuildBtnEffectRoot.SetActive(false);
        }
    }
    #region UI Event

    private void OnClickBagBtn()
    {
        BagViewModel.Inst.OpenViewInChild(BagViewType.goods);
    }

    private void OnClickCountryBtn()
    {
        MonarchModel.Instance.OpenPanel();
    }

    private void OnClickGuildBtn()
    {
        SociatySystemModel.Inst.SociatyButton();
    }

    private void OnClickHeroBtn()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroView);
    }
    private void OnClickMapViewBtn()
    {
        //加载中不能点击
        if (ShowWindowManager.Instance.IsInOpenWindow || OnChangeSence)
            return;

        // On the map page with the player's city off screen, this only jumps to the city and
        // returns without flagging a scene change.
        if (ShowWindowManager.Instance.CurrentStage == Def.eWindowType.MapViewPage && MyCityIsOutView != null && MyCityIsOutView() == true)
        {
            MapViewController.JumpMapPoint(MapModel.Inst.MyCityPosX, MapModel.Inst.MyCityPosY);
            return;
        }
        else
        {
            // Otherwise the stage shows map loading, and OnMapLoadingComplete then picks the
            // target window.
            YKApplication.Instance.GetManager<StageManager>().CurrentStage.ShowMapLoading(OnMapLoadingComplete);
        }

        OnChangeSence = true;
    }

    /// <summary>
    /// Projects the button's world position to screen pixels through the UI camera; the Vector2
    /// conversion drops depth.
    /// </summary>
    public Vector2 GetBagScreenAnchorPosition()
    {
        return YKApplication.Instance.GetManager<AorUIManager>().UICamera.WorldToScreenPoint(bagBtn.transform.position);
    }

    public Vector2 GetHeroScreenAnchorPosition()
    {
        return YKApplication.Instance.GetManager<AorUIManager>().UICamera.WorldToScreenPoint(heroBtn.transform.position);
    }

    public Vector2 GetSocityScreenAnchorPosition()
    {
        return YKApplication.Instance.GetManager<AorUIManager>().UICamera.WorldToScreenPoint(guildBtn.transform.position);
    }

    public Vector2 GetMapBtnScreenAnchorPosition()
    {
        return YKApplication.Instance.GetManager<AorUIManager>().UICamera.WorldToScreenPoint(mapViewBtn.transform.position);
    }

    private void OnMapLoadingComplete()
    {
        // The parent's name gives the direction: outside MapViewPage it fetches favorites and
        // opens the map, and inside it returns to the main page.
        if (transform.parent.name != "MapViewPage")
        {
            FavoriteWindowModel.Inst.GetNetInfo();
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapViewPage);
            return;
        }
        else
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.TS_MainPage);
        }
    }

    private void OnClickHideBtn()
    {
        SetMenuLayout(!IsHide, true);
    }

    //首页设置按钮对象状态
    private void SetMenuLayOutEvent(params object[] _Args)
    {
        // bool.Parse accepts "true" or "false" in any case and throws on other text; the value is
        // passed on as the hide state.
        bool visible = bool.Parse(_Args[0].ToString());

        SetMenuLayout(visible, false);

        // An optional second argument receives the hero button's screen position; a value of
        // another type becomes null through the "as" cast, and Invoke then throws.
        if (_Args.Length > 1)
        {
            var callBack = _Args[1] as CallBack<Vector2>;
            callBack.Invoke(GetHeroScreenAnchorPosition());
        }
    }

    private void SetMenuLayout(bool isHide, bool enableEffect)
    {
        // Expanded gives local X -10 and icon rotation 360; collapsed gives X 680 and rotation
        // 180.
        var posX = -10f;
        var iconRotate = 360f;
        if (isHide)
        {
            posX = 680;
            iconRotate = 180;
        }

        IsHide = isHide;

        // Animated path: when expanding, the mask is enabled before the 0.6 s slide so the buttons
        // show while moving; when collapsing, it stays on until the slide completes; OnComplete
        // reads IsHide at that moment.
        if (enableEffect)
        {
            if (!IsHide)
            {
                mask.gameObject.SetActive(!IsHide);
            }
            var tween = node.DOLocalMoveX(posX, 0.6f);
            showBtn.gameObject.SetActive(IsHide);
            DOTween.Sequence().Append(tween).OnComplete(() =>
            {
                mask.gameObject.SetActive(!IsHide);
            });
            hideIcon.DOLocalRotate(new Vector3(0f, 0f, iconRotate), 0.8f);

            return;
        }

        // Instant path: keeps local Y and sets Z to 0, because the Vector3 constructor with two
        // arguments fills Z with zero.
        node.localPosition = new Vector3(posX, node.localPosition.y);
        hideIcon.localRotation = Quaternion.Euler(0f, 0f, iconRotate);

        mask.gameObject.SetActive(!IsHide);
        showBtn.gameObject.SetActive(IsHide);
    }

    /// <summary>
    /// 退出资源
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.MainMenueLayout, SetMenuLayOutEvent);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.NewMail, NewMail);
        Main.Inst.GlobalEvent.RemoveEvent(GameEvent.ui_unity_open_window_from_loading, OnUIOpened);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.SociatyDefenceCityUpdate, UpdateGuildEffectBtn);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.MapBuildingUpdate, UpdateGuildEffectBtn);
        // Frees the render texture's GPU memory; the camera and image still reference the released
        // object.
        m_pigeonRenderTexture.Release();

        m_pigeonRenderTexture = null;
    }
    #endregion
}
