/*
 * Help popup that closes its own window when the ExpDesc button is clicked; Initialization wires
 * that click handler.
 */
using UnityEngine;
using YoukiaUnity.App;
using Message;
using Data;
using YoukiaUnity.App;
using YoukiaUnity.Resource;
using UnityEngine.UI;
using YoukiaUnity.ImageLoader;

public class SociatyAllyHelpInfo : MonoSwitch
{

    public override void OnAwake()
    {
        base.OnAwake();
    }

    protected override void Initialization()
    {
        base.Initialization();

        AorButton closeBtn = transform.Find("ExpDesc").GetComponent<AorButton>();
        closeBtn.onClick.AddListener(OnClickCloseBtn);
    }

    void InitView()
    {

    }

    public void OnClickCloseBtn()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyAllyHelpInfo);
    }
}
