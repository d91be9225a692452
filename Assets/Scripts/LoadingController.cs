/*
 * Drives the loading screen. OnAwake loads a background image and then a marker effect that is
 * attached to the progress bar. Initialization reads the expected step count and scene type from
 * the window's start arguments, then starts a coroutine that advances the displayed percentage.
 * While the window is enabled, global events report finished steps, set an absolute count, or
 * force completion. OnUpdate closes the window and announces LoadingComplete once a close was
 * requested and the display has reached 100.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaGame;
using FrameWork;
using DG.Tweening;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.App;

/// <summary>
/// loading界面
/// </summary>
public class LoadingController : MonoSwitch
{
    #region 属性
    /// <summary>
    /// Set true when the window is enabled and false just before it closes itself in OnUpdate.
    /// </summary>
    public static bool IsShowLoading = false;
    private AorWindowBase m_AorWindowBase;
    public static string LoadingImage;
    private UIProgressBar bar;
    private UnityEngine.UI.Text tipsText;
    /// <summary>
    /// Steps reported done so far; the coroutine compares it with allLoadedNum.
    /// </summary>
    private int currentComplete;
    /// <summary>
    /// Expected number of steps, set from start argument 0; a missing or zero argument becomes 1.
    /// </summary>
    private int allLoadedNum;
    /// <summary>
    /// Advances 0.03 per frame toward targetPercent; OnUpdate compares it with targetPercent before
    /// closing.
    /// </summary>
    private float currentPercent;
    private float targetPercent;
    /// <summary>
    /// Whole-number percentage (0 to 100) shown on the bar; StartLoading and OnCompleteClose both
    /// write it.
    /// </summary>
    private int m_displayProgress;
    private bool isWaitClose;
    /// <summary>
    /// Lets Initialization fill the count when the close event arrived before it ran.
    /// </summary>
    private bool bReceiveClose;
    private LoadingTipConfig[] loadingTipsArr;
    private FResourceRefKeeper effectPaoMa;
    #endregion

    #region 基础

    #region 初始化
    AorRawImage bgImage;
    public override void OnAwake()
    {
        base.OnAwake();
        m_AorWindowBase = transform.GetComponent<AorWindowBase>();
        bar = transform.Find("buttom/ProgressBar").GetComponent<UIProgressBar>();
        tipsText = transform.Find("buttom/Text").GetComponent<UnityEngine.UI.Text>();
        bgImage = transform.Find("bg").GetComponent<AorRawImage>();
        // A preset image in LoadingImage takes priority; otherwise a random background is used.
        // Both callbacks start Excution.
        if (!string.IsNullOrEmpty(LoadingImage))
        {
            bgImage.LoadImage(LoadingImage, (AorRawImage _ReturnImage) =>
            {
                //回调中判断是否被销毁
                if (this == null)
                {
                    Destroy(_ReturnImage);
                    return;
                }
                // The background is made fully opaque only when an image actually came back.
                if (_ReturnImage != null)
                {
                    bgImage.color = new UnityEngine.Color(1, 1, 1, 1);
                }
                Excution();
            });
            return;
        }
        bgImage.LoadImage(GameUtils.GetRandomLoadingBGPath(), (AorRawImage _ReturnImage) =>
        {
            //回调中判断是否被销毁
            if (this == null)
            {
                Destroy(_ReturnImage);
                return;
            }
            if (_ReturnImage != null)
            {
                bgImage.color = new UnityEngine.Color(1, 1, 1, 1);
            }
            Excution();
        });
    }

    #region effect
    void Excution()
    {
        string baseRes = "Effect/Ui_effect/mapao_effect/mapao_effect";

        Main.Inst.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(baseRes, (obj) =>
        {
            // A failed load leaves the bar without a pointer effect.
            if (obj == null)
            {
                return;
            }

            //回调中判断是否被销毁
            if (this == null)
            {
                Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }

            effectPaoMa = (obj as FResourceRefKeeper);
            if (effectPaoMa == null)
            {
                return;
            }

            // The effect becomes the bar's pointer under its "point" child, and UpdatePercent
            // places it at the current percent.
            effectPaoMa.transform.SetParent(bar.transform.Find("point"), false);
            bar.pointer = effectPaoMa.transform;
            bar.UpdatePercent();
        });
    }
    #endregion
    protected override void Initialization()
    {
        base.Initialization();

        YoukiaUnity.GUI.AorUI.layout.AorWindowBase AorWindowBase = transform.GetComponent<YoukiaUnity.GUI.AorUI.layout.AorWindowBase>();
        object[] _Param = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.LoadingWindow, null);
        // Example: args {3, scene} give three steps; args {0} or no args give one step.
        if (_Param != null && _Param.Length > 0 && (int)_Param[0] != 0)
        {
            allLoadedNum = (int)_Param[0];
        }
        else
        {
            allLoadedNum = 1;
        }
        if (_Param != null && _Param.Length > 1)
        {
            m_eSceneType = (eSceneType)_Param[1];
        }
        
        loadingTipsArr = ConfigManager.Instance.GetConfigDic<LoadingTipConfig>();
        tipsText.text = GetRandomTipsString();
        if (bReceiveClose)
        {
            currentComplete = allLoadedNum;
        }
        // The coroutine reads currentComplete each frame, so steps reported later still move the
        // bar.
        StartCoroutine(StartLoading());
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        IsShowLoading = true;
        currentPercent = 0;
        isWaitClose = false;
        // The check keeps the handlers from being added twice when the window is enabled again.
        if (!Main.Inst.GlobalEvent.ContainedEvent(eNameUI.SetLoadingCompleteChange, OnCompleteChange))
        {
            Main.Inst.GlobalEvent.AddEvent(eNameUI.SetLoadingCompleteChange, OnCompleteChange);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.SetLoadingCompletePercent, OnCompletePercent);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.SetLoadingCompleteClose, OnCompleteClose);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (Main.Inst.GlobalEvent.ContainedEvent(eNameUI.SetLoadingCompleteChange, OnCompleteChange))
        {
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.SetLoadingCompleteChange, OnCompleteChange);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.SetLoadingCompleteClose, OnCompleteClose);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.SetLoadingCompletePercent, OnCompletePercent);
        }
    }

    #endregion
    
    string GetRandomTipsString()
    {
        //随机读一条快捷提示
        if (loadingTipsArr.Length == 0)
        {
            return "";
        }
        int index = UnityEngine.Random.Range(0, loadingTipsArr.Length);
        return loadingTipsArr[index].content;
    }

    /// <summary>
    /// One finished step: with allLoadedNum 4, the second call sets targetPercent to 0.5.
    /// </summary>
    private void OnCompleteChange(params object[] args)
    {
        currentComplete++;
        targetPercent = (float)currentComplete / allLoadedNum;
    }

    /// <summary>
    /// Sets an absolute count from args[0], which must be an int.
    /// </summary>
    private void OnCompletePercent(params object[] args)
    {
        currentComplete = (int)args[0];
        targetPercent = (float)currentComplete / allLoadedNum;
    }

    /// <summary>
    /// Forces the target to full. Raising the display to at least 95 leaves at most five
    /// one-per-frame steps before the close check in OnUpdate passes.
    /// </summary>
    private void OnCompleteClose(params object[] args)
    {
        currentComplete = allLoadedNum;
        targetPercent = 1;
        isWaitClose = true;
        bReceiveClose = true;
        m_displayProgress = Mathf.Max(95, m_displayProgress);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        // Moves 0.03 per frame, so going from 0 to 1 takes about 34 frames.
        if (currentPercent != targetPercent)
            currentPercent += 0.03f;
        //通知服务器完成
        if (currentPercent >= targetPercent && isWaitClose && m_displayProgress >= 100)
        {
            IsShowLoading = false;
            YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.LoadingComplete, m_eSceneType);
            SGGame.Instance.OnReceiceLoadingFinish();
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.LoadingWindow);
        }
    }

    protected override void OnDestroy()
    {
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.SetLoadingCompleteChange, OnCompleteChange);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.SetLoadingCompleteClose, OnCompleteClose);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.SetLoadingCompletePercent, OnCompletePercent);
        base.OnDestroy();
    }

    /// <summary>
    /// Example with allLoadedNum 4: after two steps the display jumps to 50 within one frame. Once
    /// three steps are done, the first loop ends and the display climbs to 100, one point per
    /// frame.
    /// </summary>
    IEnumerator StartLoading()
    {
        m_displayProgress = 0;
        int _toProgress = 0;
        while (currentComplete < allLoadedNum - 1)
        {
            _toProgress = (int)((float)currentComplete / allLoadedNum * 100f);
            // This inner loop does not yield, so each jump appears in a single frame.
            while (m_displayProgress < _toProgress)
            {
                m_displayProgress++;
                SetLoadingPercentage(m_displayProgress);
            }
            yield return new WaitForEndOfFrame();
        }

        // With allLoadedNum 1 the first loop is skipped, so the bar climbs from 0 to 100 over 100
        // frames.
        _toProgress = 100;
        while (m_displayProgress < _toProgress)
        {
            m_displayProgress++;
            SetLoadingPercentage(m_displayProgress);
            yield return new WaitForEndOfFrame();
        }
    }

    void SetLoadingPercentage(int displayProgress)
    {
        // Converts the 0–100 display value to the bar's 0–1 range.
        bar.SetPercent(displayProgress / 100f);
    }
    /// <summary>
    /// Stays at end unless start argument 1 supplies a scene. It is sent with LoadingComplete.
    /// </summary>
    eSceneType m_eSceneType = eSceneType.end;
    #endregion
}
