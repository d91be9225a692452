/*
 * Holds the display and logic for several UI screens. RoleModelView renders a role, mount, soldier
 * grid or equipment model through a camera into a render texture, and a RawImage shows that
 * texture. MainView_Marquee and MarqueeView each take messages of one MarqueeType from
 * MarqueeModel one at a time. Each scrolls its message across a masked strip with DOTween, reports
 * it finished and then takes the next one. ShopMallModel keeps the shop type that
 * ShopMallController reads when it builds its tabs, fetches goods, fills a scroll list and counts
 * down to the next shop refresh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using FrameWork;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.layout;
using static Def;



/// <summary>
/// 展示角色
/// </summary>
public class RoleModelView : MonoBehaviour
{
    /// <summary>
    /// A 512x512 texture with a 24-bit depth buffer, created in Awake. The camera uses it as its
    /// target and the RawImage uses it as its texture, so whatever the camera sees appears in the
    /// UI. It is released in OnDestroy.
    /// </summary>
    private RenderTexture m_RT;

    /// <summary>
    /// 展示角色的摄像机
    /// </summary>
    private Camera   cCamera;

    private RawImage m_image;

    /// <summary>
    /// 角色摄像机的根节点
    /// </summary>
    private Transform m_Transform;

    /// <summary>
    /// Expects children named "Camera" and "RT". This must run before ShowRoleModel or
    /// OnInitArmamentView, which use cCamera and m_Transform.
    /// </summary>
    void Awake()
    {

        m_Transform = transform;
        cCamera = m_Transform.Find("Camera").GetComponent<Camera>();
        m_image = m_Transform.Find("RT").GetComponent<RawImage>();
        m_RT = new RenderTexture(512, 512, 24);
        cCamera.targetTexture = m_RT;
        m_image.texture = m_RT;
    }

    /// <summary>
    /// 暂停
    /// </summary>
    /// <param name="pause"></param>
    public void SetPause(bool pause)
    {
        // Detaching the target stops m_RT from being updated, so the RawImage keeps showing the
        // last frame written to it. Unpausing reattaches the same texture.
        if (pause)
        {
            cCamera.targetTexture = null;
        }
        else
        {
            cCamera.targetTexture = m_RT;
        }
    }

    void OnDestroy()
    {
        // Release frees the texture's GPU memory. The camera and image still hold references to
        // the object.
        m_RT.Release();
        m_RT = null;
    }

    /// <summary>
    /// 设置武将
    /// </summary>
    /// <param name="roleData"></param>
    /// <param name="showSoldier">是否显示兵</param>
    public void OnInitRoleView(RoleData roleData, bool showSoldier)
    {
        // Builds only the soldier formation: the role and mount flags are false and the soldier
        // flag is true.
        ShowRoleModel(roleData.baseConfig, roleData.CurrentSoldierCount, roleData.MaxSoldierCount, false, false, true);
    }

    public void OnInitRoleView(RoleData roleData)
    {
        // Shows the role, the mount and the soldiers.
        ShowRoleModel(roleData.baseConfig, roleData.CurrentSoldierCount, roleData.MaxSoldierCount,true, true, true);

    }

    public void OnInitRoleView(RoleSimpleData roleData, bool bOnlyShowSoilder = false)
    {
        // By default shows the role and mount, and soldiers through showSolder's default of true.
        // With bOnlyShowSoilder set, only the soldier formation is built.
        if (!bOnlyShowSoilder)
            ShowRoleModel(roleData.baseConfig, roleData.CurrentSoldierCount, roleData.MaxSoldierCount, true, true);
        else
            ShowRoleModel(roleData.baseConfig, roleData.CurrentSoldierCount, roleData.MaxSoldierCount, false, false);
    }

    /// <summary>
    /// 展示装备
    /// </summary>
    /// <param name="data"></param>
    public void OnInitArmamentView(ArmamentData data)
    {
        // The previous children of roleRoot are cleared so only the new model shows there.
        // soldierRoot is not cleared, so soldiers from an earlier ShowRoleModel call stay visible.
        var roleParent = m_Transform.Find("Camera/roleRoot");
        GameUtils.ClearChildren(roleParent);
        // Loads only the first model entry. The callback can run after this view is destroyed;
        // Unity's overloaded == then makes this compare equal to null, and the loaded instance is
        // destroyed instead of parented.
        AorUIAssetLoader.LoadPrefabFromPool(data.BaseData.model[0], (obj) =>
        {
            if (null == this && null != obj)
            {
                UnityEngine.Object.Destroy(obj);
                return;
            }

            if (null == obj)
            {
                return;
            }

            var roleRoot = obj;
            roleRoot.transform.SetParent(roleParent);
            roleRoot.transform.localPosition = new Vector3(-0.63f, 0, -2.54f);
            roleRoot.transform.localRotation = Quaternion.Euler(new Vector3(0, -12.03f, 0));
            roleRoot.transform.localScale = Vector3.one;
            // One config id gets a scale of 0.63; every other armament keeps the unit scale set on
            // the line above.
            if (data.BaseData.id == 23301)
            {
                roleRoot.transform.localScale = Vector3.one * 0.63f;
            }
        });

        // The camera is reset right away, not in the callback, so it is already in place when the
        // asynchronous load finishes.
        cCamera.transform.localPosition = Vector3.one;
        cCamera.transform.localRotation = Quaternion.Euler(Vector3.zero);
    }

    /// <summary>
    /// 展示武将模型
    /// </summary>
    /// <param name="roleConfig"></param>
    /// <param name="showRole"></param>
    /// <param name="showHorse"></param>
    /// <param name="showSolder"></param>
    void ShowRoleModel(RoleConfig roleConfig, int curSoilder, int maxSoilder, bool showRole = true, bool showHorse = true, bool showSolder = true)
    {

        // Resets the camera to local (1,1,1) with no rotation, so every role display uses the same
        // framing.
        cCamera.transform.localPosition = Vector3.one;
        cCamera.transform.localRotation = Quaternion.Euler(Vector3.zero);

        var roleParent = m_Transform.Find("Camera/roleRoot");
        var soldierParent = m_Transform.Find("Camera/soldierRoot");
        GameUtils.ClearChildren(roleParent);
        GameUtils.ClearChildren(soldierParent);

        if (showRole)
        {
            // The display prefab name is the config's model name with "_show" appended.
            AorUIAssetLoader.LoadPrefabFromPool(roleConfig.model + "_show", (obj) =>
            {
                // If the view or its parent is gone, or nothing was loaded, the instance is
                // discarded rather than left unparented.
                if (null == this || null == obj || null == roleParent)
                {
                    UnityEngine.Object.Destroy(obj);
                    return;
                }

                var roleRoot = obj;
                if (null == roleRoot)
                {
                    return;
                }

                roleRoot.transform.SetParent(roleParent);
                roleRoot.transform.localPosition = Vector3.zero;
                roleRoot.transform.localRotation = Quaternion.Euler(Vector3.zero);
                roleRoot.transform.localScale = Vector3.one;

                // Plays idle_01 only when the Animation has that clip. The prefab must carry an
                // Animation component.
                var anim = roleRoot.GetComponent<Animation>();
                if (anim.GetClip("idle_01"))
                {
                    anim.Play("idle_01");
                }
            });
        }

        if (showHorse)
        {
            // The mount is parented into the same roleRoot at the origin, so rider and mount share
            // one position.
            AorUIAssetLoader.LoadPrefabFromPool(roleConfig.mountModel, (obj) =>
            {
                if (null == this && null != obj)
                {
                    UnityEngine.Object.Destroy(obj);
                    return;
                }

                if (null == obj)
                {
                    return;
                }
                var roleMountRoot = obj;
                roleMountRoot.transform.SetParent(roleParent);
                roleMountRoot.transform.localPosition = Vector3.zero;
                roleMountRoot.transform.localRotation = Quaternion.Euler(Vector3.zero);
                roleMountRoot.transform.localScale = Vector3.one;
            });
        }

        if (showSolder)
        {
            // Soldier grid layout: four per row, 2 units apart, starting at x -2.5, with each new
            // row further toward negative z.
            float _origionX = -2.5f;
            float _origionZ = -2.2f;
            float _delta = 2f;
            int _row = 0;
            int _col = 0;
            // Units scale with current soldiers: 8 per soldier when commanderType is 3, otherwise
            // 12.
            float unitCount = roleConfig.commanderType == 3 ? 8 * curSoilder : 12f * curSoilder;

            float percent = (maxSoilder * 1.0f);
            // Example: commanderType 3, 5 of 100 soldiers gives unitCount 40, 40/100 = 0.4, and
            // Ceil gives 1.
            int count = (int)Mathf.Ceil(unitCount / percent);
            count = count > 12 ? 12 : count;
            // Any positive count becomes 12, so the formation is either empty or a full twelve. It
            // is empty only when the ceiling is 0 or less, as with curSoilder 0.
            if (count > 0)
            {
                count = 12;
            }
            // Starts one asynchronous load per soldier. _index is captured per iteration, while
            // _row and _col are shared by all the callbacks.
            for (int i = 0; i < count; i++)
            {
                int _index = i;

                YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(roleConfig.soldierModel, new CallBack<System.Object>(
                (obj) =>
                {
                    if (null == obj)
                    {
                        return;
                    }


                    if (null == this)
                    {
                        // The resource manager hands back an FResourceRefKeeper. If the view is
                        // already destroyed, its gameObject is destroyed instead.
                        GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                        return;
                    }

                    var clone = (obj as FResourceRefKeeper);
                    clone.transform.SetParent(soldierParent);
                    // Trace: _index 0 moves to row 1, col 0, giving x -2.5 and z -4.2. The next
                    // callback uses col 1, giving x -0.5. _index 4 starts row 2 at z -6.2. Columns
                    // advance in the order the callbacks run.
                    if (0 == _index % 4)
                    {
                        ++_row;
                        _col = 0;
                    }
                    Vector3 pos = new Vector3(_origionX + _col * _delta, 0, _origionZ - _row * _delta);
                    ++_col;
                    clone.transform.localPosition = pos;
                    clone.transform.localScale = Vector3.one * 5;
                    // The sprite animation name is the commanderType's soldier sprite name plus
                    // "_idle", played at speed 0.35.
                    string soldierSprite = GameUtils.GetSoldierTypeSpriteName(roleConfig.commanderType) + "_idle";
                    var anim = clone.GetComponentInChildren<AnimSprite>();
                    if (null != anim)
                    {
                        anim.Play(soldierSprite);
                        anim.Speed = 0.35f;
                    }

                    // Expects a child at Root/Billboard. Its billboard is pointed at this view's
                    // camera.
                    var tempBillboard = clone.transform.Find("Root/Billboard");
                    tempBillboard.localScale = new Vector3(1, 1, 1);
                    var _Billboard = tempBillboard.GetComponent<YoukiaUnity.Billboard>();
                    _Billboard.SetCamera(cCamera);

                    // The billboard stays inactive for four frames and is then re-enabled. The
                    // null check covers a soldier destroyed in between, for example by
                    // ClearChildren on a later call.
                    _Billboard.gameObject.SetActive(false);
                    GameUtils.DelayFrameExcute(4, delegate ()
                    {
                        if (null != _Billboard)
                        {
                            _Billboard.gameObject.SetActive(true);
                        }
                    });
                }));
            }
        }
    }
}

/// <summary>
/// Player marquee strip. It takes MarqueeType.Player messages from MarqueeModel one at a time and
/// scrolls each across the Info/Mask area. It then reports the message finished and takes the next,
/// and hides the strip when none is left.
/// </summary>
public class MainView_Marquee : MonoSwitch
{
    #region Protected Member

    /// <summary>
    /// 跑马灯节点
    /// </summary>
    GameObject m_objMarquee;

    /// <summary>
    /// 跑马灯文字
    /// </summary>
    Text m_txtMarquee;

    RectTransform m_rectTxtMarquee;

    RectTransform m_rectMask;

    /// <summary>
    /// Guards against starting a second scroll while one is running. ShowMarqueeInfo sets it and
    /// FinishMarquee clears it.
    /// </summary>
    bool m_bIsPlaying = false;

    MarqueeInfo m_MarqueeInfo;

    /// <summary>
    /// The mask width, read once in Initialization. It is used as both the start x and part of the
    /// scroll distance.
    /// </summary>
    float m_nWidth;

    #endregion Protected Member

    #region Unity Callback

    protected override void Initialization()
    {
        base.Initialization();

        // Expects the children Info and Info/Mask/Text.
        m_objMarquee = GameUtils.GetChild(gameObject, "Info", true);
        m_txtMarquee = GameUtils.GetChild<Text>(m_objMarquee, "Mask/Text", true);
        m_txtMarquee.color = new Color(255, 255, 255);
        m_rectTxtMarquee = m_txtMarquee.GetComponent<RectTransform>();
        m_rectMask = GameUtils.GetChild(m_objMarquee, "Mask", true).GetComponent<RectTransform>();
        m_nWidth = m_rectMask.sizeDelta.x;

        // This subscription is removed in OnDestroy.
        YKApplication.Instance.GlobalEvent.AddEvent(eName.Marquee_Update, OnReceiveMarqueeUpdate);

        // Takes a message at once, so messages queued before this view existed start playing
        // immediately.
        ParseNextMsg();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.Marquee_Update, OnReceiveMarqueeUpdate);
    }

    #endregion Unity Callback

    #region New protected methods

    /// <summary>
    /// 接收新的跑马灯
    /// </summary>
    /// <param name="args"></param>
    void OnReceiveMarqueeUpdate(params object[] args)
    {
        // During a scroll the event is ignored. Queued messages are picked up when FinishMarquee
        // takes the next one.
        if (m_bIsPlaying == false)
        {
            ParseNextMsg();
        }
    }

    /// <summary>
    /// 解析下一个
    /// </summary>
    void ParseNextMsg()
    {
        // A null result means nothing is queued, so both the strip and the text are hidden.
        m_MarqueeInfo = MarqueeModel.Instance.GetMarquee(MarqueeType.Player);

        if (m_MarqueeInfo == null)
        {
            m_objMarquee.SetActive(false);
            m_txtMarquee.gameObject.SetActive(false);

            return;
        }

        ShowMarqueeInfo();
    }

    /// <summary>
    /// 展示跑马灯
    /// </summary>
    void ShowMarqueeInfo()
    {
        if (m_bIsPlaying)
        {
            return;
        }

        // With empty content nothing is shown, m_bIsPlaying stays false, and this info is never
        // passed to FinishMarquee.
        if (!string.IsNullOrEmpty(m_MarqueeInfo.m_Content))
        {
            m_bIsPlaying = true;
            // The text starts at the mask's right edge (anchored x = mask width), at y -4.5.
            m_rectTxtMarquee.anchoredPosition = new Vector2(m_nWidth, -4.5f);
            m_txtMarquee.gameObject.SetActive(true);
            m_txtMarquee.text = m_MarqueeInfo.m_Content;
            
            float _txtWidth = m_txtMarquee.preferredWidth;
            m_objMarquee.SetActive(true);

            // Example: mask 600 and text 400 give moveWidth 700. The text moves linearly to x -700
            // over 7 seconds (0.01 s per unit). A second 2-second tween then moves it one more
            // unit, which works as a hold before finishing.
            float moveWidth = m_nWidth * 0.5f + m_txtMarquee.preferredWidth;
            m_rectTxtMarquee.DOLocalMoveX(moveWidth * -1f, moveWidth * 0.01f).SetEase(Ease.Linear)
                .OnComplete(() => 
                {
                    m_rectTxtMarquee.DOLocalMoveX(moveWidth * -1f - 1f,  2f)
                        .OnComplete(() =>
                        {
                            FinishMarquee();
                        });
                });
        }
    }

    /// <summary>
    /// 播放完跑马灯
    /// </summary>
    void FinishMarquee()
    {
        // Reports the info to the model, clears the flag and takes the next message. Tween
        // completion drives this loop until the queue is empty.
        MarqueeModel.Instance.FinishMarquee(m_MarqueeInfo, MarqueeType.Player);
        m_bIsPlaying = false;

        ParseNextMsg();
    }

    #endregion New protected methods
}

/// <summary>
/// System marquee window. It runs the same take, scroll and finish loop on MarqueeType.System
/// messages and asks MarqueeModel to hide the view when none is left. A static window reference
/// lets Release close it from anywhere.
/// </summary>
public class MarqueeView : MonoSwitch
{
    #region Static Private Fields
    /// <summary>
    /// Set by the most recent Initialization. Release closes the window only when this is set.
    /// </summary>
    static AorWindowBase m_kWindowBase;
    #endregion Static Private Fields

    #region Private Methods

    /// <summary>
    /// 关闭面板
    /// </summary>
    void CloseView()
    {
        // Only hides the Info node; the window itself stays open.
        m_objMarquee.SetActive(false);
    }

    /// <summary>
    /// 接收新的跑马灯
    /// </summary>
    /// <param name="args"></param>
    void OnReceiveMarqueeUpdate(params object[] args)
    {
        if (m_bIsPlaying == false)
        {
            ParseNextMsg();
        }
    }

    /// <summary>
    /// 解析下一个
    /// </summary>
    void ParseNextMsg()
    {
        // When the system queue is empty, besides hiding the nodes, it asks the model to hide the
        // whole view.
        m_MarqueeInfo = MarqueeModel.Instance.GetMarquee(MarqueeType.System);

        if (m_MarqueeInfo == null)
        {
            m_objMarquee.SetActive(false);
            m_txtMarquee.gameObject.SetActive(false);
            MarqueeModel.Instance.HideMarqueeView();

            return;
        }

        ShowMarqueeInfo();
    }

    /// <summary>
    /// 展示跑马灯
    /// </summary>
    void ShowMarqueeInfo()
    {
        if (m_bIsPlaying)
        {
            return;
        }

        if (!string.IsNullOrEmpty(m_MarqueeInfo.m_Content))
        {
            m_bIsPlaying = true;
            m_rectTxtMarquee.localPosition = new Vector2(m_nWidth * 0.5f, 0);
            m_txtMarquee.gameObject.SetActive(true);
            m_txtMarquee.text = m_MarqueeInfo.m_Content;

            float _txtWidth = m_txtMarquee.preferredWidth;
            m_objMarquee.SetActive(true);

            float moveWidth = m_nWidth * 0.5f + m_txtMarquee.preferredWidth;
            // Example: mask 600 gives m_nWidth 660 and a start x of 330. Text 400 gives moveWidth
            // 730 and a target of -730. The distance of 1060 equals m_nWidth + text width, and the
            // duration is (660+400)*0.01 = 10.6 s, so the speed is 100 units per second for any
            // text length.
            m_rectTxtMarquee.DOLocalMoveX(moveWidth * -1f, (m_nWidth + _txtWidth)* 0.01f).SetEase(Ease.Linear)
                .OnComplete(() => 
                {
                    m_rectTxtMarquee.DOLocalMoveX(moveWidth * -1f - 1f,  2f)
                        .OnComplete(() =>
                        {
                            FinishMarquee();
                        });
                });
        }
    }

    /// <summary>
    /// 播放完跑马灯
    /// </summary>
    void FinishMarquee()
    {
        // Reports the system info finished, clears the flag and takes the next message, the same
        // loop as the player strip.
        MarqueeModel.Instance.FinishMarquee(m_MarqueeInfo, MarqueeType.System);
        m_bIsPlaying = false;
        ParseNextMsg();
    }
    #endregion Private Methods

    #region Public Methods

    /// <summary>
    /// Static, so callers can close the window without holding the instance. It does nothing until
    /// some MarqueeView has initialized.
    /// </summary>
    public static void Release()
    {
        if (m_kWindowBase != null)
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MarqueeView);
        }
    }

    #endregion Public Methods

    #region Unity Callback

    #region Protected Member

    /// <summary>
    /// 跑马灯节点
    /// </summary>
    GameObject m_objMarquee;

    /// <summary>
    /// 跑马灯文字
    /// </summary>
    Text m_txtMarquee;

    /// <summary>
    /// 跑马灯文字
    /// </summary>
    RectTransform m_rectTxtMarquee;

    /// <summary>
    /// Mask
    /// </summary>
    RectTransform m_rectMask;

    /// <summary>
    /// 是否正在播放跑马灯
    /// </summary>
    bool m_bIsPlaying = false;

    /// <summary>
    /// 跑马灯数据
    /// </summary>
    MarqueeInfo m_MarqueeInfo;

    /// <summary>
    /// Mask width plus 60, which widens both the start offset and the travel distance.
    /// </summary>
    float m_nWidth;

    #endregion Protected Member

    protected override void Initialization()
    {
        base.Initialization();
        m_kWindowBase = gameObject.GetComponent<AorWindowBase>();

        m_objMarquee = GameUtils.GetChild(gameObject, "Info", true);
        m_txtMarquee = GameUtils.GetChild<Text>(gameObject, "Info/Mask/Text", true);
        m_rectTxtMarquee = m_txtMarquee.GetComponent<RectTransform>();
        m_rectMask = GameUtils.GetChild(m_objMarquee, "Mask", true).GetComponent<RectTransform>();

        YKApplication.Instance.GlobalEvent.AddEvent(eName.Marquee_Update, OnReceiveMarqueeUpdate);

        // Must be set before ParseNextMsg, which positions and times the text using it.
        m_nWidth = m_rectMask.sizeDelta.x + 60;

        ParseNextMsg();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.Marquee_Update, OnReceiveMarqueeUpdate);
    }
    #endregion Unity Callback
}

/// <summary>
/// 商店管理器（要保证使用时候不为空，脚本生命周期）
/// </summary>
public class ShopMallModel
{
    /// <summary>
    /// Created lazily on the first Inst access and then reused.
    /// </summary>
    private static ShopMallModel instance;
    public static ShopMallModel Inst
    {
        get
        {
            if (instance == null)
            {
                instance = new ShopMallModel();
            }
            return instance;
        }
    }

    /// <summary>
    /// 当前打开的商店类型
    /// </summary>
    public ShopType currShopType;

    /// <summary>
    /// 列表的prefab路径
    /// </summary>
    public string ItemPrefPath
    {
        // The three listed shop types share one item prefab path; any other type gets an empty
        // string.
        get
        {
            string path = "";
            switch (currShopType)
            {
                case ShopType.ArmyGroup:
                    path = "TSUprefabs/ShopMallView/ShopItemPref";
                    break;
                case ShopType.Mall:
                    path = "TSUprefabs/ShopMallView/ShopItemPref";
                    break;
                case ShopType.CrossBattleMall:
                    path = "TSUprefabs/ShopMallView/ShopItemPref";
                    break;
                default:
                    break;
            }
            return path;
        }
    }

    /// <summary>
    /// 检查当前的商店类型是否只有一种样式（直接打开显示）
    /// </summary>
    /// <returns><c>true</c>, if is enable open directly was checked, <c>false</c> otherwise.</returns>
    /// <param name="shopType">Shop type.</param>
    public bool CheckIsEnableOpenDirectly(ShopType shopType)
    {
        // A showType of 2 means the shop opens in ShopMallWindow rather than ShopView.
        ShopConfig config = ShopModel.GetShopConfig(shopType);
        return config.showType == 2;
    }

    /// <summary>
    /// 获取打开的页面名
    /// </summary>
    /// <returns>The open panel name.</returns>
    /// <param name="shopType">Shop type.</param>
    public string GetOpenPanelName(ShopType shopType)
    {
        ShopConfig config = ShopModel.GetShopConfig(shopType);
        if (config.showType != 2)
        {
            return "ShopView";
        }
        else
        {
            return "ShopMallWindow";
        }
    }


    public void OpenPanel(ShopType shopType)
    {
        // currShopType is written only for showType 2 shops, and before OpenUI, because
        // ShopMallController reads it through its shopType property while initializing. For the
        // ShopView path it keeps its previous value.
        ShopConfig config = ShopModel.GetShopConfig(shopType);
        if (config.showType != 2)
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ShopView);
        }
        else
        {
            currShopType = shopType;
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ShopMallWindow);
        }
    }
}

/// <summary>
/// Controller for the ShopMallWindow, used by showType 2 shops. It reads its shop type from
/// ShopMallModel.Inst.currShopType and builds tabs from the shop config. It fetches shop data into
/// a scroll list and runs a one-second countdown that triggers a refetch when the refresh time
/// passes.
/// </summary>
public class ShopMallController : GuiTreeController
{
    private AorButton m_close;
    /// <summary>
    /// 滑动Panel
    /// </summary>
    private ScrollRect scrollview;

    /// <summary>
    /// 滑动窗口
    /// </summary>
    private MyScrollList scrollList;

    /// <summary>
    /// TAG
    /// </summary>
    private PageTagManager PageTagManager;

    /// <summary>
    /// 刷新剩余时间
    /// </summary>
    private Text refreshText;

    private Transform window;


    #region 资源cost
    private Transform ResTans;
    private AorImage resIcon;
    private Text coinCount;
    #endregion

    /// <summary>
    /// 剩余刷新时间
    /// </summary>
    private int m_remainRefreshTime;
    /// <summary>
    /// 列表按钮显示文字
    /// </summary>
    private string btnName;

    /// <summary>
    /// pagetag显示的类型列表（对应）
    /// </summary>
    List<ShopGoodsType> ShowGoodsTypelist;

    /// <summary>
    /// 当前商店类型
    /// </summary>
    private Def.ShopType shopType { get { return ShopMallModel.Inst.currShopType; } }
    /// <summary>
    /// Looks the config up again on every access, following the current currShopType.
    /// </summary>
    private ShopConfig CurrShopConfig { get { return ShopModel.GetShopConfig(shopType); } }

    /// <summary>
    /// Caches child references that Initialization and the refresh methods use. The expected
    /// children are Window, closeBtn and the named nodes under Window.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Window").GetComponent<RectTransform>());
        }
        window = transform.Find("Window");
        m_close = transform.Find("closeBtn").GetComponent<AorButton>();
        scrollview = window.Find("scrollView").GetComponent<ScrollRect>();
        scrollList = scrollview.transform.GetComponent<MyScrollList>();
        PageTagManager = window.Find("RightPageTagPref").GetComponent<PageTagManager>();
        refreshText = window.Find("AutoRefreshTime/Writing").GetComponent<Text>();
        ResTans = window.Find("ResShow");
        coinCount = ResTans.Find("Text").GetComponent<Text>();
        resIcon = ResTans.Find("ResIcon").GetComponent<AorImage>();
    }

    //模板方法
    protected override void Initialization()
    {
        base.Initialization();
        //listener
        m_close.onClick.AddListener(Close);

        //设置文字
        btnName = Lang.Get("Shop_Buy");
        List<string> pageTagNames = new List<string>();
        ShowGoodsTypelist = new List<ShopGoodsType>();
        // Each int in showTagType both picks the tab label key and is cast to ShopGoodsType. Tab i
        // therefore maps to ShowGoodsTypelist[i], which RespondClick relies on.
        int[] names = CurrShopConfig.showTagType;
        for (int i = 0; i < names.Length; i++)
        {
            pageTagNames.Add(Lang.Get("Mall_Goods_Type_" + names[i]));
            ShowGoodsTypelist.Add((ShopGoodsType)names[i]);
        }

        //设置未选中状态图标
        List<string> unSelectIconNames = new List<string>()
        {
            GameUtils.GetTagIconName(TagIconType.All, TagState.UnSelect),
            GameUtils.GetTagIconName(TagIconType.Resource, TagState.UnSelect),
            GameUtils.GetTagIconName(TagIconType.War, TagState.UnSelect),
            GameUtils.GetTagIconName(TagIconType.Other, TagState.UnSelect),
            GameUtils.GetTagIconName(TagIconType.Gain, TagState.UnSelect),
        };


        //设置选中状态图标
        List<string> selectIconNames = new List<string>()
        {
            GameUtils.GetTagIconName(TagIconType.All, TagState.Select),
            GameUtils.GetTagIconName(TagIconType.Resource, TagState.Select),
            GameUtils.GetTagIconName(TagIconType.War, TagState.Select),
            GameUtils.GetTagIconName(TagIconType.Other, TagState.Select),
            GameUtils.GetTagIconName(TagIconType.Gain, TagState.Select),
        };

        // The icon lists always hold five entries in a fixed order, whatever number of tabs the
        // config defines.
        PageTagManager.IconAtlasMatPath  = "Ui/TagIcon/TagIcon4";
        PageTagManager.InitData(pageTagNames, unSelectIconNames, selectIconNames, RespondClick, null, new Vector2(0, -100), 0, false, "Ui/TagIcon/TagIcon2_RGB");
        SetPanelSize();
        SetDifferentShow();
        //默认第一个
        if (ShowGoodsTypelist.Count == 0)
        {
            InitView(ShopGoodsType.All);
        }
        else
        {
            InitView(ShowGoodsTypelist[0]);
        }

        // Both events run RefreshShow; they are removed in OnDestroy.
        Main.Inst.GlobalEvent.AddEvent(eNameUI.OnResBuyUsePanelClose, RefreshShow);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.RefreshShopViewForServerData, RefreshShow);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.OnResBuyUsePanelClose, RefreshShow);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RefreshShopViewForServerData, RefreshShow);
    }

    /// <summary>
    /// 关闭
    /// </summary>
    void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.ShopMallWindow);
    }

    //PageTagManager索引对应点击事件
    void RespondClick(int index, GameObject current, GameObject last)
    {
        // index comes from PageTagManager and must be within ShowGoodsTypelist, which has one
        // entry per tab.
        currType = ShowGoodsTypelist[index];
        RefreshView();
    }
    //当前种类
    ShopGoodsType currType;

    void InitView(ShopGoodsType type)
    {
        currType = type;
        // RefreshView runs only inside the shop info callback, after the data is available.
        ShopModel.Instance.CheckAndGetShopInfo(shopType, (ShopData shop) =>
        {
            RefreshView();
        });

    }

    /// <summary>
    /// 获取需要展示的列表
    /// </summary>
    /// <returns>The need list.</returns>
    List<ShopGoodsData> GetNeedList()
    {
        // Returns an empty list when the shop entry is null.
        ShopData shop = ShopModel.Instance.ShopDic[shopType];
        List<ShopGoodsData> goodsList = new List<ShopGoodsData>();
        if (shop == null)
        {
            return goodsList;
        }
        if (currType == ShopGoodsType.All)
        {
            // For All, this returns the shop's own list, so the Sort in RefreshView and
            // RefreshShow reorders shop.GoodsList in place. The filtered case returns a new list.
            goodsList = shop.GoodsList;
        }
        else
        {
            goodsList = shop.GoodsList.FindAll(_data =>
            {
                if (_data == null)
                {
                    return false;
                }
                // A goods item matches when any entry in its config showType equals the current
                // tab type.
                for (int i = 0; i < _data.Config.showType.Length; i++)
                {
                    if (_data.Config.showType[i] == (int)currType)
                    {
                        return true;
                    }
                }
                return false;
            });
        }
        return goodsList;
    }

    //监听刷新当前商店数据
    public void RefreshShow(params object[] args)
    {
        // Refetches shop info and refreshes the items already shown for the new count.
        // RefreshView, in contrast, restarts the list with StartUpdataDragInfo.
        ShopModel.Instance.CheckAndGetShopInfo(shopType, (ShopData shop) =>
        {
            currGoodsList = GetNeedList();
            currGoodsList.Sort(SortGoodsList);
            scrollList.RefreshAllShowItem(currGoodsList.Count);
        });
    }

    List<ShopGoodsData> currGoodsList = new List<ShopGoodsData>();
    public void RefreshView()
    {
        currGoodsList = GetNeedList();
        currGoodsList.Sort(SortGoodsList);
        // The list calls RefreshItem for each item it shows, building items from the prefab path
        // supplied by ShopMallModel.
        scrollList.StartUpdataDragInfo(currGoodsList.Count, RefreshItem, ShopMallModel.Inst.ItemPrefPath);
    }

    /// <summary>
    /// index reads currGoodsList, so that list must be rebuilt before the scroll list asks for
    /// items.
    /// </summary>
    public void RefreshItem(Transform itemTrans, int index)
    {
        ShopData shop = ShopModel.Instance.ShopDic[shopType];
        ShopGoodsData goodsData = currGoodsList[index];
        itemTrans.GetComponent<ShopMallItem>().RefreshItem(shop, goodsData, btnName);
        // Every item refresh resets the countdown from the shop. Removing any pending TimeDown
        // timer before calling TimeDown directly is meant to keep a single countdown chain.
        m_remainRefreshTime = shop.OnGetRemainRefreshTime();

        TimerManager.RemoveTimer(TimeDown);
        TimeDown();
    }
    /// <summary>
    /// 排序
    /// </summary>
    /// <returns>The goods list.</returns>
    /// <param name="d1">D1.</param>
    /// <param name="d2">D2.</param>
    public int SortGoodsList(ShopGoodsData d1, ShopGoodsData d2)
    {
        // Order: limited-purchase goods first, then goods in a rebate period, then hot goods, then
        // ascending Config.sort. Example: d1 not limited and d2 limited returns 1, so d1 goes
        // after d2.
        if (d1.IsLimitBuy != d2.IsLimitBuy)
        {
            if (!d1.IsLimitBuy)
            {
                return 1;
            }
            return -1;
        }

        if (d1.IsInRebateLimitTime != d2.IsInRebateLimitTime)
        {
            if (!d1.IsInRebateLimitTime)
            {
                return 1;
            }
            return -1;
        }
        if (d1.hot != d2.hot)
        {
            if (!d1.hot)
            {
                return 1;
            }
            return -1;
        }
        // Subtraction gives ascending order: sorts 3 and 7 return -4, so d1 comes first.
        return d1.Config.sort - d2.Config.sort;
    }

    /// <summary>
    /// 根据不同的打开方式设置panel的尺寸
    /// </summary>
    public void SetPanelSize()
    {

        // Shop types other than the three listed keep the window's current position.
        if (Def.ShopType.ArmyGroup == shopType)
        {
            window.localPosition = Vector3.zero;
        }
        else if (Def.ShopType.Mall == shopType)
        {
            window.localPosition = new Vector3(-25.7f, 0, 0);
        }
        else if (Def.ShopType.CrossBattleMall == shopType)
        {
            window.localPosition = new Vector3(-25.7f, 0, 0);
        }
    }

    /// <summary>
    /// 设置不同类型商店不同的样式
    /// </summary>
    public void SetDifferentShow()
    {
        //军团商店相关设置
        ResTans.gameObject.SetActive(Def.ShopType.ArmyGroup == shopType);
        // Only the army group shop shows the resource bar. It shows the icon and the player's
        // amount of the config's useResType, set once here.
        if (Def.ShopType.ArmyGroup == shopType)
        {
            ResType resType = (ResType)CurrShopConfig.useResType;
            string iconName = GameUtils.GetResSpriteNameByType_2(resType);
            resIcon.LoadImage("Ui/Common_New/Common_New_RGB", iconName);
            coinCount.text = PlayerModel.Inst.GetCoinCount(resType).ToString();
        }

    }

    /// <summary>
    /// 刷新列表时间
    /// </summary>
    public void TimeDown()
    {

        // After destruction, Unity's null check stops the chain here, so no further timer is
        // added.
        if (null == this)
        {
            return;
        }
        System.Text.StringBuilder s = new System.Text.StringBuilder(Lang.Get("Shop_NextRef"));
        // Post-decrement: shows the current value, then lowers it. From 2 it shows 2, 1 and 0;
        // after 0 the value is -1 and the refresh below fires.
        s.Append(GameUtils.ConvertSecondSTo_h_m_s(m_remainRefreshTime--));
        refreshText.text = s.ToString();
        //已刷新
        if (m_remainRefreshTime < 0)
        {
            // Marks the shop as allowed to refresh, and InitView refetches with the current tab.
            // The RefreshItem calls that follow reset the countdown.
            ShopModel.Instance.ShopDic[shopType].OnAllowRefresh(true);
            InitView(currType);
        }
        // Re-registers on every call, including right after a refresh has been triggered.
        TimerManager.AddTimer(1f, TimeDown);
    }

}
