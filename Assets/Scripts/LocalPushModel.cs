/*
 * Keeps one bit mask of push-notification switches and a table of scheduled local notifications,
 * and tells the SDK to schedule or clear them. Bits 20–30 hold the remote switches that are sent
 * to the server, and the lower 20 bits hold the local ones. The server list, the saved preference
 * and each toggle all write to this same mask. Scheduled entries are keyed by a unique id and
 * store an absolute time in seconds, so each SDK call is given the delay that remains.
 * Initialization reloads the mask from preferences and empties the table.
 */
using System.Collections.Generic;
using YoukiaUnity.Event;
using YoukiaCore;
using UnityEngine;

public class LocalPushModel
{
    private static LocalPushModel _Inst;

    /// <summary>
    /// Starts with only the sign bit set, so no PushType valued in bits 0–30 reads as enabled until
    /// Initialization or a server list sets the mask.
    /// </summary>
    private int bitMask = int.MinValue;
    private Dictionary<int, LocalPushEntry> entryList = new Dictionary<int, LocalPushEntry>();

    public static LocalPushModel Inst
    {
        get
        {
            if (_Inst == null)
            {
                _Inst = new LocalPushModel();
            }

            return _Inst;
        }
    }

    public void InitRemotePushSetting(ErlArray _SettingArray)
    {
        for (int i = 0; i < _SettingArray.Value.Length; i++)
        {
            ErlArray _PushDataArray = _SettingArray.Value[i] as ErlArray;
            if (GameUtils.Str2Int(_PushDataArray.Value[0].getValueString()) == 1)
            {
                // Each entry flagged 1 clears bits 20–31 before OR-ing in its value, so the last
                // flagged entry decides the remote switches. Example: remote value 5 keeps 5 &
                // 0x7ff = 5 and becomes 5 << 20 = 0x00500000.
                bitMask &= 0x000fffff;
                bitMask |= RemoteConvertToLocalPushIntValue(GameUtils.Str2Int(_PushDataArray.Value[1].getValueString()) & 0x000007ff);
            }
        }
    }

    public void Initialization()
    {
        bitMask = PlayerPrefsManager.Instance.GetSDKPushState();
        entryList = new Dictionary<int, LocalPushEntry>();
    }

    public bool IsPushEnabled(PushType type)
    {
        return (bitMask & (int)type) != 0;
    }

    public void SetPushEnabled(PushType type, bool isEnable)
    {
        if (isEnable)
        {
            bitMask |= (int)type;
        }
        else
        {
            bitMask &= ~(int)type;
        }

        PlayerPrefsManager.Instance.SetSDKPushState(bitMask);

        // An enum's GetHashCode yields its integer value, so this tests whether the type lies in
        // the remote bits. Such changes go to the server as an 11-bit value. Only
        // PUSH_REMOTE_TROOPS_COMEBACK then goes on to update local entries as well.
        if ((type.GetHashCode() & 0x7ff00000) > 0)
        {
            GameNetBase.getNet<UserInfoNet>().SendRemotePushSetting(LocalConvertToRemotePushIntValue(bitMask));
            if (type != PushType.PUSH_REMOTE_TROOPS_COMEBACK)
                return;
        }

        int curTime = YoukiaCore.TimeKit.GetSecondTime();
        // Keys are copied first because expired entries are removed inside the loop, which would
        // break enumeration of the dictionary itself.
        int[] entryIds = new int[entryList.Count];
        entryList.Keys.CopyTo(entryIds, 0);

        for (int i = 0; i < entryIds.Length; i++)
        {
            LocalPushEntry entry = entryList[entryIds[i]];
            // Only entries of this type whose state actually changes are touched. Enabling
            // schedules them with the remaining seconds, and disabling clears them by id.
            if (entry.type != type || entry.isEnable == isEnable)
            {
                continue;
            }

            if (entry.time <= curTime)
            {
                entryList.Remove(entryIds[i]);
                continue;
            }

            if (entry.isEnable)
            {
                SDKHandler.inst.SendClearNotif(entryIds[i]);
            }
            else
            {
                SDKHandler.inst.SendPushNotif(entry.tips, entry.time - curTime, entryIds[i]);
            }

            entry.isEnable = isEnable;
        }
    }

    int LocalConvertToRemotePushIntValue(int _Source)
    {
        // Example: mask 0x00500000 gives 5; the local bits and the sign bit are dropped.
        return (_Source & 0x7ff00000) >> 20;
    }

    int RemoteConvertToLocalPushIntValue(int _Source)
    {
        return (_Source << 20) & 0x7ff00000;
    }

    public void SendLocalPush(PushType type, string tips, int time, int uniqueId)
    {
        int curTime = YoukiaCore.TimeKit.GetSecondTime();
        // A time already past schedules nothing, and an enabled entry under this id is dropped.
        if (time <= curTime)
        {
            if (entryList.ContainsKey(uniqueId) && entryList[uniqueId].isEnable)
            {
                entryList.Remove(uniqueId);
            }

            return;
        }

        // Reusing an id overwrites the entry and re-issues a schedule or a clear for that id under
        // the current switch, so a switched-off type cancels an earlier schedule.
        if (entryList.ContainsKey(uniqueId))
        {
            LocalPushEntry entry = entryList[uniqueId];
            entry.type = type;
            entry.tips = tips;
            entry.time = time;
            entry.isEnable = IsPushEnabled(type);

            if (entry.isEnable)
            {
                SDKHandler.inst.SendPushNotif(tips, time - curTime, uniqueId);
            }
            else
            {
                SDKHandler.inst.SendClearNotif(uniqueId);
            }

            return;
        }

        // New entries are recorded even when their type is switched off, so a later SetPushEnabled
        // can schedule them. Example: time = now + 3600 asks the SDK for a 3600-second delay.
        entryList.Add(uniqueId, new LocalPushEntry(type, tips, time, IsPushEnabled(type)));
        if (entryList[uniqueId].isEnable)
        {
            SDKHandler.inst.SendPushNotif(tips, time - curTime, uniqueId);
        }
    }

    public void CleanLocalPush(int uniqueid)
    {
        int curTime = YoukiaCore.TimeKit.GetSecondTime();
        if (!entryList.ContainsKey(uniqueid))
        {
            return;
        }

        LocalPushEntry entry = entryList[uniqueid];

        // The entry is removed in every case; the SDK clear is sent only for a notification that
        // is still pending and enabled.
        if (entry.time <= curTime || !entry.isEnable)
        {
            entryList.Remove(uniqueid);
            return;
        }

        entryList.Remove(uniqueid);
        SDKHandler.inst.SendClearNotif(uniqueid);
    }
}
