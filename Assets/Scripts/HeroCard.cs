/*
 * Builds a hero card's view from either live RoleData or a static RoleConfig and lets a single
 * click callback be attached. Child references are looked up once in OnAwake, so either InitView
 * overload can be called only after Awake has run.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI;
using YoukiaUnity.App;
using YoukiaCore;

public class HeroCard : MonoSwitch
{
    public RoleData m_roleData;
    private AorRawImage _icon;
    private AorImage _country;
    private Text _roleName;
    private Text _stage;
    private Transform _starRoot;
    private RoleStageConfig _RoleStageConfig;
    private Text _lv;
    private AorButton _btn;
    public override void OnAwake()
    {
        base.OnAwake();
        setupUI();
    }
    private void setupUI()
    {
        _icon = this.transform.Find("Root/Card/Image").GetComponent<AorRawImage>();
        _country = this.transform.Find("Root/Info/Side/Spr_Side").GetComponent<AorImage>();
        _roleName = this.transform.Find("Root/Info/Side/Bg/Lbl_Name").GetComponent<Text>();
        _stage = this.transform.Find("Root/Info/Rank/Lbl_Rank").GetComponent<Text>();
        _starRoot = this.transform.Find("Root/Info/Rank/Star");
        _lv = this.transform.Find("Root/Info/Label_LV").GetComponent<Text>();
        _btn = this.transform.Find("Root/btn").GetComponent<AorButton>();
    }

    /// <summary>
    /// Hides all stars first, then lights the first Stage % 5 of them from the role's current
    /// stage: Stage 12 lights 2. The stage name, however, comes from the config's originalStage.
    /// </summary>
    public void InitView(RoleData roleData)
    {
        m_roleData = roleData;
        var rconfig = roleData.baseConfig;

        for (int i = 0; i < _starRoot.childCount; i++)
        {
            _starRoot.GetChild(i).gameObject.SetActive(false);
        }
        var stageConfig = ConfigManager.Instance.GetConfigFromDic<RoleStageConfig>(rconfig.originalStage);
        if (stageConfig != null)
        {
            _stage.text = stageConfig.name;
        }
        int _CurStarIndex = m_roleData.Stage % 5;
        for (int i = 0; i < _CurStarIndex; i++)
        {
            _starRoot.GetChild(i).gameObject.SetActive(true);
        }
        // Once the large portrait loads, it is forced to a 424 by 604 size.
        _icon.LoadImage(rconfig.icon + "_Large", delegate (AorRawImage img) { img.rectTransform.sizeDelta = new Vector2(424, 604); }, "");
        _icon.transform.parent.gameObject.SetActive(true);
        _roleName.text = rconfig.name;
        // Level text is set only in this overload; the RoleConfig overload leaves it untouched.
        this._lv.text = "Lv." + roleData.Lv;
    }

    /// <summary>
    /// The stage config is looked up only while the cached field is null. After the first
    /// successful lookup, later calls reuse that cached stage name. Stars here are only switched
    /// on, never hidden first.
    /// </summary>
    public void InitView(RoleConfig _RoleConfig)
    {
        if (_RoleStageConfig == null)
        {
            _RoleStageConfig = ConfigManager.Instance.GetConfigFromDic<RoleStageConfig>(_RoleConfig.originalStage);
        }
        if (_RoleStageConfig != null)
        {
            _stage.text = _RoleStageConfig.name;
        }
        int _CurStarIndex = _RoleConfig.originalStage % 5;
        for (int i = 0; i < _CurStarIndex; i++)
        {
            _starRoot.GetChild(i).gameObject.SetActive(true);
        }
        _icon.LoadImage(_RoleConfig.icon + "_Large");
        _icon.transform.parent.gameObject.SetActive(true);
        _roleName.text = _RoleConfig.name;
    }
    /// <summary>
    /// Removing all listeners first keeps exactly one callback on the button. A null callback makes
    /// the click do nothing.
    /// </summary>
    public void SetClick(CallBack callBack)
    {
        _btn.onClick.RemoveAllListeners();
        _btn.onClick.AddListener(() =>
        {
            if (null != callBack)
            {
                callBack();
            }
        });
    }
}
