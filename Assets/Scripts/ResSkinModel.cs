/*
 * Keeps every configured skin grouped by type, built once from config in the private constructor,
 * together with the player's applied skin for each type. Applied skins come in through
 * ParseMineChatSkin and ParseMineCitySkin. The first OpenView for a type fetches the unlock list
 * from the server; later calls open the window directly. ChangeSkin and UnclockSkin send requests
 * and update local state only inside their response callbacks. Dispose drops the instance, so the
 * next Inst rebuilds everything from config.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using YoukiaCore;

public class ResSkinModel : ModelBase
{
    static ResSkinModel instance = null;

    /// <summary>
    /// Applied skin per type. A type is absent until parsed or changed, and GetMineSkinData,
    /// GetSkinDataListByType and ChangeSkin index it directly, so they throw for a type that has
    /// not been filled yet.
    /// </summary>
    Dictionary<ResSkinType, ResSkinData> mineSkinDic = null;

    /// <summary>
    /// All skin data per type, in config order. Keys exist only for types that appear in at least
    /// one config.
    /// </summary>
    Dictionary<ResSkinType, List<ResSkinData>> ResSkinDataDic = null;

    /// <summary>
    /// Per type, whether the server's unlock list has been applied yet. The constructor creates
    /// each entry as false alongside its list key.
    /// </summary>
    Dictionary<ResSkinType, bool> IsGetNetData = null;

    public static ResSkinModel Inst
    {
        get
        {
            if (instance == null)
            {
                instance = new ResSkinModel();
            }

            return instance;
        }
    }

    private ResSkinModel()
    {
        mineSkinDic = new Dictionary<ResSkinType, ResSkinData>();
        ResSkinDataDic = new Dictionary<ResSkinType, List<ResSkinData>>();
        IsGetNetData = new Dictionary<ResSkinType, bool>();

        ResSkinConfig[] cfgs = ConfigManager.Instance.GetConfigDic<ResSkinConfig>();
        foreach (var cfg in cfgs)
        {
            ResSkinType type = (ResSkinType)cfg.type;
            if (ResSkinDataDic.ContainsKey(type) == false)
            {
                ResSkinDataDic.Add(type, new List<ResSkinData>());
                IsGetNetData.Add(type, false);
            }

            ResSkinDataDic[type].Add(new ResSkinData(cfg));
        }
    }

    /// <summary>
    /// Returns 0 both when no chat entry exists and when the stored entry is null.
    /// </summary>
    public long mineChatSkinSid
    {
        get
        {
            if (mineSkinDic.ContainsKey(ResSkinType.Chat) == false)
            {
                return 0;
            }
            else
            {
                if (mineSkinDic[ResSkinType.Chat] == null)
                {
                    return 0;
                }

                return mineSkinDic[ResSkinType.Chat].Sid;
            }
        }
    }

    public long mineCitySkinSid
    {
        get
        {
            if (mineSkinDic.ContainsKey(ResSkinType.MapCity) == false)
            {
                return 0;
            }
            else
            {
                if (mineSkinDic[ResSkinType.MapCity] == null)
                {
                    return 0;
                }

                return mineSkinDic[ResSkinType.MapCity].Sid;
            }
        }
    }

    public ResSkinData GetMineSkinData(ResSkinType type)
    {
        return mineSkinDic[type];
    }

    public void ParseMineChatSkin(long _sid)
    {
        // GetConfig falls back to another config of the same type when _sid is not found, so an
        // unknown sid can still store a skin.
        mineSkinDic[ResSkinType.Chat] = new ResSkinData(GetConfig(ResSkinType.Chat, _sid));
    }

    public void ParseMineCitySkin(long _sid)
    {
        mineSkinDic[ResSkinType.MapCity] = new ResSkinData(GetConfig(ResSkinType.MapCity, _sid));

        // Only the city skin raises an attribute recalculation here, because GetMineSkinAttrList
        // reads its attribute from the city skin alone.
        Main.Inst.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.ResSkin, false);
    }

    public List<KeyValuePair<long, int>> GetMineSkinAttrList()
    {
        List<KeyValuePair<long, int>> list = new List<KeyValuePair<long, int>>();

        if (mineSkinDic.ContainsKey(ResSkinType.MapCity)
            && mineSkinDic[ResSkinType.MapCity] != null)
        {
            // The list holds at most one entry, the city skin's attrId, and its paired value is
            // always 0.
            list.Add(new KeyValuePair<long, int>(mineSkinDic[ResSkinType.MapCity].Config.attrId, 0));
        }

        return list;
    }

    /// <summary>
    /// Returns the exact match as soon as it is found. Otherwise it returns the last config scanned
    /// whose unclock kind is 0, or null if there is none; for example, sids 1 (kind 0), 2 and 3
    /// searched with sid 9 give config 1.
    /// </summary>
    public ResSkinConfig GetConfig(ResSkinType _type, long _sid)
    {
        List<ResSkinData> settingList = ResSkinDataDic[_type];

        ResSkinConfig ret = null;

        foreach (var item in settingList)
        {
            if (item.Sid == _sid)
            {
                return item.Config;
            }

            if (item.Config.unclock[0] == 0)
            {
                ret = item.Config;
            }
        }

        return ret;
    }

    public void UpdateResSkinData(ResSkinData _data)
    {
        // Replaces the entry whose config equals the new data's config, keeping its position in
        // the list. If nothing matches, the list is left unchanged.
        List<ResSkinData> arrayList = ResSkinDataDic[(ResSkinType)_data.Config.type];
        for (int i = 0; i < arrayList.Count; i++)
        {
            if (arrayList[i].Config.Equals(_data.Config))
            {
                arrayList[i] = _data;
                break;
            }
        }
    }

    public List<ResSkinData> GetSkinDataListByType(ResSkinType _type)
    {
        // Works on a copy so the removals and sorting leave the cached list untouched. Locked
        // skins without dedefaultShow are dropped.
        List<ResSkinData> ret = new List<ResSkinData>(ResSkinDataDic[_type]);
        for (int i = ret.Count - 1; i >= 0; i--)
        {
            if (!ret[i].IsUnClock() && !ret[i].Config.dedefaultShow)
            {
                ret.RemoveAt(i);
            }
        }
        // OrderBy on a bool puts false first, so locked skins come before unlocked ones, and each
        // group is ordered by sortId.
        ret = ret.OrderBy(v => v.IsUnClock()).ThenBy(v => v.Config.sortId).ToList();

        for (int i = 0; i < ret.Count; i++)
        {
            // Moves the applied skin to the front of the list. Remove followed by Insert at 0
            // shifts the earlier items down by one, so the loop moves on to the next item without
            // skipping any.
            if (ret[i].Sid == mineSkinDic[_type].Sid)
            {
                var tempData = ret[i];
                ret.Remove(tempData);
                ret.Insert(0, tempData);
            }
        }

        return ret;
    }

    public void OpenView(ResSkinType _type)
    {
        // The server list is fetched only once per type. Indexing throws for a type that has no
        // configs.
        if (IsGetNetData[_type])
        {
            if (ResSkinType.MapCity == _type)
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapCitySkinView);
            }
            else if (ResSkinType.Chat == _type)
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.ChatSkinView);
            }
        }
        else
        {
            GameNetBase.getNet<ResSkinNet>().GetInfo((int)_type, delegate(ErlArray erlarr)
            {
                List<ResSkinData> dataList = ResSkinDataDic[_type];
                for (int i = 0; i < erlarr.Value.Length; i++)
                {
                    // Each returned element is a sid string. Matching skins get their server flag
                    // set, and sids not in this type's list are ignored.
                    long item = GameUtils.Str2Long(erlarr.Value[i].getValueString());
                    for (int j = 0; j < dataList.Count; j++)
                    {
                        if (dataList[j].Sid == item)
                        {
                            dataList[j].SetClockTagForServer(true);
                            break;
                        }
                    }
                }

                // The type is marked as fetched, and the window opened, only after all flags are
                // applied, so the window opens with unlock state already in place.
                IsGetNetData[_type] = true;

                if (ResSkinType.MapCity == _type)
                {
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapCitySkinView);
                }
                else if (ResSkinType.Chat == _type)
                {
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.ChatSkinView);
                }
            });
        }
    }

    public ResSkinData GetResSkinData(long _sid)
    {
        // Searches only the Chat and MapCity lists and returns null if no sid matches. Both types
        // must exist in config, or the indexing throws.
        List<ResSkinData> list = new List<ResSkinData>(ResSkinDataDic[ResSkinType.Chat]);

        list.AddRange(new List<ResSkinData>(ResSkinDataDic[ResSkinType.MapCity]));

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].Sid == _sid)
            {
                return list[i];
            }
        }

        return null;
    }

    public void ChangeSkin(ResSkinData _data, CallBack _callback)
    {
        ResSkinType type = _data.SkinType;

        // Choosing the skin that is already applied returns without sending a request and without
        // calling _callback.
        if (mineSkinDic[_data.SkinType].Sid == _data.Sid)
        {
            return;
        }

        GameNetBase.getNet<ResSkinNet>().SetSkin((int)type, _data.Sid, delegate
        {
            // The local applied skin changes only after the server responds, and affectfightvalue
            // is passed along with the recalculation event.
            mineSkinDic[_data.SkinType] = _data;
            Main.Inst.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.ResSkin, _data.Config.affectfightvalue);

            if (_callback != null)
            {
                _callback();
            }
        });
    }

    public void UnclockSkin(ResSkinData _data, CallBack<bool> _callback)
    {
        ResSkinType type = _data.SkinType;

        // On refusal, _callback(false) is called without a null check, so this path needs a
        // non-null callback.
        if (!_data.CanUnClock(true))
        {
            _callback(false);
            return;
        }

        GameNetBase.getNet<ResSkinNet>().UnlockSkin((int)type, _data.Sid, delegate
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("ResSkin_Tip1", _data.Config.name), 0.5f, 0f);
            SetSkinUnclock(_data.Sid);

            // The bag is charged locally only after the server confirms, by the full count of the
            // cost item. Unlock kinds other than Prop and Cost have no cost data and skip this
            // step.
            if (_data.unClockCostData != null)
            {
                BagManager.Inst.RemoveItemData(_data.unClockCostData, _data.unClockCostData.count);
            }

            if (_callback != null)
            {
                _callback(true);
            }
        });
    }

    public void SetSkinUnclock(long _sid)
    {
        // Uses the config's type to pick the right list, then flags the entry whose sid matches.
        ResSkinConfig config = ConfigManager.Instance.GetConfigFromDic<ResSkinConfig>(_sid);
        List<ResSkinData> arrayList = ResSkinDataDic[(ResSkinType)config.type];
        for (int i = 0; i < arrayList.Count; i++)
        {
            if (_sid == arrayList[i].Sid)
            {
                arrayList[i].SetClockTagForServer(true);
                break;
            }
        }
    }

    public bool CheckIsShowOutline(long _sid)
    {
        // Goes through GetConfig's Chat fallback, so an unknown sid reports the outline flag of
        // the fallback config.
        var conf = GetConfig(ResSkinType.Chat, _sid);
        return conf != null && conf.showOutLine;
    }

    public override void Dispose()
    {
        base.Dispose();
        // mineSkinDic is not cleared, but setting the instance to null means the next Inst builds
        // a new model.
        ResSkinDataDic.Clear();
        IsGetNetData.Clear();
        instance = null;
    }
}
