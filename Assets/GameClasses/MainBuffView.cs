/*
 * Builds the buff window's rows once, during Initialization, and then refreshes their time texts
 * every second. When the player is protected, a protection row is added first. After it comes one
 * row for each distinct fight-benefit attribute. Each row is cloned from a template item and
 * paired with its active message-queue entry, or with null. CountDown walks these pairs and shows
 * either the remaining time or a not-active label.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.GUI;

/// <summary>
/// 增益界面（主界面的增益按钮，MainBuffModel.OpenPanel）：读主界面按钮所读的——免战保护（有时），与战斗增益（BuffConfig 中 FightBenefit 的，
/// 按加成属性一种一行）；生效中的（消息队列里的 Buff）显示剩余时间，每秒刷新
/// </summary>
public class MainBuffView : GuiTreeController
{
    /// <summary>
    /// Each row's time Text is paired with the queue entry it counts down. A null entry makes the
    /// row show not-active.
    /// </summary>
    readonly List<KeyValuePair<Text, MSGQueueItemData>> m_Times = new List<KeyValuePair<Text, MSGQueueItemData>>();

    protected override void Initialization()
    {
        base.Initialization();
        GameUtils.JustAddOneButtonEvent(transform.Find("Window#/closeBtn").GetComponent<AorButton>(), () => ShowWindowManager.Instance.CloseUI(Def.eWindowType.MainBuffView));
        GameObject template = transform.Find("Window#/List/Item").gameObject;
        if (PlayerModel.Inst.CheckIsProtectedState())
        {
            AddRow(template, Lang.get("Buff_Protect"), "", MSGQuequeManager.Inst.GetMSGQueue(GameUtils.Str2Long(PlayerModel.Inst.Uid), MSGQueueType.Protect));
        }
        HashSet<long> attrs = new HashSet<long>();
        foreach (BuffConfig config in BuffModel.Instance.BaseDataDic.Values)
        {
            // HashSet.Add returns false for an attribute already seen, so only the first config
            // for each attr gets a row, the same grouping GetBuffSumCount counts.
            if ((BuffType)config.buffType == BuffType.FightBenefit && attrs.Add(config.attr))
            {
                AddRow(template, config.name, AddAttrModel.Instance.GetAllAttrDesc(config.attr), ActiveBuff(config.attr));
            }
        }
        // Unity calls CountDown at once and then every second. The method is found by its name
        // string, so renaming CountDown stops the refresh.
        InvokeRepeating("CountDown", 0, 1);
    }

    /// <summary>
    /// 生效中的、加成该属性的增益，没有时为 null
    /// </summary>
    static MSGQueueItemData ActiveBuff(long attr)
    {
        List<MSGQueueItemData> buffs = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Buff);
        // Returns the first Buff queue item whose config has the given attr. Items whose SID has
        // no config are skipped.
        return buffs == null ? null : buffs.Find(buff => BuffModel.Instance.GetConfig(buff.SID) != null && BuffModel.Instance.GetConfig(buff.SID).attr == attr);
    }

    void AddRow(GameObject template, string name, string desc, MSGQueueItemData time)
    {
        Transform row = GameUtils.addChild(template, template.transform.parent, true).transform;
        row.Find("Name").GetComponent<Text>().text = name;
        row.Find("Desc").GetComponent<Text>().text = desc;
        m_Times.Add(new KeyValuePair<Text, MSGQueueItemData>(row.Find("Time").GetComponent<Text>(), time));
    }

    void CountDown()
    {
        foreach (KeyValuePair<Text, MSGQueueItemData> time in m_Times)
        {
            // Not-active is shown when there is no entry or when LeftTime has reached zero or
            // below.
            time.Key.text = time.Value == null || time.Value.LeftTime <= 0 ? Lang.get("Buff_NotActive") : GameUtils.ConvertSecondSTo_h_m_s(time.Value.LeftTime);
        }
    }
}
