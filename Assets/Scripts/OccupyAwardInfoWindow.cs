/*
 * Shows the awards of one city level inside OccupyAwardInfoPanel, with an optional top bar whose
 * arrows page through levels. Initialization reads the start args, falling back to a shown bar and
 * level 1 when there are none. The arrows change the level through a clamped property and then
 * call RefreshView. RefreshView sets the bar's visibility and title, passes the level to the
 * panel, and resizes the background to match.
 */
using UnityEngine;

using YoukiaUnity.GUI;
using UnityEngine.UI;

public class OccupyAwardInfoWindow : GuiTreeController
{
    //顶部面板--------------------------------------
    Transform topPanel;
    //标题
    Text titleText;
    //左右查看
    AorButton btn1;
    AorButton btn2;
    //奖励面板--------------------------------------
    OccupyAwardInfoPanel infoPanel;

    //是否显示Top部分
    bool IsShowTop;
    //正在显示第几级
    int nowShowLv = 1;
    /// <summary>
    /// The level is clamped to 1..MaxCityLv. At either end a click leaves the level unchanged but
    /// still refreshes.
    /// </summary>
    int NowShowLv
    {
        get { return nowShowLv; }
        set
        {
            nowShowLv = Mathf.Clamp(value, 1, CityFirstOccupyModel.Inst.MaxCityLv);
        }
    }

    public override void OnAwake()
    {
        base.OnAwake();

        AorButton closeBtn = transform.Find("BG/btn_close").GetComponent<AorButton>();
        closeBtn.onClick.AddListener(() =>
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.FirstOccupyAwardInfoWindow);
        });

        topPanel = this.transform.Find("Title");
        titleText = topPanel.Find("Text").GetComponent<Text>();
        // The right arrow raises the level and the left arrow lowers it.
        btn1 = topPanel.Find("rightBtn").GetComponent<AorButton>();
        btn1.onClick.AddListener(() =>
        {
            NowShowLv++;
            RefreshView();
        });
        btn2 = transform.Find("Title/leftBtn").GetComponent<AorButton>();
        btn2.onClick.AddListener(() =>
        {
            NowShowLv--;
            RefreshView();
        });

        infoPanel = transform.Find("InfoPanel").GetComponent<OccupyAwardInfoPanel>();
    }

    protected override void Initialization()
    {
        base.Initialization();

        object[] kObjs = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.FirstOccupyAwardInfoWindow);
        IsShowTop = true;
        NowShowLv = 1;
        // When args are given, [0] must be a bool and [1] an int; any other boxed types throw on
        // the cast.
        if (kObjs != null && kObjs.Length != 0)
        {
            IsShowTop = (bool)kObjs[0];
            NowShowLv = (int)kObjs[1];
        }
        RefreshView();        
    }
    //刷新界面
    public void RefreshView()
    {
        topPanel.gameObject.SetActive(IsShowTop);

        titleText.text = Lang.get("FirstOccupy_View_Title", NowShowLv);

        // The panel clamps the level itself and sets its own title, in addition to this window's
        // title.
        infoPanel.SetPanel(NowShowLv);

        SetPanel();
    }

    /// <summary>
    /// With the bar shown, the background is 30 taller (590 against 560) and the panel sits 14
    /// lower (y -34 against -20).
    /// </summary>
    void SetPanel()
    {
        RectTransform panelBg = transform.Find("BG").GetComponent<RectTransform>();
        if (IsShowTop)//显示
        {
            panelBg.sizeDelta = new Vector2(896, 590f);
            infoPanel.transform.localPosition = new Vector3(-9, -34, 0);
        }
        else//不显示
        {
            panelBg.sizeDelta = new Vector2(896, 560f);
            infoPanel.transform.localPosition = new Vector3(-9, -20, 0);
        }
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
