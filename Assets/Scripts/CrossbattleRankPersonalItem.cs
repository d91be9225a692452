/*
 * One row of the personal ranking list. OnAwake caches five Text children by name, and UpdateItem
 * fills them from a CrossBattleRankSpecPersonalData.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;

public class CrossbattleRankPersonalItem : MonoSwitch
{
    private GameObject m_objItem;
    private Text m_txtRank;
    private Text m_txtName;
    private Text m_txtUnionName;
    private Text m_txtBattleFieldGroupName;
    private Text m_txtValue;

    public override void OnAwake()
    {
        base.OnAwake();
        m_objItem = gameObject;
        m_txtRank = GameUtils.GetChild<Text>(m_objItem, "Rank");
        m_txtName = GameUtils.GetChild<Text>(m_objItem, "Name");
        m_txtUnionName = GameUtils.GetChild<Text>(m_objItem, "UnionName");
        m_txtBattleFieldGroupName = GameUtils.GetChild<Text>(m_objItem, "BattleFieldGroup");
        m_txtValue = GameUtils.GetChild<Text>(m_objItem, "Value");
    }

    public void UpdateItem(CrossBattleRankSpecPersonalData data)
    {
        var mRank = data.Rank;
        m_txtRank.text = mRank.ToString();
        // Each extra digit lowers the font size by 10. Rank 9 gives size 60, rank 10 gives 50 and
        // rank 100 gives 40.
        var mExp = (int)System.Math.Log10(mRank);
        m_txtRank.fontSize = 60 - mExp * 10;
        m_txtName.text = data.Name;
        m_txtUnionName.text = data.UnionName;
        m_txtBattleFieldGroupName.text = data.BattleFieldName;
        m_txtValue.text = data.Value.ToString();
    }
}
