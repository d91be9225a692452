/*
 * Fills one row of a union ranking list with rank, union name, server name and value from a
 * CrossBattleSeasonUnionData, caching its child widgets once in OnAwake so that UpdateView can be
 * called on each refresh.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;

public class CrossBattleSeasonWindow_UnionRankItem : MonoSwitch
{
    GameObject m_objItem;
    AorImage m_imgRank;
    Text m_txtRank;
    Text m_txtName;
    Text m_txtServer;
    Text m_txtValue;

    public override void OnAwake()
    {
        base.OnAwake();
        m_objItem = this.gameObject;
        m_imgRank = GameUtils.GetChild<AorImage>(m_objItem, "Img_Rank");
        m_txtRank = GameUtils.GetChild<Text>(m_objItem, "Txt_Rank");
        m_txtName = GameUtils.GetChild<Text>(m_objItem, "Txt_Name");
        m_txtServer = GameUtils.GetChild<Text>(m_objItem, "Txt_Server");
        m_txtValue = GameUtils.GetChild<Text>(m_objItem, "Txt_Value");
    }

    public void UpdateView(CrossBattleSeasonUnionData data)
    {
        // Ranks of 3 and below show an icon named RankOrder_ followed by the rank and clear the
        // rank text.
        if(data.Rank <= 3)
        {
            m_imgRank.gameObject.SetActive(true);
            m_imgRank.LoadImage("Ui/TagIcon/TagIcon2_RGB", "RankOrder_" + data.Rank);
            m_txtRank.text = "";
        }
        else
        {
            m_imgRank.gameObject.SetActive(false);
            m_txtRank.text = data.Rank.ToString();
            // The digit count minus one shrinks the font by 5 and raises the text by 3 per extra
            // digit: rank 42 gives 1, so size 45 at y -15; rank 150 gives 2, so size 40 at y -12.
            int fontSub = (int)Math.Log10(data.Rank);
            m_txtRank.fontSize = 50 - (fontSub * 5);
            m_txtRank.transform.localPosition = new Vector3(-152, -18 + fontSub * 3);
        }
        m_txtName.text = data.UnionName;
        m_txtValue.text = data.Value.ToString();
        m_txtServer.text = data.ServerName;
    }
}
