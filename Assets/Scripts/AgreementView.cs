/*
 * Shows the agreement text taken from the first agreement config entry and lets the player close
 * the window through the window manager. Initialization also saves a version number, read from a
 * global config entry, into player prefs. The first start argument is a transform holding a
 * LoginNoticeView. When this view is destroyed, that notice view is enabled again if it had been
 * disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using YoukiaUnity.App;
using YoukiaCore;

public class AgreementView : MonoSwitch
{
    private AorButton closeBtn;
    private Text contextTxt;
    private YoukiaUnity.GUI.AorUI.layout.AorWindowBase m_AorWindowBase;
    private Transform notice_trans;

    protected override void Initialization()
    {
        base.Initialization();
        closeBtn = transform.Find("btn_close").GetComponent<AorButton>();
        closeBtn.onClick.AddListener(OnClickClose);
        contextTxt = transform.Find("contextTexture/contextTxt").GetComponent<Text>();
        var str = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<AgreeMentConfig>(0).txt;
        contextTxt.text = str;
        m_AorWindowBase = this.GetComponent<YoukiaUnity.GUI.AorUI.layout.AorWindowBase>();
        notice_trans = (m_AorWindowBase.StartArgs[0]) as Transform;
        var imax = int.Parse(YoukiaCore.ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(54).value);
        // This runs at initialization, so the version is saved as soon as the window opens,
        // whether or not the close button is ever pressed.
        PlayerPrefsManager.Instance.SetAgreeMentVersion(imax);
    }

    void OnClickClose()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.AgreementWindow);
    }

    protected override void OnDestroy()
    {
        if (notice_trans != null &&!notice_trans.GetComponent<LoginNoticeView>().enabled)
        {
            notice_trans.GetComponent<LoginNoticeView>().enabled = true;
        }
        base.OnDestroy();
    }

}
