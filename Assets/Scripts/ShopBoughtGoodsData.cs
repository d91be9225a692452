/// <summary>
/// Tracks how many times one shop entry has been bought under three counters (per day, per player,
/// server-wide) and decides whether another purchase is allowed. Counts come in through the
/// constructors or are written straight into timesDic by the shop parser. They grow through
/// AddTimes after a purchase. CanBuy reads them against limits from the entry's shop config, the
/// current VIP config and times_Service_Limit. Both configs are looked up by id on first access and
/// then cached.
/// </summary>
public class ShopBoughtGoodsData
{
	public enum BuyTimesType
	{
		day,
		player,
		service
	}

	public long id;

	/// <summary>
	/// Holds one counter per enum value. InitTimesDic must run first so every key exists; otherwise
	/// the indexer reads in AddTimes and CanBuy throw.
	/// </summary>
	public System.Collections.Generic.Dictionary<ShopBoughtGoodsData.BuyTimesType, int> timesDic;

	/// <summary>
	/// Server-wide cap; a value of 0 or less means CanBuy does not check it.
	/// </summary>
	public int times_Service_Limit;

	private ShopGoodsConfig _config;

	private ItemConfig _goodsconfig;

	public long goodsId
	{
		get
		{
			return this.Config.goodsId;
		}
	}

	public void InitTimesDic()
	{
		this.timesDic = new System.Collections.Generic.Dictionary<ShopBoughtGoodsData.BuyTimesType, int>();
		System.Array values = System.Enum.GetValues(typeof(ShopBoughtGoodsData.BuyTimesType));
		for (int i = 0; i < values.Length; i++)
		{
			this.timesDic.Add((ShopBoughtGoodsData.BuyTimesType)values.GetValue(i), 0);
		}
	}

	/// <summary>
	/// A count of zero or less is logged and ignored, leaving all three counters unchanged;
	/// otherwise the same amount is added to each counter.
	/// </summary>
	public void AddTimes(int times = 1)
	{
		if (times <= 0)
		{
			YoukiaCore.Log.Warning(new string[]
			{
				"添加道具已购买次数错误:" + times
			});
			return;
		}
		this.timesDic[ShopBoughtGoodsData.BuyTimesType.day] += times;
		this.timesDic[ShopBoughtGoodsData.BuyTimesType.player] += times;
		this.timesDic[ShopBoughtGoodsData.BuyTimesType.service] += times;
	}

	public ShopGoodsConfig Config
	{
		get
		{
			if (this._config == null)
			{
				this._config = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<ShopGoodsConfig>(this.id, null);
			}
			return this._config;
		}
	}

	public ItemConfig GoodsConfig
	{
		get
		{
			if (this._goodsconfig == null)
			{
				this._goodsconfig = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<ItemConfig>(this.goodsId, null);
			}
			return this._goodsconfig;
		}
	}

	public bool CanBuy(bool needHint = false, string HintAddition = "")
	{
		// Checks run in the order server, player, daily, and the first limit already reached
		// returns false. The hint only shows when needHint is true.
		if (this.times_Service_Limit > 0 && this.timesDic[ShopBoughtGoodsData.BuyTimesType.service] >= this.times_Service_Limit)
		{
			if (needHint)
			{
				PopViewManager.Instance.ShowFloatView(Lang.get("ShopModel_1", new object[0]), 0.5f, 0f, false);
			}
			return false;
		}
		if (this.Config.limitCount[1] > 0 && this.timesDic[ShopBoughtGoodsData.BuyTimesType.player] >= this.Config.limitCount[1])
		{
			if (needHint)
			{
				PopViewManager.Instance.ShowFloatView(Lang.get("ShopModel_2", new object[0]), 0.5f, 0f, false);
			}
			return false;
		}
		int vipLimit = 0;
		// The current VIP level's table holds rows of [shop id, daily limit] and is scanned only
		// when its first row has both columns. Example: a row {id, 5} makes the daily cap 5
		// whatever limitCount[0] says.
		long[][] affectShopGoodsBuyLimit = VIPModel.Inst.GetCurrentBaseConfig().AffectShopGoodsBuyLimit;
		if (affectShopGoodsBuyLimit.Length != 0 && affectShopGoodsBuyLimit[0].Length > 1)
		{
			for (int i = 0; i < affectShopGoodsBuyLimit.Length; i++)
			{
				if (this.id == affectShopGoodsBuyLimit[i][0])
				{
					vipLimit = (int)affectShopGoodsBuyLimit[i][1];
					break;
				}
			}
		}
		// A VIP limit above 0 replaces the config's daily limit (limitCount[0]); only when there
		// is none does the config value apply.
		if (vipLimit > 0)
		{
			if (this.timesDic[ShopBoughtGoodsData.BuyTimesType.day] >= vipLimit)
			{
				if (needHint)
				{
					string coloredName = ColorTools.HandlerTextAddColorForquality(this.GoodsConfig.quality, this.GoodsConfig.name);
					PopViewManager.Instance.ShowFloatView(coloredName + Lang.get("ShopModel_3", new object[0]) + HintAddition, 0.5f, 0f, false);
				}
				return false;
			}
		}
		else if (this.Config.limitCount[0] > 0 && this.timesDic[ShopBoughtGoodsData.BuyTimesType.day] >= this.Config.limitCount[0])
		{
			if (needHint)
			{
				string coloredName = ColorTools.HandlerTextAddColorForquality(this.GoodsConfig.quality, this.GoodsConfig.name);
				PopViewManager.Instance.ShowFloatView(coloredName + Lang.get("ShopModel_3", new object[0]) + HintAddition, 0.5f, 0f, false);
			}
			return false;
		}
		return true;
	}

	public ShopBoughtGoodsData()
	{
		this.InitTimesDic();
	}

	public ShopBoughtGoodsData(long id, int times_day, int times_player = 0, int times_service = 0)
	{
		this.InitTimesDic();
		this.id = id;
		this.timesDic[ShopBoughtGoodsData.BuyTimesType.day] = times_day;
		// Player and service counts take the larger of their own parameter and the one before it.
		// Service compares the times_player parameter, not the raised player value, so (id, 3)
		// gives day 3, player 3, service 0.
		this.timesDic[ShopBoughtGoodsData.BuyTimesType.player] = UnityEngine.Mathf.Max(times_day, times_player);
		this.timesDic[ShopBoughtGoodsData.BuyTimesType.service] = UnityEngine.Mathf.Max(times_player, times_service);
	}
}
