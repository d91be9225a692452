/// <summary>
/// Client-side state of one shop: the goods on sale, how often each has been bought, and the
/// refresh counters. ParseShopData or ParseHalfPriceShopData fills it from a server reply,
/// rebuilding GoodsList and BoughtGoodsList keyed by id. Queries then find goods by id in those
/// lists and combine limits from the shop config, the VIP config and the server with the bought
/// counts. Buy updates the local counts after a purchase, and refresh timing is asked of ShopModel
/// by shop type.
/// </summary>
public class ShopData
{
	public readonly Def.ShopType shopType;

	/// <summary>
	/// Set only through OnAllowRefresh and read through NeedRefresh.
	/// </summary>
	private bool m_needRefresh = false;
	public bool NeedRefresh
	{
		get
		{
			return m_needRefresh;
		}
	}

	public System.Collections.Generic.List<ShopGoodsData> GoodsList = new System.Collections.Generic.List<ShopGoodsData>();

	public System.Collections.Generic.List<ShopBoughtGoodsData> BoughtGoodsList = new System.Collections.Generic.List<ShopBoughtGoodsData>();

	public int UseFreeRefreshCount;

	public int RefreshedCount;

	public int RmbRefCount;

	public long LastRefreshTime;

	public ShopData(Def.ShopType _shopType)
	{
		this.shopType = _shopType;
	}
	/// <summary>
	/// Reads the reply by position. Element 0 is [goods ids, hot ids, rebate rows], 1 holds the
	/// bought-count rows and 2 the server-limit rows. After these come free refreshes used, last
	/// refresh time, refresh count and paid refresh count. index++ steps through them, so the order
	/// of the reads must match the reply.
	/// </summary>
	public void ParseShopData(ErlArray erlArray)
	{
		int index = 0;
		System.Collections.Generic.Dictionary<long, ShopGoodsData> goodsDic = new System.Collections.Generic.Dictionary<long, ShopGoodsData>();
		ErlArray goodsInfo = erlArray.Value[(index++)] as ErlArray;
		ErlArray goodsIds = goodsInfo.Value[0] as ErlArray;
		for (int i = 0; i < goodsIds.Value.Length; i++)
		{
			ShopGoodsData shopGoodsData = new ShopGoodsData();
			shopGoodsData.id = GameUtils.Str2Long(goodsIds.Value[i].getValueString());
			// A repeated id replaces the earlier entry, so each id appears once in GoodsList.
			goodsDic[shopGoodsData.id] = shopGoodsData;
		}
		ErlArray hotIds = goodsInfo.Value[1] as ErlArray;
		for (int j = 0; j < hotIds.Value.Length; j++)
		{
			long hotId = GameUtils.Str2Long(hotIds.Value[j].getValueString());
			// Hot ids and rebate ids that are not among the goods on sale are skipped.
			if (goodsDic.ContainsKey(hotId))
			{
				goodsDic[hotId].hot = true;
			}
		}
		ErlArray rebates = goodsInfo.Value[2] as ErlArray;
		for (int k = 0; k < rebates.Value.Length; k++)
		{
			ErlArray rebateInfo = rebates.Value[k] as ErlArray;
			long rebateId = GameUtils.Str2Long(rebateInfo.Value[0].getValueString());
			if (goodsDic.ContainsKey(rebateId))
			{
				// The rebate arrives scaled by 10000, so 8000 becomes 0.8. Fields 2 and 3 are the
				// window start and end that IsInRebate compares with the current second time.
				goodsDic[rebateId].Rebate = (float)GameUtils.Str2Int(rebateInfo.Value[1].getValueString()) / 10000f;
				goodsDic[rebateId].rebateStartTime = GameUtils.Str2Int(rebateInfo.Value[2].getValueString());
				goodsDic[rebateId].rebateEndTime = GameUtils.Str2Int(rebateInfo.Value[3].getValueString());
			}
		}
		this.GoodsList = new System.Collections.Generic.List<ShopGoodsData>(goodsDic.Values);
		System.Collections.Generic.Dictionary<long, ShopBoughtGoodsData> boughtDic = new System.Collections.Generic.Dictionary<long, ShopBoughtGoodsData>();
		ErlArray boughtTimes = erlArray.Value[(index++)] as ErlArray;
		for (int m = 0; m < boughtTimes.Value.Length; m++)
		{
			ErlArray boughtInfo = boughtTimes.Value[m] as ErlArray;
			long boughtId = GameUtils.Str2Long(boughtInfo.Value[0].getValueString());
			// Several rows may name the same id; they all update one shared record.
			if (!boughtDic.ContainsKey(boughtId))
			{
				boughtDic.Add(boughtId, new ShopBoughtGoodsData());
				boughtDic[boughtId].id = boughtId;
			}
			// Row length picks the counter. Three fields set the daily count from field 2, and two
			// fields set the player count from field 1. Any other length only creates the record.
			if (boughtInfo.Value.Length.Equals(3))
			{
				boughtDic[boughtId].timesDic[ShopBoughtGoodsData.BuyTimesType.day] = GameUtils.Str2Int(boughtInfo.Value[2].getValueString());
			}
			else if (boughtInfo.Value.Length.Equals(2))
			{
				boughtDic[boughtId].timesDic[ShopBoughtGoodsData.BuyTimesType.player] = GameUtils.Str2Int(boughtInfo.Value[1].getValueString());
			}
		}
		ErlArray serviceLimits = erlArray.Value[(index++)] as ErlArray;
		for (int n = 0; n < serviceLimits.Value.Length; n++)
		{
			ErlArray limitInfo = serviceLimits.Value[n] as ErlArray;
			long limitId = GameUtils.Str2Long(limitInfo.Value[0].getValueString());
			if (!boughtDic.ContainsKey(limitId))
			{
				boughtDic.Add(limitId, new ShopBoughtGoodsData());
				boughtDic[limitId].id = limitId;
			}
			// Rows are [id, server limit, server bought count]. The limit is also copied to the
			// matching goods entry, because CanBuyCount and MaxBuyCount read it from there.
			boughtDic[limitId].times_Service_Limit = GameUtils.Str2Int(limitInfo.Value[1].getValueString());
			if (goodsDic.ContainsKey(limitId))
			{
				goodsDic[limitId].times_Service_Limit = boughtDic[limitId].times_Service_Limit;
			}
			boughtDic[limitId].timesDic[ShopBoughtGoodsData.BuyTimesType.service] = GameUtils.Str2Int(limitInfo.Value[2].getValueString());
		}
		this.BoughtGoodsList = new System.Collections.Generic.List<ShopBoughtGoodsData>(boughtDic.Values);
		// The four trailing values are read in reply order after the three lists.
		this.UseFreeRefreshCount = GameUtils.Str2Int(erlArray.Value[index++].getValueString());
		this.LastRefreshTime = GameUtils.GetSecondsOfDay(GameUtils.Str2Long(erlArray.Value[index++].getValueString()));
		this.RefreshedCount = GameUtils.Str2Int(erlArray.Value[index++].getValueString());
		this.RmbRefCount = GameUtils.Str2Int(erlArray.Value[index++].getValueString());
	}

	/// <summary>
	/// Each element is [id, server limit, server bought count, player bought count]. Every id
	/// becomes both a goods entry and a bought record, and the daily count stays 0.
	/// </summary>
	public void ParseHalfPriceShopData(ErlArray erlArray)
	{
		System.Collections.Generic.Dictionary<long, ShopGoodsData> goodsDic = new System.Collections.Generic.Dictionary<long, ShopGoodsData>();
		System.Collections.Generic.Dictionary<long, ShopBoughtGoodsData> boughtDic = new System.Collections.Generic.Dictionary<long, ShopBoughtGoodsData>();
		for (int i = 0; i < erlArray.Value.Length; i++)
		{
			ErlArray itemInfo = erlArray.Value[i] as ErlArray;
			long sid = GameUtils.Str2Long(itemInfo.Value[0].getValueString());
			ShopGoodsData shopGoodsData = new ShopGoodsData();
			shopGoodsData.id = sid;
			goodsDic[shopGoodsData.id] = shopGoodsData;
			if (!boughtDic.ContainsKey(sid))
			{
				boughtDic.Add(sid, new ShopBoughtGoodsData());
				boughtDic[sid].id = sid;
			}
			boughtDic[sid].times_Service_Limit = GameUtils.Str2Int(itemInfo.Value[1].getValueString());
			goodsDic[sid].times_Service_Limit = boughtDic[sid].times_Service_Limit;
			boughtDic[sid].timesDic[ShopBoughtGoodsData.BuyTimesType.service] = GameUtils.Str2Int(itemInfo.Value[2].getValueString());
			boughtDic[sid].timesDic[ShopBoughtGoodsData.BuyTimesType.player] = GameUtils.Str2Int(itemInfo.Value[3].getValueString());
		}
		this.GoodsList = new System.Collections.Generic.List<ShopGoodsData>(goodsDic.Values);
		this.BoughtGoodsList = new System.Collections.Generic.List<ShopBoughtGoodsData>(boughtDic.Values);
	}

	public void OnAllowRefresh(bool value)
	{
		this.m_needRefresh = value;
	}

	/// <summary>
	/// An id missing from GoodsList logs a warning and returns false. An id on sale with no bought
	/// record has no purchases yet and returns true.
	/// </summary>
	public bool IsAbleToBuy(long id, bool needHint = false, string HintAddition = "")
	{
		ShopGoodsData shopGoodsData = this.GoodsList.Find((ShopGoodsData goods) => goods.id.Equals(id));
		if (shopGoodsData == null)
		{
			YoukiaCore.Log.Warning(new string[]
			{
				"此商品不在售货列表中：" + id
			});
			return false;
		}
		ShopBoughtGoodsData shopBoughtGoodsData = this.BoughtGoodsList.Find((ShopBoughtGoodsData goods) => goods.id.Equals(id));
		if (shopBoughtGoodsData == null)
		{
			return true;
		}
		return shopBoughtGoodsData.CanBuy(needHint, HintAddition);
	}

	/// <summary>
	/// Returns 0 for an id with no bought record.
	/// </summary>
	public int BoughtCount(long id, ShopBoughtGoodsData.BuyTimesType type)
	{
		ShopBoughtGoodsData shopBoughtGoodsData = this.BoughtGoodsList.Find((ShopBoughtGoodsData goods) => goods.id.Equals(id));
		if (shopBoughtGoodsData == null)
		{
			return 0;
		}
		return shopBoughtGoodsData.timesDic[type];
	}

	/// <summary>
	/// Works out the purchases left: each non-zero limit minus its bought count caps max. Example:
	/// max 99, daily limit 5 with 2 bought and no player or server limit gives 3. A count above its
	/// limit gives a negative result. The id must be in GoodsList, because its config is read
	/// without a check.
	/// </summary>
	public int CanBuyCount(long id, int max = 99)
	{
		ShopGoodsData shopGoodsData = this.GoodsList.Find((ShopGoodsData goods) => goods.id.Equals(id));
		ShopBoughtGoodsData shopBoughtGoodsData = this.BoughtGoodsList.Find((ShopBoughtGoodsData goods) => goods.id.Equals(id));
		int vipLimit = 0;
		// Same VIP row scan as in CanBuy; a positive VIP limit replaces the daily limit below.
		long[][] affectShopGoodsBuyLimit = VIPModel.Inst.GetCurrentBaseConfig().AffectShopGoodsBuyLimit;
		if (affectShopGoodsBuyLimit.Length != 0 && affectShopGoodsBuyLimit[0].Length > 1)
		{
			for (int i = 0; i < affectShopGoodsBuyLimit.Length; i++)
			{
				long limitId = affectShopGoodsBuyLimit[i][0];
				long limitCount = affectShopGoodsBuyLimit[i][1];
				if (id == limitId)
				{
					vipLimit = (int)limitCount;
					break;
				}
			}
		}
		int dayLimit = shopGoodsData.Config.limitCount[0];
		int playerLimit = shopGoodsData.Config.limitCount[1];
		int serviceLimit = shopGoodsData.times_Service_Limit;
		if (vipLimit > 0)
		{
			dayLimit = vipLimit;
		}
		if (dayLimit != 0)
		{
			dayLimit -= ((shopBoughtGoodsData == null) ? 0 : shopBoughtGoodsData.timesDic[ShopBoughtGoodsData.BuyTimesType.day]);
			max = UnityEngine.Mathf.Min(max, dayLimit);
		}
		if (playerLimit != 0)
		{
			playerLimit -= ((shopBoughtGoodsData == null) ? 0 : shopBoughtGoodsData.timesDic[ShopBoughtGoodsData.BuyTimesType.player]);
			max = UnityEngine.Mathf.Min(max, playerLimit);
		}
		if (serviceLimit != 0)
		{
			serviceLimit -= ((shopBoughtGoodsData == null) ? 0 : shopBoughtGoodsData.timesDic[ShopBoughtGoodsData.BuyTimesType.service]);
			max = UnityEngine.Mathf.Min(max, serviceLimit);
		}
		return max;
	}

	/// <summary>
	/// Works like CanBuyCount but without subtracting bought counts, so it gives the full cap
	/// before any purchase.
	/// </summary>
	public int MaxBuyCount(long id, int max = 99)
	{
		ShopGoodsData shopGoodsData = this.GoodsList.Find((ShopGoodsData goods) => goods.id.Equals(id));
		int vipLimit = 0;
		long[][] affectShopGoodsBuyLimit = VIPModel.Inst.GetCurrentBaseConfig().AffectShopGoodsBuyLimit;
		if (affectShopGoodsBuyLimit.Length != 0 && affectShopGoodsBuyLimit[0].Length > 1)
		{
			for (int i = 0; i < affectShopGoodsBuyLimit.Length; i++)
			{
				long limitId = affectShopGoodsBuyLimit[i][0];
				long limitCount = affectShopGoodsBuyLimit[i][1];
				if (id == limitId)
				{
					vipLimit = (int)limitCount;
					break;
				}
			}
		}
		int dayLimit = shopGoodsData.Config.limitCount[0];
		int playerLimit = shopGoodsData.Config.limitCount[1];
		int serviceLimit = shopGoodsData.times_Service_Limit;
		if (vipLimit > 0)
		{
			dayLimit = vipLimit;
		}
		if (dayLimit != 0)
		{
			max = UnityEngine.Mathf.Min(max, dayLimit);
		}
		if (playerLimit != 0)
		{
			max = UnityEngine.Mathf.Min(max, playerLimit);
		}
		if (serviceLimit != 0)
		{
			max = UnityEngine.Mathf.Min(max, serviceLimit);
		}
		return max;
	}

	/// <summary>
	/// Prices are tiered by purchase number: config price[n] is the price of the next buy after n
	/// earlier ones in the chosen counter, and past the end the last price repeats. Example: price
	/// {10, 20, 30}, 1 bought and buyCount 3 give 20 + 30 + 30 = 80.
	/// </summary>
	public int OnNeedToCost(long id, bool needCalcRebate = true, int buyCount = 1, ShopBoughtGoodsData.BuyTimesType buyTimeType = ShopBoughtGoodsData.BuyTimesType.day)
	{
		ShopGoodsData shopGoodsData = this.GoodsList.Find((ShopGoodsData goods) => goods.id.Equals(id));
		int boughtTimes = 0;
		ShopBoughtGoodsData shopBoughtGoodsData = this.BoughtGoodsList.Find((ShopBoughtGoodsData goods) => goods.id.Equals(id));
		if (shopBoughtGoodsData != null)
		{
			boughtTimes = shopBoughtGoodsData.timesDic[buyTimeType];
		}
		int cost = 0;
		for (int i = 0; i < buyCount; i++)
		{
			// Clamps the index to the last tier; boughtTimes keeps rising but is pulled back on
			// each pass.
			if (shopGoodsData.Config.price.Length <= boughtTimes)
			{
				boughtTimes = shopGoodsData.Config.price.Length - 1;
			}
			cost += shopGoodsData.Config.price[boughtTimes];
			boughtTimes++;
		}
		// The discount applies to the total and rounds up, so 0.75 of 81 is 60.75, charged as 61.
		if (shopGoodsData.IsInRebate && needCalcRebate)
		{
			float rebateCost = (float)cost * shopGoodsData.Rebate;
			cost = UnityEngine.Mathf.CeilToInt(rebateCost);
		}
		return cost;
	}

	/// <summary>
	/// Keeps local counts in step after a purchase. An existing record gains num on all three
	/// counters. A new record starts through the constructor with day and player at num and service
	/// at 0.
	/// </summary>
	public void Buy(long sid, int num)
	{
		ShopBoughtGoodsData shopBoughtGoodsData = this.BoughtGoodsList.Find((ShopBoughtGoodsData goods) => goods.id.Equals(sid));
		if (shopBoughtGoodsData != null)
		{
			shopBoughtGoodsData.AddTimes(num);
		}
		else
		{
			this.BoughtGoodsList.Add(new ShopBoughtGoodsData(sid, num, 0, 0));
		}
	}
	/// <summary>
	/// Delegates to ShopModel for this shop's type, passing 0.
	/// </summary>
	public int OnGetRemainRefreshTime()
	{
		return ShopModel.Instance.OnGetRemainRefreshTime(this.shopType, 0L);
	}
}
