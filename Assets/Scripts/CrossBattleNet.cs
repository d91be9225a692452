/*
 * Wraps cross-battle server calls. Two methods register push handlers that pass each pushed "msg"
 * array to CrossBattleModel.Inst. Every other method builds one ErlKVMessage for a route, sends it
 * through Access, and on an ok response hands the "msg" payload to an optional callback.
 * GetLoginInfo is the one request that writes the model directly: it stores the battle server
 * address and a set of login fields before calling back. GetRemovableGoodsCount picks a single
 * count out of the reply instead of forwarding the array. Non-ok states are dropped, so callbacks
 * fire only on success.
 */
using System;
using UnityEngine;
using YoukiaCore;
using p4;

public class CrossBattleNet : GameNetBase
    {
        #region 请求
        /// <summary>
        /// Registers a handler for "cross_battle_state" pushes. Each push forwards its "msg" array
        /// to BattleStateChange.
        /// </summary>
        public void BroadcastStateChange()
        {
            GlobalNet.addEvent("cross_battle_state", delegate(ErlKVMessage _msg)
            {
                ErlKVMessage _returnMsg = _msg;
                // The as-cast gives null for a missing or non-array "msg", and BattleStateChange
                // receives that value unchanged.
                ErlArray _erlArr = _returnMsg.getValue("msg") as ErlArray;
                GameUtils.PrintCmdInfo(_returnMsg);
                CrossBattleModel.Inst.BattleStateChange(_erlArr);
            });
        }

        /// <summary>
        /// Same pattern for "cmap_ys_state" pushes, which feed InitMapEventState.
        /// </summary>
        public void MapEventStateChange()
        {
            GlobalNet.addEvent("cmap_ys_state", delegate (ErlKVMessage _msg)
            {
                ErlKVMessage _returnMsg = _msg;
                ErlArray _erlArr = _returnMsg.getValue("msg") as ErlArray;
                GameUtils.PrintCmdInfo(_returnMsg);
                CrossBattleModel.Inst.InitMapEventState(_erlArr);
            });
        }

        /// <summary>
        /// 登录信息
        /// </summary>
        /// <param name="callBack"></param>
        public void GetLoginInfo(YoukiaCore.CallBack callBack = null)
        {
            ErlKVMessage _msg = new ErlKVMessage("/game/cross_battle_port/get_battle_server");
            Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state == NetDef.ReceiveFunState.ok)
                {
                    ErlKVMessage msg = obj as ErlKVMessage;
                    ErlArray erlArr = msg.getValue("msg") as ErlArray;
                    GameUtils.PrintCmdInfo(msg);
                    // The reply array is positional. Index 0 holds the host string, index 1 an
                    // ErlInt port, and index 2 a list of [key, value] pairs.
                    CrossBattleModel.Inst.Ip = erlArr.Value[0].getValueString();
                    CrossBattleModel.Inst.Port = (erlArr.Value[1] as ErlInt).Value;
                    ErlArray args = (erlArr.Value[2] as ErlArray);
                    // Pairs are walked from last to first, so if a key repeats, the earliest pair
                    // is written last and wins. For example, [["url","a"],["url","b"]] leaves url
                    // as "a".
                    for (int i = args.Value.Length - 1; i >= 0; i--)
                    {
                        ErlArray _erlArr = (args.Value[i] as ErlArray);
                        // Keys are compared as exact, case-sensitive strings, so "deviceId" must
                        // match character for character.
                        switch (_erlArr.Value[0].getValueString())
                        {
                            case "userid":
                                CrossBattleModel.Inst.userid = _erlArr.Value[1].getValueString();
                                break;
                            case "url":
                                CrossBattleModel.Inst.url = _erlArr.Value[1].getValueString();
                                break;
                            case "deviceId":
                                CrossBattleModel.Inst.deviceId = _erlArr.Value[1].getValueString();
                                break;
                            case "timestamp":
                                CrossBattleModel.Inst.timestamp = _erlArr.Value[1].getValueString();
                                break;
                            default:
                                // An unrecognised key is only logged, and the loop goes on with
                                // the remaining pairs.
                                YoukiaCore.Log.Warning("unknown Type:" + _erlArr.Value[0].getValueString());
                                break;
                        }
                    }
                    // The callback runs after every pair is stored, so it can read Ip, Port and
                    // the login fields from the model.
                    if (callBack != null)
                        callBack();
                }
            }, NetDef.SendType.block);
        }

        /// <summary>
        /// 查看跨服战某轮次分组情况
        /// </summary>
        /// <param name="callBack"></param>
        public void GetGroundSeasonInfo(int _Ground, YoukiaCore.CallBack<ErlArray> callBack = null)
        {
            ErlKVMessage _msg;
            _msg = new ErlKVMessage("/game/cross_battle_port/get_battle_group");
            // The round number is sent under the key "wheel".
            _msg.addValue("wheel", new ErlInt(_Ground));

            Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state == NetDef.ReceiveFunState.ok)
                {
                    ErlKVMessage msg = obj as ErlKVMessage;
                    GameUtils.PrintCmdInfo(msg, "kuafuxinxi", Color.red);
                    // The payload is forwarded without inspection, so the callback gets null if
                    // "msg" is absent or not an array.
                    ErlArray erlArr = msg.getValue("msg") as ErlArray;

                    if (callBack != null)
                    {
                        callBack(erlArr);
                    }

                }
            }, NetDef.SendType.block);
        }


        /// <summary>
        /// 获取跨服战赛季状态
        /// </summary>
        /// <param name="callBack"></param>
        public void GetSeasonInfo(YoukiaCore.CallBack<ErlArray> callBack = null)
        {
            ErlKVMessage _msg;
            _msg = new ErlKVMessage("/game/cross_battle_port/get_battle_info");


            Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state == NetDef.ReceiveFunState.ok)
                {
                    ErlKVMessage msg = obj as ErlKVMessage;
                    GameUtils.PrintCmdInfo(msg, "NetCmd.GET_CROSS_BATTLE_SEASON_INFO", Color.red);
                    // Same forwarding as the group request: the season array goes to the callback
                    // as is, or null.
                    ErlArray erlArr = msg.getValue("msg") as ErlArray;

                    if (callBack != null)
                    {
                        callBack(erlArr);
                    }

                }
            }, NetDef.SendType.block);
        }

        /// <summary>
        /// 跨服战资源搬迁
        /// </summary>
        /// <param name="str"></param>
        /// <param name="callBack"></param>
        public void CrossBattleRemovalGoods(string str, YoukiaCore.CallBack callBack = null)
        {
            // Posts to the area port's transfer_res route. LocalRemovalGoods sends the same "str"
            // field to the plain cross_battle_port route instead.
            ErlKVMessage _msg = new ErlKVMessage("/game/cross_battle_area_port/transfer_res");
            _msg.addValue("str", new ErlString(str));

            Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state == NetDef.ReceiveFunState.ok)
                {
                    // No payload is read here; the callback only signals that the server answered
                    // ok.
                    if (callBack != null)
                    {
                        callBack();
                    }
                }
            }, NetDef.SendType.block);
        }


        /// <summary>
        /// 本服资源搬迁
        /// </summary>
        /// <param name="str"></param>
        /// <param name="callBack"></param>
        public void LocalRemovalGoods(string str, YoukiaCore.CallBack callBack = null)
        {
            // Local counterpart of CrossBattleRemovalGoods: same field, different port route.
            ErlKVMessage _msg = new ErlKVMessage("/game/cross_battle_port/transfer_res");
            _msg.addValue("str", new ErlString(str));

            Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state == NetDef.ReceiveFunState.ok)
                {
                    if (callBack != null)
                    {
                        // As with the cross-server version, the callback carries no data.
                        callBack();
                    }
                }
            }, NetDef.SendType.block);
        }


        /// <summary>
        /// 获取可搬运资源数
        /// </summary>
        /// <param name="callBack"></param>
        public void GetRemovableGoodsCount(string sid, YoukiaCore.CallBack<int> callBack = null)
        {
            ErlKVMessage _msg;
            // The sid parameter is never sent. It only selects which value to read from the reply.
            _msg = new ErlKVMessage("/game/cross_battle_area_port/get_transter_info");

            Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state == NetDef.ReceiveFunState.ok)
                {
                    ErlKVMessage msg = obj as ErlKVMessage;
                    ErlArray erlArr = msg.getValue("msg") as ErlArray;
                    // A sid of "0" takes element 0 of the reply as the total count. For example, a
                    // reply whose element 0 is "120" yields 120 via Str2Int.
                    if(sid == "0")
                    {
                        if (callBack != null)
                        {
                            callBack(GameUtils.Str2Int((erlArr.Value[0].getValueString())));
                        }
                        return;
                    }
                    // Otherwise element 1 holds [id, count] pairs, and the first pair whose id
                    // equals sid gives the count. If no pair matches, the callback is not called
                    // at all.
                    ErlArray combine = (ErlArray)erlArr.Value[1];
                    for (int i = 0; i < combine.Value.Length;i++ )
                    {
                        ErlArray item = (ErlArray)combine.Value[i];
                        if(item.Value[0].getValueString() == sid)
                        {
                            if (callBack != null)
                            {
                                callBack(GameUtils.Str2Int((item.Value[1].getValueString())));
                            }
                            return;
                        }
                    }
                    

                }
            }, NetDef.SendType.block);
        }

        /// <summary>
        /// 获取本轮该赛区公会排行信息
        /// </summary>
        /// <param name="callBack"></param>
        public void GetCurGroundSociatyRankInfo(YoukiaCore.CallBack<ErlArray> callBack = null)
        {
            ErlKVMessage _msg;
            _msg = new ErlKVMessage("/game/cross_battle_area_port/get_corps_rank_info");

            Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state == NetDef.ReceiveFunState.ok)
                {
                    // A direct cast is used here instead of as, so a reply object of another type
                    // throws InvalidCastException rather than yielding null.
                    ErlKVMessage msg = (ErlKVMessage)obj;
                    GameUtils.PrintCmdInfo(msg, "GET_CROSS_BATTLE_MY_SOCIATY_RANK_INFO", Color.red);
                    // The rank info array is passed on without being read.
                    ErlArray erlArr = msg.getValue("msg") as ErlArray;

                    if (callBack != null)
                    {
                        callBack(erlArr);
                    }

                }
            }, NetDef.SendType.block);
        }

        /// <summary>
        /// 发送到跨服服务器请求本服排行
        /// </summary>
        /// <param name="type">1:总输出 </param>
        /// <param name="startRank"></param>
        /// <param name="endRank"></param>
        /// <param name="season">获取赛季信息 （starttime,stoptime,status赛季状态）</param>
        /// <param name="round">获取第几轮信息（1~5）</param>
        /// <param name="callBack"></param>
        public void SendGetMyServerRankList(int type, int startRank, int endRank, int season, int round, YoukiaCore.CallBack<ErlArray> callBack = null)
        {
            ErlKVMessage _msg;
            _msg = new ErlKVMessage("/game/cross_battle_port/get_battle_progress");
            // All five values go out as ErlInt exactly as given. No check is made here that
            // start_rank is at most end_rank, or that the round falls in 1 to 5.
            _msg.addValue("type", new ErlInt(type));
            _msg.addValue("start_rank", new ErlInt(startRank));
            _msg.addValue("end_rank", new ErlInt(endRank));
            _msg.addValue("season", new ErlInt(season));
            _msg.addValue("wheel", new ErlInt(round));

            Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state == NetDef.ReceiveFunState.ok)
                {
                    ErlKVMessage msg = (ErlKVMessage)obj;
                    // The progress array is forwarded unparsed to the caller.
                    ErlArray erlArr = msg.getValue("msg") as ErlArray;
                    GameUtils.PrintCmdInfo(msg);
                    if (callBack != null)
                    {
                        callBack(erlArr);
                    }

                }
            }, NetDef.SendType.block);
        }

        /// <summary>
        /// 当前赛区请求跨服排行
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="startRank"></param>
        /// <param name="endRank"></param>
        /// <param name="season"></param>
        /// <param name="round"></param>
        /// <param name="onlyShowUnion">是否只显示联盟发布行为</param>
        /// <param name="callBack"></param>
        public void SendGetAllServerRankList(int type, int startRank, int endRank, int season, int round, bool onlyShowUnion,YoukiaCore.CallBack<ErlArray> callBack = null)
        {
            ErlKVMessage _msg;
            // This is the area port's rank route, while SendGetMyServerRankList uses the plain
            // cross_battle_port progress route with the same five fields.
            _msg = new ErlKVMessage("/game/cross_battle_area_port/get_cross_battle_rank");
            _msg.addValue("type", new ErlInt(type));
            _msg.addValue("start_rank", new ErlInt(startRank));
            _msg.addValue("end_rank", new ErlInt(endRank));
            _msg.addValue("season", new ErlInt(season));
            _msg.addValue("wheel", new ErlInt(round));
            // The bool becomes select_type 1 when only union actions are wanted, and 0 otherwise.
            if (onlyShowUnion)
            {
                _msg.addValue("select_type", new ErlInt(1));
            }
            else
            {
                _msg.addValue("select_type", new ErlInt(0));
            }
            Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state == NetDef.ReceiveFunState.ok)
                {
                    ErlKVMessage msg = (ErlKVMessage)obj;
                    // As with the other rank requests, parsing is left entirely to the callback.
                    ErlArray erlArr = msg.getValue("msg") as ErlArray;
                    GameUtils.PrintCmdInfo(msg);
                    if (callBack != null)
                    {
                        callBack(erlArr);
                    }

                }
            }, NetDef.SendType.block);
        }

        /// <summary>
        /// 获取本服战斗进度信息 
        /// 只以【本服视角】获取
        /// </summary>
        /// <param name="type">
        /// 1:总输出 
        /// 2:击杀次数 
        /// 3:占城总成功率
        /// 4:主城占领成功率（只包括攻城数量占比 
        /// 5:城池占领成功率（只包括攻城数量占比
        /// 6:杀敌数量（杀敌数量占比排名）
        /// 7:资源点占领总成功率
        /// </param>
        /// <param name="season">获取赛季信息 （starttime,stoptime,status赛季状态）</param>
        /// <param name="round">获取第几轮信息（1~5）</param>
        /// <param name="callBack"></param>
        public void SendGetCrossBattleProgress(int type, int season, int round, YoukiaCore.CallBack<ErlArray> callBack = null)
        {
            ErlKVMessage _msg;
            _msg = new ErlKVMessage("/game/cross_battle_area_port/get_cross_battle_progress");
            // The type selects one of the statistics listed in the summary. Unlike the rank
            // requests, no rank range is sent.
            _msg.addValue("type", new ErlInt(type));
            _msg.addValue("season", new ErlInt(season));
            _msg.addValue("wheel", new ErlInt(round));
            Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state == NetDef.ReceiveFunState.ok)
                {
                    ErlKVMessage msg = (ErlKVMessage)obj;
                    ErlArray erlArr = msg.getValue("msg") as ErlArray;
                    GameUtils.PrintCmdInfo(msg);
                    if (callBack != null)
                    {
                        callBack(erlArr);
                    }

                }
            }, NetDef.SendType.block);
        }

        /// <summary>
        /// 获取本绿玩家个人情况
        /// </summary>
        /// <param name="type">
        /// 1:总输出 
        /// 2:击杀次数 
        /// 3:占城总成功率
        /// 4:主城占领成功率（只包括攻城数量占比 
        /// 5:城池占领成功率（只包括攻城数量占比
        /// 6:杀敌数量（杀敌数量占比排名）
        /// 7:资源点占领总成功率
        /// </param>
        /// <param name="season">获取赛季信息 （starttime,stoptime,status赛季状态）</param>
        /// <param name="uid"></param>
        /// <param name="callBack"></param>
        public void SendGetCrossBattleSingleRoundInfo(int type, int season, string uid, YoukiaCore.CallBack<ErlArray> callBack = null)
        {
            ErlKVMessage _msg;
            // The uid travels as an ErlString rather than an ErlInt, and no round is sent, only
            // type and season.
            _msg = new ErlKVMessage("/game/cross_battle_area_port/get_single_info");
            _msg.addValue("type", new ErlInt(type));
            _msg.addValue("season", new ErlInt(season));
            _msg.addValue("uid", new ErlString(uid));

            Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state == NetDef.ReceiveFunState.ok)
                {
                    ErlKVMessage msg = (ErlKVMessage)obj;
                    ErlArray erlArr = msg.getValue("msg") as ErlArray;
                    GameUtils.PrintCmdInfo(msg);
                    if (callBack != null)
                    {
                        callBack(erlArr);
                    }

                }
            }, NetDef.SendType.block);
        }

        /// <summary>
        /// 获取跨服战结算情况
        /// </summary>
        /// <param name="callBack"></param>
        public void SendGetCrossBattleResultInfo(YoukiaCore.CallBack<ErlArray> callBack = null)
        {
            ErlKVMessage _msg;
            // Takes no parameters; the settlement array in "msg" is forwarded as is.
            _msg = new ErlKVMessage("/game/cross_battle_port/get_end_rank_info");

            Access(_msg, delegate(Connect c, object obj, NetDef.ReceiveFunState state)
            {
                if (state == NetDef.ReceiveFunState.ok)
                {
                    ErlKVMessage msg = (ErlKVMessage)obj;
                    ErlArray erlArr = msg.getValue("msg") as ErlArray;
                    GameUtils.PrintCmdInfo(msg);
                    if (callBack != null)
                    {
                        callBack(erlArr);
                    }

                }
            }, NetDef.SendType.block);
        }


        #endregion
    }
