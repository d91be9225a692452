/*
 * Drives a building's popup by wiring its Upgrade, Setting and Mask buttons and Icon image under
 * this transform, then reading the building SID from the window's first start argument. Upgrade
 * opens the upgrade view for that building's area, and Setting opens a view chosen by the SID.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI;

public class BuildingSelectorController : YoukiaUnity.GUI.GuiTreeController
{
    AorButton mUpgradeBtn;
    AorButton mSettingsBtn;
    AorButton mCloseBtn;

    AorImage mIcon;

    long mBuildingSID;

    public override void OnAwake()
    {
        base.OnAwake();
    }

    protected override void Initialization()
    {
        base.Initialization();
        mUpgradeBtn = transform.Find("Upgrade").GetComponent<AorButton>();
        mSettingsBtn = transform.Find("Setting").GetComponent<AorButton>();
        mCloseBtn = transform.Find("Mask").GetComponent<AorButton>();
        mIcon = transform.Find("Icon").GetComponent<AorImage>();

        mUpgradeBtn.onClick.AddListener(OnUpgradeBtn);
        mSettingsBtn.onClick.AddListener(OnSettingBtn);
        mCloseBtn.onClick.AddListener(OnCloseBtn);

        init();
    }

    void init()
    {
        // The first start argument is turned into text and parsed as a long, so a missing or
        // non-numeric argument throws here.
        mBuildingSID = long.Parse(GetComponent<YoukiaUnity.GUI.AorUI.layout.AorWindowBase>().StartArgs[0].ToString());
        var mInfo = BuildingManager.Inst.GetMatchBuildingModel(mBuildingSID);
    }

    private void OnUpgradeBtn()
    {
        // The upgrade view gets the SID of the area that holds this building, not the building SID
        // itself.
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.BuildingUpgradeView, BuildingManager.Inst.GetMatchBuildingAreaModelByBuildingSID(mBuildingSID).BuildingAreaSID);
    }

    private void OnSettingBtn()
    {
        BuildingSID mSID = (BuildingSID)mBuildingSID;
        // Only LordMansion opens a view; any other SID does nothing.
        switch (mSID)
        {
            case BuildingSID.LordMansion:
                {
                    //主堂面板處理
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.LordMansionView);

                }
                break;
        }
    }

    private void OnCloseBtn()
    {

    }

}
