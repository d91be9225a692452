/*
 * Drives the character-creation screen. On initialization it picks a random starting portrait,
 * wires four role toggles, the name field and two buttons, and reads cached name lists passed in
 * as window start arguments. Selecting a toggle goes through OnSelectSex, which derives the sex
 * from the icon number, then swaps the hint, portrait, motto texts and voice and replays the
 * reveal tween. A random-name flag, cleared by typing, decides whether a sex change regenerates
 * the name. Pressing confirm validates the name in a fixed order, stopping at the first failed
 * check, and only then sends the create-role request with the button locked.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.Core;

class RoleSelectController : GuiTreeController
{
    /// <summary>
    /// Currently selected role icon, 1 to 4; throughout the class icons 1 and 2 count as male and 3
    /// and 4 as female.
    /// </summary>
    private int mSelectIcon = 1;
    private GameObject mMaleHint;
    private GameObject mFemaleHint;
    private AorImage mRolePic;
    private AorInputField m_inputName;
    private AorButton m_btnRandom;
    private AorButton m_btnSure;
    /// <summary>
    /// Stays true until the starting toggle has been switched on, so that first selection skips the
    /// click sound, the scale bounce and the role voice.
    /// </summary>
    private bool mIsInit = true;

    private PlayerSex m_nSex;//当前选中性别

    private bool m_bIsRandomName = true;//是否是随机取名

    private RectTransform mLeftWritingMask;

    private RectTransform mRightWritingMask;

    private Text mLeftShowWriting;

    private Text mRightShowWriting;

    //姓与名缓存
    private List<string> m_nCacheMaleName=null;
    /// <summary>
    /// Name lists taken from the window start arguments; they stay null when the arguments are
    /// missing or of another type.
    /// </summary>
    private List<string> m_nCacheFemaleName=null;

    /// <summary>
    /// The running reveal tween for the motto masks, kept so a new selection can kill the previous
    /// one before it finishes.
    /// </summary>
    private Sequence ThisSequence = null;
    protected override void Initialization()
    {
        base.Initialization();
        // The integer overload excludes the upper bound, so the starting icon is 1, 2 or 3.
        mSelectIcon = Random.Range(1, 4);
        // Uses the same icon rule as OnSelectSex, so the first selection never counts as a sex
        // change and does not regenerate the name.
        m_nSex = mSelectIcon <= 2 ? PlayerSex.Male : PlayerSex.Female;

        //角色介绍内容
        mMaleHint = transform.Find("MaleOrFemaleHint/Male").gameObject;
        mFemaleHint = transform.Find("MaleOrFemaleHint/Female").gameObject;

        mLeftWritingMask = transform.Find("LeftShowWord/LeftMask").GetComponent<RectTransform>();
        mLeftShowWriting = mLeftWritingMask.transform.Find("LeftWriting").GetComponent<Text>();

        mRightWritingMask = transform.Find("LeftShowWord/RightMask").GetComponent<RectTransform>();
        mRightShowWriting = mRightWritingMask.transform.Find("RightWriting").GetComponent<Text>();

        //角色全身图片显示                      
        mRolePic = transform.Find("MiddleRolePic").GetComponent<AorImage>();
        //名字输入框和 随机 
        m_inputName = GameUtils.GetChild<AorInputField>(gameObject, "Bottom/InputField");
        m_inputName.onEndEdit.AddListener(OnEndEdit);

        m_btnRandom = GameUtils.GetChild<AorButton>(gameObject, "Bottom/Btn_Random");
        GameUtils.JustAddOneButtonEvent(m_btnRandom, OnBtnRandomNameClick);

        m_btnSure = GameUtils.GetChild<AorButton>(gameObject, "Bottom/Btn_Sure");
        GameUtils.JustAddOneButtonEvent(m_btnSure, OnBtnSureClick);

        //读取开始缓存的名字
        object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.RoleSelectPage);
        if (args != null)
        {
            if (args.Length > 0)
            {
                // The as casts leave the caches null rather than throwing when an argument has a
                // different type.
                m_nCacheMaleName = args[0] as List<string>;
            }

            if (args.Length > 1)
            {
                m_nCacheFemaleName = args[1] as List<string>;
            }
        }

        //图标按钮
        for (int i = 1; i <= 4; i++)
        {
            // Copied on each pass so each listener captures its own icon number instead of the
            // shared loop variable.
            int tempIndex = i;
            Toggle toggle = transform.Find("ToggleS/Role" + i).GetComponent<Toggle>();
            RectTransform roleRectTransform = toggle.GetComponent<RectTransform>();
            // The listener is added before isOn is set below, so switching on the starting toggle
            // already runs OnSelectSex for it.
            toggle.onValueChanged.AddListener((_IsSelect) =>
            {
                if (_IsSelect)
                {
                    OnSelectSex(tempIndex);
                    if (!mIsInit)
                    {
                        GameAudioManager.Inst.PlaySoundWithConfigID(1);
                        roleRectTransform.DOScale(0.8f, 0.1f).OnComplete(() =>
                        {
                            roleRectTransform.DOScale(1.0f, 0.2f);
                        });
                    }
                }
            }
            );
            // mIsInit is cleared only after the first isOn, so that selection stays silent; later
            // clicks play the sound and the 0.8-then-1.0 scale bounce.
            if (i == mSelectIcon)
            {
                toggle.isOn = true;
                mIsInit = false;
            }
        }

        //默认随机名字
        RandonName();
        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompleteClose);

        //BI
        SDKHandler.inst.SendBIStep(eBIStep.EnterCreateRoleUI);
    }

    /// <summary>加载特效</summary>
    /// <param name="_Args"></param>
    private void LoadEffect(params object[] _Args)
    {
        AorUIAssetLoader.LoadPrefabFromPool("Effect/Ui_effect/xuanjuese_effect/xuanjuese_effect",
            (go) =>
            {
                // Unity's overloaded null check is true once this component is destroyed; the
                // loaded effect is then destroyed instead of being parented to a dead transform.
                if (this == null)
                {
                    Destroy(go);
                    return;
                }
                go.transform.SetParent(transform, false);
            }
        );
    }

    private void OnEndEdit(string str)
    {
        // Any finished edit marks the name as typed by hand, so later sex changes keep it; the
        // random button sets the flag back.
        this.m_bIsRandomName = false;
    }

    /// <summary>
    /// 选择角色图标
    /// </summary>
    /// <param name="_IconID"></param>
    private void OnSelectSex(int _IconID)
    {
        // Looks up the previous icon before mSelectIcon is overwritten, so its voice is stopped
        // and voices do not overlap.
        UserIconConfig senderInfo = ConfigManager.Instance.GetConfigFromDic<UserIconConfig>(this.mSelectIcon);
        if (!string.IsNullOrEmpty(senderInfo.Voice))
        {
            GameAudioManager.Inst.StopSound(senderInfo.Voice);
        }
        this.mSelectIcon = _IconID;

        var _sex = (mSelectIcon <= 2) ? PlayerSex.Male : PlayerSex.Female;
        // The name is regenerated only when the click crosses between icons 2 and 3: going from 1
        // to 2 keeps it, while going from 2 to 3 rerolls it if it is still random.
        if (_sex != m_nSex)
        {
            m_nSex = _sex;

            //如果是男女分界点 且随机名字 重新随机一次名字
            if (m_bIsRandomName)
            {
                RandonName();
            }
        }

        this.mMaleHint.SetActive(m_nSex == PlayerSex.Male);
        this.mFemaleHint.SetActive(m_nSex == PlayerSex.Female);

        var _CurConfig = ConfigManager.Instance.GetConfigFromDic<UserIconConfig>(_IconID);
        // Indexes 0 and 2 of halfBodyIconInfo are passed first and index 1 last; once the image
        // has loaded it is resized to its native size.
        mRolePic.LoadImage(_CurConfig.halfBodyIconInfo[0], _CurConfig.halfBodyIconInfo[2], (_Image) =>
        {
            mRolePic.SetNativeSize();
        }, _CurConfig.halfBodyIconInfo[1]);

        // The first motto entry feeds the right column and the second the left column.
        mRightShowWriting.text = _CurConfig.motto[0];
        mLeftShowWriting.text = _CurConfig.motto[1];

        // Silent during initialization, for the same reason as the click sound.
        if (!mIsInit && !string.IsNullOrEmpty(_CurConfig.Voice))
        {
            GameAudioManager.Inst.PlaySound(_CurConfig.Voice, null);
        }

        TyperShowWord();

        //BI
        SDKHandler.inst.SendBIStep(eBIStep.EnterCreateRoleSelectRole);
    }

    private void TyperShowWord()
    {
        // Killing the previous sequence stops two reveal animations from resizing the same masks
        // at once.
        if (ThisSequence != null)
        {
            ThisSequence.Kill();
        }

        float TargetHeight = (mLeftShowWriting.fontSize + mLeftShowWriting.lineSpacing) * mLeftShowWriting.text.Length;

        ThisSequence = DOTween.Sequence();
        ThisSequence.SetAutoKill();
        ThisSequence.OnStart(() =>
        {
            InitStartSizeDelta(mLeftWritingMask);
            InitStartSizeDelta(mRightWritingMask);
        });
        ThisSequence.OnComplete(() =>
        {
        });

        // The right mask tween runs 2.5 seconds from time 0. The left one is inserted at 0.5
        // seconds, so it ends at 3 seconds, and it takes its target height from the right mask.
        ThisSequence.Append(mRightWritingMask.DOSizeDelta(new Vector2(mRightWritingMask.sizeDelta.x, mRightWritingMask.sizeDelta.y), 2.5f)).
            Insert
            (
                0.5f,
              mLeftWritingMask.DOSizeDelta(new Vector2(mLeftWritingMask.sizeDelta.x, mRightWritingMask.sizeDelta.y), 2.5f)
            );
    }

    private void InitStartSizeDelta(RectTransform _Rectransform)
    {
        var _CurSizeDelta = _Rectransform.sizeDelta;
        _Rectransform.sizeDelta = _CurSizeDelta;
    }

    /// <summary>
    /// 点击随机名称
    /// </summary>
    private void OnBtnRandomNameClick()
    {
        // Restores random-name mode so later sex changes regenerate the name again.
        m_bIsRandomName = true;
        RandonName();
    }

    /// <summary>
    /// 随机名字
    /// </summary>
    private void RandonName()
    {
        m_inputName.text = "";
    }

    /// <summary>
    /// 点击确定发送建角
    /// </summary>
    private void OnBtnSureClick()
    {
        SDKHandler.inst.SendBIStep(eBIStep.EnterCreateRoleOnSure);

        // The checks run in the order empty, spaces, special characters, blocked words. Each
        // failure reports or rewrites the name and returns, so the player must press again to
        // send.
        if (m_inputName.text.Equals(string.Empty))
        {
            PopViewManager.Instance.ShowPopView(Lang.Get("Tips_RoleCreateName"));
            SDKHandler.inst.SendBIStep(eBIStep.EnterCreateRoleOnSure_nullName);
            return;
        }

        if (DenyWordModel.Instance.IsExistSpace(m_inputName.text)) // 含空格
        {
            PopViewManager.Instance.ShowFloatView(Lang.Get("Tips_HasDenyWord_SpecialCharcter"));
            // The field is replaced with the cleaned name so the next press passes this check.
            m_inputName.text = DenyWordModel.Instance.ReplaceSpace(m_inputName.text);
            SDKHandler.inst.SendBIStep(eBIStep.EnterCreateRoleOnSure_emptyWord);
            return;
        }

        if (DenyWordModel.Instance.HasSpecialCharcter(m_inputName.text)) //含特殊字符串
        {
            m_inputName.text = DenyWordModel.Instance.ReplaceSpecialCharcter(m_inputName.text);
            PopViewManager.Instance.ShowFloatView(Lang.Get("Tips_HasDenyWord_SpecialCharcter"));
            SDKHandler.inst.SendBIStep(eBIStep.EnterCreateRoleOnSure_notAllChineseWord);
            return;
        }

        // 包含黑名单
        if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(m_inputName.text))
        {
            // The Key of the returned pair becomes the masked name shown in the field, and the
            // Value is inserted into the localized warning.
            var _DenyValue = DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(m_inputName.text);
            this.m_inputName.text = _DenyValue.Key;
            PopViewManager.Instance.ShowPopView(Lang.Get("Tips_HasDenyWord_SpecWord", _DenyValue.Value));
            SDKHandler.inst.SendBIStep(eBIStep.EnterCreateRoleOnSure_denyWord);
            return;
        }

        // The button stays locked until the 3-second timer fires or a successful response arrives;
        // after a failed response only the timer unlocks it.
        m_btnSure.interactable = false;

        //限制发协议时间 3秒后按钮恢复交互
        TimerManager.AddTimer(3f, DelaySetSureBtnInterable);

        SDKHandler.inst.SendBIStep(eBIStep.EnterCreateRoleOnSure_sendCreate);

        GameNetBase.getNet<LoginNet>().CreateRole(mSelectIcon, (int)m_nSex, m_inputName.text, state =>
        {
            if (state)
            {
                SDKHandler.inst.SendBIStep(eBIStep.EnterCreateRoleOnSure_sendCreateSuccess);
            }
            else
            {
                SDKHandler.inst.SendBIStep(eBIStep.EnterCreateRoleOnSure_sendCreateFailed);
            }

            if (state)
            {
                // On success the pending unlock is removed, so the button stays disabled while the
                // next window opens.
                TimerManager.RemoveTimer(DelaySetSureBtnInterable);

                m_btnSure.interactable = false;

                ShowWindowManager.Instance.OpenUI(Def.eWindowType.RoleCreatePage);
            }
        });
    }

    /// <summary>
    /// 延迟设置确认按钮交互
    /// </summary>
    private void DelaySetSureBtnInterable()
    {
        // Guards against the timer firing after the button has been destroyed.
        if (m_btnSure != null)
        {
            m_btnSure.interactable = true;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
