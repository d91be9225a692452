/*
 * Plays story scenes in a window made of two background layers, two role images, a text box and an
 * effect root, driven from outside through public calls. OnAwake caches the children under Window#
 * and picks a layout from GameStoryManager's current story config id. Initialization wires the
 * next and skip buttons and subscribes to GameStoryEnd; OnDestroy removes that subscription.
 * ShowDesc opens the window with a line of text. The action methods set, move, scale and fade the
 * textures, the text and the loaded effects, using DOTween for scale and movement and coroutines
 * for alpha. Close and Finish hide the window again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FrameWork;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaUnity.Resource;

public class GameStoryDescWindow : MonoSwitch
{
    private AorRawImage m_Back;
    private AorRawImage m_BackTop;
    private AorRawImage m_LeftRole;
    private AorRawImage m_RightRole;
    private Text m_contentText;
    private AorWindowBase m_kAorWindow;

    private AorButton m_nextBtn;

    private AorButton m_skipBtn;

    private Transform m_Transform;
    private Transform m_window;
    private Transform m_effectRoot;

    private Transform m_root;
    private Transform m_root1;

    /// <summary>
    /// The window stays hidden until ShowDesc or SetBackTexture opens it, and it starts with only
    /// the left role image enabled.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();

        m_Transform = transform;
        m_window = m_Transform.Find("Window#");
        m_window.gameObject.SetActive(false);
        m_effectRoot = m_Transform.Find("Window#/effectRoot");
        m_Back = m_Transform.Find("Window#/Back").GetComponent<AorRawImage>();
        m_BackTop = m_Transform.Find("Window#/BackTop").GetComponent<AorRawImage>();
        m_LeftRole = m_Transform.Find("Window#/LeftRole").GetComponent<AorRawImage>();
        m_LeftRole.enabled = true;
        m_RightRole = m_Transform.Find("Window#/RightRole").GetComponent<AorRawImage>();
        m_RightRole.enabled = false;
        m_contentText = m_Transform.Find("Window#/TextBack/Text").GetComponent<Text>();
        AorButton close = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        close.onClick.AddListener(Close);
        m_nextBtn = m_Transform.Find("Window#/nextBtn").GetComponent<AorButton>();
        m_skipBtn = m_Transform.Find("Window#/skipBtn").GetComponent<AorButton>();
        m_kAorWindow = this.GetComponent<AorWindowBase>();
        m_root = m_Transform.Find("Window#/root");
        m_root1 = m_Transform.Find("Window#/root1");

        // Relies on GameStoryManager.s_instanc already holding the current story config id when
        // the window wakes.
        modifyPosition();
    }

    protected override void Initialization()
    {
        base.Initialization();
        InitView();

        YKApplication.Instance.GlobalEvent.AddEvent(eName.GameStoryEnd, GameStoryEnd, false);
    }

    /// <summary>
    /// Removes the handler added in Initialization so the global event stops calling into a
    /// destroyed window.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.GameStoryEnd, GameStoryEnd);
    }

    private void GameStoryEnd(params object[] args)
    {
        Close();
    }

    /// <summary>
    /// Looks Window# up again instead of using the cached field, and disables both role images,
    /// which Finish does not do.
    /// </summary>
    private void Close()
    {
        m_window = this.transform.Find("Window#");
        m_window.gameObject.SetActive(false);
        m_LeftRole.enabled = false;
        m_RightRole.enabled = false;
    }

    private void InitView()
    {
        m_nextBtn.gameObject.SetActive(false);
        // Listeners are cleared first so that repeated InitView calls do not stack handlers.
        m_nextBtn.onClick.RemoveAllListeners();
        m_nextBtn.onClick.AddListener(() =>
        {
            // A tap while typing cancels the typing timer and shows the whole stored content; a
            // tap when typing is done advances to the next story item.
            if (m_typing)
            {
                TimerManager.RemoveTimer(SetTyping);
                m_typing = false;
                m_contentText.text = m_content;
            }
            else
            {
                GameStoryManager.s_instanc.OnNextGameStory();
            }
        });
        // Skip jumps straight to the last story item.
        GameUtils.JustAddOneButtonEvent(m_skipBtn, () =>
        {
            GameStoryManager.s_instanc.OnShowTheLastGameStoryItem();
        });
    }

    private void modifyPosition()
    {
        // The four listed story config ids use the root1 layout and move the text box to local y
        // -323; every other id uses root and leaves the text box in place.
        if (1001 == GameStoryManager.s_instanc.CurGameStoryConfigID ||
            1002 == GameStoryManager.s_instanc.CurGameStoryConfigID ||
            62 == GameStoryManager.s_instanc.CurGameStoryConfigID ||
            920110 == GameStoryManager.s_instanc.CurGameStoryConfigID)
        {
            m_root.gameObject.SetActive(false);
            m_root1.gameObject.SetActive(true);
            Transform deTran = m_contentText.transform.parent;
            Vector3 local = deTran.localPosition;
            local.y = -323;
            deTran.localPosition = local;
        }
        else
        {
            m_root.gameObject.SetActive(true);
            m_root1.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Full text of the current line, kept so the next button can reveal all of it at once.
    /// </summary>
    private string m_content = "";
    /// <summary>
    /// Cleared by SetTyping when its timer fires, or by the next button when it cancels that timer.
    /// </summary>
    private bool m_typing = false;
    public void ShowDesc(string content)
    {
        // Empty content is ignored, leaving the window and text unchanged.
        if (content.Equals(string.Empty))
        {
            return;
        }
        m_content = content;
        m_window.gameObject.SetActive(true);
        // For this one fixed message, compared exactly including its non-breaking spaces, a
        // sibling named string is shown and the normal text object is hidden; the text is still
        // assigned below.
        if ("Our\u00A0Main\u00A0City\u00A0is\u00A0breached;\u00A0Prosperity\u00A0has\u00A0been\u00A0reduced\u00A0to\u00A00."
            + "Main\u00A0City\u00A0has\u00A0relocated\u00A0to\u00A0new\u00A0location.\u00A0"
            + "Bide\u00A0your\u00A0time\u00A0my\u00A0Lord,\u00A0and\u00A0plan\u00A0your\u00A0bloody\u00A0revenge." == m_content)
        {
            m_contentText.gameObject.transform.parent.Find("string").gameObject.SetActive(true);
            m_contentText.gameObject.SetActive(false);
        }
        m_contentText.text = m_content;
        var sm = YKApplication.Instance.GetManager<BattleManager>();
        // Both the skip button's visibility and whether the next button is enabled follow this
        // stored guide flag.
        if (PlayerPrefsManager.Instance.GetGuideFirstStory())
        {
            m_skipBtn.gameObject.SetActive(true);
            m_nextBtn.enabled = true;
        }
        else
        {
            m_skipBtn.gameObject.SetActive(false);
            m_nextBtn.enabled = false;
        }
    }

    private void SetTyping()
    {
        m_typing = false;
    }

    #region 新的动作

    /// <summary>
    /// Type 0 selects the back layer, and any other value selects the top layer.
    /// </summary>
    private AorRawImage GetTexture(int type)
    {
        if (type == 0)
        {
            return m_Back;
        }
        return m_BackTop;
    }

    public void Finish()
    {
        m_window.gameObject.SetActive(false);
    }

    public void SetBackTexture(int type, string path)
    {
        AorRawImage image = GetTexture(type);
        m_window.gameObject.SetActive(true);
        // The layer is black until the image arrives; the callback then sets size 1280x1280, white
        // and alpha 0, so the layer stays invisible until a fade raises it.
        image.color = Color.black;
        image.LoadImage(path, (img)=>{
			img.rectTransform.sizeDelta = new Vector2(1280,1280);
			img.color = Color.white;
			img.Alpha = 0f;});
    }

    public void SetTextureScale(int type, float begin, float end, float duration)
    {
        AorRawImage image = GetTexture(type);
        // Scale jumps to begin, then tweens to end over duration seconds.
        image.transform.localScale = Vector3.one * begin;
        image.transform.DOScale(end, duration);
    }

    public void MoveTexture(int type, float beginX, float beginY, float endX, float endY, float duration)
    {
        AorRawImage image = GetTexture(type);
        image.transform.localPosition = new Vector3(beginX, beginY, 0);
        image.transform.DOLocalMove(new Vector3(endX, endY, 0), duration);
    }

    public void SetLocation(int type, float beginX, float beginY)
    {
        AorRawImage image = GetTexture(type);
        image.transform.localPosition = new Vector3(beginX, beginY, 0);
    }

    public void FadeTexture(int type, float begin, float end, float duration)
    {
        AorRawImage image = GetTexture(type);
        begin = 255 == begin ? 254 : begin;
        // Alpha arguments use a 0–255 scale and are divided by 255 for the image.
        image.Alpha = begin / 255f;
        StartCoroutine(fadeTexture(image, begin, end, duration));
    }

    private IEnumerator fadeTexture(AorRawImage image, float begin, float end, float duration)
    {
        float _duration = duration;
        float trueEnd = end - begin;
        // Speed is in 0–1 alpha units per second: begin 0, end 255, duration 2 gives 255/255/2 =
        // 0.5, reaching 1 after 2 seconds.
        float _speed = trueEnd / 255f / _duration;
        while (true)
        {
            _duration -= Time.deltaTime;
            image.Alpha += Time.deltaTime * _speed;
            // Stops when the time runs out or when alpha is within 1 unit of end on the 0–255
            // scale, whichever comes first.
            if (_duration <= 0 || Math.Abs(image.Alpha * 255 - end) < 1)
            {
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Same fade for plain Image components, used by FadeEffect; it starts from the image's current
    /// alpha and does not set begin.
    /// </summary>
    private IEnumerator fadeTexture(Image image, float begin, float end, float duration)
    {
        float trueEnd = end - begin;
        float _speed = trueEnd / 255f / duration;
        while (true)
        {
            duration -= Time.deltaTime;
            Color color = image.color;
            color.a += Time.deltaTime * _speed;
            image.color = color;
            if (duration <= 0 || Math.Abs(color.a * 255 - end) < 1)
            {
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Returns a layer to an empty state: black, transparent, no texture, at the origin and scaled
    /// to zero, so it stays invisible until it is scaled again.
    /// </summary>
    public void ReSet(int type)
    {
        AorRawImage image = GetTexture(type);
        image.color = Color.black;
        image.Alpha = 0f;
        image.texture = null;
        image.transform.localPosition = Vector3.zero;
        image.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Sets the text alpha to begin at once, then fades; unlike the texture fades, this one ends
    /// only when its time runs out.
    /// </summary>
    public void FadeText(float begin, float end, float duration)
    {
        Color color = m_contentText.color;
        color.a = begin / 255f;
        m_contentText.color = color;
        StartCoroutine(fadeText(m_contentText, begin, end, duration));
    }

    private IEnumerator fadeText(Text txt, float begin, float end, float duration)
    {
        float trueEnd = end - begin;
        float _speed = trueEnd / 255f / duration;
        Color _color = txt.color;
        while (true)
        {
            duration -= Time.deltaTime;
            _color.a += Time.deltaTime * _speed;
            txt.color = _color;
            if (duration <= 0)
            {
                break;
            }
            yield return null;
        }
    }

    public void AddEffect(string path)
    {
        // Loaded effects become children of the effect root, where DeletEffect finds them by name
        // and ClearEffect removes them.
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(path, (obj) =>
        {
            if (obj == null)
                return;
            // Same destroyed-window check as elsewhere: a late load result is destroyed instead of
            // being parented.
            if (this == null)
            {
                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }
            FResourceRefKeeper effectRefKeeper = obj as FResourceRefKeeper;
            effectRefKeeper.transform.SetParent(m_effectRoot);
            // Local position, rotation and scale are reset after parenting, so the effect sits at
            // the root's origin.
            effectRefKeeper.transform.localPosition = Vector3.zero;
            effectRefKeeper.transform.localRotation = Quaternion.Euler(Vector3.zero);
            effectRefKeeper.transform.localScale = Vector3.one;
        });
    }

    public void DeletEffect(string name, float delay)
    {
        // Only a direct child with this name is found; destruction waits delay seconds.
        Transform delEffect = m_effectRoot.Find(name);
        if (null != delEffect)
        {
            GameObject.Destroy(delEffect.gameObject, delay);
        }
        else
        {
            Log.Warning("Can not find the target effect named " + name);
        }
    }

    public void ClearEffect()
    {
        GameUtils.ClearChildren(m_effectRoot);
    }

    public void SetEffectScale(float begin, float end, float duration)
    {
        // Scaling the root affects every loaded effect together.
        m_effectRoot.localScale = Vector3.one * begin;
        m_effectRoot.transform.DOScale(end, duration);
    }

    public void ResetEffectScale()
    {
        m_effectRoot.localScale = Vector3.one;
    }

    public void FadeEffect(float begin, float end, float duration)
    {
        // Each Image under the effect root fades on its own coroutine, starting from its own
        // current alpha.
        var canvas = m_effectRoot.GetComponentsInChildren<Image>();
        for (int i = 0; i < canvas.Length; i++)
        {
            StartCoroutine(fadeTexture(canvas[i], begin, end, duration));
        }
    }
    #endregion

}
