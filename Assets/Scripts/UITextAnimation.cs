/*
 * Animates an integer shown in a Text. When the value changes, it can first pop the text to 1.25
 * scale with DOTween; a coroutine then rolls the shown number toward the new value and scales
 * back. Init has to bind the Text first. oldValue equal to int.MinValue means nothing has been
 * shown yet, so the first SetValue writes the value directly, as does any call made while the text
 * or object is inactive. customFunc, if set, replaces plain ToString output.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using YoukiaCore;

public class UITextAnimation : MonoBehaviour
{
    bool m_showScale = true;

    Text txt;
    int oldValue = int.MinValue;
    int nowValue = 0;
    public CallBack<Text, int> customFunc;
    public void Init(Text txt, int oldVal = -1)
    {
        this.txt = txt;
        // -1 means no known start value, so a real starting value of -1 cannot be passed.
        if (oldVal.Equals(-1))
            oldValue = int.MinValue;
        else
            oldValue = oldVal;
    }

    public void Reset()
    {
        m_showScale = true;
        oldValue = int.MinValue;
        StopAllCoroutines();
        txt.transform.localScale = Vector3.one;
    }


    public void SetValue(int value, bool showScale = true)
    {
        if (txt == null)
            return;
        m_showScale = showScale;
        // Each of these cases writes the value at once and syncs both fields, with no animation.
        if (oldValue == int.MinValue || !txt.isActiveAndEnabled || !gameObject.activeInHierarchy)
        {
            oldValue = value;
            nowValue = value;
            if (customFunc == null)
            {
                txt.text = value.ToString();
            }
            else
            {
                customFunc(txt, value);
            }
        }
        else if (value != this.nowValue)
        {
            this.nowValue = value;
            // Any running scale tween is stopped and the scale reset, so a new pop always starts
            // from 1.
            txt.transform.DOKill();
            txt.transform.localScale = Vector3.one;
            if (txt.gameObject.activeInHierarchy)
            {
                if (m_showScale)
                    txt.transform.DOScale(1.25f, 0.2f).OnComplete(() =>
                    {
                        // The tween callback can fire after this component or the text is
                        // destroyed; Unity's null check covers that.
                        if (this == null || txt == null)
                            return;
                        if (txt.gameObject.activeInHierarchy)
                            StartCoroutine(DoTextRolling());
                    });
                else
                {
                    if (this == null || txt == null)
                        return;
                    if (txt.gameObject.activeInHierarchy)
                        StartCoroutine(DoTextRolling());
                }
            }
        }
    }

    void OnEnable()
    {
        if (txt != null)
        {
            StopAllCoroutines();
            txt.transform.localScale = Vector3.one;
        }
    }

    IEnumerator DoTextRolling()
    {
        float time = Time.realtimeSinceStartup;
        int nowV = nowValue;
        while (true)
        {
            if (nowV != nowValue)
            {
                nowV = nowValue;
                time = Time.realtimeSinceStartup;
            }
            if (nowV == oldValue)
            {
                break;
            }
            // process rises from 0 to 1 over 0.8 real seconds, so Time.timeScale has no effect.
            // The timer restarts if nowValue changes mid-roll.
            var process = Mathf.Min(1, (Time.realtimeSinceStartup - time) / 0.8f);
            // Example: going from 0 to 100, at 0.2s process 0.25 adds 25, and at 0.4s process 0.5
            // adds (75*0.5)=37. Truncation gives 0 while the step is small, and then nothing is
            // redrawn.
            int temp = ((int)((nowV - oldValue) * process));
            if (temp != 0)
            {
                oldValue += temp;
                // A gap of 1 or less snaps straight to the target, so the loop always reaches nowV
                // and ends.
                if (Mathf.Abs(oldValue - nowV) <= 1)
                {
                    oldValue = nowV;
                }
                if (customFunc == null)
                    txt.text = oldValue.ToString();
                else
                    customFunc(txt, oldValue);
            }
            yield return 0;
        }
        // After the roll, the popped text waits 0.1s and then tweens back to scale 1 over 0.2s.
        if (m_showScale)
        {
            yield return new WaitForSeconds(0.1f);
            txt.transform.DOScale(1f, 0.2f);
        }
    }
}
