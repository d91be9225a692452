/*
 * Client-side network calls for activity features. One group of methods registers handlers for
 * server pushes and hands each push's SYS_MSG array to a model singleton. The other group sends
 * request messages (sign-in, growth funds, short activities, pve, treasure hunt, red packets)
 * through the inherited Access and passes the reply array to a callback. No push handler exists
 * until RegistActivityBroadcast has run. On a non-ok reply state, most request handlers return
 * without invoking the caller's callback, so the caller never hears of the failure. Red-packet
 * pushes and replies share state through ActivityModel.Inst and the RedPackActivityData found
 * under the script name "active_spring_red_packet".
 */
using YoukiaCore;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Each request method builds an ErlKVMessage from a server path plus named values. It then calls
/// Access with a reply handler and NetDef.SendType.block.
/// </summary>
public class ActivityNet : GameNetBase
{
    /// <summary>
    /// Registers every push handler in this class in one call. GetNewRedPack, GetRedPackRecord and
    /// GetRedPackGoods are registrations too: they add push handlers and do not send requests.
    /// </summary>
    public void RegistActivityBroadcast()
    {
        BroadcastActivityLottery();
        BroadcastAddActivity();
        BroadcastDeleteActivity();
        BroadcastActivityScoreUpdate();
		BroadcastActiveCashAward();
        GetNewRedPack();
        GetRedPackRecord();
        GetRedPackGoods();
    }

    public void BroadcastActivityLottery()
    {
        // The push is only logged through PrintCmdInfo; no model is updated.
        GlobalNet.addEvent("active_ld_award", delegate(ErlKVMessage _msg)
        {
            ErlKVMessage message = _msg;
            ErlArray param = message.getValue(SysDefine.SYS_MSG) as ErlArray;
            GameUtils.PrintCmdInfo(message);
            
        });
    }
    //增加活动
    public void BroadcastAddActivity()
    {
        GlobalNet.addEvent("send_active", delegate(ErlKVMessage _msg)
        {
            ErlKVMessage message = _msg;
            ErlArray param = message.getValue(SysDefine.SYS_MSG) as ErlArray;
            GameUtils.PrintCmdInfo(message);

            // JudgeActivity decides what to do with the pushed activity. A result of 0 adds it as
            // new, 2 modifies an existing one, and any other result leaves the model unchanged.
            int result = ActivityModel.Inst.JudgeActivity(param);
            if(result == 0)
            {
                ActivityModel.Inst.AddActivity(param);
            }
            else if (2 == result)
            {
                //新版活动修改接口
                ActivityModel.Inst.ModifyActivity(param);
            }
        });
    }
    public void BroadcastDeleteActivity()
    {
        GlobalNet.addEvent("active_delete", delegate(ErlKVMessage _msg)
        {
            ErlKVMessage message = _msg;
            ErlArray param = message.getValue(SysDefine.SYS_MSG) as ErlArray;
            GameUtils.PrintCmdInfo(message);
            // Each element is an activity id in string form, deleted in array order. For example,
            // elements "101" and "102" delete activities 101 and 102.
            int len = param.Value.Length;
            for (int i = 0; i < len; i++)
            {
                ActivityModel.Inst.DeletActivity(GameUtils.Str2Int(param.Value[i].getValueString()));
            }
        });
    }
	//通知一個限時禮包的數據
	public void BroadcastActiveCashAward()
	{
		GlobalNet.addEvent("active_cash_award", delegate(ErlKVMessage _msg)
		                   {
			ErlKVMessage message = _msg;
			ErlArray param = message.getValue(SysDefine.SYS_MSG) as ErlArray;
			GameUtils.PrintCmdInfo(message);
			// The pushed limited-time gift array is passed to OnBuyItemSucceed without being read
			// here.
			LimitTimeGiftModel.Instance.OnBuyItemSucceed(param);
		});
	}

    //活动礼包积分检测
    public void BroadcastActivityScoreUpdate()
    {
        GlobalNet.addEvent("active_score_award", delegate(ErlKVMessage _msg)
        {
            ErlKVMessage message = _msg;
            ErlArray param = message.getValue(SysDefine.SYS_MSG) as ErlArray;
            GameUtils.PrintCmdInfo(message);
            // The score push is handed to the model without being read here.
            ActivityModel.Inst.ActivitySocreUpdate(param);
        });
    }


    #region 签到活动
    public void GetSignInInfo(CallBack callBack)
    {
        ErlKVMessage kv = new ErlKVMessage("/game/sign_in/get_info");
        Access(kv, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state)
        {
            // On a non-ok state the handler returns without calling callBack, so the caller gets
            // no signal either way. The same pattern repeats in most request methods below.
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }

            ErlKVMessage message = kvmsg as ErlKVMessage;
            ErlArray result = message.getValue(SysDefine.SYS_MSG) as ErlArray;
            GameUtils.PrintCmdInfo(message);
            // The list is cleared before ParseData so the model holds only this reply's entries
            // instead of appending them to those from an earlier call.
            SignInModel.Instance.SignInDataList.Clear();
            SignInModel.Instance.ParseData(result);
            if (callBack != null)
            {
                // callBack runs after parsing, so it can read the refreshed SignInModel data.
                callBack();
            }
        }, NetDef.SendType.block);
    }

    public void SignInIn(CallBack<ErlArray> callBack)
    {
        // Unlike GetSignInInfo, this does not update SignInModel. The raw reply array goes to the
        // callback, which must apply it.
        ErlKVMessage kv = new ErlKVMessage("/game/sign_in/sign_in");
        Access(kv, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }

            ErlKVMessage message = kvmsg as ErlKVMessage;
            ErlArray result = message.getValue(SysDefine.SYS_MSG) as ErlArray;
            GameUtils.PrintCmdInfo(message);
            if (callBack != null)
            {
                callBack(result);
            }
        }, NetDef.SendType.block);
    }
    #endregion

    #region 成长基金

    public void GetFundsInfo(CallBack callBack)
    {
        ErlKVMessage kv = new ErlKVMessage("/game/funds/get");
        Access(kv, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }
            ErlKVMessage message = kvmsg as ErlKVMessage;
            ErlArray result = message.getValue(SysDefine.SYS_MSG) as ErlArray;
            GameUtils.PrintCmdInfo(message);
            // The list is cleared before parsing so repeated calls replace the fund entries rather
            // than duplicating them.
            GrowUpFundsModel.Instance.GrowUpFundDataList.Clear();
            GrowUpFundsModel.Instance.ParseData(result);
            if (callBack != null)
            {
                callBack();
            }
        }, NetDef.SendType.block);
    }

    public void BuyFunds(CallBack callBack)
    {
        // The reply is only logged and the callback takes no data, so GrowUpFundsModel is not
        // changed by this call.
        ErlKVMessage kv = new ErlKVMessage("/game/funds/buy");
        Access(kv, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }

            ErlKVMessage message = kvmsg as ErlKVMessage;
            ErlArray result = message.getValue(SysDefine.SYS_MSG) as ErlArray;
            GameUtils.PrintCmdInfo(message);
            if (callBack != null)
            {
                callBack();
            }
        }, NetDef.SendType.block);
    }

    public void GetFunds(int sid, CallBack callBack)
    {
        ErlKVMessage kv = new ErlKVMessage("/game/funds/funds_award");
        // sid goes out as an ErlInt under "sid". The callback, as in BuyFunds, receives nothing
        // from the reply.
        kv.addValue("sid", new ErlInt(sid));

        Access(kv, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }

            ErlKVMessage message = kvmsg as ErlKVMessage;
            ErlArray result = message.getValue(SysDefine.SYS_MSG) as ErlArray;
            GameUtils.PrintCmdInfo(message);
            if (callBack != null)
            {
                callBack();
            }
        }, NetDef.SendType.block);
    }
    #endregion


    #region 短活动
    public void GetShortActivityInfo(CallBack<ErlArray> callBack)
    {
        // The reply array is passed unparsed to the callback, and no model is touched.
        ErlKVMessage kv = new ErlKVMessage("/game/active_port/get_short_actives");
        Access(kv, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }
			
            ErlKVMessage message = kvmsg as ErlKVMessage;
            ErlArray param = message.getValue(SysDefine.SYS_MSG) as ErlArray;
            
            GameUtils.PrintCmdInfo(message);
            
            if (callBack != null)
            {
                callBack(param);
            }
			
		},NetDef.SendType.block);
    }

    public void GetActivityInfoByMod(string scriptName, CallBack<ErlArray> callBack)
    {
        ErlKVMessage kv = new ErlKVMessage("/game/active_port/get_active_by_mod");
        // scriptName is sent as "mod" and is also given to PrintCmdInfo as an extra argument for
        // the log.
        kv.addValue("mod", new ErlString(scriptName));
        Access(kv, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }

            ErlKVMessage message = kvmsg as ErlKVMessage;
            ErlArray param = message.getValue(SysDefine.SYS_MSG) as ErlArray;
            GameUtils.PrintCmdInfo(message, scriptName);

            if (callBack != null)
            {
                callBack(param);
            }
        }, NetDef.SendType.block);

    }

    public void GetActivityInfoBySID(string sid, CallBack<ErlArray> callBack)
    {
        ErlKVMessage kv = new ErlKVMessage("/game/active_port/get_active_by_sid");
        // Here the sid is sent as an ErlString, whereas GetFunds and the exchange methods send
        // integer sids as ErlInt.
        kv.addValue("sid", new ErlString(sid));
        Access(kv, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }

            ErlKVMessage message = kvmsg as ErlKVMessage;
            ErlArray param = message.getValue(SysDefine.SYS_MSG) as ErlArray;
            GameUtils.PrintCmdInfo(message,sid);
            if (callBack != null)
            {
                callBack(param);
            }
        }, NetDef.SendType.block);
    }

    public void GetGiftPack(string code, CallBack<ErlArray> callBack)
    {
        ErlKVMessage kv = new ErlKVMessage("/game/role_gift_port/code_exchange_gift");
        // The code string is sent as entered; the callback receives the reply array.
        kv.addValue("code", new ErlString(code));
        Access(kv, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }

            ErlKVMessage message = kvmsg as ErlKVMessage;
            ErlArray param = message.getValue(SysDefine.SYS_MSG) as ErlArray;
            GameUtils.PrintCmdInfo(message);
            if (callBack != null)
            {
                callBack(param);
            }
        }, NetDef.SendType.block);
    }

    public void ExchangeThing(int active_sid, int sid, int number, int index, CallBack<ErlArray> callBack)
    {
        ErlKVMessage kv = new ErlKVMessage("/game/active_port/exchange");
        // All four values go out as ErlInt under the names active_sid, sid, number and index.
        kv.addValue("active_sid", new ErlInt(active_sid));
        kv.addValue("sid", new ErlInt(sid));
        kv.addValue("number", new ErlInt(number));
		kv.addValue("index", new ErlInt(index));
        Access(kv, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
				return;
			}
			
			ErlKVMessage message = kvmsg as ErlKVMessage;
			ErlArray param = message.getValue(SysDefine.SYS_MSG) as ErlArray;
			
			GameUtils.PrintCmdInfo(message);
			if (callBack != null)
            {
                callBack(param);
            }
        }, NetDef.SendType.block);
    }

    public void Get(int active_sid, int sid, int index, CallBack<ErlArray> callBack)
    {
        // Same path family as ExchangeThing but without a number field; the reply array goes to
        // the callback.
        ErlKVMessage kv = new ErlKVMessage("/game/active_port/get");
        kv.addValue("active_sid", new ErlInt(active_sid));
        kv.addValue("sid", new ErlInt(sid));
        kv.addValue("index", new ErlInt(index));

        Access(kv, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }

            ErlKVMessage message = kvmsg as ErlKVMessage;
            ErlArray param = message.getValue(SysDefine.SYS_MSG) as ErlArray;

            GameUtils.PrintCmdInfo(message);
            
            if (callBack != null)
            {
                callBack(param);
            }
        }, NetDef.SendType.block);
    }

    #endregion

    //pve
    public void GetPvePortInfo(CallBack<ErlArray> callBack)
    {
        // Takes no arguments; the reply array is passed to the callback.
        ErlKVMessage kv = new ErlKVMessage("/game/getpve_port/info");
        Access(kv, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }

            ErlKVMessage message = kvmsg as ErlKVMessage;
            ErlArray param = message.getValue(SysDefine.SYS_MSG) as ErlArray;
            GameUtils.PrintCmdInfo(message);
            if (callBack != null)
            {
                callBack(param);
            }
        }, NetDef.SendType.block);
    }

    public void GetPvePortGetPve(int sid,int type, CallBack<ErlArray> callBack)
    {
        ErlKVMessage kv = new ErlKVMessage("/game/getpve_port/get_pve");
        // sid and type are both sent as ErlInt.
        kv.addValue("sid",new ErlInt(sid));
		kv.addValue("type",new ErlInt(type));
		Access(kv, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }

            ErlKVMessage message = kvmsg as ErlKVMessage;
            ErlArray param = message.getValue(SysDefine.SYS_MSG) as ErlArray;
            GameUtils.PrintCmdInfo(message);
            if (callBack != null)
            {
                callBack(param);
            }
        }, NetDef.SendType.block);
    }

    //寻宝
    //寻宝抽奖
    public void PalaceTreasureDraw(int _ActivitySID, int _Times, CallBack<bool, ErlArray> callBack)
    {
        // _Times is sent as "times" with the activity sid.
        ErlKVMessage kv = new ErlKVMessage("/game/active_port/seek_precious");
        kv.addValue("active_sid", new ErlInt(_ActivitySID));
        kv.addValue("times", new ErlInt(_Times));
        Access(kv, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                // This is the only request in this class that reports failure to its callback. It
                // passes false with a null array; success passes true with the reply array.
                if (callBack != null)
                {
                    callBack(false, null);
                }
                return;
            }

            ErlKVMessage message = kvmsg as ErlKVMessage;
            ErlArray param = message.getValue(SysDefine.SYS_MSG) as ErlArray;
            GameUtils.PrintCmdInfo(message);
            if (callBack != null)
            {
                callBack(true, param);
            }
        }, NetDef.SendType.block);
    }

    public void PalaceTreasureExchageBuy(int _ActivitySID, int _BuyCount, CallBack<ErlArray> callBack)
    {
        // _BuyCount is sent as "num". Unlike the other requests, the reply is not passed to
        // PrintCmdInfo before the callback.
        ErlKVMessage kv = new ErlKVMessage("/game/active_port/buy_seek_token");
        kv.addValue("active_sid", new ErlInt(_ActivitySID));
        kv.addValue("num", new ErlInt(_BuyCount));
        Access(kv, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }

            ErlKVMessage message = kvmsg as ErlKVMessage;
            ErlArray param = message.getValue(SysDefine.SYS_MSG) as ErlArray;
            if (callBack != null)
            {
                callBack(param);
            }
        }, NetDef.SendType.block);
    }

    //寻宝商店积分购买
    public void PalaceTreasureIntegralBuy(int _ActivitySID, int _ItemSID, int _BuyCount, CallBack<ErlArray> callBack)
    {
        // _ItemSID is sent as "sid" and _BuyCount as "num", alongside the activity sid.
        ErlKVMessage kv = new ErlKVMessage("/game/active_port/score_shop");
        kv.addValue("active_sid", new ErlInt(_ActivitySID));
        kv.addValue("sid", new ErlInt(_ItemSID));
        kv.addValue("num", new ErlInt(_BuyCount));
        Access(kv, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }

            ErlKVMessage message = kvmsg as ErlKVMessage;
            ErlArray param = message.getValue(SysDefine.SYS_MSG) as ErlArray;
            GameUtils.PrintCmdInfo(message);
            if (callBack != null)
            {
                callBack(param);
            }
        }, NetDef.SendType.block);
    }

    //寻宝商店获取数据
    public void GetPalaceTreasureIntegralShopData(int _ActivitySID, CallBack<ErlArray> callBack)
    {
        // Uses the same path as GetActivityEctraInfo but sends only active_sid, with no type
        // field.
        ErlKVMessage kv = new ErlKVMessage("/game/active_port/get_active_extra");

        kv.addValue("active_sid", new ErlInt(_ActivitySID));
        Access(kv, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }

            ErlKVMessage message = kvmsg as ErlKVMessage;
            ErlArray param = message.getValue(SysDefine.SYS_MSG) as ErlArray;
            GameUtils.PrintCmdInfo(message);
            if (callBack != null)
            {
                callBack(param);
            }
        }, NetDef.SendType.block);
    }



    /// <summary>
    /// 获取活动额外信息
    /// </summary>
    /// <param name="_activeSid"></param>
    /// <param name="_type"> 为0的时候，玩家在奖励商店；为1的时候，玩家在已消耗的奖励商店详情</param>
    /// <param name="_info"> _type  ==1 时，才是怪物唯一id 其他时候可不填 </param>
    /// <param name="callBack"></param>
    public void GetActivityEctraInfo(int _activeSid,int _type,long _info, CallBack<ErlArray> callBack)
    {
        // Sends active_sid and type, then adds monster_uid only when _type is 1. For other types
        // _info is ignored.
        ErlKVMessage kv = new ErlKVMessage("/game/active_port/get_active_extra");
        kv.addValue("active_sid", new ErlInt(_activeSid));
        kv.addValue("type",new ErlInt(_type));
        if (_type ==1 )
        {
            // The long id is sent as its decimal string, as SendRedPack and ReceiveRedPack do with
            // long ids. For example, 1234567890123 goes out as "1234567890123".
            kv.addValue("monster_uid",new ErlString( _info.ToString()));
        }

        Access(kv, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state)
        {
            if (state != NetDef.ReceiveFunState.ok)
            {
                return;
            }

            ErlKVMessage message = kvmsg as ErlKVMessage;
            ErlArray param = message.getValue(SysDefine.SYS_MSG) as ErlArray;
            // The request path is passed to PrintCmdInfo as the extra log argument.
            GameUtils.PrintCmdInfo(message, "/game/active_port/get_active_extra");
            if (callBack != null)
            {
                callBack(param);
            }
        }, NetDef.SendType.block);
    }

    #region 红包
    /// <summary>
    /// 新发红包
    /// </summary>
    public void GetNewRedPack()
    {
        // Push for a newly issued red packet. It builds a RedPackSociatyData and stores it in two
        // places: the activity's sociatyItems and ActivityModel.Inst.mySociatyRedPack under the
        // packet id.
        GlobalNet.addEvent("active_spring_red_packet", delegate(ErlKVMessage msg)
            {
                ErlArray arr = msg.getValue(SysDefine.SYS_MSG) as ErlArray;
                // A push whose payload is not an ErlArray is dropped with no log.
                if (null == arr) return;
                // At least 11 elements are required; a shorter push is logged as an error and
                // dropped. Element 11 is optional and read below.
                if (arr.Value.Length < 11)
                {
                    YoukiaCore.Log.Error("收到红包推送数据错误");
                    return;
                }
				
                // Elements 0 to 10 are read as strings by position and converted to long or int.
                // Element 7 is converted but not used in the data built below.
                long siliverActivityId = GameUtils.Str2Long(arr.Value[0].getValueString());
                string mSociatyName = arr.Value[1].getValueString();
                int mSociatyLevel = GameUtils.Str2Int(arr.Value[2].getValueString());
                int mSociatyIcon = GameUtils.Str2Int(arr.Value[3].getValueString());
                int coin_sum = GameUtils.Str2Int(arr.Value[4].getValueString());
                int rpg_count = GameUtils.Str2Int(arr.Value[5].getValueString());
                long id = GameUtils.Str2Long(arr.Value[6].getValueString());
                int is_remain = GameUtils.Str2Int(arr.Value[7].getValueString());
                int role_num = GameUtils.Str2Int(arr.Value[8].getValueString());
                int end_time = GameUtils.Str2Int(arr.Value[9].getValueString());
                int extra = GameUtils.Str2Int(arr.Value[10].getValueString());
				int mPurpleVip = 0;
                // A push with only 11 elements, or with a null twelfth element, leaves mPurpleVip
                // at 0.
                if (arr.Value.Length > 11 && null != arr.Value[11])
                    mPurpleVip = GameUtils.Str2Int(arr.Value[11].getValueString());
				
                // Global config entry 88 holds a day count as text, parsed with int.Parse. A
                // non-numeric value would make int.Parse throw.
                int ActivityTime = int.Parse(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(88L).value);
                // Multiplying the day count by 86400 turns it into seconds before subtracting from
                // end_time. For example, end_time 1000000 with 2 days gives 1000000 - 172800 =
                // 827200.
                int plotEndTime = end_time - ActivityTime * 86400;//实际在剧情里的剩余时间,时间戳
				
                RedPackActivityData curData = ActivityModel.Inst.GetActivityByScriptName("active_spring_red_packet") as RedPackActivityData;
                RedPackSociatyData sociatyData = new RedPackSociatyData(true, siliverActivityId, mSociatyName, mSociatyLevel, mSociatyIcon
				                                                        , coin_sum, rpg_count, id, role_num, end_time, plotEndTime, mPurpleVip, true);
                // The same object is added to both collections, so a change made through one is
                // seen through the other.
                curData.sociatyItems.Add(sociatyData);
                ActivityModel.Inst.mySociatyRedPack.Add(id, sociatyData);
				
            }, false);
    }
    /// <summary>
    /// 玩家获得红包
    /// </summary>
    public void GetRedPackRecord()
    {
        GlobalNet.addEvent("active_get_red_packet", delegate(ErlKVMessage msg)
            {
                // The array is forwarded unchecked to ChatModel, even when it is null.
                ErlArray arr = msg.getValue(SysDefine.SYS_MSG) as ErlArray;
                ChatModel.Instance.OnRedPackRecordData(arr);
            }, false);
    }

    public void GetRedPackGoods()
    {
        GlobalNet.addEvent("active_red_packet_goods", delegate(ErlKVMessage msg)
            {
                ErlArray arr = msg.getValue(SysDefine.SYS_MSG) as ErlArray;
                // At least three elements are required: packet id, item count and role count.
                // Shorter pushes are logged and dropped.
                if (arr.Value.Length < 3)
                {
                    YoukiaCore.Log.Error("红包道具推送数据错误");
                    return;
                }
				
                long id = GameUtils.Str2Long(arr.Value[0].getValueString());
                int item_num = GameUtils.Str2Int(arr.Value[1].getValueString());
                int role_num = GameUtils.Str2Int(arr.Value[2].getValueString());
				
                RedPackActivityData curData = ActivityModel.Inst.GetActivityByScriptName("active_spring_red_packet") as RedPackActivityData;
                // Only the first push for a given id is stored; later pushes with the same id are
                // ignored and do not update counts.
                if (!ActivityModel.Inst.myRedPackItems.ContainsKey(id))
                {
                    RedPackItemData data = new RedPackItemData(id, item_num, role_num, true);
                    ActivityModel.Inst.myRedPackItems.Add(id, data);
                }
            }, false);
    }
    /// <summary>
    /// 发红包
    /// </summary>
    /// <param name="active_sid">活动编号.</param>
    /// <param name="item_id">道具编号.</param>
    public void SendRedPack(long active_sid, long item_id, int count, CallBack back)
    {
        ErlKVMessage kv = new ErlKVMessage("/game/active_port/send_red_packet");
        // active_sid is narrowed to int by the cast, and the long item id is sent as its decimal
        // string under "uid".
        kv.addValue("active_sid", new ErlInt((int)active_sid));
        kv.addValue("uid", new ErlString(item_id.ToString()));
        kv.addValue("num", new ErlInt(count));
        Access(kv, delegate(Connect connect, object kvmsg, NetDef.ReceiveFunState state)
            {
                // The reply's contents are not read. back runs only on an ok state and gets no
                // data.
                if (state == NetDef.ReceiveFunState.ok)
                {
                    if (null != back) back();
                }
            }, NetDef.SendType.block);
    }
    /// <summary>
    /// 领取红包
    /// </summary>
    /// <param name="active_sid">活动编号</param>
    /// <param name="recharge_sid">红包编号，充值统一编号.</param>
    /// <param name="uid">玩家唯一编号.</param>
    /// <param name="call">回调.</param>
    public void ReceiveRedPack(long active_sid, int recharge_sid, long uid, CallBack call = null)
    {
        ErlKVMessage kv = new ErlKVMessage("/game/active_port/get_red_packet");
        // The activity sid is narrowed to int; recharge_sid goes as "sid" and the player uid as a
        // decimal string.
        kv.addValue("active_sid", new ErlInt((int)active_sid));
        kv.addValue("sid", new ErlInt(recharge_sid));
        kv.addValue("uid", new ErlString(uid.ToString()));
        Access(kv, delegate(Connect connect, object obj, NetDef.ReceiveFunState state)
            {
                if (state == NetDef.ReceiveFunState.ok)
                {
                    ErlKVMessage message = obj as ErlKVMessage;
                    // Every later step, including call, runs only when the reply holds an
                    // ErlArray. Any other reply ends silently.
                    if (null != message && message.getValue(SysDefine.SYS_MSG) is ErlArray)
                    {
                        ErlArray data = message.getValue(SysDefine.SYS_MSG) as ErlArray;
                        // The reply array is parsed into awards and shown in the award window
                        // before the uid is recorded.
                        List<AwardData> item = PlayerModel.Inst.ParseAward(data, 2);
                        GetAwardManager.Instance.ShowGetAwardWindow(item);
						
                        RedPackActivityData curData = ActivityModel.Inst.GetActivityByScriptName("active_spring_red_packet") as RedPackActivityData;
                        // Recording the uid in receiveList comes before call, so the callback
                        // already sees the packet marked as received.
                        curData.receiveList.Add(uid);
						
                        if (null != call) call();
                    }
                }
            }, NetDef.SendType.block);
    }

    /// <summary>
    /// 领取记录
    /// </summary>
    /// <param name="active_sid">活动编号.</param>
    /// <param name="recharge_sid">红包编号，充值统一编号.</param>
    /// <param name="item_id">道具编号.</param>
    /// <param name="back">成功回调.</param>
    public void RedPackRecord(int active_sid, int recharge_sid, long item_id, CallBack<ErlArray> back)
    {
        ErlKVMessage kv = new ErlKVMessage("/game/active_port/get_red_packet_logs");
        // Same fields as ReceiveRedPack, but active_sid is already an int here and needs no cast.
        kv.addValue("active_sid", new ErlInt(active_sid));
        kv.addValue("sid", new ErlInt(recharge_sid));
        kv.addValue("uid", new ErlString(item_id.ToString()));
        Access(kv, delegate(Connect connect, object obj, NetDef.ReceiveFunState state)
            {
                if (state == NetDef.ReceiveFunState.ok)
                {
                    ErlKVMessage message = obj as ErlKVMessage;
                    // The value is cast with as, so back receives null if the reply's SYS_MSG is
                    // not an ErlArray.
                    if (null != back)
                        back(message.getValue(SysDefine.SYS_MSG) as ErlArray);
                }
            }, NetDef.SendType.block);
    }
    #endregion
}
