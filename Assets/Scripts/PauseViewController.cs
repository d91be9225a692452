/*
 * Drives the in-battle pause panel in one of two layouts: a level layout with retry, continue and
 * give-up buttons, or a back layout that is one continue button. InitView chooses the layout and,
 * one frame later, subscribes to the global Esc event. Continue, Esc and a successful retry all
 * unsubscribe, hide the panel and invoke CloseCallBack. Retry requests a new PVE fight and
 * restarts the battle with the returned data. Give-up starts a jump back to the screen the battle
 * was entered from, then closes the panel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.Stage;

public class PauseViewController : GuiTreeController
{
    private Transform _levelRoot;
    private Transform _backRoot;

    private Image _levelButtom;
    private Button _battleResetBtn;
    private Button _battleContinueBtn;
    private Button _battleGiveUpBtn;
    private Image _backButtom;
    private Button _backGoOnBtn;

    /// <summary>
    /// Chosen by InitView; it decides which title image OnUpdate spins.
    /// </summary>
    private bool _isLevelMode;

    /// <summary>
    /// Invoked without a null check by OnContinue, OnEscClicked and the retry callback, so it must
    /// be assigned before any of them runs.
    /// </summary>
    public System.Action CloseCallBack;
    public System.Action ResetCallBack;

    public override void OnAwake()
    {
        base.OnAwake();
        _levelRoot = transform.Find("level");
        _backRoot = transform.Find("back");


        _levelButtom = _levelRoot.Find("title/buttom").GetComponent<Image>();
        _battleResetBtn = _levelRoot.Find("btn_again").GetComponent<Button>();
        _battleContinueBtn = _levelRoot.Find("btn_continue").GetComponent<Button>();
        _battleGiveUpBtn = _levelRoot.Find("btn_giveUp").GetComponent<Button>();

        _battleResetBtn.onClick.AddListener(OnReset);
        _battleContinueBtn.onClick.AddListener(OnContinue);
        _battleGiveUpBtn.onClick.AddListener(OnGiveUp);

        _backButtom = transform.Find("back/title/buttom").GetComponent<Image>();

        _backGoOnBtn = _backRoot.GetComponent<Button>();
        _backGoOnBtn.onClick.AddListener(OnContinue);
    }

    protected override void OnDestroy()
    {
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnEscClicked, OnEscClicked);
        base.OnDestroy();
    }

    public void InitView(bool isLevel)
    {
        _isLevelMode = isLevel;
        if (isLevel)
        {
            _levelRoot.gameObject.SetActive(true); _backRoot.gameObject.SetActive(false);
        }
        else
        {
            _levelRoot.gameObject.SetActive(false);
            _backRoot.gameObject.SetActive(true);
        }
        // The subscription starts one frame later. Removing first keeps a single registration when
        // InitView is called again while one is still in place.
        GameUtils.DelayFrameExcute(1, () =>
        {
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnEscClicked, OnEscClicked);
            Main.Inst.GlobalEvent.AddEvent(eName.OnEscClicked, OnEscClicked);
        });
    }

    /// <summary>
    /// Turns the visible layout's title image by 1 degree per frame around z.
    /// </summary>
    protected override void OnUpdate()
    {
        if (_isLevelMode)
        {
            if (_levelButtom.rectTransform.localEulerAngles.z > -360)
            {
                _levelButtom.rectTransform.localEulerAngles -= Vector3.forward * 1f;
            }
            else
            {
                _levelButtom.rectTransform.localEulerAngles = Vector3.zero;
            }
        }
        else
        {
            if (_backButtom.rectTransform.localEulerAngles.z > -360)
            {
                _backButtom.rectTransform.localEulerAngles -= Vector3.forward * 1f;
            }
            else
            {
                _backButtom.rectTransform.localEulerAngles = Vector3.zero;
            }
        }
    }

    private void OnReset()
    {

        // A retry needs PvePoint of at least the level's config.strength; otherwise a
        // not-enough-resource prompt is shown and no request is sent.
        if (PlayerModel.Inst.PvePoint < LevelModel.Instance.CurrentLevelItemData.config.strength)
        {
            CommonModel.Inst.ResNotEought(ResType.Res_Pve, Lang.get("LevelDetailWindow_15"));
            return;
        }

        // Once the server returns the fight data, the panel closes first. The new BattleData is
        // built and stored in SGGame before ReStart uses it, and only then is costPve deducted and
        // the level recorded.
        GameNetBase.getNet<FightNet>().PveFight(LevelModel.Instance.CurrentLevelFormationIndex,(int)LevelModel.Instance.CurrentLevelItemData.config.id, array =>
        {
            // 重新启动战斗
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnEscClicked, OnEscClicked);
            gameObject.SetActive(false);
            CloseCallBack.Invoke();
            SGGame.BattleDataErlArray = array;
            var bd = new BattleSystem.BattleData();
            bd.Init(SGGame.BattleDataErlArray);
            SGGame.s_BattleData = bd;
            YKApplication.Instance.GetManager<BattleManager>().ReStart(SGGame.s_BattleData, true, ResetCallBack);
            PlayerModel.Inst.UseCoinResource(ResType.Res_Pve, LevelModel.Instance.CurrentLevelItemData.config.costPve);
            LevelModel.Instance.SetRecordLevelItemData(LevelModel.Instance.CurrentDiffcultyType, LevelModel.Instance.CurrentLevelItemData);
        });
    }

    private void OnContinue()
    {
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnEscClicked, OnEscClicked);
        gameObject.SetActive(false);
        CloseCallBack.Invoke();
    }

    private void OnGiveUp()
    {
        // 返回关卡界面
        LoadingController.LoadingImage = "Textures/loadingbg";
        // The battle is told about the give-up before the jump starts, and OnContinue runs right
        // after JumpFunction is called rather than inside the jump callback.
        Main.Inst.GetManager<BattleManager>().PreGiveUp();
        FunctionGuide.Instance.JumpFunction(()=>
            {
                // Restores normal game speed when the jump callback runs.
                Time.timeScale = 1;
                LoadingController.LoadingImage = "";
                // Picks where to return: drop mode only clears its flag; a non-report battle with
                // a current level opens that level; a report of a PVE level opens the level
                // screen; a report opened from the report view or from chat reopens that window
                // and the report view. The last branch is reached only for a non-report battle
                // with no current level.
                if (LevelModel.Instance.IsFromDropMode)
                {
                    LevelModel.Instance.IsFromDropMode = false;
                }
                else if (!SGGame.IsBattleReport && LevelModel.Instance.CurrentLevelItemData != null)
                {
                    FunctionGuide.Instance.GuideFightFB(LevelModel.Instance.CurrentLevelItemData.config.id);
                }
                else if (SGGame.IsBattleReport)
                {
                    if (LevelModel.Instance.CurrentLevelItemData != null && LevelModel.Instance.CurrentLevelItemData.config.type == eSceneType.PVE)
                    {
                        FunctionGuide.Instance.GuideFightFB();
                    }
                    else if (BattleReportView.FromBattleReportView)
                    {
                        BattleReportView.FromBattleReportView = false;
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MailView);
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.BattleReportView);
                    }
                    else if (ChatModel.FromChatModel)
                    {
                        ChatModel.FromChatModel = false;
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.ChatView);
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.BattleReportView);
                    }
                }
                else
                {
                    FunctionGuide.Instance.GuideFightFB();

                }

            },
            YKApplication.Instance.GetManager<StageManager>().PreSceneType);
        OnContinue();
    }

    /// <summary>
    /// Esc acts like the continue button.
    /// </summary>
    private void OnEscClicked(params object[] args)
    {
        OnContinue();
        Main.Inst.GlobalEvent.RemoveEvent(eName.OnEscClicked, OnEscClicked);

    }
}
