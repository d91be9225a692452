/*
 * Sends storage requests to the server through the inherited Access method and parses the
 * ErlKVMessage replies: fetch one category, fetch all categories, use an item, and sell items.
 * Fetch-one and sell park the caller's callback in fields that the matching response handler reads
 * later, so a newer request of either kind replaces any pending callback. Fetch-all writes every
 * category into BagManager before calling back, while fetch-one returns the raw reply and leaves
 * the bag untouched. Item use decodes the reply by item sub-type in HandleBagItemUse, updates the
 * matching model, then removes the used items from BagManager.
 */
using System.Collections.Generic;
using System.Text;
using YoukiaCore;

public class BagNet : GameNetBase
{
	/// <summary>
	/// Completion callback for GetAllBagInfo, read only by OnGetAllBagInfoCallBack.
	/// </summary>
	private CallBack m_callback;

	/// <summary>
	/// Shared by GetOneBagInfo and both sell overloads, so whichever of these requests was sent
	/// last owns it.
	/// </summary>
	private CallBack<object> m_ObjCallback;

	/// <summary>
	/// Failure callback, set only by the array sell overload; the single-item overload clears it so
	/// an older failure handler does not fire.
	/// </summary>
	private CallBack m_callBack2;

    /// <summary>
    /// 拉取某种道具类型下面的道具信息
    /// </summary>
	public void GetOneBagInfo(string _bagtype, CallBack<object> _callback = null)
	{
		ErlKVMessage msg = new ErlKVMessage("/game/storage/get_storage");
		msg.addValue("storage_type", new ErlString(_bagtype));
		m_ObjCallback = _callback;
		Access(msg, OnGetOneBagInfoCallBack, NetDef.SendType.block);
	}

    /// <summary>
    /// 获取一种类型道具的回调 未刷新背包
    /// </summary>
	private void OnGetOneBagInfoCallBack(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
	{
		// On any non-ok state the stored callback is never invoked, so the caller gets no
		// notification.
		if (_ReceiveState != NetDef.ReceiveFunState.ok)
		{
			return;
		}
		ErlKVMessage erlKVMessage = _ReturnMessage as ErlKVMessage;
		GameUtils.PrintCmdInfo(erlKVMessage);
		if (m_ObjCallback != null)
		{
			m_ObjCallback(erlKVMessage);
		}
	}

    /// <summary>
    /// 拉取所有道具类型的道具信息
    /// </summary>
	public void GetAllBagInfo(CallBack _callback = null)
	{
		ErlKVMessage msg = new ErlKVMessage("/game/storage/get");
		m_callback = _callback;
		Access(msg, OnGetAllBagInfoCallBack, NetDef.SendType.block);
	}

    /// <summary>
    /// 获取所有类型道具的回调 已执行背包刷新
    /// </summary>
	private void OnGetAllBagInfoCallBack(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
	{
		if (_ReceiveState != NetDef.ReceiveFunState.ok)
		{
			return;
		}
		ErlKVMessage erlKVMessage = _ReturnMessage as ErlKVMessage;
		GameUtils.PrintCmdInfo(erlKVMessage);
		// Each element of "msg" is a two-entry array: a type name parsed into ItemBagType, then
		// that category's item list handed to BagManager.ReadBagInfo.
		ErlArray erlArray = erlKVMessage.getValue("msg") as ErlArray;
		for (int i = 0; i < erlArray.Value.Length; i++)
		{
			ErlArray erlArray2 = erlArray.Value[i] as ErlArray;
			ItemBagType enumType = GameUtils.EnumParse<ItemBagType>(erlArray2.Value[0].getValueString());
			BagManager.Inst.ReadBagInfo(enumType, erlArray2.Value[1] as ErlArray);
		}
		// Runs after every category has been read, so the callback sees the refreshed bag.
		if (m_callback != null)
		{
			m_callback();
		}
	}

    /// <summary>
    /// 使用某道具
    /// </summary>
	public void UseBagPropInfo(long _sid, int _count, CallBack<ErlArray> _callback = null)
	{
		ErlKVMessage msg = new ErlKVMessage("/game/storage/use");
		msg.addValue("sid", new ErlInt((int)_sid));
		msg.addValue("num", new ErlInt(_count));
		// The callback is captured in this closure rather than a field, so overlapping use
		// requests each keep their own.
		Access(msg, delegate(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
		{
			if (_ReceiveState != NetDef.ReceiveFunState.ok)
			{
				return;
			}
			ErlKVMessage erlKVMessage = _ReturnMessage as ErlKVMessage;
			GameUtils.PrintCmdInfo(erlKVMessage);
			// The ItemData built from sid and count describes what was consumed; HandleBagItemUse
			// removes that count from the bag after applying the effect.
			ErlArray erlArray = HandleBagItemUse(erlKVMessage, ItemData.GetNewItemData(_sid, null, _count));
			if (_callback != null)
			{
				_callback(erlArray);
			}
		}, NetDef.SendType.block);
	}

	/// <summary>
	/// The reply's Value list holds, at index 1, a pair of [child type name, payload]; the type
	/// selects how the payload updates the models, and the payload array is returned to the caller.
	/// </summary>
	public ErlArray HandleBagItemUse(ErlKVMessage message, ItemData data)
	{
		ErlArray erlArray = (message.Value as List<object>)[1] as ErlArray;
		ErlArray erlArray2 = erlArray.Value[1] as ErlArray;
		ItemChildType enumType = GameUtils.EnumParse<ItemChildType>(erlArray.Value[0].getValueString());
		switch (enumType)
		{
		case ItemChildType.recovery_goods:
		{
			ErlArray playerInfoArr = erlArray2.Value[1] as ErlArray;
			UserInfoNet.HanlderPvpSomeInfo(playerInfoArr, true);
			break;
		}
		case ItemChildType.box_goods:
		{
			List<AwardData> list = PlayerModel.Inst.ParseAward(erlArray2, 2);
			if (list.Count > 0)
			{
				GetAwardManager.Instance.ShowGetAwardWindow(list, null, null, false, 0, true);
			}
			else
			{
				YoukiaCore.Log.Warning("道具使用未返回信息数据");
				PopViewManager.Instance.ShowFloatView(Lang.get("BagNet_1"));
			}
			break;
		}
		case ItemChildType.level_box_goods:
		case ItemChildType.lock_Box:
		case ItemChildType.lv_Lock_Box:
		{
			List<AwardData> list = PlayerModel.Inst.ParseAward(erlArray2, 2);
			if (list.Count > 0)
			{
				GetAwardManager.Instance.ShowGetAwardWindow(list, null, null, false, 0, false);
			}
			else
			{
				YoukiaCore.Log.Warning("道具使用未返回信息数据");
				PopViewManager.Instance.ShowFloatView(Lang.get("BagNet_1"));
			}
			break;
		}
		case ItemChildType.barracks_goods:
		{
			// For barracks goods the second pair entry itself is read as the new idle soldier
			// count, and an event is then dispatched so views can refresh.
			int idleSoldierCount = int.Parse(erlArray.Value[1].getValueString());
			BarracksModel.Inst.Data.IdleSoldierCount = idleSoldierCount;
			Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshSoliderNum);
			break;
		}
		case ItemChildType.weapon_goods:
		{
			List<AwardData> list = new List<AwardData>();
			for (int i = 0; i < erlArray2.Value.Length; i++)
			{
				// Each payload entry is [sid, num]; the weapon is added to WeaponModel before the
				// award window shows it.
				ErlArray erlArray3 = erlArray2.Value[i] as ErlArray;
				AwardData awardData = new AwardData();
				awardData.sid = int.Parse(erlArray3.Value[0].getValueString());
				awardData.num = int.Parse(erlArray3.Value[1].getValueString());
				WeaponModel.Inst.AddKeyWeapons((int)awardData.sid, awardData.num);
				list.Add(awardData);
			}
			if (list.Count > 0)
			{
				GetAwardManager.Instance.ShowGetAwardWindow(list, null, null, false, 0, false);
			}
			else
			{
				YoukiaCore.Log.Warning("道具使用未返回信息数据");
				PopViewManager.Instance.ShowFloatView(Lang.get("BagNet_1"));
			}
			break;
		}
		case ItemChildType.buff_goods:
		case ItemChildType.buff_goods_res:
		{
			long buff_id = long.Parse(erlArray2.Value[0].getValueString());
			int startTime = int.Parse(erlArray2.Value[1].getValueString());
			// The payload holds [buff id, start, end], and the duration is end minus start; for
			// example, start 1000 and end 4600 give 3600.
			int time = int.Parse(erlArray2.Value[2].getValueString()) - startTime;
			GameAudioManager.Inst.PlaySoundWithConfigID(18L);
			BuffModel.Instance.AddBuffQueue(buff_id, startTime, time);
			YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(eName.OnResUpdate, ResType.Res_Rmb, 0);
			break;
		}
		case ItemChildType.protect_goods:
		{
			int int_time = int.Parse(erlArray2.Value[1].getValueString());
			GameAudioManager.Inst.PlaySoundWithConfigID(18L);
			// Any running shield-token timer is removed before the new protection time is applied.
			TimerManager.RemoveTimer(SpecialWindowModel.Inst.UseSheildTokenTimer);
			PlayerModel.Inst.UpdateProtectedStateMsgQueue(int_time);
			break;
		}
		case ItemChildType.skin_goods:
			// The skin id comes from the item's configured useResult, not from the reply, so data
			// must be non-null for this case.
			ResSkinModel.Inst.SetSkinUnclock(GameUtils.Str2Long(data.baseData.useResult[0][0]));
			break;
		case ItemChildType.error_mod:
			PopViewManager.Instance.ShowFloatView(Lang.get("BagNet_2"));
			// An error still parses the payload as awards after the message is shown.
			PlayerModel.Inst.ParseAward(erlArray2, 2);
			break;
		}
		if (data != null)
		{
			// When data is null nothing is removed; otherwise the whole count of the item data is
			// deducted.
			BagManager.Inst.RemoveItemData(data, data.count);
		}
		return erlArray2;
	}

    /// <summary>
    /// 出售道具 可售卖多个
    /// </summary>
	public void SellBagPropInfo(long _sid, int _count, CallBack<object> _callback = null)
	{
		ErlKVMessage erlKVMessage = new ErlKVMessage("/game/storage/sell");
		// Sends a single "sid,count" pair, for example "5,2".
		erlKVMessage.addValue("props", new ErlString(string.Format("{0},{1}", _sid, _count)));
		m_ObjCallback = _callback;
		m_callBack2 = null;
		Access(erlKVMessage, OnRemoveBagPropCallBack, NetDef.SendType.block);
	}

    /// <summary>
    /// 出售道具 可售卖多个  覆盖
    /// </summary>
    public void SellBagPropInfo(KeyValuePair<long, int>[] items, CallBack<object> _callback = null ,CallBack _failBack = null)
    {
        // Each pair is followed by a comma, so {(5,2),(7,1)} becomes "5,2,7,1,", and an empty
        // array sends "".
        string msgstr = "";
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < items.Length; i++)
        {
            sb.Append(string.Format("{0},{1}", items[i].Key, items[i].Value));
            sb.Append(",");
        }
        msgstr = sb.ToString();
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/storage/sell");
        erlKVMessage.addValue("props", new ErlString(msgstr));
        m_ObjCallback = _callback;
        m_callBack2 = _failBack;
        Access(erlKVMessage, OnRemoveBagPropCallBack, NetDef.SendType.block);
    }

    /// <summary>
    /// 出售道具的回调
    /// </summary>
	private void OnRemoveBagPropCallBack(Connect _Connect, object _ReturnMessage, NetDef.ReceiveFunState _ReceiveState)
	{
        // The failure callback is set only by the array overload; on failure the success callback
        // is skipped.
        if (_ReceiveState != NetDef.ReceiveFunState.ok)
        {
            if (m_callBack2 != null)
                m_callBack2();
            return;
        }
		ErlKVMessage erlKVMessage = _ReturnMessage as ErlKVMessage;
		GameUtils.PrintCmdInfo(erlKVMessage);
		// Element 1 of the reply is parsed into AwardData, and the resulting list is passed to the
		// stored callback as an object.
		List<AwardData> obj = PlayerModel.Inst.ParseAward((erlKVMessage.Value as List<object>)[1] as ErlArray, 2);
		if (m_ObjCallback != null)
		{
			m_ObjCallback(obj);
		}
	}
}
