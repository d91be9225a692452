/*
 * Keeps MailModel's battle-report list in step with the server. A pushed "battle_report" event
 * does not fetch anything: it marks the list stale, raises the new-report count and dispatches
 * NewMail. GetAllReports then merges the fetched reports into MailModel, sorts them newest first
 * and clears the stale flag. Its recount then takes the count from the list instead of the pushed
 * value. GetReportDetail fetches a single report on demand.
 */
using System.Linq;
using YoukiaCore;
using YoukiaUnity.App;

/// <summary>
/// 战报：新战报推送、取战报列表、取单场战报详情
/// </summary>
public class BattleReportNet : GameNetBase
{
    public void RegisterBattleReportBroadcast()
    {
        GlobalNet.addEvent("battle_report", delegate (ErlKVMessage _msg)
        {
            GameUtils.PrintCmdInfo(_msg);
            // While this flag is true, MailModel's recount leaves NewBattleReportCount as it is,
            // so the increment below stays shown until GetAllReports reloads the list.
            MailModel.Instance.NeedRequesBattleReport = true;
            MailModel.Instance.NewBattleReportCount++;
            YKApplication.Instance.GlobalEvent.DispatchEvent(eName.NewMail);
        }, false);
    }

    /// <summary>
    /// 取 uid 大于 maxUid 的战报，每封 [战报邮件, 战斗数据]（同 GetReportDetail），战斗数据作附件，放入 MailModel.BattleReportList
    /// </summary>
    public void GetAllReports(string maxUid, CallBack callback)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/battle_report/get_reports");
        erlKVMessage.addValue("max", new ErlString(maxUid));
        this.AccessMsg(erlKVMessage, (ErlArray erlArray) =>
        {
            for (int i = 0; i < erlArray.Value.Length; i++)
            {
                ErlArray report = erlArray.Value[i] as ErlArray;
                MailData mailData = new MailData();
                // Each entry is [mail, battle data]; AddMail replaces a mail with the same uid, so
                // fetching overlapping ranges does not duplicate reports.
                mailData.ParseData(report.Value[0] as ErlArray);
                mailData.Attachment = report.Value[1] as ErlArray;
                MailModel.Instance.AddMail(mailData);
            }
            // Sorted after merging because new reports are appended at the end; uids 3, 9, 5
            // become 9, 5, 3.
            MailModel.Instance.BattleReportList = MailModel.Instance.BattleReportList.OrderByDescending(v => v.Uid).ToList();
            // Cleared before the recount so the count is taken from the list rather than kept from
            // pushes.
            MailModel.Instance.NeedRequesBattleReport = false;
            MailModel.Instance.GetAllUnreadOrUnattachCount();
            if (callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// 取某玩家的一场战报；回复 [战报邮件, 战斗数据]
    /// </summary>
    public void GetReportDetail(string roleUid, string battleUid, CallBack<ErlArray> callback)
    {
        ErlKVMessage erlKVMessage = new ErlKVMessage("/game/battle_report/get_report");
        erlKVMessage.addValue("role_uid", new ErlString(roleUid));
        erlKVMessage.addValue("uid", new ErlString(battleUid));
        this.AccessMsg(erlKVMessage, callback);
    }
}
