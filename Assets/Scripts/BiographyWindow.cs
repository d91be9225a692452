/*
 * Shows one role's biography in a window. OnAwake caches the icon, text fields and free button
 * from fixed child paths. Initialization then takes the RoleConfig passed as the window's first
 * start argument and copies its fields into those widgets. OnAwake has to run before
 * Initialization, because Init writes to the fields it caches. Clicking the free button closes the
 * window through ShowWindowManager.
 */
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using FrameWork;
using YoukiaUnity.App;
using YoukiaUnity.Resource;
using YoukiaUnity.GUI.AorUI.Core;

using static Def;

public class BiographyWindow : GuiTreeController
{

    AorWindowBase mThisWindowBase;
    //  Hero
    private AorRawImage mHeroIcon;
    private Text mName;
    private Text mOtherName;
    private Text mBirth;
    private Transform mRightContent;
    private Text mDesc;
    private Text mDescInSanGuo;
    private Text mDescInHistory;

    private AorButton mFreeBtn;

    private RoleConfig mShowRoleConfig;

    #region Controller

    public override void OnAwake()
    {
        base.OnAwake();

        mThisWindowBase = transform.GetComponent<AorWindowBase>();
        mHeroIcon = transform.Find("LeftPanel/HeadIcon/InnerIcon").GetComponent<AorRawImage>();
        mName = transform.Find("LeftPanel/Name/Writing").GetComponent<Text>();
        mOtherName = transform.Find("LeftPanel/OtherName/Writing").GetComponent<Text>();
        mBirth = transform.Find("LeftPanel/Birth/Writing").GetComponent<Text>();
        mRightContent = transform.Find("RightPanel/VerticalPanel/Content");
        mDesc = mRightContent.Find("Descr").GetComponent<Text>();
        mDescInSanGuo = mRightContent.Find("DescrInSanGuo").GetComponent<Text>();
        mDescInHistory = mRightContent.Find("DescrInHistory").GetComponent<Text>();
        mFreeBtn = transform.Find("FreeBtn").GetComponent<AorButton>();
    }

    protected override void Initialization()
    {
        base.Initialization();

        // Init reads fields of this value directly, so the window must be opened with a RoleConfig
        // as its first start argument; the `as` cast yields null for any other type.
        mShowRoleConfig = mThisWindowBase.StartArgs[0] as RoleConfig;

        mFreeBtn.onClick.AddListener(OnCloseBtn);

        Init();
    }

    private void Init()
    {
        // The large portrait is found by suffixing the configured icon name, so an icon of "abc"
        // loads "abc_Large"; the null passes no load callback.
        mHeroIcon.LoadImage(mShowRoleConfig.icon + "_Large", null);
        mName.text = mShowRoleConfig.name;
        mOtherName.text = mShowRoleConfig.otherName;
        mBirth.text = mShowRoleConfig.birth;
        mDesc.text = mShowRoleConfig.desc;
        // The full-width space indents the first line of the two history paragraphs, while mDesc
        // is shown without it.
        mDescInSanGuo.text = "　" + mShowRoleConfig.descrInSanGuo;
        mDescInHistory.text = "　" + mShowRoleConfig.descrInHistory;
    }

    #endregion

    #region Function 

    void OnCloseBtn()
    {
        ShowWindowManager.Instance.CloseUI(eWindowType.BiographyWindow, null);
    }

    #endregion

    #region Dispose

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    #endregion

}
