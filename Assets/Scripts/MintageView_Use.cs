/// <summary>
/// Lets the player pick a number of coins to mint with a slider, capped by how much of the matching
/// resource they own. It shows the resource cost, the exchange ratio and the time needed, then
/// hands the chosen count to the parent MintageView. Show sets the config and resource type that
/// OnSliderValueChange depends on, so it runs before the slider is used.
/// </summary>
public class MintageView_Use
{
    private UnityEngine.GameObject m_objWgt;
    private MintageView m_parent;


    UnityEngine.UI.Slider m_sldUse;
    private AorImage m_imgUseRes;
    private UnityEngine.UI.Text m_txtUseRes;
    private UnityEngine.UI.Text m_txtUseGetCoin;
    private UnityEngine.UI.Text m_txtRatio;
    private UnityEngine.UI.Text m_txtTime;
    private AorButton m_btnMintage;

    private MintageType m_nCurMintageType;
    private ResType m_nCurResType;
    private int m_nCoinNum;
    private int m_nUseResNum;
    private int m_nUseTime;
    private MintageConfig m_nConfig;

    /// <summary>
    /// The player's current holding of the resource tied to the mintage type.
    /// </summary>
    private long m_nMaxResNum;
    /// <summary>
    /// The most coins that holding can pay for; it becomes the slider maximum.
    /// </summary>
    private long m_nMaxCoinNum;
    public MintageView_Use(UnityEngine.GameObject obj, MintageView parent)
    {
        m_objWgt = obj;

        m_parent = parent;

        m_sldUse = GameUtils.GetChild<UnityEngine.UI.Slider>(m_objWgt, "Slider");
        m_sldUse.onValueChanged.AddListener(OnSliderValueChange);

        m_imgUseRes = GameUtils.GetChild<AorImage>(m_objWgt, "Res/Icon");
        m_txtUseRes = GameUtils.GetChild<UnityEngine.UI.Text>(m_objWgt, "Res/Text");
        m_txtUseGetCoin = GameUtils.GetChild<UnityEngine.UI.Text>(m_objWgt, "Coin/Text");

        m_txtRatio = GameUtils.GetChild<UnityEngine.UI.Text>(m_objWgt, "Txt_Ratio");
        m_txtTime = GameUtils.GetChild<UnityEngine.UI.Text>(m_objWgt, "Txt_Time");

        m_btnMintage = GameUtils.GetChild<AorButton>(m_objWgt, "Btn_Mintage");
        m_btnMintage.onClick.AddListener(OnBtnMintageClick);
    }

    public void Show(MintageType type, int level)
    {
        m_objWgt.SetActive(true);

        m_nCurMintageType = type;

        m_nConfig = MintageModel.Instance.GetConfig(level);
        m_nCurResType = MintageModel.Instance.GetResTypeByMintageType(type);
        m_nMaxResNum = PlayerModel.Inst.GetCoinCount(m_nCurResType);
        // The ratio is scaled by 10000 (the label divides it by 10000f): 5000 resource at ratio
        // 20000 gives floor(5000 / 20000 * 10000) = 2500 coins.
        m_nMaxCoinNum = UnityEngine.Mathf.FloorToInt((float)m_nMaxResNum / m_nConfig.ratio * 10000);
        m_sldUse.minValue = 0;
        m_sldUse.maxValue = m_nMaxCoinNum;
        // Whole numbers keep the slider value an integer coin count from 0 up to the maximum.
        m_sldUse.wholeNumbers = true;
        m_sldUse.value = 0;

        m_imgUseRes.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2(m_nCurResType));

        m_txtRatio.text = Lang.get("Mintage_Tip_1", m_nConfig.ratio / 10000f, 1);

        // Invoked by hand because the slider does not raise onValueChanged when its value was
        // already 0, which would leave the labels stale.
        OnSliderValueChange(m_sldUse.value);
    }

    public void Hide()
    {
        m_objWgt.SetActive(false);
    }

    private void OnSliderValueChange(float num)
    {
        m_nCoinNum = UnityEngine.Mathf.CeilToInt(num);
        m_nUseResNum = (int)MintageModel.Instance.GetResNumByCoinNum(m_nCoinNum, m_nConfig);
        m_txtUseGetCoin.text = GameUtils.ResCountToString(m_nCoinNum);
        m_txtUseRes.text = GameUtils.ResCountToString(m_nUseResNum);

        // The time also depends on the parent's current building sid, cast to BuildingSID.
        m_nUseTime = (int)MintageModel.Instance.GetNeedTimeByCoinNum(m_nCoinNum, m_nConfig, (BuildingSID)m_parent.m_nCurBuildingSid);
        m_txtTime.text = Lang.get("Mintage_Tip_4", GameUtils.GetTimeDesc(m_nUseTime));
    }

    private void OnBtnMintageClick()
    {
        // A zero coin count sends nothing to the parent.
        if (m_nCoinNum <= 0)
        {
            return;
        }
        m_parent.OnBtnMintageClick(m_nCoinNum);

    }
}
