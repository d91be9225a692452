/*
 * Wires the right-hand column of main-screen buttons to their windows and panels. Whether the
 * player is on a cross server decides which buttons appear: the season and building buttons show
 * there, and the quest, level and activity buttons show elsewhere. The shop button is always
 * visible but opens a different mall type depending on the server.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.Components;
using YoukiaUnity.Sound;
using YoukiaUnity.Stage;
using YoukiaUnity;
using YoukiaCore;
using YoukiaUnity.Net;
using YoukiaUnity.Net.Protobuf;
using YoukiaUnity.Resource;
using Country;
using YLGame;
using DG.Tweening;
using Aor.U3d.Packages.GuideManager;
using YoukiaUnity.Calculator;
using YoukiaUnity.Map;

public class MainRightView : MonoSwitch
{
    private AorButton shopBtn;
    private AorButton actionBtn;
    private AorButton fbButton;
    private AorButton questBtn;
    private AorButton seasonBtn;
    private AorButton buildButton;

    protected override void Initialization()
    {
        base.Initialization();
        shopBtn = transform.Find("ShopBtn").GetComponent<AorButton>();
        actionBtn = transform.Find("ActionBtn").GetComponent<AorButton>();
        fbButton = transform.Find("FbButton").GetComponent<AorButton>();
        questBtn = transform.Find("QuestBtn").GetComponent<AorButton>();
        seasonBtn = transform.Find("SeasonBtn").GetComponent<AorButton>();
        buildButton = transform.Find("BuildButton").GetComponent<AorButton>();

        shopBtn.onClick.AddListener(OnShopClick);
        // The level button opens the level page directly through LevelModel and does not go
        // through ShowWindowManager.
        fbButton.onClick.AddListener(() => { LevelModel.Instance.OnShowLevelPage(); });
        questBtn.onClick.AddListener(OnTaskClick);

        GameUtils.JustAddOneButtonEvent(actionBtn, () => { ShowWindowManager.Instance.OpenUI(Def.eWindowType.ActivityView); });
        seasonBtn.onClick.AddListener(OnSeasonClick);
        buildButton.onClick.AddListener(OnBuildClick);

        // Read once at initialization, so the visible button set does not change if the server
        // changes later.
        var isInCross = CrossBattleModel.Inst.IsInServer;
        seasonBtn.gameObject.SetActive(isInCross);
        buildButton.gameObject.SetActive(isInCross);

        questBtn.gameObject.SetActive(!isInCross);
        fbButton.gameObject.SetActive(!isInCross);
        actionBtn.gameObject.SetActive(!isInCross);

    }

    private void OnTaskClick()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.TaskWindow);
    }

    private void OnShopClick()
    {
        // Checked on each click, so the mall type follows the current server state.
        if (!CrossBattleModel.Inst.IsInServer)
        {
            ShopMallModel.Inst.OpenPanel(Def.ShopType.Mall);
        }
        else
        {
            ShopMallModel.Inst.OpenPanel(Def.ShopType.CrossBattleMall);
        }
    }

    private void OnSeasonClick()
    {
        CrossBattleSeasonModel.Instance.OpenPanel();
    }

    private void OnBuildClick()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.CrossServeraWarBuildingView);
    }
}
