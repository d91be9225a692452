/*
 * Holds, in a lazily created singleton, an award list keyed by country. It also sends a country
 * choice over LoginNet and records that choice on PlayerModel when the send succeeds.
 */
using UnityEngine;
using System.Collections.Generic;
using YoukiaCore;

public class RoleCreateModel{
	private static RoleCreateModel m_Instance;
	public static RoleCreateModel Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new RoleCreateModel();
			}
			return m_Instance;
		}
	}

	// 服务器返回推荐章印列表
	private Dictionary<PlayerCountry,List<AwardData>> m_CountryAward;
	public Dictionary<PlayerCountry,List<AwardData>> CountryAward
	{
		get { return m_CountryAward; }
	}

	public RoleCreateModel(){}

	public void Dispose()
	{
        if(m_CountryAward != null)
		{
		    m_CountryAward.Clear();
        }
		m_Instance = null;
	}

	public void SetCountryAward(PlayerCountry country,List<AwardData> awardList)
	{
		// Each valid call replaces the whole dictionary, so only the latest country's list is
		// kept; None leaves the previous one.
		if(country != PlayerCountry.None)
		{
			m_CountryAward = new Dictionary<PlayerCountry, List<AwardData>>();
			m_CountryAward[country] = awardList;
		}
	}
	public void SelectCountry(int country ,CallBack<bool> callBack)
	{
		GameNetBase.getNet<LoginNet>().SelectCountry(country, delegate(bool state) {
			// The callback runs on failure too, receiving false.
			if(state)
			{
				PlayerModel.Inst.Country = (PlayerCountry)country;
			}
			if(callBack != null)
			{
				callBack(state);
			}
		});        
	}
}
