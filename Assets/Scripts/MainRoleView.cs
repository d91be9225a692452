/*
 * Shows the player's summary panel: VIP level, level, experience bar, country flag, head icon,
 * total soldier count and fighting value, read from PlayerModel, BarracksModel and
 * FormationManager. OnAwake finds the child widgets by fixed paths and wires the click handlers.
 * Initialization fills the values once and subscribes handlers to global events, and OnDestroy
 * removes those subscriptions. Clicking the power area fills in a soldier breakdown and tweens it
 * open; it tweens closed when the mask panel runs its callback. GotoBuilding events switch the
 * whole panel on or off.
 */
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class MainRoleView : MonoSwitch
{
    AorButton vipBtn;
    Text vipTxt;

    AorImage countryImage;

    UIProgressBar expBar;

    AorButton iconBtn;
    AorRawImage iconImage;
    Text lvTxt;


    private Text m_fightingText;
    private UITextAnimation m_fightingUITextAnimation;
    Text mIngot;
    Text mCopper;

    Text powerTxt;
    AorButton soliderNumInfoBtn;
    Text soliderNumInfoText;
    RectTransform soliderNumInfoBg;
    RectTransform soliderNumArrow;
    UITextAnimation powerTxtAni;

    /// <summary>
    /// Child paths are fixed; if one is missing, Find returns null and the GetComponent call after
    /// it throws. Each UITextAnimation is bound to its Text by Init so that RefreshPowerTxt can
    /// later push numbers through it.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();

        m_fightingText = transform.Find("fightingValue/Text").GetComponent<Text>();
        m_fightingUITextAnimation = m_fightingText.gameObject.AddComponent<UITextAnimation>();

        vipBtn = transform.Find("vipBtn").GetComponent<AorButton>();
        vipTxt = vipBtn.transform.Find("Text").GetComponent<Text>();

        expBar = transform.Find("exp").GetComponent<UIProgressBar>();

        iconBtn = transform.Find("head").GetComponent<AorButton>();
        iconImage = transform.Find("head/icon").GetComponent<AorRawImage>();
        lvTxt = transform.Find("head/lv").GetComponent<Text>();

        countryImage = transform.Find("Country").GetComponent<AorImage>();

        vipBtn.onClick.AddListener(OnClickVipBtn);
        iconBtn.onClick.AddListener(OnClickHeadBtn);
        iconImage.LoadImage(PlayerModel.Inst.Icon.miniIcon, null);

        soliderNumInfoBtn = transform.Find("power").GetComponent<AorButton>();
        soliderNumInfoBtn.onClick.AddListener(OnShowSoliderNumInfoClick);

        powerTxt = transform.Find("power/value").GetComponent<Text>();
        soliderNumInfoBg = transform.Find("power/BG").GetComponent<RectTransform>();
        soliderNumInfoText = soliderNumInfoBg.transform.Find("Info").GetComponent<Text>();
        soliderNumArrow = transform.Find("power/arrow").GetComponent<RectTransform>();
        powerTxtAni = gameObject.AddComponent<UITextAnimation>();
        powerTxtAni.Init(powerTxt);
        m_fightingUITextAnimation.Init(m_fightingText);
    }

    /// <summary>
    /// Values are written once directly here, then kept current by events. RoleFightingUpdate is
    /// wired to both OnUserUpdate and RefreshPowerTxt, so one such event refreshes the level data
    /// as well as both counters.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        OnUserUpdate();
        RefreshPowerTxt();
        RectTransform powerBg = transform.Find("power").GetComponent<RectTransform>();
        IphoneOffset iphoneOffset = powerBg.gameObject.AddComponent<IphoneOffset>();
        iphoneOffset.Dir = IphoneOffsetDir.LeftMove;
        iphoneOffset.Refresh();

        // Each AddEvent below has a matching RemoveEvent in OnDestroy. Add the removal there
        // whenever a subscription is added here.
        Main.Inst.GlobalEvent.AddEvent(eName.OnResUpdate, OnUserUpdate);
        Main.Inst.GlobalEvent.AddEvent(eName.OnPlayerInfoInitOver, OnUserUpdate);
        Main.Inst.GlobalEvent.AddEvent(eName.RoleFightingUpdate, OnUserUpdate);
        Main.Inst.GlobalEvent.AddEvent(eName.OnFormationUpdate, RefreshPowerTxt);
        Main.Inst.GlobalEvent.AddEvent(eName.OnIconUpdate, OnUserIconUpdate);
        Main.Inst.GlobalEvent.AddEvent(MainGame.GotoBuilding, HideOrShowRoleInfo);
        Main.Inst.GlobalEvent.AddEvent(eNameUI.RefreshSoliderNum, RefreshPowerTxt);
        Main.Inst.GlobalEvent.AddEvent(eName.RoleFightingUpdate, RefreshPowerTxt);
        Main.Inst.GlobalEvent.AddEvent(eName.ChangeCountryEvent, ChangeCountryIcon);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }


    void OnUserUpdate(params object[] args)
    {
        // While the view has no parent, updates are skipped and the widgets keep their old values.
        if (transform.parent == null)
        {
            return;
        }
        // For example, VipLv 3 gives "VIP3".
        vipTxt.text = "VIP" + PlayerModel.Inst.VipLv;
        lvTxt.text = PlayerModel.Inst.Lv.ToString();
        expBar.SetPercent(PlayerModel.Inst.GetCurrenBeyondExp);
        // The flag sprite is picked by country from one shared atlas path. SetNativeSize runs in
        // the load callback, so the image takes the size of the sprite that was actually loaded.
        countryImage.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetCountryFlagSpriteName(PlayerModel.Inst.Country), (t) =>
        {
            countryImage.SetNativeSize();
        });
        

    }

    void ChangeCountryIcon(params object[] args)
    {
        countryImage.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetCountryFlagSpriteName(PlayerModel.Inst.Country), (t) =>
        {
            countryImage.SetNativeSize();
        });

    }

    void OnUserIconUpdate(params object[] args)
    {
        iconImage.LoadImage(PlayerModel.Inst.Icon.miniIcon, null);
    }

    void HideOrShowRoleInfo(params object[] args)
    {
        // The event must pass at least two arguments, with the second a BuildingLocateType.
        // UpgradeView hides the panel, CentreView and Rewind show it, and any other value leaves
        // it as it is.
        BuildingLocateType tpye = (BuildingLocateType)args[1];
        switch (tpye)
        {
            case BuildingLocateType.CentreView:
                gameObject.SetActive(true);
                break;
            case BuildingLocateType.UpgradeView:
                gameObject.SetActive(false);
                break;
            case BuildingLocateType.Rewind:
                gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Maps the head button's world position to screen pixels through the UI camera; the depth
    /// component is dropped in the Vector2 conversion.
    /// </summary>
    public Vector2 GetRoleHeadScreenAnchorPosition()
    {
        return YKApplication.Instance.GetManager<AorUIManager>().UICamera.WorldToScreenPoint(iconBtn.transform.position);
    }

    void OnClickVipBtn()
    {
        FunctionGuide.Instance.GuideVIP();
    }

    void OnClickHeadBtn()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.PlayerInfoView);
    }

    /// <summary>
    /// The background grows to 36 plus one font-size step per line. For example, fontSize 20 with 4
    /// lines gives a 262 by 116 box, and the arrow turns to 180 degrees. The mask panel callback
    /// shrinks the box back to 36 and turns the arrow on to 360, each tween taking 0.3 seconds.
    /// </summary>
    void OnShowSoliderNumInfoClick()
    {
        List<string> StrList = SoliderNumInfoList();
        soliderNumInfoText.text = SoliderNumInfoString(StrList);
        DOTween.To(() => { return soliderNumInfoBg.sizeDelta; }, x => soliderNumInfoBg.sizeDelta = x, new Vector2(262, 36 + soliderNumInfoText.fontSize * StrList.Count), 0.3f);
        DOTween.To(() => { return soliderNumArrow.eulerAngles; }, x => soliderNumArrow.eulerAngles = x, new Vector3(0, 0, 180), 0.3f);
        MaskWindowModel.Inst.OpenPanel(() =>
        {
            DOTween.To(() => { return soliderNumInfoBg.sizeDelta; }, x => soliderNumInfoBg.sizeDelta = x, new Vector2(262, 36), 0.3f);
            DOTween.To(() => { return soliderNumArrow.eulerAngles; }, x => soliderNumArrow.eulerAngles = x, new Vector3(0, 0, 360), 0.3f);
        });
    }

    /// <summary>
    /// Joins the lines with newlines and leaves no trailing one, so an empty list gives an empty
    /// string.
    /// </summary>
    string SoliderNumInfoString(List<string> list)
    {
        string retStr = "";
        for (int i = 0; i < list.Count; i++)
        {
            retStr += list[i];
            if (i < list.Count - 1) retStr += "\n";
        }
        return retStr;
    }

    /// <summary>
    /// The list holds a recruit line only while recruiting, then idle soldiers, then wounded
    /// soldiers (barracks plus station injuries). After that comes one line per unlocked formation,
    /// in dictionary key order. A formation whose id has a station point adds a second line with
    /// that station's idle army count.
    /// </summary>
    List<string> SoliderNumInfoList()
    {
        List<string> retList = new List<string>();
        if (BarracksModel.Inst.IsRecruit)
        {
            retList.Add(Lang.get("SoliderInfo_1", BarracksModel.Inst.RecruitCount));
        }
        retList.Add(Lang.get("SoliderInfo_2", BarracksModel.Inst.Data.IdleSoldierCount));
        retList.Add(Lang.get("SoliderInfo_3", InvalidesModel.Inst.Data.NowWoundedCount + MapRoleStationModel.Instance.GetInjurdSoldierCount()));
        Dictionary<int, FormationData> dic = FormationManager.Instance.FormationDic;
        // The keys are copied into a list so that they can be walked by index.
        List<int> keys = new List<int>(dic.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            FormationData data = dic[keys[i]];
            if (!data.IsLocked())
            {
                string FormatString = Lang.get("SoliderInfo_4", keys[i].ToString(), data.GetSoldierInFormation());
                // The station lookup uses data.id, while the label above uses the dictionary key.
                // RoleStationDic must also hold this id, or its indexer throws.
                if (MapRoleStationModel.Instance.RoleStationPointDic.ContainsKey((int)data.id))
                {
                    retList.Add(FormatString);
                    retList.Add(Lang.get("SoliderInfo_6", MapRoleStationModel.Instance.RoleStationDic[(int)data.id].IdleArmyCount));
                }
                else
                {
                    retList.Add(FormatString);
                }
            }
        }
        return retList;
    }

    /// <summary>
    /// Both counters are set through their text animations rather than written to the Text
    /// directly.
    /// </summary>
    void RefreshPowerTxt(params object[] arg)
    {
        powerTxtAni.SetValue(BarracksModel.Inst.Data.TotalSoldierCount);
        m_fightingUITextAnimation.SetValue(FormationManager.Instance.GetAllFightingInFormation());
    }

    protected override void OnDestroy()
    {
        // When Main is already gone, the removals are skipped and only the base cleanup runs.
        if (Main.Inst != null)
        {
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnResUpdate, OnUserUpdate);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnPlayerInfoInitOver, OnUserUpdate);
            Main.Inst.GlobalEvent.RemoveEvent(MainGame.GotoBuilding, HideOrShowRoleInfo);
            Main.Inst.GlobalEvent.RemoveEvent(eName.RoleFightingUpdate, OnUserUpdate);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnIconUpdate, OnUserIconUpdate);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RefreshSoliderNum, RefreshPowerTxt);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnFormationUpdate, RefreshPowerTxt);
            Main.Inst.GlobalEvent.RemoveEvent(eName.RoleFightingUpdate, RefreshPowerTxt);
            Main.Inst.GlobalEvent.RemoveEvent(eName.ChangeCountryEvent, ChangeCountryIcon);
        }
        base.OnDestroy();
    }

}
