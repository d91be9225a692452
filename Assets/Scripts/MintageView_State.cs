/// <summary>
/// Shows a minting task already in progress for one building: resource icon, coins to be gained,
/// resource spent, and a progress bar with the time left. Show fetches the task from MintageModel
/// and caches it in m_nData. The public OnTimer re-reads LeftTime from that cached data, so the
/// owner calls it repeatedly after Show to animate progress. Cancel clicks are forwarded to the
/// parent MintageView.
/// </summary>
public class MintageView_State
{

    private UnityEngine.GameObject m_objWgt;
    private MintageView m_parent;

    private UnityEngine.UI.Slider m_sldStateTime;
    private UnityEngine.UI.Text m_txtStateTime;
    private AorButton m_btnCancel;

    private AorImage m_imgUseRes;
    private UnityEngine.UI.Text m_txtUseRes;
    private UnityEngine.UI.Text m_txtUseGetCoin;


    private MSGQueueItemData m_nData;

    public MintageView_State(UnityEngine.GameObject obj, MintageView parent)
    {
        m_objWgt = obj;

        m_parent = parent;

        m_sldStateTime = GameUtils.GetChild<UnityEngine.UI.Slider>(m_objWgt, "Slider");
        m_txtStateTime = GameUtils.GetChild<UnityEngine.UI.Text>(m_objWgt, "Txt_Time");
        m_btnCancel = GameUtils.GetChild<AorButton>(m_objWgt, "Btn_Cancel");
        m_btnCancel.onClick.AddListener(OnBtnCancelClick);

        m_imgUseRes = GameUtils.GetChild<AorImage>(m_objWgt, "Res/Icon");
        m_txtUseRes = GameUtils.GetChild<UnityEngine.UI.Text>(m_objWgt, "Res/Text");
        m_txtUseGetCoin = GameUtils.GetChild<UnityEngine.UI.Text>(m_objWgt, "Coin/Text");


    }

    public void Show(long buildSid, int level)
    {
        m_objWgt.SetActive(true);


        // Arg is expected to be an object[] holding the coin count at 0 and the MintageType at 1;
        // the unboxing casts throw otherwise.
        m_nData = MintageModel.Instance.GetMintagingData(buildSid);
        object[] arg = m_nData.Arg as object[];
        int coinNum = (int)arg[0];
        MintageType mintageType = (MintageType)arg[1];
        ResType type = MintageModel.Instance.GetResTypeByMintageType(mintageType);

        m_imgUseRes.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetResSpriteNameByType_2(type));
        m_txtUseGetCoin.text = GameUtils.ResCountToString(coinNum);

        MintageConfig config = MintageModel.Instance.GetConfig(level);
        // The resource spent is recomputed from the coin count and the config for the current
        // level, not read from the task.
        m_txtUseRes.text = GameUtils.ResCountToString((long)MintageModel.Instance.GetResNumByCoinNum(coinNum, config));

        OnTimer();
    }

    public void OnTimer()
    {
        // Progress is 1 minus left/need, with a float cast so the division is not integer; need
        // 600 and left 150 gives 0.75.
        m_sldStateTime.value = 1 - (float)m_nData.LeftTime / m_nData.NeedTime;
        m_txtStateTime.text = GameUtils.GetTimeDesc(m_nData.LeftTime);
    }

    private void OnBtnCancelClick()
    {
        m_parent.OnBtnCancelClick();
    }

    public void Hide()
    {
        m_objWgt.SetActive(false);
    }
}
