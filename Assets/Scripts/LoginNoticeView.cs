/*
 * Fetches the login notice text and turns it into the notice list the login screen shows. SDK
 * builds get the notice address from a global SDK event, while other builds call the same handler
 * at once with a fixed address. The handler starts a download coroutine that parses the response
 * into LoginModel.Inst.NoticeList, sorts it, and shows or hides the "Bg" button. The coroutine may
 * also open ServerNoticeWindow, and ServerNoticeWindow.isThisOpen keeps that from happening twice.
 */
using System.Collections.Generic;

using UMM;
using YK_MSG.LoginMsg.Resolver;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using YoukiaCore;
using YoukiaUnity.App;

using Random = UnityEngine.Random;
using System.Collections;
public class LoginNoticeView : MonoSwitch
{
    private Transform context;
    private AorButton btn;

    protected override void Initialization()
    {
        base.Initialization();

        context = transform.Find("Bg");
        btn = context.GetComponent<AorButton>();
        btn.onClick.AddListener(OnClickNotice);

        //addSDK监听
        YKApplication.Instance.GlobalEvent.AddEvent(eSDKEvent.GetMaintainNoticeSuccess, OnSDKBeforeNotice);

        // Calling the handler directly runs the same download path that the SDK event would
        // trigger.
        if (!Main.Inst.IsSDK)   //非SDK版本拿到BI公告(测试用)
        {
            OnSDKBeforeNotice("http://203.0.113.10:990/game_center/before_notice_port/get_before_notice?platform=371");
        }
    }

    #region ----Events----
    //从SDK拿到的BI公告
    void OnSDKBeforeNotice(params object[] args)
    {
        string url = args[0] as string;

        if (Main.Inst.IsSDK)
        {
            // The SDK address arrives without a query, so the platform is appended here; the fixed
            // non-SDK address already carries its own platform query.
            url = string.Format("{0}?platform={1}", url, SDKHandler.inst.AppInfo.platform);
        }

        Log.Warning("SDK公告地址:" + url);

        if (!string.IsNullOrEmpty(url) && url.ToLower().StartsWith("http"))
        {
            // The coroutine is started by name with one object argument, which is why
            // DownloadNotice takes an object and casts it back to a string.
            StartCoroutine("DownloadNotice", url);
        }
        else
        {
            Log.Warning("SDK公告地址格式不正确.");
        }
    }

    //取BI公告
    private IEnumerator DownloadNotice(object arg)
    {
        WWW www = new WWW(arg as string);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Log.Warning("取BI公告信息出错:" + www.error);
        }
        else
        {
            if (string.IsNullOrEmpty(www.text))
            {
                Log.Warning("当前BI无公告信息");
                yield break;
            }

            string notice = www.text;
            // A quoted response such as "\"3$a|b\"" has its first and last characters cut off,
            // giving 3$a|b.
            if (notice.StartsWith("\""))
            {
                notice = notice.Substring(1, notice.Length - 2);
            }
            // The expected format is a version before '$' and '|'-separated notices after it, so
            // 3$a|b yields two LoginNotice entries; an empty part after '$' is logged as an error.
            string[] notices = notice.Split(new[] { '$' });
            if (notices.Length >= 2 && !"".Equals(notices[1]))
            {
                int version = GameUtils.Str2Int(notices[0]);
                notices = notices[1].Split(new[] { '|' });
                LoginModel.Inst.NoticeList.Clear();
                for (int i = 0; i < notices.Length; i++)
                {
                    LoginModel.Inst.NoticeList.Add(new LoginNotice(notices[i]));
                }

                bool newmsg = true;

                // The sort puts a higher sortIndex first, weighted by 10 over id; ties go to the
                // higher id. For a(sortIndex 2, id 1) and b(1, 5): -10*1 + -1*(-1) = -9, so a
                // comes first.
                LoginModel.Inst.NoticeList.Sort((a, b) =>
                {
                    return (a.sortIndex.CompareTo(b.sortIndex) * (-10) + a.id.CompareTo(b.id) * (-1));
                });
                if (LoginModel.Inst.NoticeList.Count > 0)
                {
                    context.gameObject.SetActive(true);
                    // The window opens automatically only while the login controller is open, and
                    // the flag is set before OpenUI so a later download or click does not open a
                    // second window.
                    if (newmsg && !ServerNoticeWindow.isThisOpen && LoginController.isThisOpen)
                    {
                        ServerNoticeWindow.isThisOpen = true;
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.ServerNoticeWindow);
                    }
                }
                else
                {
                    context.gameObject.SetActive(false);
                }
            }
            else
            {
                Log.Warning("取BI公告信息出错:" + www.error);
            }
        }
    }
    #endregion

    #region ----private methods----

    #endregion

    #region ----UI Events----
    private void OnClickNotice()
    {
        // The click uses the same flag as the automatic open, so the window is opened at most once
        // until something clears isThisOpen.
        if (!ServerNoticeWindow.isThisOpen)
        {
            ServerNoticeWindow.isThisOpen = true;
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ServerNoticeWindow);
        }
    }
    #endregion

    #region ----Interface methods----

    #endregion

    protected override void OnDestroy()
    {
        // This removes the listener added in Initialization, so the event does not call into a
        // destroyed view.
        YKApplication.Instance.GlobalEvent.RemoveEvent(eSDKEvent.GetMaintainNoticeSuccess, OnSDKBeforeNotice);

        base.OnDestroy();
    }
}
