/*
 * Shows one guild help request with the asker's name, either a level change or a count
 * description, a progress text, and a button that helps once. A click marks the data as clicked,
 * removes the request from SociatySupportModel and dispatches SociatySupportDataChanged. It then
 * sends the help request to the server, so the list updates without waiting for a reply.
 */
using UnityEngine;
using YoukiaUnity.App;
using UnityEngine.UI;
using YoukiaCore;
using System.Collections.Generic;

/// <summary>
/// 家族帮助item
/// </summary>
public class SociatySupportItem : MonoSwitch {

    private Text mName;
    private GameObject mLvUpDesc;
    private Text mCurLv;
    private Text mNextLV;
    private Text mCountDesc;
    private Text mSpeedProgress;
    private AorButton mSpeedBtn;


    private SociatySupportItemData mCurData = null;

	public override void OnAwake () {
        base.OnAwake();
        this.mName = this.transform.Find("Name").GetComponent<Text>();
        this.mLvUpDesc = this.transform.Find("LVUpDesc").gameObject;
        this.mCurLv = this.mLvUpDesc.transform.Find("CurLV").GetComponent<Text>();
        this.mNextLV = this.mLvUpDesc.transform.Find("NextLV").GetComponent<Text>();
        this.mCountDesc = this.transform.Find("CountDesc").GetComponent<Text>();
        this.mSpeedProgress = this.transform.Find("SpeedProgress").GetComponent<Text>();
        this.mSpeedBtn = this.transform.Find("SpeedBtn").GetComponent<AorButton>();
    }


    public void Init(SociatySupportItemData _Data)
    {
        this.mCurData = _Data;
        this.mName.text = this.mCurData.AskerName;

        List<string> tContenxt = new List<string>();
        // IsLVupDesc fills the list either with current and next level texts, shown in the level
        // panel, or with a single count description. Only one of the two panels is visible at a
        // time.
        if (this.mCurData.IsLVupDesc(out tContenxt))
        {
            this.mLvUpDesc.SetActive(true);
            this.mCountDesc.gameObject.SetActive(false);
            this.mCurLv.text = tContenxt[0];
            this.mNextLV.text = tContenxt[1];
        }else
        {
            this.mLvUpDesc.SetActive(false);
            this.mCountDesc.gameObject.SetActive(true);
            this.mCountDesc.text = tContenxt[0];
        }

        this.mSpeedProgress.text = this.mCurData.Progress;

        // The button is grayed when this request has already been helped.
        this.mSpeedBtn.SetGrayWithInteractable(this.mCurData.HasClicked);
        // Listeners are cleared before adding, so reusing the item for new data leaves a single
        // handler.
        this.mSpeedBtn.onClick.RemoveAllListeners();
        this.mSpeedBtn.onClick.AddListener(() =>
        {
            SociatySupportItemData tCurData = this.mCurData;
            if(tCurData != null)
            {
                tCurData.HasClicked = true;
            }
            
            SociatySupportModel.Inst.RemoveOtherSupportData(new List<int>() { tCurData.SID });
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SociatySupportDataChanged);
            PopViewManager.Instance.ShowFloatView(Lang.get("SociatySupport_Tip3"));
            // The server call passes an empty callback, so nothing waits on its reply.
            GameNetBase.getNet<SociatySystemNet>().SetOherSociatyHelp(tCurData.SID.ToString(), () => { });
        });
    }
}
