/*
 * Sends building requests to the game server and turns each reply into arguments for a callback
 * the caller supplies. Every method builds an ErlKVMessage addressed to a /game/building_port
 * path, adds keyed fields, and hands it to Access with an anonymous ReceiveFun. That handler does
 * nothing unless the receive state is ok. In most methods it then reads the reply's "msg" value
 * and either parses array elements into ints or passes the raw value on. Most actions come as
 * start and finish pairs, such as up and up_over or study and study_over, and the black-market
 * request alone schedules its own finish call through a queue entry.
 */
using Youkia;
using System.Collections.Generic;

/// <summary>
/// Declares no fields of its own, so each request's callback lives only in the closure that call
/// creates, and requests of the same kind that overlap keep separate callbacks.
/// </summary>
public class BuildingNet : GameNetBase
{
    /// <summary>
    /// Starts an upgrade. The building SID goes as a decimal string, the area SID is narrowed to
    /// int and sent as "pos", and the queue slot is sent as "qid". The reply's msg array supplies
    /// three values: the first two parsed as ints and the third forwarded untouched.
    /// </summary>
    public void UpgradeBuilding(long _BuildingAreaSID, long _SID, int _UpgradeType, int _QueuePos, YoukiaCore.CallBack<int, int, object> _CallBack)
    {
        ErlKVMessage sendMessage = new ErlKVMessage("/game/building_port/up");

        sendMessage.addValue("building_sid", new ErlString(_SID.ToString()));
        sendMessage.addValue("type", new ErlInt(_UpgradeType));
        sendMessage.addValue("pos", new ErlInt((int)_BuildingAreaSID));
        sendMessage.addValue("qid", new ErlInt(_QueuePos));

        // The delegate captures _CallBack, so the reply is routed to this call's own callback even
        // if other building requests are still pending.
        Access(sendMessage, new ReceiveFun(delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
        {
            // For any state other than ok the callback is never called, so the caller receives no
            // signal at all in that case.
            if (_ReceiveState != NetDef.ReceiveFunState.ok)
                return;

            ErlKVMessage message = _ReturnMessage as ErlKVMessage;

            if (message != null)
            {
                // The is-check guards the cast below, and a reply whose msg is missing or not an
                // array is dropped without calling back.
                if (message.getValue("msg") is ErlArray)
                {
                    ErlArray resultList = message.getValue("msg") as ErlArray;
                    // int.Parse throws a FormatException if an element's text is not a whole
                    // number; for example "12" becomes 12 while "12a" throws inside the handler
                    // before the callback runs.
                    _CallBack(int.Parse(resultList.Value[0].getValueString()), int.Parse(resultList.Value[1].getValueString()), resultList.Value[2]);
                }
            }
        }));
    }

    /// <summary>
    /// Mirrors UpgradeBuilding for the up_over path but sends no queue slot; the reply unpacks into
    /// the same int, int, object shape.
    /// </summary>
    public void FinishBuildingUpgrade(long _BuildingAreaSID, long _BuildingSID, int _UpgradeType, YoukiaCore.CallBack<int, int, object> _CallBack)
    {
        ErlKVMessage sendMessage = new ErlKVMessage("/game/building_port/up_over");

        sendMessage.addValue("building_sid", new ErlString(_BuildingSID.ToString()));
        sendMessage.addValue("type", new ErlInt(_UpgradeType));
        sendMessage.addValue("pos", new ErlInt((int)_BuildingAreaSID));

        Access(sendMessage, new ReceiveFun(delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
        {
            if (_ReceiveState != NetDef.ReceiveFunState.ok)
                return;

            ErlKVMessage message = _ReturnMessage as ErlKVMessage;

            if (message != null)
            {
                if (message.getValue("msg") is ErlArray)
                {
                    ErlArray resultList = message.getValue("msg") as ErlArray;
                    _CallBack(int.Parse(resultList.Value[0].getValueString()), int.Parse(resultList.Value[1].getValueString()), resultList.Value[2]);
                }
            }
        }));
    }

    /// <summary>
    /// Whatever format _SIDs carries is sent unchanged as one string under building_sid. The
    /// callback gets the first msg element parsed as an int and the second element raw.
    /// </summary>
    public void HarvestResource(string _SIDs, YoukiaCore.CallBack<int, object> _CallBack)
    {
        ErlKVMessage sendMessage = new ErlKVMessage("/game/building_port/gain");
        sendMessage.addValue("building_sid", new ErlString(_SIDs));

        Access(sendMessage, new ReceiveFun(delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
        {
            if (_ReceiveState != NetDef.ReceiveFunState.ok)
                return;

            ErlKVMessage message = _ReturnMessage as ErlKVMessage;

            if (message != null)
            {
                if (message.getValue("msg") is ErlArray)
                {
                    ErlArray resultList = message.getValue("msg") as ErlArray;
                    _CallBack(int.Parse(resultList.Value[0].getValueString()), resultList.Value[1]);
                }
            }
        }));
    }

    /// <summary>
    /// Unlike most handlers here, the whole msg array is handed over as the object argument without
    /// parsing. The callback is optional and is skipped when null.
    /// </summary>
    public void CancleQueue(long _BuildingSID, long _FunctionSID, YoukiaCore.CallBack<object> _CallBack = null)
    {
        ErlKVMessage sendMessage = new ErlKVMessage("/game/building_port/queue_cancel");
        sendMessage.addValue("building_sid", new ErlString(_BuildingSID.ToString()));
        sendMessage.addValue("sid", new ErlString(_FunctionSID.ToString()));

        Access(sendMessage, new ReceiveFun(delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
        {
            if (_ReceiveState != NetDef.ReceiveFunState.ok)
                return;

            ErlKVMessage message = _ReturnMessage as ErlKVMessage;

            if (message != null)
            {
                if (message.getValue("msg") is ErlArray)
                {
                    ErlArray resultList = message.getValue("msg") as ErlArray;
                    if (_CallBack != null)
                        _CallBack(resultList);
                }
            }
        }));
    }

    /// <summary>
    /// Shares the political path with SendLordMansionExchangeHero but sends only a type field. The
    /// first element of the reply array becomes the single int result.
    /// </summary>
    public void ImplementGain(int internalSid, YoukiaCore.CallBack<int> _CallBack)
    {
        ErlKVMessage sendMessage = new ErlKVMessage("/game/building_port/political");
        sendMessage.addValue("type", new ErlInt(internalSid));

        Access(sendMessage, new ReceiveFun(delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
        {
            if (_ReceiveState != NetDef.ReceiveFunState.ok)
                return;

            ErlKVMessage message = _ReturnMessage as ErlKVMessage;

            if (message != null)
            {
                if (message.getValue("msg") is ErlArray)
                {
                    ErlArray resultList = message.getValue("msg") as ErlArray;
                    _CallBack(int.Parse(resultList.Value[0].getValueString()));
                }
            }
        }));
    }

    /// <summary>
    /// The reply body is never read, so an ok receive state alone triggers the callback, which is
    /// optional.
    /// </summary>
    public void LinkOrCancleBuildingRole(int _AreaPos, string _LinkRoleUID, YoukiaCore.CallBack _CallBack)
    {
        ErlKVMessage sendMessage = new ErlKVMessage("/game/building_port/dispatch");
        sendMessage.addValue("pos", new ErlInt(_AreaPos));
        sendMessage.addValue("card_uid", new ErlString(_LinkRoleUID));

        Access(sendMessage, new ReceiveFun(delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
        {
            if (_ReceiveState != NetDef.ReceiveFunState.ok)
                return;

            if (_CallBack != null)
                _CallBack();
        }));
    }

    /// <summary>
    /// The callback receives the first two elements of msg as ints, and any further elements are
    /// ignored.
    /// </summary>
    public void StartDevelopment(long _BuildingSID, long _TechnologySID, int _Type, YoukiaCore.CallBack<int, int> _CallBack)
    {
        ErlKVMessage sendMessage = new ErlKVMessage("/game/building_port/study");
        sendMessage.addValue("building_sid", new ErlString(_BuildingSID.ToString()));
        sendMessage.addValue("sid", new ErlString(_TechnologySID.ToString()));
        sendMessage.addValue("type", new ErlInt(_Type));

        Access(sendMessage, new ReceiveFun(delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
        {
            if (_ReceiveState != NetDef.ReceiveFunState.ok)
                return;

            ErlKVMessage message = _ReturnMessage as ErlKVMessage;

            if (message != null)
            {
                if (message.getValue("msg") is ErlArray)
                {
                    ErlArray resultList = message.getValue("msg") as ErlArray;
                    _CallBack(int.Parse(resultList.Value[0].getValueString()), int.Parse(resultList.Value[1].getValueString()));
                }
            }
        }));
    }

    /// <summary>
    /// Sends the same fields as StartDevelopment, but to study_over, and expects three numeric
    /// elements in the reply, each parsed to an int for the callback.
    /// </summary>
    public void FinishDevelopment(long _BuildingSID, long _TechnologySID, int _Type, YoukiaCore.CallBack<int, int, int> _CallBack)
    {
        ErlKVMessage sendMessage = new ErlKVMessage("/game/building_port/study_over");
        sendMessage.addValue("building_sid", new ErlString(_BuildingSID.ToString()));
        sendMessage.addValue("sid", new ErlString(_TechnologySID.ToString()));
        sendMessage.addValue("type", new ErlInt(_Type));

        Access(sendMessage, new ReceiveFun(delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
        {
            if (_ReceiveState != NetDef.ReceiveFunState.ok)
                return;

            ErlKVMessage message = _ReturnMessage as ErlKVMessage;

            if (message != null)
            {
                if (message.getValue("msg") is ErlArray)
                {
                    ErlArray resultList = message.getValue("msg") as ErlArray;
                    _CallBack(int.Parse(resultList.Value[0].getValueString()), int.Parse(resultList.Value[1].getValueString()), int.Parse(resultList.Value[2].getValueString()));
                }
            }
        }));
    }

    /// <summary>
    /// _Type defaults to 0 and the callback to null, so a bare call with a SID and a number sends
    /// type 0 and discards the reply array.
    /// </summary>
    public void BarrackRecruit(long _BuildingSID, int _Number, int _Type = 0, YoukiaCore.CallBack<object> _CallBack = null)
    {
        ErlKVMessage sendMessage = new ErlKVMessage("/game/building_port/barracks");
        sendMessage.addValue("building_sid", new ErlString(_BuildingSID.ToString()));
        sendMessage.addValue("num", new ErlInt(_Number));
        sendMessage.addValue("type", new ErlInt(_Type));

        Access(sendMessage, new ReceiveFun(delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
        {
            if (_ReceiveState != NetDef.ReceiveFunState.ok)
                return;

            ErlKVMessage message = _ReturnMessage as ErlKVMessage;

            if (message != null)
            {
                if (message.getValue("msg") is ErlArray)
                {
                    ErlArray resultList = message.getValue("msg") as ErlArray;
                    if (_CallBack != null)
                        _CallBack(resultList);
                }
            }
        }));
    }

    /// <summary>
    /// Only the building SID and type are sent. The callback, when given, gets two ints parsed from
    /// the first two msg elements.
    /// </summary>
    public void BarrackRecruitFinish(long _BuildingSID, int _Type = 0, YoukiaCore.CallBack<int, int> _CallBack = null)
    {
        ErlKVMessage sendMessage = new ErlKVMessage("/game/building_port/barracks_over");
        sendMessage.addValue("building_sid", new ErlString(_BuildingSID.ToString()));
        sendMessage.addValue("type", new ErlInt(_Type));

        Access(sendMessage, new ReceiveFun(delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
        {
            if (_ReceiveState != NetDef.ReceiveFunState.ok)
                return;

            ErlKVMessage message = _ReturnMessage as ErlKVMessage;

            if (message != null)
            {
                if (message.getValue("msg") is ErlArray)
                {
                    ErlArray resultList = message.getValue("msg") as ErlArray;
                    if (_CallBack != null)
                        _CallBack(int.Parse(resultList.Value[0].getValueString()), int.Parse(resultList.Value[1].getValueString()));
                }
            }
        }));
    }

    #region 造币厂
    /// <summary>
    /// Both the SID and the type go as decimal strings rather than ErlInt. The SID is cast to int
    /// first and the type is cast to int, so a type whose value is 2 is sent as "2"; num alone is
    /// an ErlInt.
    /// </summary>
    public void SendStartMintage(long sid, int num, MintageType type, YoukiaCore.CallBack<ErlArray> back)
    {
        ErlKVMessage sendMessage = new ErlKVMessage("/game/building_port/mintage");

        sendMessage.addValue("building_sid", new ErlString(((int)sid).ToString()));
        sendMessage.addValue("num", new ErlInt(num));
        sendMessage.addValue("type", new ErlString(((int)type).ToString()));

        Access(sendMessage, new ReceiveFun(delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
        {
            if (_ReceiveState != NetDef.ReceiveFunState.ok)
                return;

            ErlKVMessage message = _ReturnMessage as ErlKVMessage;
            if (message != null)
            {
                if (message.getValue("msg") is ErlArray)
                {
                    ErlArray msg = message.getValue("msg") as ErlArray;
                    // back is invoked directly with the raw msg array, leaving all parsing to the
                    // caller.
                    back(msg);
                }
            }
        }));

    }

    /// <summary>
    /// Sends only the SID, narrowed to int and formatted as a string just as in SendStartMintage,
    /// and forwards the raw msg array.
    /// </summary>
    public void SendFinishMintage(long sid, YoukiaCore.CallBack<ErlArray> back)
    {
        ErlKVMessage sendMessage = new ErlKVMessage("/game/building_port/mintage_over");

        sendMessage.addValue("building_sid", new ErlString(((int)sid).ToString()));

        Access(sendMessage, new ReceiveFun(delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
        {
            if (_ReceiveState != NetDef.ReceiveFunState.ok)
                return;

            ErlKVMessage message = _ReturnMessage as ErlKVMessage;
            if (message != null)
            {
                if (message.getValue("msg") is ErlArray)
                {
                    ErlArray msg = message.getValue("msg") as ErlArray;
                    back(msg);
                }
            }
        }));
    }
    #endregion

    #region /game/building_port/political 君主城换将
    /// <summary>
    /// Posts pos and card_uid to the same political path that ImplementGain uses with a type field.
    /// back runs once the reply is a key-value message, and its contents are not inspected.
    /// </summary>
    public void SendLordMansionExchangeHero(int pos, string uid, YoukiaCore.CallBack back)
    {
        ErlKVMessage sendMessage = new ErlKVMessage("/game/building_port/political");

        sendMessage.addValue("pos", new ErlInt(pos));
        sendMessage.addValue("card_uid", new ErlString(uid));

        Access(sendMessage, new ReceiveFun(delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
        {
            if (_ReceiveState != NetDef.ReceiveFunState.ok)
                return;

            ErlKVMessage message = _ReturnMessage as ErlKVMessage;
            if (message != null)
            {
                back();
            }
        }));
    }
    #endregion

    #region 拼接上阵
    /// <summary>
    /// Sends the two slot positions to change_political and, as with the hero exchange, only
    /// confirms that a key-value reply arrived before calling back.
    /// </summary>
    public void SendLordMansionExchangeHeroPosition(int pos1, int pos2, YoukiaCore.CallBack back)
    {
        ErlKVMessage sendMessage = new ErlKVMessage("/game/building_port/change_political");
        sendMessage.addValue("pos1", new ErlInt(pos1));
        sendMessage.addValue("pos2", new ErlInt(pos2));

        Access(sendMessage, new ReceiveFun(delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
        {
            if (_ReceiveState != NetDef.ReceiveFunState.ok)
                return;

            ErlKVMessage message = _ReturnMessage as ErlKVMessage;
            // Logging runs before the null check and receives the path explicitly, unlike the
            // other PrintCmdInfo calls in this file, which pass only the message.
            GameUtils.PrintCmdInfo(message, "/game/building_port/change_political");
            if (message != null)
            {
                back();
            }
        }));
    }
    #endregion

    #region 黑市
    /// <summary>
    /// bsid is always the fixed value 33201 rather than a caller argument, and the item's sid and
    /// count supply msid and num. type decides how the reply is read: 0 queues a timed job, and any
    /// other value reads awards from the reply's third element.
    /// </summary>
    public void MakeTreasureMaterial(ItemData _data, int _queueId, int type, YoukiaCore.CallBack<object> _CallBack = null)
    {
        ErlKVMessage sendMessage = new ErlKVMessage("/game/building_port/black_market");
        sendMessage.addValue("bsid", new ErlString(33201.ToString()));
        sendMessage.addValue("msid", new ErlString(_data.sid.ToString()));
        sendMessage.addValue("num", new ErlInt(_data.count));
        sendMessage.addValue("qid", new ErlInt(_queueId));
        sendMessage.addValue("type", new ErlInt(type));

        Access(sendMessage, new ReceiveFun(delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
        {
            if (_ReceiveState != NetDef.ReceiveFunState.ok)
            {
                return;
            }

            ErlKVMessage message = _ReturnMessage as ErlKVMessage;
            GameUtils.PrintCmdInfo(message);
            ErlArray data = message.getValue("msg") as ErlArray;

            if (type == 0)
            {
                //添加至队列中
                MSGQueueItemData queueData = new MSGQueueItemData();
                queueData.QueueType = MSGQueueType.TreasureMaterial;
                queueData.SID = _queueId;
                // The start time and needed time come straight from elements 0 and 1 of the reply,
                // converted with Str2Int.
                queueData.StartTime = GameUtils.Str2Int(data.Value[0].getValueString());
                queueData.NeedTime = GameUtils.Str2Int(data.Value[1].getValueString());
                // The submitted ItemData is stored as Arg, so the queue entry keeps a reference to
                // the item that was sent.
                queueData.Arg = _data;
                // TimeOverDo is a closure that sends black_market_over for the same _queueId with
                // type 0 and no callback. The finish step therefore reuses the award and spending
                // handling in MakeTreasureMaterialOver.
                queueData.TimeOverDo = delegate()
                {
                    MakeTreasureMaterialOver(_queueId, 0, null);
                };
                MSGQuequeManager.Inst.AddToMSGQueue(queueData);
            }
            else
            {
                // Awards are parsed from the third reply element, and the popup appears only when
                // the treasure material window is the one currently open.
                List<AwardData> _awards = PlayerModel.Inst.ParseAward(data.Value[2] as ErlArray, 2);
                
                if (ShowWindowManager.Instance.CurrentWindow == Def.eWindowType.TreasureMaterialWindow)
                {
                    GetAwardManager.Instance.ShowGetAwardWindow(_awards, null);
                }
            }

            // The callback receives null in both branches, so it only signals that the reply was
            // handled.
            if (_CallBack != null)
            {
                _CallBack(null);
            }
        }));
    }

    /// <summary>
    /// Uses the same fixed bsid as MakeTreasureMaterial. The reply holds the goods list at element
    /// 0 and an amount at element 1. A positive amount is deducted from the player's Res_Rmb
    /// resource, while zero or a negative amount leaves it untouched; for example a reply of goods
    /// and "50" spends 50.
    /// </summary>
    public void MakeTreasureMaterialOver(int _queueId, int _type, YoukiaCore.CallBack<object> _CallBack = null)
    {
        ErlKVMessage sendMessage = new ErlKVMessage("/game/building_port/black_market_over");
        sendMessage.addValue("bsid", new ErlString(33201.ToString()));
        sendMessage.addValue("qid", new ErlInt(_queueId));
        sendMessage.addValue("type", new ErlInt(_type));

        Access(sendMessage, new ReceiveFun(delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
        {
            if (_ReceiveState != NetDef.ReceiveFunState.ok)
            {
                return;
            }

            ErlKVMessage message = _ReturnMessage as ErlKVMessage;
            GameUtils.PrintCmdInfo(message);
            ErlArray data = message.getValue("msg") as ErlArray;
            ErlArray goodsData = data.Value[0] as ErlArray;
            List<AwardData> _awards = PlayerModel.Inst.ParseAward(goodsData, 2);
            int useRmb = GameUtils.Str2Int(data.Value[1].getValueString());

            if (useRmb > 0)
            {
                PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, useRmb);
            }

            // The award popup appears only if the treasure material window is current, but the
            // parsed list still goes to the callback either way.
            if (ShowWindowManager.Instance.CurrentWindow == Def.eWindowType.TreasureMaterialWindow)
            {
                GetAwardManager.Instance.ShowGetAwardWindow(_awards, null);
            }

            if (_CallBack != null)
            {
                _CallBack(_awards);
            }
        }));
    }
    #endregion


    #region 宝物研究所
    /// <summary>
    /// 制造或合成宝物
    /// </summary>
    /// <param name="_data"></param>
    /// <param name="_CallBack"></param>
    public void MakeTreasure(EquipConfig _data, YoukiaCore.CallBack<ErlArray> _CallBack = null)
    {
        // The building id is fixed at 33401 and the config's id goes as tsid, both sent as
        // strings.
        ErlKVMessage sendMessage = new ErlKVMessage("/game/building_port/treasure_house");
        sendMessage.addValue("bsid", new ErlString(33401.ToString()));
        sendMessage.addValue("tsid", new ErlString(_data.id.ToString()));

        Access(sendMessage, new ReceiveFun(delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
        {
            if (_ReceiveState != NetDef.ReceiveFunState.ok)
            {
                return;
            }

            ErlKVMessage message = _ReturnMessage as ErlKVMessage;
            GameUtils.PrintCmdInfo(message);
            // as yields null when msg is not an array, and that null is passed on to the callback
            // rather than dropped.
            ErlArray data = message.getValue("msg") as ErlArray;

            if (_CallBack != null)
            {
                _CallBack(data);
            }
        }));
    }

    /// <summary>
    /// 领取宝物
    /// </summary>
    /// <param name="_type"></param>
    /// <param name="_CallBack"></param>
    public void MakeTreasureOver(int _type, YoukiaCore.CallBack<object> _CallBack = null)
    {
        // Reads the same reply layout as MakeTreasureMaterialOver, with goods at element 0 and an
        // amount at element 1 that is deducted when positive. It shows no award window and leaves
        // display to the callback, which gets the parsed award list.
        ErlKVMessage sendMessage = new ErlKVMessage("/game/building_port/treasure_house_over");
        sendMessage.addValue("bsid", new ErlString(33401.ToString()));
        sendMessage.addValue("type", new ErlInt(_type));

        Access(sendMessage, new ReceiveFun(delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
        {
            if (_ReceiveState != NetDef.ReceiveFunState.ok)
            {
                return;
            }

            ErlKVMessage message = _ReturnMessage as ErlKVMessage;
            GameUtils.PrintCmdInfo(message);
            ErlArray data = message.getValue("msg") as ErlArray;
            ErlArray goodsData = data.Value[0] as ErlArray;
            List<AwardData> _awards = PlayerModel.Inst.ParseAward(goodsData, 2);
            int useRmb = GameUtils.Str2Int(data.Value[1].getValueString());

            if (useRmb > 0)
            {
                PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, useRmb);
            }

            if (_CallBack != null)
            {
                _CallBack(_awards);
            }
        }));
    }
    #endregion

    #region 军需厂
    /// <summary>
    /// 使用加速物品
    /// </summary>
    public void UseQueueSpeedItem(long _BuildingSID, long _FunctionSID, long _UseItemSID, int _Num, YoukiaCore.CallBack<int> _CallBack = null)
    {
        // Unlike every other num field in this file, num here is sent as a decimal string instead
        // of an ErlInt; for example 3 items go as "3".
        ErlKVMessage sendMessage = new ErlKVMessage("/game/building_port/reduce_queue_time");
        sendMessage.addValue("building_sid", new ErlString(_BuildingSID.ToString()));
        sendMessage.addValue("sid", new ErlString(_FunctionSID.ToString()));
        sendMessage.addValue("psid", new ErlString(_UseItemSID.ToString()));
        sendMessage.addValue("num", new ErlString(_Num.ToString()));

        Access(sendMessage, new ReceiveFun(delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
        {
            if (_ReceiveState != NetDef.ReceiveFunState.ok)
                return;

            ErlKVMessage message = _ReturnMessage as ErlKVMessage;

            // Here msg is a single value rather than an array. Its text is parsed into the int
            // passed to the callback, so "300" arrives as 300.
            ErlType data = message.getValue("msg");
            int time = int.Parse(data.getValueString());
            if (_CallBack != null)
                _CallBack(time);
        }));
    }
    #endregion

    #region 军需厂
    /// <summary>
    /// 制造或进阶武器
    /// </summary>
    public void MakeOrPromoteWeapon(long _BuildingSID, int _WeaponSID, int _Count, int _Type, int _CreateType, YoukiaCore.CallBack<ErlArray> _CallBack)
    {
        // The weapon SID travels as a string, while count, type and create_type go as ErlInt. The
        // whole msg array is handed back unparsed.
        ErlKVMessage sendMessage = new ErlKVMessage("/game/building_port/weapon_create");
        sendMessage.addValue("bsid", new ErlString(_BuildingSID.ToString()));
        sendMessage.addValue("sid", new ErlString(_WeaponSID.ToString()));
        sendMessage.addValue("num", new ErlInt(_Count));
        sendMessage.addValue("type", new ErlInt(_Type));
        sendMessage.addValue("create_type", new ErlInt(_CreateType));

        Access(sendMessage, new ReceiveFun(delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
        {
            if (_ReceiveState != NetDef.ReceiveFunState.ok)
                return;

            ErlKVMessage message = _ReturnMessage as ErlKVMessage;
            if (message != null)
            {
                if (message.getValue("msg") is ErlArray)
                {
                    ErlArray resultList = message.getValue("msg") as ErlArray;
                    _CallBack(resultList);
                }
            }

        }));
    }


    /// <summary>
    /// 领取制造或进阶武器
    /// </summary>
    public void MakeOrPromoteWeaponFinish(long _BuildingSID, int _Type, YoukiaCore.CallBack<ErlArray> _CallBack)
    {

        // Only bsid and type are sent, and the caller gets the raw msg array to parse itself.
        ErlKVMessage sendMessage = new ErlKVMessage("/game/building_port/weapon_create_over");
        sendMessage.addValue("bsid", new ErlString(_BuildingSID.ToString()));

        sendMessage.addValue("type", new ErlInt(_Type));

        Access(sendMessage, new ReceiveFun(delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
        {
            if (_ReceiveState != NetDef.ReceiveFunState.ok)
                return;

            ErlKVMessage message = _ReturnMessage as ErlKVMessage;
            if (message != null)
            {
                if (message.getValue("msg") is ErlArray)
                {
                    ErlArray resultList = message.getValue("msg") as ErlArray;
                    _CallBack(resultList);
                }
            }

        }));
    }

    /// <summary>
    /// 取消制造或进阶武器
    /// </summary>

    public void MakeOrPromoteWeaponCancle(long _BuildingSID, YoukiaCore.CallBack<ErlArray> _CallBack)
    {
        // Sends only bsid to weapon_queue_cancle. When the reply holds an array, it is passed to
        // the callback as is.
        ErlKVMessage sendMessage = new ErlKVMessage("/game/building_port/weapon_queue_cancle");
        sendMessage.addValue("bsid", new ErlString(_BuildingSID.ToString()));


        Access(sendMessage, new ReceiveFun(delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
        {
            if (_ReceiveState != NetDef.ReceiveFunState.ok)
                return;

            ErlKVMessage message = _ReturnMessage as ErlKVMessage;
            if (message != null)
            {
                if (message.getValue("msg") is ErlArray)
                {
                    ErlArray resultList = message.getValue("msg") as ErlArray;
                    _CallBack(resultList);
                }
            }

        }));
    }
    #endregion
}
