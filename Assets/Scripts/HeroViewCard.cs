/*
 * Drives a hero detail card. The card caches label and image widgets under a UI root and fills
 * them from a role's data. It renders a background scene, a role model and the model's shadow
 * through cameras into temporary render textures, which RawImages display. The constructor
 * subscribes to global role events, and OnExit must undo those subscriptions. OnShowRole(sid, uid)
 * fills the labels and then hands the role's config to OnShowRole(config). On first use that
 * overload chains the background, prefab and model loads; after that it only swaps the model.
 * OnExit nulls m_objWgt, and every asynchronous callback checks it to discard work that finishes
 * after exit.
 */
using UnityEngine;
using UnityEngine.UI;
using static Def;
using YoukiaUnity.Scene;
using FrameWork;
using YoukiaCore;
using FrameWork.ResourceHelper;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.events;
using YoukiaUnity.Resource;
using YoukiaUnity.Graphics;

class HeroViewCard
{
    #region field
    /// <summary>
    /// Root of the card's UI. OnExit sets it to null, and event handlers and load callbacks check
    /// it to see whether the card has been exited.
    /// </summary>
    GameObject m_objWgt;
    GameObject m_objCard;

    /// <summary>
    /// Stays null until OnShowRole(sid, uid) runs, so the event handlers do nothing before a role
    /// is shown.
    /// </summary>
    RoleData          m_RoleData;
    RoleConfig        m_roleConfig;
    GameObject        m_objStarBg;

    /// <summary>
    /// Background scene shown through m_backImage. It is removed in OnExit, or at once if it
    /// finishes loading after exit.
    /// </summary>
    YoukiaScene      m_CurrentScene;
    GameObject       m_ModelRoot;
    RawImage         m_backImage;
    RawImage         m_roleImage;
    RawImage         m_roleShadowImage;
    /// <summary>
    /// Loaded once and reused for every role. It holds the role and shadow cameras, and its
    /// ModelRoot child has only the current model swapped in and out.
    /// </summary>
    GameObject       m_RoleModelPrefab;
    /// <summary>
    /// The three render textures come from RenderTexture.GetTemporary and are handed back with
    /// ReleaseTemporary in OnExit.
    /// </summary>
    RenderTexture    m_RenderTextureBack;
    Camera           m_RenderCameraBack;
    RenderTexture    m_RenderTextureRole;
    RenderTexture    m_RenderTextureRoleShadow;
    Camera           m_RenderCameraRole;
    Camera           m_RoleShadowCamera;

    /// <summary>
    /// m_inited turns true after the first full load chain. m_finished goes back to false on each
    /// OnShowRole(config) and turns true when the model callback runs. If the model asset comes
    /// back null, that callback never runs and m_finished stays false.
    /// </summary>
    bool             m_inited;
    bool             m_finished;

    Animation        m_Animation;
    GameObject       m_objEffect;

    Text             m_fighting;
    Text             m_aptitude;
    /// <summary>
    /// Animates the fighting-power value. It is added to the widget root as a component.
    /// </summary>
    UITextAnimation  txtAni;
    Canvas           m_kCanvas;
    #endregion

    public HeroViewCard(GameObject obj)
    {
        m_objWgt = obj;

        m_objCard = m_objWgt.transform.Find("Root/Card").gameObject;
        m_objStarBg = m_objWgt.transform.Find("Root/Info/Rank/StarBg").gameObject;

        m_backImage = m_objWgt.transform.Find("Root/Info/back/back").GetComponent<RawImage>();
        m_roleImage = m_objWgt.transform.Find("Root/Card/Image").GetComponent<RawImage>();
        m_roleShadowImage = m_objWgt.transform.Find("Root/Card/ShadowMask/ShadowImage").GetComponent<RawImage>();
        // showRole
        m_fighting = m_objWgt.transform.Find("Root/Info/power/Lbl_Value").GetComponent<Text>();
        // The OnShowRole overloads look this label up again and reassign it.
        m_aptitude = m_objWgt.transform.Find("Root/Info/aptitude/Text").GetComponent<Text>();

        txtAni = obj.AddComponent<UITextAnimation>();
        // The second argument is -1. Reset and SetValue then drive the animation for each role.
        txtAni.Init(m_fighting, -1);

        // Registers the effect anchor under the fighting label. OnExit pairs it with
        // RemoveEffectRoot.
        FightingTipWindow.AddEffetRoot(m_fighting.transform.Find("effectRoot"));
        // Each AddEvent here has a matching RemoveEvent in OnExit. Without those calls, the
        // handlers would keep running after exit.
        YKApplication.Instance.GlobalEvent.AddEvent(eName.RoleFightingUpdate, UpdateFighting);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.RoleFightingUpdateUI, RoleFightingUpdateUI);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.RiseStage, UpdateView);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.RiseStar, UpdateView);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.RoleLevelUp, UpdateView);
    }

    public void UpdateFighting(params object[] args)
    {
        // Returns early before a role is shown and after OnExit.
        if (null == m_objWgt || m_RoleData == null)
        {
            return;
        }

        Text txtArmy = m_objWgt.transform.Find("Root/Info/Army/Bg_1/Text").GetComponent<Text>();
        // Builds the localized soldier-type name, then the level word, then the soldier level. The
        // key is "HeroView_" followed by the SoldierType enum's name for commanderType.
        txtArmy.text = Lang.get("HeroView_" + (SoldierType)m_RoleData.baseConfig.commanderType) + Lang.get("BuildingUpgrade_LV1") + m_RoleData.SoldierLv;
        // A fighting update also refreshes the stage and star display.
        UpdateView();
    }

    public void RoleFightingUpdateUI(params object[] args)
    {
        if (null == m_objWgt || null==txtAni || m_RoleData == null)
        {
            return;
        }
        // Passes true to SetValue for the fighting value. OnShowRole calls Reset before this when
        // a new role is shown.
        txtAni.SetValue(m_RoleData.Fighting, true);
    }

    public void UpdateView(params object[] args)
    {
        // Ignores its arguments, so the same method works as an event handler and as a direct
        // call.
        if (null == m_objWgt ||  m_RoleData==null)
        {
            return;
        }

        Text txtRAS = m_objWgt.transform.Find("Root/Info/Lbl_Name/stage").GetComponent<Text>();
        // A stage of 0 shows nothing. Stage 3 shows "+3", colored by the role's quality.
        string strS = m_RoleData.Stage == 0 ? "" : "+" + m_RoleData.Stage.ToString();
        txtRAS.text = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(m_RoleData.baseConfig.quality), strS);

        //更新星级
        Transform tfRoleStar = m_objWgt.transform.Find("Root/Info/Rank/Star");
        int nCurrentStar = m_RoleData.Star;
        // Turns off the first seven star children, then turns on the first Star of them. With Star
        // 4, children 0 to 3 show. Star needs at least seven children, and a Star above the child
        // count makes GetChild throw.
        for (int i = 0; i < 7; i++)
        {
            tfRoleStar.GetChild(i).gameObject.SetActive(false);
        }
        for (int i = 0; i < nCurrentStar; i++)
        {
            tfRoleStar.GetChild(i).gameObject.SetActive(true);
        }
    }

    private void PlayAnimation()
    {
        // Begins the idle/show cycle. PlayAnimation plays "show" when the model has that clip,
        // then schedules PlayAnimation_2. PlayAnimation_2 plays "idle_02" and schedules
        // PlayAnimation again after 6.
        if (null == m_Animation)
        {
            return;
        }
        m_Animation.Play("idle_02");
        float tmp = 0;
        if (null != m_Animation.GetClip("show"))
        {
            m_Animation.Play("show");
            tmp = m_Animation.GetClip("show").length;
        }
        // The show clip's length is cast to int, so 2.7 becomes 2. With no show clip, the delay is
        // 0.
        TimerManager.AddTimer((int)tmp, PlayAnimation_2);
    }
    private void PlayAnimation_2()
    {
        // Stops the cycle once no model animation is set.
        if (null != m_Animation)
        {
            m_Animation.Play("idle_02");
            YoukiaCore.TimerManager.AddTimer(6f, PlayAnimation);
        }
    }
    /// <summary>
    /// 添加星星
    /// </summary>
    public void ShowRiseStarEffect(int index)
    {
        // Clears pending cycle timers first, so restarting doesn't run two cycles side by side.
        TimerManager.RemoveTimer(PlayAnimation);
        TimerManager.RemoveTimer(PlayAnimation_2);

        PlayAnimation();
        //加载升星特效
        string effectPath = WineShopModel.Instance.GetEffectPath(m_roleConfig.quality);
        // The quality effect is skipped when the config's quality gives no effect path.
        if (!string.IsNullOrEmpty(effectPath))
        {
            YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(effectPath, (obj) =>
            {
                if (obj == null)
                {
                    return;
                }

                if (null == m_objWgt)
                {
                    // Destroys the loaded object when the load finishes after OnExit.
                    GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                    return;
                }

                FResourceRefKeeper go = obj as FResourceRefKeeper;
                go.transform.SetParent(this.m_objCard.transform);
                go.transform.localPosition = new Vector3(0f, 0f, 0f);

                // Attaches the effect to the card at double scale, as the card's first child.
                go.transform.localScale = Vector3.one * 2f;

                m_objEffect = go.gameObject;
                m_objEffect.transform.SetSiblingIndex(0);
            });
            // Destroys whichever object m_objEffect holds two seconds after the load is started.
            YoukiaCore.TimerManager.AddTimer(2.0f, () =>
            {
                if (this == null)
                {
                    return;
                }
                GameObject.Destroy(m_objEffect);
            });
        }
        // Sends RoleUpdateStageOrStar with 0 when the star effect starts. The star timer below
        // sends 1 when it ends.
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.RoleUpdateStageOrStar, 0);
        YoukiaUnity.GUI.AorUI.Core.AorUIAssetLoader.LoadPrefabFromPool("Effect/Ui_effect/wujiang_effect/wujiangxing_effect",(effect)=>{
            if (null == m_objWgt)
            {
                if (null != effect)
                {
                    GameObject.Destroy(effect);
                }  
                return; 
            }

            if (null == effect)
            {
                return;
            }

            // index counts from 1. Index 3 attaches the effect to star child 2.
            effect.transform.SetParent(m_objWgt.transform.Find("Root/Info/Rank/Star").GetChild(index - 1));
            effect.transform.localRotation = Quaternion.Euler(Vector3.zero);
            effect.transform.localScale = Vector3.one;
            effect.transform.localPosition = Vector2.zero;

            YoukiaCore.TimerManager.AddTimer(2.0f, () =>
            {
                if (this == null)
                {
                    return;
                }

                // The effect is removed two seconds after it is attached, and only then does the
                // "finished" dispatch go out.
                GameObject.Destroy(effect.gameObject);
                YKApplication.Instance.GlobalEvent.DispatchEvent(eName.RoleUpdateStageOrStar, 1);
            });
        });
    }

    //1.角色展示
    public void OnShowRole(RoleConfig config)
    {
        // Reset at each call so IsFinished reports false until this role's model is in place.
        m_finished = false;
        m_roleConfig = config;

        //showRole
        m_aptitude = m_objWgt.transform.Find("Root/Info/aptitude/Text").GetComponent<Text>();
        m_aptitude.text = m_roleConfig.aptitude.ToString();

        if (!m_inited)
        {
            // Order matters: InitRoleModel reads ModelRoot from m_RoleModelPrefab, which only
            // InitRoleModelPrefab sets. The background scene loads first.
            InitBackGroundModel(()=> {
                InitRoleModelPrefab(()=> {
                    InitRoleModel(config, () => {
                        m_inited = true;
                        m_finished = true;
                    });
                });
            });
        }
        else
        {
            // Later roles reuse the scene, the prefab and the render textures, and only reload the
            // model.
            InitRoleModel(config, () => {
                m_finished = true;
            });
        }
    }

    // main core show Role info
    public void OnShowRole(long sid,string uid)
    {
        // sid is unused. The role is found by uid and must exist, because its baseConfig is read
        // at once.
        m_RoleData = BagManager.Inst.GetRoleDataByUid(uid);
        m_roleConfig = m_RoleData.baseConfig;

        m_aptitude = m_objWgt.transform.Find("Root/Info/aptitude/Text").GetComponent<Text>();
        m_aptitude.text = m_roleConfig.aptitude.ToString();


        Text txtName = m_objWgt.transform.Find("Root/Info/Lbl_Name").GetComponent<Text>();
        m_fighting.text = m_RoleData.Fighting.ToString();

        //更新星级
        Transform tfRoleStar = m_objWgt.transform.Find("Root/Info/Rank/Star");
        
        // Hides every star child. UpdateView below then turns on as many as the role's Star value.
        for (int i = 0; i < tfRoleStar.childCount; i++)
        {
            tfRoleStar.GetChild(i).gameObject.SetActive(false);
        }

        AorImage imgSoldier = m_objWgt.transform.Find("Root/Info/Army").GetComponent<AorImage>();
        // Loads the army icon sprite for the role's commander type from a common atlas.
        imgSoldier.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetSoldierTypeSpriteName(m_RoleData.baseConfig.commanderType));

        Text txtArmy = imgSoldier.transform.Find("Bg_1/Text").GetComponent<Text>();
        txtArmy.text = Lang.get("HeroView_" + (SoldierType)m_RoleData.baseConfig.commanderType) + Lang.get("BuildingUpgrade_LV1") + m_RoleData.SoldierLv;

        // Config-based display and model loading go through the other overload.
        OnShowRole(m_roleConfig);
        AorUIEventListener soldierImgClick = imgSoldier.transform.GetComponent<AorUIEventListener>();
        soldierImgClick.Click = true;
        // Clears earlier listeners so repeated OnShowRole calls don't open the window more than
        // once per click.
        soldierImgClick.onEventClick.RemoveAllListeners();
        soldierImgClick.onEventClick.AddListener((go,q) =>
            {
                // Reads m_RoleData when clicked, so it always opens the role shown at that moment.
                ShowWindowManager.Instance.OpenUI(eWindowType.SoldierInfoWindow, m_RoleData);
            });

        txtAni.Reset();

        // Must come after m_RoleData is set, because UpdateView returns at once while it is null.
        UpdateView();

        txtName.text = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(m_RoleData.baseConfig.quality),m_RoleData.baseConfig.name);
    }



    #region init
    void InitBackGroundModel(CallBack callBack)
    {
        // Scales the background texture by the 16:9 ratio divided by the screen ratio. At
        // 1920x1080 the factor is 1, giving 740x1118. At 2340x1080 the factor is about 0.8205,
        // giving 607x917.
        float i_ScreenRatio = (float)Screen.width / (float)Screen.height;
        const float i_TargetRatio = 16.0f / 9.0f;
        float i_ResRatio = (i_TargetRatio / i_ScreenRatio);

        m_RenderTextureBack = RenderTexture.GetTemporary((int)(370 * i_ResRatio * 2), (int)(559 * i_ResRatio * 2), 24, RenderTextureFormat.ARGB32);
        m_RenderTextureBack.filterMode = FilterMode.Point;
        m_RenderTextureBack.antiAliasing = 1;

        // Shared by two paths: a scene already loaded under the name, and a scene entered fresh
        // below.
        CallBack<YoukiaScene> _callBack = (YoukiaScene sc)=> {
            m_CurrentScene = sc;

            // The scene finished loading after OnExit, so it is removed right away.
            if (null == m_objWgt)
            {
                YKApplication.Instance.GetManager<SceneManager>().RemoveScene(m_CurrentScene);
                return;
            }

            GameObject tfSceneRoot = m_CurrentScene.SceneRoot;

            m_RenderCameraBack = tfSceneRoot.transform.Find("LookAt/Camera").GetComponent<Camera>();
            m_RenderCameraBack.targetTexture = m_RenderTextureBack;
            m_backImage.texture = m_RenderTextureBack;

            if(callBack!=null) 
            { 
                callBack();
            }
        };

        SceneManager scmgr = YKApplication.Instance.GetManager<SceneManager>();
        string sceneName = "Scenes/wujiangjiemian$wujiangjiemian_scene_Combined";
        // Reuses the scene when SceneManager already holds it under this name.
        if (scmgr.Scenes.ContainsKey(sceneName))
        {
            _callBack(scmgr.Scenes[sceneName]);
            return;
        }

        scmgr.EnterScene(sceneName,(sc)=> { _callBack(sc); },true);
    }

    void InitRoleModelPrefab(CallBack callBack)
    {
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/Common/Model/RoleModelPrefab", (obj) =>
        {
            if (obj == null)
            {
                return;
            }
            if (this == null || m_objWgt == null)
            {
                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }

            FResourceRefKeeper roleModel = obj as FResourceRefKeeper;
            m_RoleModelPrefab = roleModel.gameObject;
            // The prefab's own cameras render it into textures, so it is placed at (0, 1000, 0) in
            // world space, not under the UI.
            roleModel.transform.position = new Vector3(0,1000,0);
            roleModel.transform.localScale = Vector3.one;

            float i_ScreenRatio = (float)Screen.width / (float)Screen.height;
            const float i_TargetRatio = 16.0f / 9.0f;
            float i_ResRatio = (i_TargetRatio / i_ScreenRatio);

            // Releases an earlier temporary texture before getting a new one, so repeated calls
            // keep only one per camera.
            if (null != m_RenderTextureRole)
            {
                RenderTexture.ReleaseTemporary(m_RenderTextureRole);
                m_RenderTextureRole = null;
            }
            m_RenderTextureRole = RenderTexture.GetTemporary(1024, 1024, 24, RenderTextureFormat.ARGB32);
            m_RenderTextureRole.filterMode = FilterMode.Point;
            m_RenderTextureRole.antiAliasing = 1;

            m_RenderCameraRole = roleModel.transform.Find("LookAt/Camera").GetComponent<Camera>();
            m_RenderCameraRole.targetTexture = m_RenderTextureRole;
            m_roleImage.texture = m_RenderTextureRole;

            if (null != m_RenderTextureRoleShadow)
            {
                RenderTexture.ReleaseTemporary(m_RenderTextureRoleShadow);
                m_RenderTextureRoleShadow = null;
            }
            m_RenderTextureRoleShadow = RenderTexture.GetTemporary(1024, 1024, 24, RenderTextureFormat.ARGB32);
            m_RenderTextureRoleShadow.filterMode = FilterMode.Point;
            m_RenderTextureRoleShadow.antiAliasing = 1;

            m_RoleShadowCamera = roleModel.transform.Find("LookAt/ShadowCamera").GetComponent<Camera>();
            m_RoleShadowCamera.targetTexture = m_RenderTextureRoleShadow;
            m_roleShadowImage.texture = m_RenderTextureRoleShadow;
            m_roleShadowImage.color = Color.white;

            // Hands the role camera and the shadow camera to GraphicsManager.
            YKApplication.Instance.GetManager<GraphicsManager>().SetShadowCamera(m_RenderCameraRole);
            YKApplication.Instance.GetManager<GraphicsManager>().ShadowMgr.RenderTextureCamera = m_RoleShadowCamera;

            if(callBack!=null)
            {   callBack(); }
        });
    }

    void InitRoleModel(RoleConfig roleConfig, CallBack callBack)
    {
        // Clears earlier models under ModelRoot before the new one loads.
        Transform ModelRoot = m_RoleModelPrefab.transform.Find("ModelRoot");
        m_ModelRoot = ModelRoot.gameObject;
        GameUtils.ClearChildren(ModelRoot);
        // The show model's path is the config's model plus "_show". A model "hero01" loads
        // "hero01_show".
        string model = roleConfig.model + "_show";
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(model, (obj) =>
        {
            if (obj == null)
            {
                return;
            }
            if (this == null)
            {
                // Still calls the callback after exit so the waiting chain completes, then throws
                // the loaded object away.
                if (callBack != null)
                {
                    callBack();
                }

                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }

            //加载角色模型
            FResourceRefKeeper tfRole = obj as FResourceRefKeeper;

            if (null == m_objWgt)
            { 
                if (callBack != null)
                {
                    callBack();
                }

                GameObject.Destroy(tfRole.gameObject);
                return; 
            }

            YKApplication.Instance.GetManager<GraphicsManager>().AddShadow(tfRole.gameObject);
            tfRole.transform.SetParent(ModelRoot.transform);
            tfRole.transform.localPosition = Vector3.zero;
            // Each role faces the camera at its own Y rotation from the config.
            tfRole.transform.localRotation = Quaternion.Euler(new Vector3(0, roleConfig.RotationY, 0));
            tfRole.transform.localScale = Vector3.one;

            m_Animation = tfRole.transform.GetComponent<Animation>();

            // Only one animation cycle should run for the new model's Animation.
            YoukiaCore.TimerManager.RemoveTimer(PlayAnimation);
            YoukiaCore.TimerManager.RemoveTimer(PlayAnimation_2);
            PlayAnimation();
            m_backImage.color = new Color(1, 1, 1, 1f);
            m_roleImage.color = new Color(1, 1, 1, 1f);

            // When present, the RotateController beside the role image rotates ModelRoot.
            // ResetQuaternion puts each new role back to its starting rotation.
            Transform tfRotateController = m_roleImage.transform.parent.Find("RotateController");
            if (null != tfRotateController)
            {
                //---------------旋转---------------
                RotateController _ctr = tfRotateController.GetComponent<RotateController>();
                if (null == _ctr)
                {
                    _ctr = tfRotateController.gameObject.AddComponent<RotateController>();
                }
                _ctr.Inite(m_ModelRoot.transform, true);
                _ctr.ResetQuaternion();
            }

            if (callBack != null)
            {
                callBack();
            }
        });
    }

    public void HideRole()
    {
        // m_ModelRoot is set in InitRoleModel, so this must not run before the first model loads.
        m_ModelRoot.SetActive(false);
    }

    public void ShowRole()
    {
        // Shows the model again and restarts its animation cycle from the start.
        m_ModelRoot.SetActive(true);
        YoukiaCore.TimerManager.RemoveTimer(PlayAnimation);
        YoukiaCore.TimerManager.RemoveTimer(PlayAnimation_2);
        PlayAnimation();
    }

    #endregion

    public void ShowWgt()
    {
        m_objWgt.SetActive(true);
    }

    public void HideWgt()
    {
        m_objWgt.SetActive(false);
    }

    public bool IsFinished()
    {
        // Lets callers poll until the load chain started by OnShowRole(config) has placed the
        // model.
        return m_finished;
    }

    //退出该界面时，进行相关东西释放
    public void OnExit()
    {
        //释放创建的渲染纹理
        RenderTexture.ReleaseTemporary(m_RenderTextureBack);
        // After release, the textures and cameras are nulled, and nulling m_objWgt makes pending
        // load callbacks dispose of their results.
        m_RenderTextureBack = null;
        m_RenderCameraBack = null;
        RenderTexture.ReleaseTemporary(m_RenderTextureRole);
        m_RenderTextureRole = null;
        m_RenderCameraRole = null;
        RenderTexture.ReleaseTemporary(m_RenderTextureRoleShadow);
        m_RenderTextureRoleShadow = null;

        GameObject.Destroy(m_RoleModelPrefab);

        m_objWgt = null;
        // Removes the background scene, then unsubscribes every event added in the constructor.
        YKApplication.Instance.GetManager<SceneManager>().RemoveScene(m_CurrentScene);

        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.RoleFightingUpdate, UpdateFighting);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.RoleFightingUpdateUI, RoleFightingUpdateUI);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.RiseStage, UpdateView);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.RiseStar, UpdateView);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.RoleLevelUp, UpdateView);

        // Stops the role's voice only when a role was shown and its config names a voice.
        if (null != m_RoleData && string.IsNullOrEmpty(m_RoleData.baseConfig.Voice) == false)
        { GameAudioManager.Inst.StopSound(m_RoleData.baseConfig.Voice); }

        FightingTipWindow.RemoveEffectRoot();
    }
}
