/// <summary>
/// Describes one entry on sale in a shop: its id, hot flag, rebate and rebate window, server limit,
/// and configs looked up on first use. Rebate falls back to the config's discount when no value was
/// set, and IsInRebate adds the time window for ShopData.OnNeedToCost. VIP-based purchase caps are
/// gathered from every VIP config on first use. They are cached in a dictionary keyed by the VIP
/// config's array index, which CanBuyVipLv, IsVipLimitBuy and GetNextVipLimit read.
/// </summary>
public class ShopGoodsData
{
	public long id;

	public bool hot;

	private float rebate;

	public int rebateStartTime;

	public int rebateEndTime;

	public int times_Service_Limit;

	public int vipLevelLimit;

	private ShopGoodsConfig _config;

	private ItemConfig _goodsconfig;

	private System.Collections.Generic.Dictionary<int, int> vipLimitDic;

	public long goodsId
	{
		get
		{
			return this.Config.goodsId;
		}
	}

	/// <summary>
	/// A stored 0 means no rebate was set, so the config's Discount is returned instead.
	/// </summary>
	public float Rebate
	{
		get
		{
			if (this.rebate == 0f)
			{
				return ((float)this.Config.Discount);
			}
			return this.rebate;
		}
		set
		{
			this.rebate = value;
		}
	}

	public int Count = 1;

	/// <summary>
	/// -1 marks that CanBuyVipLv has not been computed yet.
	/// </summary>
	public int canBuyVipLv = -1;

	public ShopGoodsData()
	{
	}

	public ShopGoodsData(long id, bool hot, float rebate)
	{
		this.id = id;
		this.hot = hot;
		this.Rebate = rebate;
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
	/// <summary>
	/// Tries the item, role and equipment tables in that order and caches the first hit. If no
	/// table holds goodsId, the result stays null and the lookup repeats on the next access.
	/// </summary>
	public ItemConfig GoodsConfig
	{
		get
		{
			if (this._goodsconfig == null)
			{
				YoukiaCore.ConfigManager.IsDebug = false;
				if (YoukiaCore.ConfigManager.Instance.Contains<ItemConfig>(this.goodsId))
				{
					this._goodsconfig = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<ItemConfig>(this.goodsId, null);
				}
				else if (YoukiaCore.ConfigManager.Instance.Contains<RoleConfig>(this.goodsId))
				{
					this._goodsconfig = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<RoleConfig>(this.goodsId, null);
				}
				else if (YoukiaCore.ConfigManager.Instance.Contains<EquipConfig>(this.goodsId))
				{
					this._goodsconfig = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<EquipConfig>(this.goodsId, null);
					YoukiaCore.ConfigManager.IsDebug = true;
				}
			}
			return this._goodsconfig;
		}
	}

	public string GetRebateStr
	{
		get
		{
			// Shown in tenths and truncated, so a rebate of 0.75 gives 7 followed by the localized
			// suffix.
			return ((int)(this.Rebate * 10f)).ToString() + Lang.get("Shop_zhe", new object[0]);
		}
	}

	private bool HasRebate
	{
		get
		{
			// Only a factor below 1 that is not 0 counts as a discount.
			return this.Rebate < 1f && this.Rebate != 0f;
		}
	}

	public bool IsInRebate
	{
		get
		{
			int secondTime = YoukiaCore.TimeKit.GetSecondTime();
			// A positive end time bounds the window on both sides, inclusive. An end of 0 or less
			// leaves it open from the start onward.
			if (this.rebateEndTime > 0)
			{
				return this.HasRebate && this.rebateStartTime <= secondTime && this.rebateEndTime >= secondTime;
			}
			return this.HasRebate && this.rebateStartTime <= secondTime;
		}
	}

	public bool IsInRebateLimitTime
	{
		get
		{
			return this.IsInRebate && this.rebateEndTime > 0;
		}
	}

	public int VipLevelLimitBuy
	{
		get
		{
			return this.Config.vipLevelLimit;
		}
	}

	public bool IsLimitBuy
	{
		get
		{
			// A positive sum of daily, player and server limits, or any VIP cap, marks the entry
			// as limited.
			return this.IsVipLimitBuy || this.Config.limitCount[0] + this.Config.limitCount[1] + this.times_Service_Limit > 0;
		}
	}

	public bool IsVipLimitBuy
	{
		get
		{
			return this.GetVipLimitDic.Count > 0;
		}
	}

	public int CanBuyVipLv
	{
		get
		{
			if (this.canBuyVipLv != -1)
			{
				return this.canBuyVipLv;
			}
			if (this.GetVipLimitDic.Count == 0)
			{
				this.canBuyVipLv = 0;
			}
			else
			{
				// Takes the first key in the dictionary's key order; the result is 0 when no VIP
				// cap exists.
				this.canBuyVipLv = new System.Collections.Generic.List<int>(this.GetVipLimitDic.Keys)[0];
			}
			return this.canBuyVipLv;
		}
	}

	public bool IsRoleCardShopData()
	{
		return this.GoodsConfig.bagType == 4;
	}

	public bool IsRoleCardPartShopData()
	{
		return this.GoodsConfig.bagType == 3;
	}

	/// <summary>
	/// Keys are indices into the VipConfig array and values are the cap for this id. Each config is
	/// scanned only if its first row has both columns, and it adds at most its first matching row.
	/// </summary>
	private void InitVipLimitDic()
	{
		this.vipLimitDic = new System.Collections.Generic.Dictionary<int, int>();
		VipConfig[] configDic = YoukiaCore.ConfigManager.Instance.GetConfigDic<VipConfig>();
		for (int i = 0; i < configDic.Length; i++)
		{
			long[][] affectShopGoodsBuyLimit = configDic[i].AffectShopGoodsBuyLimit;
			if (affectShopGoodsBuyLimit.Length != 0 && affectShopGoodsBuyLimit[0].Length > 1)
			{
				for (int j = 0; j < affectShopGoodsBuyLimit.Length; j++)
				{
					long limitId = affectShopGoodsBuyLimit[j][0];
					if (this.id == limitId)
					{
						int limitCount = (int)affectShopGoodsBuyLimit[j][1];
						this.vipLimitDic.Add(i, limitCount);
						break;
					}
				}
			}
		}
	}

	public System.Collections.Generic.Dictionary<int, int> GetVipLimitDic
	{
		get
		{
			if (this.vipLimitDic == null)
			{
				this.InitVipLimitDic();
			}
			return this.vipLimitDic;
		}
	}

	/// <summary>
	/// Walks the keys in order, remembering the cap of each level at or below the player's VIP
	/// level. It returns the first higher level whose cap exceeds the remembered one. Example:
	/// {0:2, 1:2, 2:5} with the player at level 1 yields (2, 5); it returns false when no such
	/// level exists.
	/// </summary>
	public bool GetNextVipLimit(out System.Collections.Generic.KeyValuePair<int, int> _OutValue)
	{
		_OutValue = default(System.Collections.Generic.KeyValuePair<int, int>);
		if (!this.IsVipLimitBuy)
		{
			return false;
		}
		System.Collections.Generic.List<int> vipLvs = new System.Collections.Generic.List<int>(this.GetVipLimitDic.Keys);
		int limit = 0;
		for (int i = 0; i < vipLvs.Count; i++)
		{
			int key = vipLvs[i];
			if (key <= PlayerModel.Inst.VipLv)
			{
				limit = this.GetVipLimitDic[key];
			}
			else if (key > PlayerModel.Inst.VipLv && this.GetVipLimitDic[key] > limit)
			{
				limit = this.GetVipLimitDic[key];
				_OutValue = new System.Collections.Generic.KeyValuePair<int, int>(key, limit);
				return true;
			}
		}
		return false;
	}
}
