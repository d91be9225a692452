/*
 * Builds and animates a radial function menu: a lazily cached floating handler keeps the panel
 * attached to a target transform, and a looping fade pulses the selection highlight.
 * Initialization finds the child objects by name and must run before any other method, because
 * they all use those references. InitFuncBtn fills and reuses button children under the button
 * root. ShowUI and HideUI both go through ShowCircleEffect, which staggers the button scale tweens
 * and fades the background group. The object is activated on entry and set active or inactive when
 * the fade ends.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaUnity.Basic;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.Components;

/// <summary>
/// 功能选择脚本
/// </summary>
public class FuncMenuController : MonoSwitch
{
    #region
    /// <summary>
    /// Base scale of the floating handler; SetFloatingScale multiplies it, so a factor of 1.5 gives
    /// an ItemScaleDef of 60.
    /// </summary>
    public const float DEFAULT_ITEM_SCALE = 40f;
    AorImage selectBgImage;
    Sequence sequence;
    #endregion

    GameObject BtnPref;
    Transform btnPare;
    /// <summary>
    /// 目标信息面板
    /// </summary>
    public Transform infoPanel;
    Transform selectBg;
    CanvasGroup cp;
    public Text text1;
    public Text text2;
    public AorButton posBtn;
    /// <summary>
    /// Stagger in seconds between successive button tweens when the menu opens.
    /// </summary>
    float delay = 0.05f;

    FloatingItemHandler floatingHandler;
    public Action InitCallback;
    bool isInit;

    /// <summary>
    /// Looks up the FloatingItemHandler on first access and caches it for later calls.
    /// </summary>
    public FloatingItemHandler mFloatingHandler
    {
        get
        {
            if (floatingHandler == null)
                floatingHandler = GetComponent<FloatingItemHandler>();

            return floatingHandler;
        }
    }

    protected override void Initialization()
    {
        base.Initialization();
        // The first child is used as the button template, so the prefab must stay at sibling index
        // 0.
        BtnPref = transform.GetChild(0).gameObject;
        btnPare = transform.Find("BtnS");
        infoPanel = transform.Find("InfoPanel");
        text1 = infoPanel.Find("PositionText").GetComponent<Text>();
        text2 = infoPanel.Find("NameText").GetComponent<Text>();
        posBtn = infoPanel.Find("PositionText").GetComponent<AorButton>();
        selectBg = transform.Find("SelectBg");
        cp = transform.Find("BackGround").GetComponent<CanvasGroup>();

        selectBgImage = transform.Find("SelectBg").GetComponent<AorImage>();
        // Fades the highlight to 0.1 and then back to 0.4, each over 0.6 seconds; restarting on
        // completion makes it pulse without end.
        sequence = DOTween.Sequence();
        var tween = selectBgImage.DOFade(0.1f, 0.6f);
        var tween2 = selectBgImage.DOFade(0.4f, 0.6f);
        sequence.Append(tween).Append(tween2).OnComplete(() =>
        {
            sequence.Restart();
        });

        // The flag is set before the callback, so code run from InitCallback already sees the menu
        // as initialised.
        isInit = true;
        InitCallback?.Invoke();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void ShowUI(Transform _Target = null, Action _OnCompelete = null)
    {
        if (_Target != null)
        {
            RefreshFloatingTarget(_Target);
        }

        // Scales buttons from 0.2 to 1 and fades the background in, leaving the menu active when
        // the tween completes.
        ShowCircleEffect(0.2f, 1f, 0.2f, true, _OnCompelete);
        sequence.Restart();
    }

    public void HideUI(Action _OnCompelete = null)
    {
        // Returns early because ShowCircleEffect would otherwise activate a hidden menu just to
        // fade it out.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        ShowCircleEffect(1f, 0.2f, 0.2f, false, _OnCompelete);
    }

    void RefreshFloatingTarget(Transform _Target)
    {
        mFloatingHandler.FloatingTarget = _Target;
        // Moving to the last sibling draws this menu above the other UI under the same parent.
        transform.SetAsLastSibling();
    }

    /// <summary>
    /// 初始化命令按钮
    /// </summary>
    public void InitFuncBtn(List<string> btnNames, List<string> btnIconsPath, Action<int, Transform> callback, bool CanClick)
    {
        InitFuncBtn(btnPare, BtnPref, btnNames, btnIconsPath, callback, CanClick);
    }

    public void InitFuncBtn(Transform btnParent, GameObject btnPref, List<string> btnNames, List<string> btnIconsPath, Action<int, Transform> callback, bool CanClick)
    {
        // Null or mismatched name and icon lists are treated as empty, so the second loop hides
        // every existing button.
        if (btnNames == null || btnIconsPath == null || btnNames.Count != btnIconsPath.Count)
        {
            btnNames = new List<string>();
        }

        btnParent.gameObject.SetActive(true);

        for (int i = 0; i < btnNames.Count; i++)
        {
            Transform itemTrans;
            // Copy of the index for the click closure, so each button reports its own index rather
            // than the final loop value.
            int temp = i;


            // A new button is created only when no child exists yet at this index; the instance
            // becomes the last child, so GetChild(temp) below returns it.
            if (i + 1 > btnParent.childCount)
            {
                var obj = GameObject.Instantiate(btnPref);
                itemTrans = obj.transform;
                itemTrans.SetParent(btnParent);
            }

            itemTrans = btnParent.GetChild(temp);

            itemTrans.gameObject.SetActive(true);
            itemTrans.gameObject.name = i.ToString();
            itemTrans.localScale = Vector3.one;
            AorImage img = itemTrans.Find("Icon").GetComponent<AorImage>();
            img.LoadImage("Ui/TagIcon/TagIcon2_RGB", btnIconsPath[temp], (ima) =>
            {
                ima.SetNativeSize();
            });
            itemTrans.Find("Writing").GetComponent<Text>().text = btnNames[temp];

            var btn = itemTrans.GetComponent<AorButton>();
            // A fresh event drops listeners added by earlier calls on this reused child.
            btn.onClick = new Button.ButtonClickedEvent();
            btn.onClick.AddListener(delegate() { if (callback != null)callback(temp, itemTrans); });
            btn.SetGrayWithInteractable(!CanClick);
        }

        // Children beyond the requested count are hidden rather than destroyed, so a later call
        // can reuse them.
        for (int i = btnNames.Count; i < btnParent.childCount; i++)
        {
            btnParent.GetChild(i).gameObject.SetActive(false);
        }

        FuncMenuCircleLayout funcMenu = btnParent.GetComponent<FuncMenuCircleLayout>();
        if (funcMenu != null)
        {
            funcMenu.SetPosition();
        }
    }

    public void SetInfoPanelPos(Vector3 v3)
    {
        infoPanel.localPosition = v3;
    }

    public void SetBtnsAndBGPos(Vector3 v3)
    {
        btnPare.localPosition = v3;
        // The background sits 130 units above the button root.
        cp.transform.localPosition = Vector3.up * 130 + v3;
    }

    public void SetSelectSize(Vector3 scale)
    {
        selectBg.gameObject.SetActive(true);
        selectBg.localScale = scale;
        selectBg.GetComponent<AorImage>().CanRaycast = false;
    }

    /// <summary>
    /// 播放入场动画
    /// </summary>
    void ShowCircleEffect(float _StartValue, float _EndValue, float _Duration, bool _IsActive, Action _OnCompelete = null)
    {
        // The group is not interactable until the fade finishes, so no clicks are taken
        // mid-animation.
        cp.alpha = _StartValue;
        cp.interactable = false;
        gameObject.SetActive(true);

        float tweenTime = 0f;
        var sequence = DOTween.Sequence();
        if (btnPare.childCount != 0)
        {
            int count = 1;
            // Start index is 1, or 0 when there is only one child; the do-while then visits every
            // child once, wrapping round. With 4 children the order is 1, 2, 3, 0.
            count %= btnPare.childCount;
            int temp = 0;

            do
            {
                var child = btnPare.GetChild((count + temp) % (btnPare.childCount));
                child.localScale = Vector3.one * _StartValue;
                // On show, each child starts delay * temp later (0, 0.05, 0.1, 0.15 s for 4
                // children); on hide, tweenTime stays 0 so all shrink together.
                tweenTime = _IsActive ? (delay * temp) : tweenTime;

                sequence.Insert(tweenTime, child.DOScale(_EndValue, _Duration));
                temp++;
            }
            while ((count + temp) % btnPare.childCount != count);

            // Background fade lasts childCount * delay, so 4 children give 0.2 s; with no children
            // it stays 0.
            tweenTime = btnPare.childCount * delay;
        }

        cp.DOFade(_EndValue, tweenTime)
          .OnComplete(() =>
          {
              cp.interactable = true;
              // Hiding deactivates the menu only once the fade is done.
              this.gameObject.SetActive(_IsActive);
              _OnCompelete?.Invoke();
          });
    }

    public void SetFloatingScale(float scale)
    {
        mFloatingHandler.ItemScaleDef = DEFAULT_ITEM_SCALE * scale;
    }
}
