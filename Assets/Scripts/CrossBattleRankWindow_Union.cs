/*
 * Shows a union ranking list for a chosen rank type, season and round. UpdateView first shows the
 * title group whose index equals the rank type's integer value and hides the others. It then asks
 * the rank model for the list data through a callback. That callback stores the data and restarts
 * the scroll list with the number of union entries. The scroll list calls RefreshItem for each
 * visible row, which reads the stored data by index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CrossBattleRankWindow_Union
{
    GameObject m_objWgt;
    CrossBattleRankWindow m_parent;

    MyScrollList m_kMyScrollList;
    /// <summary>
    /// One title group per rank type, found as Top/1 to Top/3 and stored at indices 0 to 2.
    /// </summary>
    GameObject[] m_objTitleGroup = new GameObject[3];

    CrossBattleRankData m_nCurRankData;

    public CrossBattleRankWindow_Union(GameObject obj,CrossBattleRankWindow parent)
    {
        m_objWgt = obj;
        m_parent = parent;

        m_kMyScrollList = GameUtils.GetChild<MyScrollList>(m_objWgt, "ScrollList");

        for (int i = 0; i < 3; i++)
        {
            m_objTitleGroup[i] = GameUtils.GetChild(m_objWgt, string.Format("Top/{0}", i + 1));
        }
    }

    public void UpdateView(CrossBattleRankType rankType, int curSeason,int curRound)
    {
        for (int i = 0; i < 3; i++)
        {
            // Example: a rank type whose value is 1 activates only Top/2. A value outside 0 to 2
            // hides all three groups.
            if((int)rankType == i)
            {
                m_objTitleGroup[i].SetActive(true);
            }
            else
            {
                m_objTitleGroup[i].SetActive(false);
            }
        }

        CrossBattleRankModel.Instance.GetCrossBattleRankListData(CrossBattleRankSourceType.Union, rankType, curSeason, curRound, (data) => 
        {
            // Kept in a field because RefreshItem runs later, from the scroll list, and must read
            // the same data the row count came from.
            m_nCurRankData = data;
            m_kMyScrollList.StartUpdataDragInfo(m_nCurRankData.UnionRankList.Count, RefreshItem, "TSUprefabs/CrossBattleView/CrossBattleRankWindow/CrossBattleRank_UnionItem", 0);
        });
    }

    /// <summary>
    /// The index is the row's position in UnionRankList.
    /// </summary>
    void RefreshItem(Transform obj, int index)
    {
        CrossBattleRankUnionItem item = obj.GetComponent<CrossBattleRankUnionItem>();
        item.UpdateItem(m_nCurRankData.UnionRankList[index]);
    }

    public void Show()
    {
        m_objWgt.SetActive(true);
    }

    public void Hide()
    {
        m_objWgt.SetActive(false);
    }
}
