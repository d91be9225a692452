/*
 * Scrolls horn messages across the main view one at a time. ParseNextMsg takes the next message
 * from HornModel, SetEffectJianGuang loads the effect once and then calls ShowHornInfoInfo, which
 * fills the text and starts StarAnimation after 1.5 s. Two tweens follow, and FinishHornInfo
 * reports the message done and loops back. m_bIsPlaying is the shared guard that keeps a second
 * message from starting mid-scroll. The Horn_Update event triggers a fetch, and Horn_Update2
 * switches the object's scale.
 */
using System;
using YoukiaUnity.App;
using YoukiaCore;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI.Core;


public class MainView_HornInfo : MonoSwitch
{
    GameObject m_objHornInfo;
    Text m_txtHornInfo;

    RectTransform m_rectTxtHornInfo;
    RectTransform m_rectMask;
    bool m_bIsPlaying = false;

    HornInfo m_HornInfo;

    float m_nWidth;

    ParticleHideController m_kParticleHide;
    GameObject effectObj;
    protected override void Initialization()
    {
        base.Initialization();

        m_objHornInfo = GameUtils.GetChild(gameObject, "Info", true);
        m_txtHornInfo = GameUtils.GetChild<Text>(m_objHornInfo, "Mask/Text", true);
        m_rectTxtHornInfo = m_txtHornInfo.GetComponent<RectTransform>();
        m_rectMask = GameUtils.GetChild(m_objHornInfo, "Mask", true).GetComponent<RectTransform>();
        // Mask width, the base of the scroll distance.
        m_nWidth = m_rectMask.sizeDelta.x;
        YKApplication.Instance.GlobalEvent.AddEvent(eName.Horn_Update2, OnReceiveHornInfoUpdate2);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.Horn_Update, OnReceiveHornInfoUpdate);

        // The first message is fetched as soon as the view starts.
        ParseNextMsg();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Pending timers and event handlers are removed so none reach the destroyed object.
        TimerManager.RemoveTimer(StarAnimation);
        TimerManager.RemoveTimer(ParseNextMsg);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.Horn_Update2, OnReceiveHornInfoUpdate2);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.Horn_Update, OnReceiveHornInfoUpdate);


    }

    void OnReceiveHornInfoUpdate(params object[] args)
    {
        if (m_bIsPlaying == false)
        {
            ParseNextMsg();
        }
        else
        {
            // While a message plays, the fetch is retried after 0.4 s; ParseNextMsg still returns
            // early if it is playing then.
            TimerManager.AddTimer(0.4f, ParseNextMsg);
            return;
        }
    }

    void OnReceiveHornInfoUpdate2(params object[] args)
    {
        // args[0] must be a bool: true restores unit scale, and false sets z scale to 10000.
        bool isShowHornInfo = (bool)args[0];

        if (isShowHornInfo)
        {
            base.gameObject.transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            base.gameObject.transform.localScale = new Vector3(1, 1, 10000);
        }
    }

    void ParseNextMsg()
    {
        if (m_bIsPlaying)
        {
            return;
        }
        m_HornInfo = HornModel.Instance.GetNextHorn();
        // With no message left, both the strip and its text are hidden.
        if (m_HornInfo == null)
        {
            m_objHornInfo.SetActive(false);
            m_txtHornInfo.gameObject.SetActive(false);
            return;
        }
        SetEffectJianGuang();
    }

    void ShowHornInfoInfo()
    {
        // With empty content nothing is shown and no timer is set, so the next message waits for a
        // Horn_Update event.
        if (string.IsNullOrEmpty(m_HornInfo.m_Content)==false)
        {
            m_bIsPlaying = true;
            // Any running tween is stopped and the text reset near the origin before the new line
            // is set; the text shows the server in parentheses, then the player, a colon and the
            // content.
            m_rectTxtHornInfo.DOKill();
            m_rectTxtHornInfo.anchoredPosition = new Vector2(0,1.6f);
            m_txtHornInfo.gameObject.SetActive(true);
            m_txtHornInfo.text = String.Format("<color=#fa4e4e>({0})</color><color=#7fb05e>{1}</color>:{2}", m_HornInfo.m_strServer, m_HornInfo.m_strPlayer, m_HornInfo.m_Content);
            m_objHornInfo.SetActive(true);
            TimerManager.RemoveTimer(StarAnimation);
            TimerManager.AddTimer(1.5f, StarAnimation);
        }
    }

    void SetEffectJianGuang()
    {
        if (effectObj != null)
        {
            ShowHornInfoInfo();
            return;
        }
        AorUIAssetLoader.LoadPrefabFromPool("Effect/Ui_effect/laba_effect/laba_effect", (_LoadObject) =>
        {
            // The component may be destroyed before loading ends; the loaded object is then
            // destroyed too.
            if (this == null)
            {
                UnityEngine.Object.Destroy(_LoadObject);
                return;
            }
            if (_LoadObject != null)
            {
                effectObj = _LoadObject;
                _LoadObject.transform.SetParent(m_objHornInfo.gameObject.transform, false);
                _LoadObject.transform.localPosition = new Vector3(260, 0, 0);
                ShowHornInfoInfo();
                if (m_kParticleHide == null)
                {
                    m_kParticleHide = _LoadObject.AddComponent<ParticleHideController>();
                }
            }
        });
    }

    void StarAnimation()
    {
        //第一次  直接动画效果右起点到左终点
        float textWidth = m_txtHornInfo.preferredWidth;
        //计算字符串的文本宽度+遮罩宽度的一半
        float moveWidth = m_nWidth * 0.5f + m_txtHornInfo.preferredWidth;
        // First pass from the current spot to -(mask/2 + text width) at 100 units per second; with
        // a 400 mask and 300 text that is x=-500 in 5 s. The second pass restarts at 350 and takes
        // 10 s.
        m_rectTxtHornInfo.DOLocalMoveX(moveWidth * -1, moveWidth * 0.01f).SetEase(Ease.Linear).OnComplete(() =>
        {
            m_rectTxtHornInfo.anchoredPosition = new Vector2(m_nWidth * 0.5f + textWidth * 0.5f, 1.6f);
           
            //第一次后 动画效果右起点到左终点
            m_rectTxtHornInfo.DOLocalMoveX(moveWidth * -1, moveWidth * 0.02f).SetEase(Ease.Linear).OnComplete(() =>
            {
                FinishHornInfo();

            });

        });
    }

    void FinishHornInfo()
    {
        // Marks the message done in HornModel and clears the guard before fetching the next one.
        HornModel.Instance.FinishHorn(m_HornInfo);
        m_bIsPlaying = false;
        ParseNextMsg();
    }

}
