/*
 * Maps shop types to the server's shop keys and sends shop list, buy, refresh and buy-and-use
 * requests. GetServerTypeWithShopType and GetShopTypeWithServerType are inverse over the ten
 * mapped shops; unmapped input is logged and yields an empty string one way and Def.ShopType.end
 * the other. ShopGet, ShopBuy and ShopRefresh take the server key as a string, so callers convert
 * first, while ShopBuyAndUse converts a Def.ShopType itself. OnShopChange registers a push
 * listener that marks a shop as refreshable and tells the UI to redraw.
 */
using YoukiaCore;

/// <summary>
/// 商店 网络
/// </summary>
public class ShopNet : GameNetBase
{
    /// <summary>
    /// 获取服务端需要的商店 ID
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static string GetServerTypeWithShopType(Def.ShopType type)
    {
        // Stays empty for Def.ShopType.end and any unlisted value, after the error is logged;
        // callers get an empty key rather than an exception.
        string key = string.Empty;
        switch (type)
        {
            case Def.ShopType.CardSoul:
                key = "card_soul";
                break;
            case Def.ShopType.HorseSoul:
                key = "horse_soul";
                break;
            case Def.ShopType.FlareSoul:
                key = "flare_soul";
                break;
			case Def.ShopType.Mall:
				key = "common";
				break;
			case Def.ShopType.ArmyGroup:
				key = "corps";
				break;
			case Def.ShopType.VIP:
				key = "vip";
				break;
			case Def.ShopType.ImpierialCapital:
				key = "cycle_town";
				break;
			case Def.ShopType.HalfPrice:
				key = "half_price";
				break;
			case Def.ShopType.Mysterious:
				key = "cross_battle";
				break;
			case Def.ShopType.CrossBattleMall:
				key = "cross_battle_common";
				break;
			case Def.ShopType.end:
			default:
				Log.Error("未定义商店通讯键:" + type);
				break;
		}
        return key;
    }
	
	private Def.ShopType GetShopTypeWithServerType(string _typeStr)
	{
		// end is the fallback for an unknown key, which OnShopChange then uses to index ShopDic.
		Def.ShopType retType = Def.ShopType.end;
		switch (_typeStr)
		{
			case "card_soul":
			    retType = Def.ShopType.CardSoul;
			    break;
			case "horse_soul":
			    retType = Def.ShopType.HorseSoul;
			    break;
			case "flare_soul":
			    retType = Def.ShopType.FlareSoul;
			    break;
			case "common":
				retType = Def.ShopType.Mall;
				break;
			case "corps":
				retType = Def.ShopType.ArmyGroup;
				break;
			case "cycle_town":
				retType = Def.ShopType.ImpierialCapital;
				break;
			case "cross_battle":
				retType = Def.ShopType.Mysterious;
				break;
			case "cross_battle_common":
				retType = Def.ShopType.CrossBattleMall;
				break;
            case "vip":
			    retType = Def.ShopType.VIP;
			    break;
			case "half_price":
				retType = Def.ShopType.HalfPrice;
				break;
			default:
				Log.Error("未定义商店通讯键:" + _typeStr);
				break;
		}
		return retType;
	}

    /// <summary>
    /// 获取指定商店的物品列表 c2s
    /// </summary>
    /// <param name="type"> 商店类型</param>
    /// <param name="callback">回调</param>
    public void ShopGet(string type, CallBack<ErlArray> callback)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/shop/get");
        msg.addValue("sname", new ErlString(type));
        Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
        {
            ErlKVMessage recvmsg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(recvmsg);
            
            // On a non-ok reply the callback is not run, so callers get no failure signal; the
            // same holds for ShopBuy, ShopRefresh and ShopBuyAndUse.
            if (state != NetDef.ReceiveFunState.ok) return;

            // A msg that is not an array reaches the callback as null.
            ErlArray retArray = recvmsg.getValue("msg") as ErlArray;
            if (callback != null)
            {
                callback(retArray);
            }
        });
    }

    /// <summary>
    /// 购买指定商店物品 c2s
    /// </summary>
    /// <param name="type">指定商店类型</param>
    /// <param name="sid">商品ID</param>
    /// <param name="number">数量</param>
    /// <param name="callback">回调</param>
    public void ShopBuy(string type, int sid, int number, CallBack<ErlArray> callback)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/shop/buy");
        msg.addValue("sname", new ErlString(type));//商店类型
        msg.addValue("sid", new ErlInt(sid));//商品id
        msg.addValue("number", new ErlInt(number));//数量
        Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
        {
            ErlKVMessage recvmsg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(recvmsg);
            if (state != NetDef.ReceiveFunState.ok) return;
            ErlArray ret = recvmsg.getValue("msg") as ErlArray;
            if (callback != null)
            {
                callback(ret);
            }
        });
    }

    /// <summary>
    /// 刷新指定商店物品(付费) c2s
    /// </summary>
    /// <param name="type">指定商店类型</param>
    /// <param name="callback">回调</param>
    public void ShopRefresh(string type, CallBack<ErlArray> callback)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/shop/refresh");
        msg.addValue("sname", new ErlString(type));//商店类型
        Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
        {
            ErlKVMessage recvmsg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(recvmsg);
            if (state != NetDef.ReceiveFunState.ok) return;
            ErlArray retArray = recvmsg.getValue("msg") as ErlArray;
            if (callback != null)
            {
                callback(retArray);
            }
        });
    }

    /// <summary>
    /// 购买指定商店物品并使用
    /// </summary>
    /// <param name="type"></param>
    /// <param name="sid"></param>
    /// <param name="number"></param>
    /// <param name="callback"></param>
    public void ShopBuyAndUse(Def.ShopType type, long sid, int number, CallBack<ErlArray> callback)
    {
        // The enum is converted here; an unmapped type sends an empty sname.
        string typeStr = GetServerTypeWithShopType(type);
        ErlKVMessage msg = new ErlKVMessage("/game/shop/buy_use");
        msg.addValue("sname", new ErlString(typeStr));//商店类型
        // sid is narrowed from long to int; in an unchecked context a value above int.MaxValue
        // wraps, e.g. 2147483648 becomes -2147483648.
        msg.addValue("sid", new ErlInt((int)sid));//商品id
        msg.addValue("number", new ErlInt(number));//数量
        Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
        {
            ErlKVMessage recvmsg = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(recvmsg);
            if (state != NetDef.ReceiveFunState.ok) return;

            // The reply is parsed by BagNet's item-use handling with a null second argument, and
            // its returned array, not the raw msg, goes to the callback.
            ErlArray ret = GameNetBase.getNet<BagNet>().HandleBagItemUse(recvmsg, null);
            if (callback != null)
            {
                callback(ret);
            }
        });
    }
    #region 被动监听

	/// <summary>
	/// 商店服务器时间变化
	/// </summary>
	public void OnShopChange()
	{
		GlobalNet.addEvent("shop_hot_dis_change", new CallBack<ErlKVMessage>(msg =>
		{
			GameUtils.PrintCmdInfo(msg, "shop_hot_dis_change");
			ErlType retType = (ErlType)msg.getValue("msg");
			// A push without a msg value ends here, before any refresh flag or UI event.
			if (retType == null)
			{
				return;
			}
			string typeStr = retType.getValueString();
			// An unknown key gives Def.ShopType.end, which is then looked up in ShopDic like any
			// other type.
			Def.ShopType type = GetShopTypeWithServerType(typeStr);


			ShopData data = ShopModel.Instance.ShopDic[type];
			// Only a non-null entry is told to allow refresh; the UI event below fires either way.
			if (data != null)
			{
				data.OnAllowRefresh(true);
			}
			
			// The event goes out after the shop data is flagged, so views that refresh read the
			// new state.
			Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshShopViewForServerData);
		}));
	}

    #endregion
}
