/*
 * Drives the duel overlay. It fills two facing role panels from the battle manager's duel pair and
 * their role configs, offers a skip button, and plays a result banner. Initialization finds every
 * child node once and then calls InitView, so the panels are filled as soon as the controller
 * initializes. The boolean from GetDuelResult is read at each stage: when it is true the left role
 * is shown as the winner and the right panel gets the broken-portrait effect, otherwise the sides
 * swap. _onShowLoseEffect reveals that effect, _onSoloFinish shows and animates the banner and
 * then deactivates the view, and OnDisable restores the hidden portrait frame.
 */
using UnityEngine;
using YoukiaUnity.GUI;
using UnityEngine.UI;
using YoukiaUnity.App;
using DG.Tweening;
using BattleSystem;
using YoukiaUnity.Resource;
using YoukiaUnity.GUI.AorUI;
using YoukiaCore;
using FrameWork;

public class BattleSoloView : GuiTreeController
{

    /// <summary>
    /// Key of a global event that the skip button removes from the application's global event table
    /// when pressed.
    /// </summary>
    public enum EDuelEvent
    {
        Effect
    }

    private Transform _leftPlayerRoot;

    private Transform _rightPlayerRoot;

    private Text _leftDescName;
    private Text _leftName;
    private Text _leftLevel;
    private Text _leftStrenthPower;
    private AorRawImage _leftIcon;
    private AorImage _leftBorder;
    private Transform _leftLoseEffectRoot;

    private Text _rightDescName;
    private Text _rightName;
    private Text _rightLevel;
    private Text _rightStrenthPower;
    private AorRawImage _rightIcon;
    private AorImage _rightBorder;
    private Transform _rightLoseEffectRoot;

    /// <summary>
    /// _soloResultView is the result banner and _soloTop holds the two role panels; _onSoloFinish
    /// shows one and hides the other, then swaps them back when the slide ends.
    /// </summary>
    private Transform _soloResultView;
    private Transform _soloTop;
    private GameObject _resultWin;
    private GameObject _resultLose;
    private GameObject _resultADraw;
    private Text _resultInfo;
    private Button _pass;

    /// <summary>
    /// Duel pair cached from GetDuelPlayers: index 0 feeds the left panel and index 1 the right.
    /// </summary>
    private BattleRole _leftRole;
    private BattleRole _rightRole;
    private BattleManager _bm;

    /// <summary>
    /// Role configs looked up by each role's Sid; their name, quality and icon feed the panels, the
    /// broken effect and the result text.
    /// </summary>
    private RoleConfig _leftConfig;
    private RoleConfig _rightConfig;


    /// <summary>
    /// The node paths are fixed relative to this view's hierarchy. InitView runs last because it
    /// writes into the components found here.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();

        _soloTop = transform.Find("Top");
        _leftPlayerRoot = _soloTop.Find("LeftRoleInfo");
        _rightPlayerRoot = _soloTop.Find("RightRoleInfo");

        _leftDescName = _leftPlayerRoot.Find("Top/TopName").GetComponent<Text>();
        _leftStrenthPower = _leftPlayerRoot.Find("Power/PowerInfo").GetComponent<Text>();
        _leftName = _leftPlayerRoot.Find("RoleInfoBox/Name").GetComponent<Text>();
        _leftLevel = _leftPlayerRoot.Find("RoleInfoBox/Text").GetComponent<Text>();
        _leftIcon = _leftPlayerRoot.Find("BoxBG/Image").GetComponent<AorRawImage>();
        _leftBorder = _leftPlayerRoot.Find("BoxBG/BoxBorder").GetComponent<AorImage>();
        _leftLoseEffectRoot = _leftPlayerRoot.Find("LoseEffect");

        _rightDescName = _rightPlayerRoot.Find("Top/TopName").GetComponent<Text>();
        _rightStrenthPower = _rightPlayerRoot.Find("Power/PowerInfo").GetComponent<Text>();
        _rightName = _rightPlayerRoot.Find("RoleInfoBox/Name").GetComponent<Text>();
        _rightLevel = _rightPlayerRoot.Find("RoleInfoBox/Text").GetComponent<Text>();
        _rightIcon = _rightPlayerRoot.Find("BoxBG/Image").GetComponent<AorRawImage>();
        _rightBorder = _rightPlayerRoot.Find("BoxBG/BoxBorder").GetComponent<AorImage>();
        _rightLoseEffectRoot = _rightPlayerRoot.Find("LoseEffect");

        _soloResultView = transform.Find("Result");
        _resultWin = _soloResultView.Find("Top/win").gameObject;
        _resultLose = _soloResultView.Find("Top/lose").gameObject;
        _resultInfo = _soloResultView.Find("Bg/Text").GetComponent<Text>();
        _pass = transform.Find("Pass").GetComponent<Button>();
        _pass.gameObject.SetActive(true);
        InitView();
    }

    private void InitView()
    {
        // With no BattleManager the method stops here, so the labels keep their authored text and
        // no skip listener is attached.
        _bm = YKApplication.Instance.GetManager<BattleManager>();

        if (_bm == null)
        {
            return;
        }

        // Reads entries 0 and 1, so the manager must return at least two duelists.
        BattleRole[] roles = _bm.GetDuelPlayers();
        this._leftRole = roles[0];
        this._rightRole = roles[1];

        _leftConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(roles[0].Data.Sid);
        _leftDescName.text = this._leftRole.Data.PlayerInfo.PlayerName;
        // The role name is wrapped in the colour GameUtils picks for the config's quality.
        _leftName.text = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(_leftConfig.quality), _leftConfig.name);

        _leftLevel.text = Lang.get("BuildingUpgrade_LV1") + roles[0].Data[ERoleProperty.Level];
        // Strength is formatted with "0", so a value of 1234.6 shows as 1235.
        _leftStrenthPower.text = Lang.get("BattleSoloView_1") + roles[0].Data[ERoleProperty.Strength].ToString("0");
        _leftIcon.LoadImage(_leftConfig.icon);

        SetBoxBorder(_leftBorder, _leftConfig.quality);

        // The left icon is mirrored on Y when IconShowReverseType is 2, while the right icon is
        // mirrored when it is 1.
        if (_leftConfig.IconShowReverseType == 2)
        {
            _leftIcon.transform.localEulerAngles = new Vector3(0, 180, 0);
        }



        _rightConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(roles[1].Data.Sid);
        _rightDescName.text = this._rightRole.Data.PlayerInfo.PlayerName;
        _rightName.text = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(_rightConfig.quality), _rightConfig.name);

        _rightLevel.text = Lang.get("BuildingUpgrade_LV1") + roles[1].Data[ERoleProperty.Level];
        _rightStrenthPower.text = Lang.get("BattleSoloView_1") + roles[1].Data[ERoleProperty.Strength].ToString("0");
        _rightIcon.LoadImage(_rightConfig.icon);

        SetBoxBorder(_rightBorder, _rightConfig.quality);

        if (_rightConfig.IconShowReverseType == 1)
        {
            _rightIcon.transform.localEulerAngles = new Vector3(0, 180, 0);
        }

        {
            // The skip button is hidden while a guide is running.
            if (GuideView.Inst.currentGuide != null)
            {
                _pass.gameObject.SetActive(false);
            }
            else
            {
                _pass.gameObject.SetActive(true);
            }

            // A click hides the button so it cannot fire twice, sends EBattleEvent.DuelPass to the
            // battle scene, and removes the EDuelEvent.Effect global event.
            _pass.onClick.AddListener(delegate () {
                _pass.gameObject.SetActive(false);

                _bm.Battle.Scene.DispatchEvent(EBattleEvent.DuelPass);

                YKApplication.Instance.GlobalEvent.RemoveEvent(EDuelEvent.Effect);
            });
        }


        // The break effect is loaded only when _bm.IsBack is false; otherwise neither lose root
        // gets an effect.
        if (!_bm.IsBack)
        {
            // 显示胜负方解构特效
            YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("Effect/Ui_effect/dantiaoshibai_effect/dantiaoshibai01_effect", delegate (object obj)
            {
                // A null load result leaves both lose roots empty.
                if (obj == null)
                {
                    return;
                }

                // Unity's overloaded == reports a destroyed component as null, so if this view is
                // gone by the time the callback runs, the loaded instance is destroyed instead of
                // being left in the scene.
                if(this == null)
                {
                    GameObject.Destroy((obj as FResourceRefKeeper).gameObject);

                    return;
                }

                GameObject _win = (obj as FResourceRefKeeper).gameObject;

                // The effect has two raw-image slices that take the loser's icon and two image
                // slices that take the quality-coloured broken frame.
                AorRawImage left = _win.transform.Find("effect/MO/pin01/qiepian01").GetComponent<AorRawImage>();
                AorRawImage rightTop = _win.transform.Find("effect/MO/pin01/qiepian02").GetComponent<AorRawImage>();
                AorImage leftBottom = _win.transform.Find("effect/MO/pin02/qiepian01").GetComponent<AorImage>();
                AorImage rightBotoom = _win.transform.Find("effect/MO/pin02/qiepian02").GetComponent<AorImage>();

                // True means the right role lost, so the effect is parented under the right lose
                // root; passing false for worldPositionStays keeps the effect's own local layout.
                if (_bm.GetDuelResult())
                {
                    _win.transform.SetParent(_rightLoseEffectRoot.transform, false);

                    left.LoadImage(_rightConfig.icon);
                    rightTop.LoadImage(_rightConfig.icon);
                    SetBrokenBox(leftBottom, _rightConfig.quality);
                    SetBrokenBox(rightBotoom, _rightConfig.quality);

                    // The root stays hidden until _onShowLoseEffect turns it on.
                    _rightLoseEffectRoot.gameObject.SetActive(false);
                }
                else
                {
                    _win.transform.SetParent(_leftLoseEffectRoot.transform, false);
                    left.LoadImage(_leftConfig.icon);
                    rightTop.LoadImage(_leftConfig.icon);
                    SetBrokenBox(leftBottom, _leftConfig.quality);
                    SetBrokenBox(rightBotoom, _leftConfig.quality);

                    _leftLoseEffectRoot.gameObject.SetActive(false);
                }
            });
        }

    }

    /// <summary>
    /// Swaps the loser's portrait frame (BoxBG) for the lose effect prepared in InitView; args are
    /// not read.
    /// </summary>
    public void _onShowLoseEffect(params object[] args)
    {
        if (_bm.GetDuelResult())
        {
            _rightPlayerRoot.Find("BoxBG").gameObject.SetActive(false);
            _rightLoseEffectRoot.gameObject.SetActive(true);
        }
        else
        {
            _leftPlayerRoot.Find("BoxBG").gameObject.SetActive(false);
            _leftLoseEffectRoot.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Maps quality 1 to 5 onto a broken-frame texture. Qualities 4 and 5 share the orange one, and
    /// any other value leaves the image unchanged.
    /// </summary>
    private void SetBrokenBox(AorImage image, int quality)
    {
        switch (quality)
        {
            case 1:
                {
                    image.LoadImage("Effect/Textures/soloBroken_green", "soloBroken_green");
                    break;
                }
            case 2:
                {
                    image.LoadImage("Effect/Textures/soloBroken_blue", "soloBroken_blue");
                    break;
                }
            case 3:
                {
                    image.LoadImage("Effect/Textures/soloBroken_purple", "soloBroken_purple");
                    break;
                }
            case 4:
                {
                    image.LoadImage("Effect/Textures/soloBroken_orange", "soloBroken_orange");
                    break;
                }
            case 5:
                {
                    image.LoadImage("Effect/Textures/soloBroken_orange", "soloBroken_orange");
                    break;
                }
        }
    }

    /// <summary>
    /// Picks the panel border sprite from one atlas by quality. Qualities 4 and 5 share orange, and
    /// any other value leaves the image unchanged.
    /// </summary>
    private void SetBoxBorder(AorImage image, int quality)
    {
        switch (quality)
        {
            case 1:
                {
                    image.LoadImage("Ui/BattleSoloView/BattleSoloView_RGB", "Solo_HeadBoxBorderGreen");
                    break;
                }
            case 2:
                {
                    image.LoadImage("Ui/BattleSoloView/BattleSoloView_RGB", "Solo_HeadBoxBorderBlue");
                    break;
                }
            case 3:
                {
                    image.LoadImage("Ui/BattleSoloView/BattleSoloView_RGB", "Solo_HeadBoxBorderPurple");
                    break;
                }
            case 4:
                {
                    image.LoadImage("Ui/BattleSoloView/BattleSoloView_RGB", "Solo_HeadBoxBorderOrange");
                    break;
                }
            case 5:
                {
                    image.LoadImage("Ui/BattleSoloView/BattleSoloView_RGB", "Solo_HeadBoxBorderOrange");
                    break;
                }
        }
    }

    /// <summary>
    /// Turns back on the loser's BoxBG that _onShowLoseEffect hid, so the frame is visible the next
    /// time the view is shown.
    /// </summary>
    private void OnDisable()
    {
        if (this._bm.GetDuelResult())
        {
            _rightPlayerRoot.Find("BoxBG").gameObject.SetActive(true);
        }
        else
        {
            _leftPlayerRoot.Find("BoxBG").gameObject.SetActive(true);
        }
    }

    // 显示决斗结果，并在1秒后显示UI
    public void _onSoloFinish(params object[] args)
    {
        // The banner replaces the role panels and the skip button.
        _soloResultView.gameObject.SetActive(true);
        _pass.gameObject.SetActive(false);
        _soloTop.gameObject.SetActive(false);

        // Both combatants' continuous effects are made visible again.
        _bm.GetRoleView(_leftRole).GetController<global::Demo.BattleRoleController>().SetVisibleContinueEffect(true);
        _bm.GetRoleView(_rightRole).GetController<global::Demo.BattleRoleController>().SetVisibleContinueEffect(true);

        // A left win shows the win header with the left role's player name, config name and level;
        // otherwise the lose header shows the right role's. The sound is chosen by config id.
        if (_bm.GetDuelResult())
        {
            _resultWin.SetActive(true);

            _resultInfo.text = _leftRole.Data.PlayerInfo.PlayerName + " " + Lang.get("BattleSoloView_2") + _leftConfig.name + " of LV" + _leftRole.Data[ERoleProperty.Level] + Lang.get("BattleSoloView_3");
            GameAudioManager.Inst.PlaySoundWithConfigID(46);
        }
        else
        {
            _resultLose.SetActive(true);
            _resultInfo.text = _rightRole.Data.PlayerInfo.PlayerName + " " + Lang.get("BattleSoloView_2") + _rightConfig.name + " of LV" + _rightRole.Data[ERoleProperty.Level] + Lang.get("BattleSoloView_3");
            GameAudioManager.Inst.PlaySoundWithConfigID(40);
        }

        // The child Text under the info label receives the same string, so both layers show
        // identical text.
        Text text = _resultInfo.transform.Find("Text").GetComponent<Text>();
        text.text = _resultInfo.text;

        // The world position is saved so the banner can be put back after it slides.
        var pos = _soloResultView.position;

        // The banner slides to anchored y 200 over one second. On completion it is hidden and
        // moved back, the panels are shown again, and the whole view is deactivated, which
        // triggers OnDisable. The header and lose root used for this result are then reset for the
        // next duel.
        _soloResultView.GetComponent<RectTransform>().DOAnchorPosY(200, 1.0f).OnComplete(delegate { 
            _soloResultView.gameObject.SetActive(false);
            _soloResultView.position = pos;
            _soloTop.gameObject.SetActive(true);
            this.transform.gameObject.SetActive(false);

            if (_bm.GetDuelResult())
            {
                _resultWin.SetActive(false);
                this._rightLoseEffectRoot.gameObject.SetActive(false);
            }
            else
            {
                _resultLose.SetActive(false);
                this._leftLoseEffectRoot.gameObject.SetActive(false);
            }
        }); ;

        

        // Each active Image in the banner fades to half alpha over one second after a 0.5 s delay.
        // On completion its alpha is set back to 1, so the next showing starts opaque.
        Image[] imps = _soloResultView.GetComponentsInChildren<Image>();
        for(int i = 0; i < imps.Length; i++)
        {
            // A per-iteration copy is captured so each callback restores its own image rather than
            // the one at the final index.
            int index = i;
            imps[i].DOFade(0.5f, 1.0f).SetDelay(0.5f).OnComplete(delegate {
                Color clr = imps[index].color;
                clr.a = 1.0f;
                imps[index].color = clr;
            });
        }

        // Role views of every defender wave after the current BattleIndex are hidden. For example,
        // with BattleIndex 0 and three waves, waves 1 and 2 are hidden.
        if(_bm.Battle.BattleIndex < _bm.Battle.Defensers.Count - 1)
        {
            for(int i = _bm.Battle.BattleIndex + 1; i < _bm.Battle.Defensers.Count; i++)
            {
                for(int j = 0; j < _bm.Battle.Defensers[i].Count; j++)
                {
                    _bm.GetRoleView(_bm.Battle.Defensers[i][j]).SetVisible(false);
                }
            }
        }

        // 解除暂停
        _bm.Pause = false;
    }

}
