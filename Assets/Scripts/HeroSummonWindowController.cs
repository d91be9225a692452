/*
 * Shows a newly summoned hero's card. Initialization reads the role config and display flags from
 * the window's start arguments, fills in the name, flag, army icon and attribute texts, and starts
 * async loads of a quality effect, the "_show" model and a radar-map prefab. The model and radar
 * loads can finish in either order. Each one sets its own flag and hides its content until
 * CheckModelAndRadarLoadedFinish sees both flags and reveals the model, the radar and the matching
 * attribute panel. When the model's clip (or a fixed fallback time) ends, a timer calls
 * ShowModelAnimationFinish, which either closes the window or scales in the title. Scene ambient
 * light is forced to white while the window is open and restored on destroy, where pending timers
 * are also removed.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.Resource;
using FrameWork;
using RoleEntity;
using DG.Tweening;
using YoukiaUnity.GUI.AorUI.layout;

internal class HeroSummonWindowController : YoukiaUnity.GUI.GuiTreeController
{
    private AorButton       m_btnClose;

    private AorWindowBase   m_kAorWindow;
    private GameObject      m_objAttr;
    private GameObject      m_objAttrMount;
    private AorImage        m_imgFlag;
    private AorImage        m_imgArmy;
    private GameObject      m_objEffect;
    private Text            m_txtName;
    private Animation       m_Animation;
    private GameObject      m_objRoot;
    private Text            m_txtAmpitude;

    private Text            m_txtForce;
    private Text            m_txtCommand;
    private Text            m_txtPolitical;
    private Text            m_txtCharm;
    private Text            m_txtIntelligence;
    private Text            m_txtSoldier;
    private RectTransform   m_rectOnceTitle;
    private GameObject      m_objTipClose;
    private AorButton       m_btnJump;

    private GameObject      m_RadarMapPrefab;
    private RadarMap        m_RadarMap;
    private AorRawImage     m_RadarMapImage;
    private bool            m_bRadarLoaded;

    private bool            m_bModelLoaded;
    private RoleConfig      m_RoleConfig;
    /// <summary>
    /// When true, the window closes by itself once the model animation ends, and the close button
    /// stays hidden.
    /// </summary>
    private bool            m_bAutoClose    = true;
    private bool            m_bShowJump;
    private bool            m_bShowTitle;
    /// <summary>
    /// Lengthens the wait after the model clip from 0.3 s to 1 s, or from 1.8 s to 2.5 s when the
    /// model has no clip.
    /// </summary>
    private bool            m_bDelay;
    /// <summary>
    /// Makes closing a two-step action: a click before the title has finished only snaps the title
    /// to its end state.
    /// </summary>
    private bool            m_bShowTitleFinish;
    /// <summary>
    /// Only "hero" or "mount" reveals an attribute panel in CheckModelAndRadarLoadedFinish; any
    /// other value leaves both panels hidden.
    /// </summary>
    private string          m_bModelType    = "hero";   //英雄类型mount or hero

    private Color           m_ambientLight;

    /// <summary>
    /// StartArgs layout: [0] RoleConfig, [1] show jump button, [2] dark backdrop plus title, [3]
    /// auto close, [4] delay, [5] model type string. Entries past the first are optional, but a
    /// present entry of the wrong type throws on the unboxing cast.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        m_kAorWindow = GetComponent<AorWindowBase>();
        m_RoleConfig = m_kAorWindow.StartArgs[0] as RoleConfig;
        if (m_kAorWindow.StartArgs.Length >= 2)
        {
            m_bShowJump = (bool)(m_kAorWindow.StartArgs[1]);
        }

        // Argument 2 has two effects: here it darkens the backdrop to 85% opaque black, and below
        // it enables the title.
        if (m_kAorWindow.StartArgs.Length >= 3 && (bool)m_kAorWindow.StartArgs[2])
        {
            transform.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.85f);
        }

        if (m_kAorWindow.StartArgs.Length >= 3)
        {
            m_bShowTitle = (bool)m_kAorWindow.StartArgs[2];
        }

        if (m_kAorWindow.StartArgs.Length >= 4)
        {
            m_bAutoClose = (bool)m_kAorWindow.StartArgs[3];
        }

        if (m_kAorWindow.StartArgs.Length >= 5)
        {
            m_bDelay = (bool)m_kAorWindow.StartArgs[4];
        }

        if (m_kAorWindow.StartArgs.Length >= 6)
        {
            m_bModelType = (string)m_kAorWindow.StartArgs[5];
        }

        m_objAttr = GameUtils.GetChild(gameObject, "Window#/Attr", true);
        m_objAttr.SetActive(false);

        m_objAttrMount = GameUtils.GetChild(gameObject, "Window#/AttrMount", true);
        m_objAttrMount.SetActive(false);

        m_imgFlag = GameUtils.GetChild<AorImage>(transform, "Window#/Attr/Img_Flag", true);
        m_imgArmy = GameUtils.GetChild<AorImage>(transform, "Window#/Attr/Img_Army", true);
        m_txtName = GameUtils.GetChild<Text>(transform, "Window#/Attr/Txt_Name", true);
        m_objEffect = GameUtils.GetChild(gameObject, "Window#/Effect", true);

        m_btnJump = GameUtils.GetChild<AorButton>(transform, "Window#/Btn_Jump", true);
        m_btnJump.onClick.AddListener(OnBtnJumpClick);
        m_btnJump.gameObject.SetActive(m_bShowJump);

        m_btnClose = GameUtils.GetChild<AorButton>(transform, "Window#/closeBtn", true);
        m_btnClose.onClick.AddListener(OnBtnCloseClick);
        // The close button is shown only when the window does not close by itself.
        m_btnClose.gameObject.SetActive(!m_bAutoClose);

        m_objTipClose = GameUtils.GetChild(gameObject, "Window#/Txt_Tip", true);
        m_objTipClose.SetActive(false);

        m_txtAmpitude = GameUtils.GetChild<Text>(transform, "Window#/Attr/Title/Text", true);

        m_txtForce = GameUtils.GetChild<Text>(transform, "Window#/Attr/Grid_Attr/Force/Value", true);
        m_txtCommand = GameUtils.GetChild<Text>(transform, "Window#/Attr/Grid_Attr/CommanderValue/Value", true);
        m_txtPolitical = GameUtils.GetChild<Text>(transform, "Window#/Attr/Grid_Attr/Political/Value", true);
        m_txtCharm = GameUtils.GetChild<Text>(transform, "Window#/Attr/Grid_Attr/Charm/Value", true);
        m_txtIntelligence = GameUtils.GetChild<Text>(transform, "Window#/Attr/Grid_Attr/Intelligence/Value", true);
        m_txtSoldier = GameUtils.GetChild<Text>(transform, "Window#/Attr/Grid_Attr/MaxSoldierCount/Value", true);

        m_objRoot = GameUtils.GetChild(gameObject, "Window#/Card/Image/ModelRoot", true);

        m_RadarMapImage = GameUtils.GetChild<AorRawImage>(gameObject, "Window#/Attr/Army/RadarMap", true);

        GameObject temp = GameUtils.GetChild(gameObject, "Window#/Title", true);
        m_rectOnceTitle = temp.GetComponent<RectTransform>();
        // The loads started here complete later through callbacks, so the title is hidden right
        // after this call rather than before it.
        ShowHeroCallCardPrefab();
        m_rectOnceTitle.gameObject.SetActive(false);

        // Saves the current ambient light before forcing it to white; OnDestroy restores the saved
        // value.
        m_ambientLight = RenderSettings.ambientLight;
        RenderSettings.ambientLight = Color.white;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removing both timers keeps them from calling CloseView or ShowModelAnimationFinish on a
        // window that is already gone.
        TimerManager.RemoveTimer(CloseView);
        TimerManager.RemoveTimer(ShowModelAnimationFinish);
        RenderSettings.ambientLight = m_ambientLight;
        // The radar prefab is never parented under this window, so it is not destroyed with it and
        // has to be destroyed here.
        if (null != m_RadarMapPrefab)
        {
            GameObject.Destroy(m_RadarMapPrefab);
        }
    }

    #region 事件
    void OnBtnCloseClick()
    {
        if (!m_bShowTitleFinish)
        {
            ShowTitleFinish();
            return;
        }
        CloseView();
    }

    void CloseView()
    {

        // A normal close dispatches HeroSummonView_Close with no argument, through SendUIEvent;
        // the jump button dispatches the same event with true, so listeners can tell the two
        // apart.
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.HeroSummonWindow, SendUIEvent);
    }

    void OnBtnJumpClick()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.HeroSummonWindow, () =>
        {
            YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.HeroSummonView_Close, true);
        });
    }

    void SendUIEvent()
    {
        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.HeroSummonView_Close);
    }
    #endregion

    #region 动画 
    void ShowHeroCallCardPrefab()
    {
        // The effect depends on hero quality; an empty path means no effect is loaded.
        string effectPath = WineShopModel.Instance.GetEffectPath(m_RoleConfig.quality);
        if (!string.IsNullOrEmpty(effectPath))
        {
            YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(effectPath, obj =>
            {
                if (obj == null)
                {
                    return;
                }
                // Unity's overloaded equality makes this true when the window was destroyed before
                // the load returned; the loaded object is then destroyed so it is not left
                // orphaned in the scene.
                if (this == null)
                {
                    GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                    return;
                }
                // Quality 3 plays sound 99 and quality 4 or higher plays 95, the same mapping that
                // PlayGetHeroAudio uses.
                if (m_RoleConfig.quality == 3)
                {
                    GameAudioManager.Inst.PlaySoundWithConfigID(99);
                }
                else if (m_RoleConfig.quality >= 4)
                {
                    GameAudioManager.Inst.PlaySoundWithConfigID(95);
                }

                FResourceRefKeeper keeper = obj as FResourceRefKeeper;
                keeper.transform.SetParent(m_objEffect.transform);
                keeper.transform.localPosition = new Vector3(0, 0, 0);
                keeper.transform.localScale = Vector3.one * 2;
            });
        }

        m_imgFlag.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetCountryFlagSpriteName((PlayerCountry)m_RoleConfig.country));
        m_imgArmy.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetSoldierTypeSpriteName(m_RoleConfig.commanderType));

        m_txtName.text = m_RoleConfig.name;
        m_txtName.color = GameUtils.GetColorByQuality(m_RoleConfig.quality);

        m_txtAmpitude.text = m_RoleConfig.aptitude.ToString();

        // Base attributes are stored scaled by 10000, so a stored 850000 is shown as about 85.
        m_txtForce.text = (m_RoleConfig.originalForce * 0.0001).ToString();
        m_txtCommand.text = (m_RoleConfig.originalCommanderValue * 0.0001).ToString();
        m_txtPolitical.text = (m_RoleConfig.PoliticalPower * 0.0001).ToString();
        m_txtCharm.text = (m_RoleConfig.CharmPower * 0.0001).ToString();
        m_txtIntelligence.text = (m_RoleConfig.originalIntelligence * 0.0001).ToString();
        m_txtSoldier.text = (m_RoleConfig.originalMaxSoldierCount * 0.0001).ToString();

        // The card uses the model's "_show" variant, found by appending that suffix to the
        // config's model name.
        string name = m_RoleConfig.model + "_show";
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(name, obj =>
        {
            if (obj == null)
            {
                return;
            }
            if (this == null)
            {
                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }
            PlayGetHeroAudio();

            FResourceRefKeeper keeper = obj as FResourceRefKeeper;
            keeper.transform.SetParent(m_objRoot.transform);
            // Moves the model onto the root's layer so it is drawn together with the rest of the
            // card.
            GlobalExtends.SetLayer(keeper.transform, m_objRoot.layer);
            keeper.transform.localPosition = Vector3.zero;
            keeper.transform.localRotation = Quaternion.Euler(Vector3.zero);
            keeper.transform.localScale = Vector3.one;
            m_Animation = keeper.transform.GetComponent<Animation>();
            // Turns off automatic playback so only the clip chosen below runs.
            m_Animation.playAutomatically = false;

            GameAudioManager.Inst.PlaySoundWithConfigID(17);

            // Keeps the model hidden until the radar has also loaded.
            if (!m_bRadarLoaded)
            {
                m_objRoot.SetActive(false);
            }

            // The finish timer waits for the clip length plus a margin. For example, a 2 s "show"
            // clip fires after 3 s with delay or 2.3 s without. If there is no "show" clip,
            // "idle_02" is used the same way, and with neither clip the timer uses a fixed 2.5 s
            // or 1.8 s.
            if (null != m_Animation.GetClip("show"))
            {
                GameUtils.AnimationPlay(m_Animation);
                if (m_bDelay)
                {
                    TimerManager.AddTimer(m_Animation.GetClip("show").length + 1, ShowModelAnimationFinish, true, false, 0);
                }
                else
                {
                    TimerManager.AddTimer(m_Animation.GetClip("show").length + 0.3f, ShowModelAnimationFinish, true, false, 0);
                }

            }
            else if (null != m_Animation.GetClip("idle_02"))
            {
                m_Animation.Play("idle_02");
                if (m_bDelay)
                {
                    TimerManager.AddTimer(m_Animation.GetClip("idle_02").length + 1, ShowModelAnimationFinish, true, false, 0);
                }
                else
                {
                    TimerManager.AddTimer(m_Animation.GetClip("idle_02").length + 0.3f, ShowModelAnimationFinish, true, false, 0);
                }
            }
            else if (m_bDelay)
            {
                TimerManager.AddTimer(2.5f, ShowModelAnimationFinish, true, false, 0);
            }
            else
            {
                TimerManager.AddTimer(1.8f, ShowModelAnimationFinish, true, false, 0);
            }
            // The flag is set only after the timer is scheduled; whichever load finishes second
            // passes the check and reveals everything.
            m_bModelLoaded = true;
            CheckModelAndRadarLoadedFinish();
        });
        InitRadar();
    }

    void ShowModelAnimationFinish()
    {
        // Auto close takes priority over the title: the window closes without ever showing it.
        if (m_bAutoClose)
        {
            CloseView();
            return;
        }

        if (m_bShowTitle)
        {
            ShowTitle();
        }
    }

    void ShowTitle()
    {
        // The title starts at zero scale and grows to 2 over 0.8 s with OutBack overshoot. Only
        // when that tween completes is the title counted as finished, so a close click during it
        // snaps it instead of closing.
        m_rectOnceTitle.localScale = Vector3.zero;
        m_rectOnceTitle.gameObject.SetActive(true);
        m_objTipClose.SetActive(true);
        m_rectOnceTitle.DOScale(2, 0.8f).SetEase(Ease.OutBack).OnComplete(
        () =>
        {
            m_bShowTitleFinish = true;
            if (m_bAutoClose)
            {
                CloseView();
            }
        });
    }

    /// <summary>
    /// Called when the close button is clicked early. Removing the pending finish timer stops it
    /// from later replaying the tween or closing the window, and the scale is set straight to the
    /// tween's end value.
    /// </summary>
    void ShowTitleFinish()
    {
        m_bShowTitleFinish = true;
        TimerManager.RemoveTimer(ShowModelAnimationFinish);
        m_rectOnceTitle.gameObject.SetActive(true);
        m_objTipClose.SetActive(true);
        m_rectOnceTitle.localScale = new Vector3(2, 2, 0);
    }

    void PlayGetHeroAudio()
    {
        if (m_RoleConfig.quality == 3)
        {
            GameAudioManager.Inst.PlaySoundWithConfigID(99);
        }
        else if (m_RoleConfig.quality >= 4)
        {
            GameAudioManager.Inst.PlaySoundWithConfigID(95);
        }
    }

    /// <summary>
    /// Both loaders call this; it does nothing until both flags are set.
    /// </summary>
    void CheckModelAndRadarLoadedFinish()
    {
        if (m_bRadarLoaded && m_bModelLoaded)
        {
            m_objRoot.SetActive(true);
            m_RadarMapPrefab.SetActive(true);
            if (m_bModelType == "hero")
            {
                m_objAttr.SetActive(true);
            }
            else if (m_bModelType == "mount")
            {
                m_objAttrMount.SetActive(true);
            }
        }
    }
    #endregion
    #region 雷达图
    /// <summary>
    /// Growth values are also scaled by 10000 and are passed as floats in the order commander,
    /// force, political, charm, intelligence, together with the raw image.
    /// </summary>
    void InitRadar()
    {
        if (null == m_RadarMap)
        {
            InitRadarMapPrefab(() =>
            {
                m_RadarMap.InitValue(m_RoleConfig.CommanderGrowUpValue * 0.0001f, m_RoleConfig.ForceGrowUpValue * 0.0001f, m_RoleConfig.PoliticalPowerGrowUp * 0.0001f, m_RoleConfig.CharmPowerGrowUp * 0.0001f, m_RoleConfig.IntelligenceGrowUpValue * 0.0001f, m_RadarMapImage);
                // If the model is still loading, the radar stays hidden so the two appear
                // together.
                if (!m_bModelLoaded)
                {
                    m_RadarMapPrefab.SetActive(false);
                }
                CheckModelAndRadarLoadedFinish();
            });
        }
        else
        {
            m_RadarMap.InitValue(m_RoleConfig.CommanderGrowUpValue * 0.0001f, m_RoleConfig.ForceGrowUpValue * 0.0001f, m_RoleConfig.PoliticalPowerGrowUp * 0.0001f, m_RoleConfig.CharmPowerGrowUp * 0.0001f, m_RoleConfig.IntelligenceGrowUpValue * 0.0001f, m_RadarMapImage);
        }
    }

    /// <summary>
    /// The callback runs only after a successful load into a live window; a null result or a
    /// destroyed window skips it, so the radar flag is never set.
    /// </summary>
    void InitRadarMapPrefab(CallBack callBack)
    {
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/Common/Model/RadarMapPrefab", obj =>
        {
            if (obj == null)
            {
                return;
            }
            if (this == null)
            {
                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }

            FResourceRefKeeper keeper = obj as FResourceRefKeeper;
            // The prefab is placed at world position (1000, 1000, 0), well away from the card's
            // content.
            keeper.transform.position = new Vector3(1000, 1000, 0);
            keeper.transform.localScale = Vector3.one;
            m_RadarMapPrefab = keeper.gameObject;
            GameObject cameraObj = keeper.transform.GetComponentInChildren<Camera>().gameObject;
            m_RadarMap = cameraObj.GetComponent<RadarMap>();
            // The flag is set before the callback runs, so the check made inside that callback
            // already counts the radar as loaded.
            m_bRadarLoaded = true;
            // RadarMap is taken from the prefab's camera object, or added there when the prefab
            // lacks one.
            if (null == m_RadarMap)
            {
                m_RadarMap = cameraObj.AddComponent<RadarMap>();
            }
            if (callBack != null)
            {
                callBack();
            }
        });
    }
    #endregion
}
