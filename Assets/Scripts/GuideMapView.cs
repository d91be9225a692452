/*
 * Shows a guide panel with two localized texts and a close button. Closing invokes callBack if set
 * and destroys the view, and a global OnReleaseGame event also destroys it. OnDestroy unsubscribes
 * that handler.
 */
using YoukiaUnity.App;
using YoukiaUnity.Stage;
using YoukiaUnity.Graphics;
using YoukiaUnity.Resource;
using YoukiaUnity.UI;
using Youkia;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using YoukiaCore;

/// <summary>
/// 新手引导-地图介绍，主界面
/// </summary>
public class GuideMapView : MonoSwitch
{
    /// <summary>
    /// 关闭按钮的回调
    /// </summary>
    public CallBack callBack;

    private AorButton closeBtn;
    private Text txt1;
    private Text txt2;

    protected override void Initialization()
    {
        base.Initialization();
        this.txt1 = this.transform.Find("left/Text").GetComponent<Text>();
        this.txt2 = this.transform.Find("right/Text").GetComponent<Text>();
        this.txt1.text = Lang.get("GuideMapView_1");    //"在这里你可以威震八方，所向披靡！";
        this.txt2.text = Lang.get("GuideMapView_2");    //"你还犹豫什么，哪里有杀戮哪里就能找到城池！";

        this.closeBtn = this.transform.Find("btn_close").GetComponent<AorButton>();
        // callBack runs before Destroy, so it executes while this view still exists.
        this.closeBtn.onClick.AddListener(this.OnClickCloseBtn);

        Main.Inst.GlobalEvent.AddEvent(eName.OnReleaseGame, OnReceiveReleaseGame);
    }

    private void OnClickCloseBtn()
    {
        if (this.callBack != null)
        {
            this.callBack();
        }
        Destroy(this.gameObject);
    }

    private void OnReceiveReleaseGame(params object[] args)
    {
        Destroy(this.gameObject);
    }

    protected override void OnDestroy()
    {
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnReleaseGame, OnReceiveReleaseGame);
        base.OnDestroy();
    }
}
