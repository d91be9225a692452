/*
 * Turns server notice strings into logout handling. The three known codes clear
 * GameNetBase.isLogin and show a warning whose confirmation releases the game; the two kick codes
 * also dispatch OnTickOut first, and unknown strings are ignored. A separate new-version notice
 * quits the application on confirm.
 */
using UnityEngine;

public class SystemInfoModel : ModelBase {
    private static SystemInfoModel m_Instance;

    public static SystemInfoModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new SystemInfoModel();
            }

            return m_Instance;
        }
    }

    /// <summary>
    /// Compared with == against the notice text, so the match is exact and case-sensitive.
    /// </summary>
    private string SYSTEM_NOTICE_OFFLINE = "offline";
    private string SYSTEM_GM_OFFLINE = "gm_kick_close";
    private string SYSTEM_NOTICE_FREEZE_ACCOUNT = "freeze_account";
    public void OnReceiveSystemInfoNotice(string notice)
    {
        if (notice == SYSTEM_NOTICE_OFFLINE)
        {
            GameNetBase.isLogin = false;
            ReceiveOffline();
        }
        else if(notice == SYSTEM_GM_OFFLINE)
        {
            GameNetBase.isLogin = false;
            GMOffline();
        }
        else if (notice == SYSTEM_NOTICE_FREEZE_ACCOUNT)
        {
            GameNetBase.isLogin = false;
            ReceiveFreezeAccount();
        }
    }

    /// <summary>
    /// 收到新版本的数据
    /// </summary>
    /// <param name="notice"></param>
    public void OnReceiveNewSystemInfoNotice(string notice)
    {
        // Application.Quit closes the built player and has no effect in the Unity editor.
        PopViewManager.Instance.ShowPopView(notice, "", "", Lang.get("Common_Sure"), delegate(object[] obj) {
            Application.Quit();
        },null,false );
    }

    private void ReceiveOffline()
    {
        (Main.Inst.GlobalEvent as YoukiaCore.YKEvent).DispatchEvent(eName.OnTickOut);
        PopViewManager.Instance.ShowPopView(Lang.get("Tips_BeKick"),
            Lang.get("Common_Warning"),"","",
            new YoukiaCore.CallBack<object[]>(ConfirmOffline));
    }

    private void GMOffline()
    {
        (Main.Inst.GlobalEvent as YoukiaCore.YKEvent).DispatchEvent(eName.OnTickOut);
        PopViewManager.Instance.ShowPopView(Lang.get("Tips_GMKick"),
            Lang.get("Common_Warning"), "", "",
            new YoukiaCore.CallBack<object[]>(ConfirmOffline));
    }

    /// <summary>
    /// Unlike the two kick cases, no OnTickOut event is dispatched before the popup.
    /// </summary>
    private void ReceiveFreezeAccount()
    {
        PopViewManager.Instance.ShowPopView(Lang.get("Tips_FreezeAccount"), 
            Lang.get("Common_Warning"), "", "",
            new YoukiaCore.CallBack<object[]>(ConfirmOffline));
    }

    private void ConfirmOffline(object[] args)
    {
        // Every warning popup confirms into this, releasing the whole game.
        YoukiaUnity.App.YKApplication.Instance.ReleaseGame();
    }
}
