/*
 * Shows the monarch panel. The middle part shows either the current monarch with the remaining
 * reign time, or an empty throne with a tip and an inthrone button. The left and right lists show
 * buff and debuff edicts as ImperialEdictItem rows. Initialization subscribes to
 * RefreshMonarchMapView, which fetches server info and then redraws both parts, and OnDestroy
 * removes that subscription. The confirm button fetches candidate uids and opens the role
 * selection view, and the chosen uid is sent through Inthrone.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;


public class MonarchMapView : MonoSwitch
{
    private const string TitleImagePath = "Textures/Monarch/Title_Monarch";
    private const string MiddleBGPath = "Textures/Monarch/Bg";
    private const string ItemPath = "TSUprefabs/MonarchView/ImperialEdictItem";

    private Transform panel_m;
    private AorImage roleImage;
    private Text nameText;
    private Text sociatyNameText;
    private Text constTip;
    private Text infoTip;
    private Text timer1Tip;
    private AorButton _comfireBtn;

    private MyScrollList lscrollList;
    private MyScrollList rscrollList;

    private CallBack callBack;

    private ImperialEdictConfig config;

    public override void OnAwake()
    {
        base.OnAwake();
        Transform ta = transform;
        ta.Find("closeBtn").GetComponent<AorButton>().onClick.AddListener(Close);

        panel_m = ta.Find("Part_M");
        roleImage = panel_m.Find("Icon").GetComponent<AorImage>();
        nameText = panel_m.Find("Name").GetComponent<Text>();
        sociatyNameText = panel_m.Find("SociatyName").GetComponent<Text>();
        constTip = panel_m.Find("ConstTip").GetComponent<Text>();
        infoTip = panel_m.Find("Info1").GetComponent<Text>();
        timer1Tip = panel_m.Find("Info2").GetComponent<Text>();
        _comfireBtn = panel_m.Find("ComfireBtn").GetComponent<AorButton>();

        lscrollList = ta.Find("Part_L").GetComponent<MyScrollList>();
        rscrollList = ta.Find("Part_R").GetComponent<MyScrollList>();

        panel_m.Find("Title").GetComponent<AorRawImage>().LoadImage(TitleImagePath);
        panel_m.Find("BG/middleBG").GetComponent<AorRawImage>().LoadImage(MiddleBGPath);

        _comfireBtn.onClick.AddListener(delegate
        {
            // Does nothing when a monarch is already set.
            if (ImperialEdictModel.Inst.monarchInfo != null)
                return;
            // The reply's elements are read as uid strings and passed to the selection view with
            // two callbacks. The first inthrones the chosen uid. The second only shows a tip:
            // Monarch_Tip_18 if the uid is the current lord's, and Monarch_Tip_17 otherwise.
            GameNetBase.getNet<MonarchNet>().GetOfficialUnSelectMenberInfo(ImperialEdictModel.Inst.MonarchConfig.country, 0, (ErlArray arr) =>
            {
                List<string> list = new List<string>();
                for (int i = 0; i < arr.Value.Length; i++)
                {
                    list.Add(arr.Value[i].getValueString());
                }
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.MonarchSelectRoleView, Lang.get("Monarch_BtnName2"), list, new CallBack<string>((uid) => {
                    Inthrone(uid);
                }), new CallBack<string>((uid) =>
                {
                    if (uid == MonarchModel.Instance.GetCurLordUid())
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Monarch_Tip_18", GameUtils.GetCountryName(PlayerModel.Inst.Country)), 0.5f, 0.0f, false);
                        return;
                    }
                    PopViewManager.Instance.ShowFloatView(Lang.get("Monarch_Tip_17", GameUtils.GetCountryName(PlayerModel.Inst.Country)), 0.5f, 0.0f, false);
                }
                ));
            });
        });
    }

    public void Inthrone(string _uid)
    {
        GameNetBase.getNet<MonarchNet>().Inthrone(ImperialEdictModel.Inst.MonarchConfig.country, _uid, new CallBack<ErlArray>((ErlArray arr) =>
        {
            // The selection view is closed only when the inthrone reply arrives.
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MonarchSelectRoleView);
        }));
    }

    public void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MonarchMapView, callBack);
    }

    private void CheckInitRefreshView(params object[] args)
    {
        // Redrawing waits for the server reply, so the view keeps showing the model's previous
        // state until then.
        ImperialEdictModel.Inst.GetServerInfo(() =>
        {
            RefreshView();
            RefreshBuffPanel();
        });
    }

    protected override void Initialization()
    {
        base.Initialization();
        // Registered here and removed in OnDestroy with the same handler, which keeps the
        // subscription tied to this view's lifetime.
        Main.Inst.GlobalEvent.AddEvent(eNameUI.RefreshMonarchMapView, CheckInitRefreshView, false, false);

        RefreshView();
        RefreshBuffPanel();
    }

    public void RefreshView()
    {
        UserData monarchInfo = ImperialEdictModel.Inst.monarchInfo;
        // With no monarch, the texts are cleared, the config tip is shown, the button appears only
        // when CanInthrone is true, and OnTimer is not started.
        if (monarchInfo == null)
        {
            nameText.text = "";
            sociatyNameText.text = "";
            constTip.text = ImperialEdictModel.Inst.MonarchConfig.tip;

            bool show = ImperialEdictModel.Inst.CanInthrone();
            _comfireBtn.gameObject.SetActive(show);
            roleImage.LoadImage();
            infoTip.text = "";
            return;
        }
        _comfireBtn.gameObject.SetActive(false);

        string[] ss = monarchInfo.HalfBodyIconInfo;
        // Needs at least three entries, which are passed in the order 0, 2, then 1.
        if (ss != null && ss.Length > 2)
        {
            roleImage.LoadImage(ss[0], ss[2], null, ss[1]);
        }
        constTip.text = "";
        nameText.text = monarchInfo.Name;
        sociatyNameText.text = monarchInfo.UnionName;
        // Turns literal backslash-n pairs in the config text into real line breaks.
        infoTip.text = monarchInfo.ChamberlainConfig.desc.Replace("\\n", "\n");
        OnTimer();
    }

    private void OnTimer()
    {
        if (this == null || gameObject == null)
        {
            return;
        }
        int endTime = 0;
        // The reign ends at start plus duration: a start of 1000 and a time of 3600 give 4600, so
        // at a now of 4000 the text shows 600 seconds left.
        endTime = ImperialEdictModel.Inst.monarchStartTime + ImperialEdictModel.Inst.MonarchConfig.time;

        if (ImperialEdictModel.Inst.monarchInfo == null)
        {
            timer1Tip.text = "";
        }
        else if (endTime - TimeKit.GetSecondTime() <= 0)
        {
            timer1Tip.text = Lang.get("Monarch_Time_LordEnd");
        }
        else
        {
            timer1Tip.text = Lang.get("Monarch_Time_Lord", GameUtils.GetTimeFormatForChinese(endTime - TimeKit.GetSecondTime(), 3, 1));
            // Removing before adding keeps a single registration when RefreshView restarts the
            // loop.
            TimerManager.RemoveTimer(OnTimer);
            TimerManager.AddTimer(1, OnTimer);
        }
    }

    public void RefreshBuffPanel()
    {
        List<ImperialEdictData> listData = ImperialEdictModel.Inst.GetImperialEdictDataList();
        List<ImperialEdictData> _buffList = new List<ImperialEdictData>();
        List<ImperialEdictData> _debuffList = new List<ImperialEdictData>();
        // Edicts are split by IsBuff into two lists, and each list is sorted by sortId ascending.
        // OrderBy is stable, so ties keep the model's order.
        for (int i = 0; i < listData.Count; i++)
        {
            ImperialEdictData a = listData[i];
            if (a.Config.IsBuff)
            {
                _buffList.Add(a);
            }
            else
            {
                _debuffList.Add(a);
            }
        }
        _buffList = _buffList.OrderBy(v => v.Config.sortId).ToList();
        _debuffList = _debuffList.OrderBy(v => v.Config.sortId).ToList();

        // ItemPath is passed as the row prefab, and rows are read with GetComponent rather than
        // added, so the prefab must carry an ImperialEdictItem.
        lscrollList.StartUpdataDragInfo(_buffList.Count, (_trans, _index) =>
        {
            _trans.GetComponent<ImperialEdictItem>().RefreshItem(_buffList[_index]);
        }, ItemPath);
        rscrollList.StartUpdataDragInfo(_debuffList.Count, (_trans, _index) =>
        {
            _trans.GetComponent<ImperialEdictItem>().RefreshItem(_debuffList[_index]);
        }, ItemPath);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RefreshMonarchMapView , CheckInitRefreshView);
    }

}
