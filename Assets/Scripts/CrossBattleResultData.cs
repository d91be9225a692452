/*
 * Parses a cross-server battle result reply into one season total and a list of per-round results.
 * Each result holds a union rank, a personal rank and a personal score. Round lookups scan the
 * list and return 0 when the round is absent. That includes rounds whose three values were all
 * zero, since those rows are dropped while parsing.
 */
using System.Collections.Generic;

public class CrossBattleResultData
{
    /// <summary>
    /// The season total is stored with round number 0 and kept apart from the round list, so
    /// GetData never returns it.
    /// </summary>
    private CrossBattleResultRoundData m_nSeasonResultData;                                 //赛季结算
    private List<CrossBattleResultRoundData> m_nRoundResultData = new List<CrossBattleResultRoundData>();     //轮次结算

    /// <summary>
    /// array[0] is the season triple and array[1] a list of round triples in round order. Every
    /// value is read through its string form and Str2Int.
    /// </summary>
    public CrossBattleResultData(ErlArray array)
    {
        //总的
        ErlArray seasonArray = array.Value[0] as ErlArray;
        int seasonUnionRank = GameUtils.Str2Int(seasonArray.Value[0].getValueString());
        int seasonPersonalRank = GameUtils.Str2Int(seasonArray.Value[1].getValueString());
        int seasonPersonalScore = GameUtils.Str2Int(seasonArray.Value[2].getValueString());
        m_nSeasonResultData = new CrossBattleResultRoundData(0, seasonUnionRank, seasonPersonalRank, seasonPersonalScore);

        //各轮次的数据
		ErlArray roundArrays = array.Value[1] as ErlArray;
        for (int i = 0; i < roundArrays.Value.Length; i++)
        {
            var roundArray = roundArrays.Value[i] as ErlArray;
            // The round number comes from position: the first row is round 1.
            int roundIndex = i + 1;
            int unionRank = GameUtils.Str2Int(roundArray.Value[0].getValueString());
            int personalRank = GameUtils.Str2Int(roundArray.Value[1].getValueString());
            int personalScore = GameUtils.Str2Int(roundArray.Value[2].getValueString());
            
			// Example: rows [3,10,500], [0,0,0] and [1,2,900] store rounds 1 and 3 only, so
			// GetUnionRankByRound(2) returns 0, the same as for a round never sent.
			if (unionRank == 0 && personalRank == 0 && personalScore == 0)
			{
				continue;
			}
			
            CrossBattleResultRoundData roundData = new CrossBattleResultRoundData(roundIndex, unionRank, personalRank, personalScore);
            m_nRoundResultData.Add(roundData);
        }
    }

    /// <summary>
    /// 得到某轮次的军团排名
    /// </summary>
    /// <param name="round"></param>
    /// <returns></returns>
    public int GetUnionRankByRound(int round)
    {
        CrossBattleResultRoundData rounddata = GetData(round);
        if (rounddata != null)
        {
 			return rounddata.m_nUnionRank;
        }
      
            return 0;
        
    }
    /// <summary>
    /// 得到某轮次的个人排名
    /// </summary>
    /// <param name="round"></param>
    /// <returns></returns>
    public int GetPersonalRankByRound(int round)
    {
         CrossBattleResultRoundData rounddata = GetData(round);
        if (rounddata != null)
        {
 			return rounddata.m_nPersonalRank;
        }
      
            return 0;
    }

    /// <summary>
    /// 得到某轮次的个人积分
    /// </summary>
    /// <param name="round"></param>
    /// <returns></returns>
    public int GetPersonalScoreByRound(int round)
    {
         CrossBattleResultRoundData rounddata = GetData(round);
        if (rounddata != null)
        {
 			return rounddata.m_nPersonalScore;
        }
      
            return 0;
    }

    //以下的是赛季数据
    /// <summary>
    /// 赛季军团排名
    /// </summary>
    /// <returns></returns>
    public int GetSeasonUnionRank()
    {
		if (m_nSeasonResultData != null)
		{
			return m_nSeasonResultData.m_nUnionRank;
		}
		return 0;
    }

    /// <summary>
    /// 赛季个人排名
    /// </summary>
    /// <returns></returns>
    public int GetSeasonPersonalRank()
    {
		if (m_nSeasonResultData != null)
		{
			return m_nSeasonResultData.m_nPersonalRank;
		}
		return 0;
    }

    /// <summary>
    /// 赛季个人积分
    /// </summary>
    /// <returns></returns>
    public int GetSeasonPersonalScore()
    {
	   if (m_nSeasonResultData != null)
		{
			return m_nSeasonResultData.m_nPersonalScore;
		}
		return 0;
    }

    /// <summary>
    /// Linear scan by round number. It returns null when nothing matches, which the round getters
    /// turn into 0.
    /// </summary>
    CrossBattleResultRoundData GetData(int round)
    {
        for (int i = 0; i < m_nRoundResultData.Count; i++)
        {
            if(m_nRoundResultData[i].m_nRound == round)
            {
                return m_nRoundResultData[i];
            }
        }
        return null;
    }
	private class CrossBattleResultRoundData
	{
		public int m_nRound;
		public int m_nUnionRank;
		public int m_nPersonalRank;
		public int m_nPersonalScore;
		
		public CrossBattleResultRoundData(int round, int unionRank, int personalRank, int personalScore)
		{
			m_nRound = round;
			m_nUnionRank = unionRank;
			m_nPersonalRank = personalRank;
			m_nPersonalScore = personalScore;
		}
	}
}
