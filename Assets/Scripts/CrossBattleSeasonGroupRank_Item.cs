/*
 * Fills one reusable rank row for personal, union-member or union rankings and forwards the row's
 * uid when its info button is clicked. The three update methods share the same layout rules. A
 * rank of 3 or less shows an icon and clears the number text, and any higher rank hides the icon
 * and prints the number. The name, value and server name come from the data. The click listener is
 * added once in OnAwake, while the callback and uid are overwritten on each update, so a click
 * reports the data most recently shown.
 */
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;
using UnityEngine.UI;

public class CrossBattleSeasonGroupRank_Item : MonoSwitch
{
    private AorImage m_imgRank;
    private Text m_txtRank;
    private Text m_txtValue;
    private Text m_txtName;
    private Text m_txtServerName;
    private AorButton m_btnInfo;

    /// <summary>
    /// Uid from the last update call. For union rows it is the union data's Uid.
    /// </summary>
    private string m_strUid;
    /// <summary>
    /// Replaced on every update, so a reused row never calls the handler of data it no longer
    /// shows.
    /// </summary>
    private CallBack<string> callBack;

    #region 初始化

    public override void OnAwake()
    {
        base.OnAwake();
        GameObject obj = this.gameObject;
        m_imgRank = GameUtils.GetChild<AorImage>(obj, "Img_Rank");
        m_txtRank = GameUtils.GetChild<Text>(obj, "Txt_Rank");
        m_txtValue = GameUtils.GetChild<Text>(obj, "Txt_Value");
        m_txtName = GameUtils.GetChild<Text>(obj, "Txt_Name");
        m_txtServerName = GameUtils.GetChild<Text>(obj, "Txt_ServerName");
        m_btnInfo = GameUtils.GetChild<AorButton>(obj, "Btn_Info");
        m_btnInfo.onClick.AddListener(OnBtnInfoClick);
    }

    #endregion

    #region 数据初始化
    public void UpdatePersonalRankItem(CrossBattleSeasonPersonalData data, CallBack<string> infoCallBack)
    {
        callBack = infoCallBack;
        // For example, rank 2 loads sprite "RankOrder_2" from the tag icon atlas and leaves the
        // number text empty. Rank 7 hides the image and shows the text "7".
        if (data.Rank <= 3)
        {
            m_imgRank.gameObject.SetActive(true);
            m_imgRank.LoadImage("Ui/TagIcon/TagIcon2_RGB", "RankOrder_" + data.Rank);
            m_txtRank.text = "";
        }
        else
        {
            m_imgRank.gameObject.SetActive(false);
            m_txtRank.text = data.Rank.ToString();
        }
            
        m_txtName.text = data.Name;
        m_txtValue.text = data.Value.ToString();
        m_txtServerName.text = data.ServerName;

        m_strUid = data.Uid;
    }

    public void UpdateUnionMemberRankItem(CrossBattleSeasonPersonalData data, CallBack<string> infoCallBack)
    {
        callBack = infoCallBack;
        if (data.Rank <= 3)
        {
            m_imgRank.gameObject.SetActive(true);
            m_imgRank.LoadImage("Ui/TagIcon/TagIcon2_RGB", "RankOrder_" + data.Rank);
            m_txtRank.text = "";
        }
        else
        {
            m_imgRank.gameObject.SetActive(false);
            m_txtRank.text = data.Rank.ToString();
        }

        m_txtName.text = data.Name;
        m_txtValue.text = data.Value.ToString();
        m_txtServerName.text = data.ServerName;

        m_strUid = data.Uid;
    }

    public void UpdateUnionRankItem(CrossBattleSeasonUnionData data, CallBack<string> infoCallBack)
    {
        callBack = infoCallBack;
        if (data.Rank <= 3)
        {
            m_imgRank.gameObject.SetActive(true);
            m_imgRank.LoadImage("Ui/TagIcon/TagIcon2_RGB", "RankOrder_" + data.Rank);
            m_txtRank.text = "";
        }
        else
        {
            m_imgRank.gameObject.SetActive(false);
            m_txtRank.text = data.Rank.ToString();
        }

        // Union rows show the union's name where the personal rows show a player's name.
        m_txtName.text = data.UnionName;
        m_txtValue.text = data.Value.ToString();
        m_txtServerName.text = data.ServerName;

        m_strUid = data.Uid;
    }
    #endregion

    /// <summary>
    /// With no callback set, the click does nothing.
    /// </summary>
    private void OnBtnInfoClick()
    {
        if (callBack != null)
        {
            callBack(m_strUid);
        }
    }
}
