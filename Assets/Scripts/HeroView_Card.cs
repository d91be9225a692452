/*
 * Drives a hero card panel. The constructor caches child widgets by fixed hierarchy paths.
 * OnShowRole looks up one owned role by uid and fills those widgets for it. It also loads the
 * role's display model asynchronously under a render-texture view, then calls UpdateView for
 * power, aptitude and stars. UpdateView returns early until OnShowRole has set m_RoleData. HideWgt
 * removes the loaded model, so each new OnShowRole loads it again.
 */
using System;
using YoukiaCore;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;
using FrameWork;
using YoukiaUnity.Resource;
using YoukiaUnity.GUI.AorUI.Components;



internal class HeroView_Card
{
    private GameObject m_objWgt = null;

    /// <summary>
    /// Path of the most recently requested show model. Because it is static, every HeroView_Card
    /// shares it. Load callbacks compare against it to drop results that a later request has
    /// superseded.
    /// </summary>
    private static string model = "";

    private Animation m_Animation = null;

    private RoleData m_RoleData;
    private GameObject m_objStarBg;
    private GameObject m_ModelRoot;

    private RenderTXView  m_RenderTXView;

    private Text _Lv = null;
    private Text _roleName = null;
    private Text _stage = null;
    private Text _fighting = null;
    //资质
    private Text _aptitude = null;
    private Image _nameBg = null;
    private Transform _starRoot;

    private RectTransform _RectTransform;

    private AorImage _soldierType;

    private Text _soidlerName;

    public HeroView_Card(GameObject obj)
    {
        m_objWgt = obj;

        m_RenderTXView = m_objWgt.transform.Find("Root/Card/Image").GetComponent<RenderTXView>();
        m_objStarBg = m_objWgt.transform.Find("Root/Info/Rank/StarBg").gameObject;
        m_ModelRoot = m_objWgt.transform.Find("Root/Card/Image/ModelRoot").gameObject;
        // Seeds the rotation that OnShowRole reapplies with the prefab's own rotation, until
        // SetModelRotation replaces it.
        m_modelRotation = m_ModelRoot.transform.localRotation.eulerAngles;

        _Lv = m_objWgt.transform.Find("Root/Info/Rank/Level/Text").GetComponent<Text>();
        _nameBg = m_objWgt.transform.Find("Root/Info/nameBack").GetComponent<Image>();
        // Name background, name and stage start hidden, and nothing in this class enables them
        // again.
        _nameBg.enabled = false;
        _roleName = m_objWgt.transform.Find("Root/Info/Lbl_Name").GetComponent<Text>();
        _roleName.enabled = false;
        _stage = m_objWgt.transform.Find("Root/Info/Lbl_Name/stage").GetComponent<Text>();
        _stage.enabled = false;
        _fighting = m_objWgt.transform.Find("Root/Info/power/Lbl_Value").GetComponent<Text>();
        //资质
        _aptitude = m_objWgt.transform.Find("Root/Info/aptitude/Text").GetComponent<Text>();

        _starRoot = m_objWgt.transform.Find("Root/Info/Rank/Star");

        _RectTransform = m_objWgt.transform.Find("Root/Card/Image") as RectTransform;

        _soldierType = m_objWgt.transform.Find("Root/Info/Mili/Spr_Mili").GetComponent<AorImage>();
        _soidlerName = m_objWgt.transform.Find("Root/Info/Mili/Text").GetComponent<Text>();
    }

    /// <summary>
    /// Refreshes only the power label, reading the role data set by the last OnShowRole.
    /// </summary>
    public void UpdateFighting(params object[] args)
    {
        if (null == m_objWgt)
        {
            return;
        }
        _fighting.text = m_RoleData.Fighting.ToString();
    }
    public void UpdateView(params object[] args)
    {
        if (null == m_objWgt || m_RoleData == null)
        {
            return;
        }
        _fighting.text = m_RoleData.Fighting.ToString();
        _aptitude.text = m_RoleData.baseConfig.aptitude.ToString();

        m_objStarBg.SetActive(true);
        int _star = m_RoleData.Star;
        // Hides the first seven star slots, then lights the first Star of them. For example, Star
        // 4 leaves slots 0–3 on and 4–6 off. This needs at least seven children under Star and a
        // Star value no larger than the child count.
        for (int i = 0; i < 7; i++)
        {
            _starRoot.GetChild(i).gameObject.SetActive(false);
        }
        for (int i = 0; i < _star; i++)
        {
            _starRoot.GetChild(i).gameObject.SetActive(true);
        }
    }

    Vector3 m_modelRotation;
    public void SetModelRotation(Vector3 rotation)
    {
        m_modelRotation = rotation;
    }
    public void OnShowRole(long sid, string uid)
    {
        // Applied before the model reload so the new model appears at the stored angle. The
        // RotateController set up below then drives this root.
        m_ModelRoot.transform.localRotation = Quaternion.Euler(m_modelRotation);
        m_RenderTXView.RenderTexInit(new Vector2(1024, 1024), 1, 24, TextureWrapMode.Repeat, FilterMode.Point, 5);
        RoleData data = BagManager.Inst.GetRoleDataByUid(uid);
        m_RoleData = data;
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;
        // Shrinks the card image on screens wider than 16:9 and grows it on narrower ones. For
        // example, 1920x1080 gives factor 1 and 580x580, while 2400x1080 gives 1.7778/2.2222 = 0.8
        // and 464x464.
        float scale = screenWidth / screenHeight;
        float standard = 1.7777778f;
        float scaleTransform = standard / scale;


        _RectTransform.sizeDelta = new Vector2(580 * scaleTransform, 580 * scaleTransform);

        // A rotate controller is attached only when a RotateController sibling exists. It is added
        // on first use and reset on every show.
        var controllerRoot = _RectTransform.transform.parent.Find("RotateController");
        if (null != controllerRoot)
        {
            var controller = controllerRoot.GetComponent<RotateController>();
            if (null == controller)
            {
                controller = controllerRoot.gameObject.AddComponent<RotateController>();
            }
            controller.Inite(m_ModelRoot.transform, true);
            controller.ResetQuaternion();
        }
        // Clears any earlier model at once, because the load below completes later.
        GameUtils.ClearChildren(m_ModelRoot.transform);
        string _rolemodelPath = data.baseConfig.model + "_show";
        model = _rolemodelPath;

        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(_rolemodelPath,
            delegate(System.Object obj)
            {
                if (obj == null )
                {
                    return;
                }
                if (this == null || null == m_ModelRoot)
                {
                    UnityEngine.Object.Destroy((obj as FResourceRefKeeper).gameObject);
                    return;
                }

                FResourceRefKeeper _role = obj as FResourceRefKeeper;
                // A newer OnShowRole has changed model since this load began, so this result is
                // discarded and only the latest role's model is kept.
                if (_rolemodelPath != model)
                {
                    UnityEngine.Object.Destroy(_role.gameObject);
                    return;
                }
                _role.transform.SetParent(m_ModelRoot.transform);
                _role.transform.localPosition = Vector3.zero;
                // Each role config supplies its own Y facing inside the rotating root.
                _role.transform.localRotation = Quaternion.Euler(new Vector3(0, m_RoleData.baseConfig.RotationY, 0));
                _role.transform.localScale = Vector3.one;

                m_Animation = _role.transform.GetComponent<Animation>();

                GameUtils.AnimationPlay(m_Animation);
                //播放语言
                if (!String.IsNullOrEmpty(m_RoleData.baseConfig.Voice))
                {
                    GameAudioManager.Inst.PlaySound(m_RoleData.baseConfig.Voice, null);
                }

            });
        _soldierType.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetSoldierTypeSpriteName(data.baseConfig.commanderType), null, "");
        _soidlerName.text = string.Format("{0}{1}", GameUtils.SoldierTypeToName(data.baseConfig.commanderType), Lang.get("Common_Level", m_RoleData.SoldierLv));
        _roleName.text = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(data.baseConfig.quality), data.baseConfig.name);
        // Stage 0 shows no suffix, and stage 3 shows "+3". The suffix is tinted with the role's
        // quality colour, like the name.
        string starlevel = m_RoleData.Stage == 0 ? "" : "+" + m_RoleData.Stage.ToString();
        _stage.text = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(data.baseConfig.quality), starlevel);
        _Lv.text = m_RoleData.Lv.ToString();
        UpdateView();
    }

    public void ShowWgt()
    {
        m_objWgt.SetActive(true);
    }

    public void HideWgt()
    {
        m_objWgt.SetActive(false);
        // Removing the model here means the next OnShowRole must load it again.
        GameUtils.ClearChildren(m_ModelRoot.transform);
    }

}
