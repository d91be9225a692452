/*
 * Shows one floating combat number or label above a role. The digits are built from cached glyph
 * sprites for each colour, laid out in a centred row, raised and faded by tweens, then hidden
 * after a fixed time. GetNumberCache must have filled the static sprite dictionary before
 * ApplyValue's action runs, because CreateTipValues looks sprites up by prefix plus digit.
 * ApplyValue stores the battle manager and original parent, starts the chosen display at once or
 * on a timer, and schedules Destroy. While the battle is paused, ended or passed, OnUpdate moves
 * the tip to a floating UI layer, and it moves the tip back to its parent once play resumes.
 */
using System.Collections.Generic;
using UnityEngine;
using YoukiaUnity.GUI;
using UnityEngine.UI;
using DG.Tweening;
using System;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.Resource;
using YoukiaUnity.GUI.AorUI.Core;
using FrameWork;
using YoukiaCore;

public class HpTipView : GuiTreeController
{

    /// <summary>
    /// Static and shared by every tip: sprites from the battle view atlas keyed by name, with the
    /// loaded resource references kept in the list alongside them.
    /// </summary>
    private static List<FResourceRef> _numberCacheRefs = new List<FResourceRef>();
    private static Dictionary<string, Sprite> _numberCache = new Dictionary<string, Sprite>();


    /// <summary>
    /// Set by the creator before ApplyValue. These pick the display and the number shown, and
    /// DestroyCallBack runs at the end of Destroy.
    /// </summary>
    public EHpTipType HpTipType;
    public int TipValue;
    public Action DestroyCallBack;

    private Image _critRed;
    private Image _critYellow;
    private Image _critDoubleYellow;
    private Image _dodge;
    private Image _totalAvoidence;
    private Transform _red;
    private Transform _yellow;
    private Transform _green;
    private Transform _doubleYellow;
    private RectTransform _floating;

    private AorImage[] _reds;
    private AorImage[] _greens;
    private AorImage[] _yellows;
    private AorImage[] _doubleYellows;
    private BattleManager _bm;
    private Transform _parent;


    /// <summary>
    /// Each colour node must hold children named 0 through 8. That gives nine glyph slots: up to
    /// eight digits plus the sign.
    /// </summary>
    public override void OnAwake()
    {
        _floating = transform.Find("floating").GetComponent<RectTransform>();
        _critRed = _floating.Find("critRed").GetComponent<Image>();
        _critYellow = _floating.Find("critYellow").GetComponent<Image>();
        _critDoubleYellow = _floating.Find("critDoubleYellow").GetComponent<Image>();
        _dodge = _floating.Find("dodge").GetComponent<Image>();
        _totalAvoidence = _floating.Find("totalAvoidence").GetComponent<Image>();
        _red = _floating.Find("red");
        _yellow = _floating.Find("yellow");
        _green = _floating.Find("green");
        _doubleYellow = _floating.Find("doubleYellow");


        _reds = new AorImage[9];
        _greens = new AorImage[9];
        _yellows = new AorImage[9];
        _doubleYellows = new AorImage[9];
        for (int i = 0; i <= 8; i++)
        {
            _reds[i] = _red.Find(i.ToString()).GetComponent<AorImage>();
            _greens[i] = _green.Find(i.ToString()).GetComponent<AorImage>();
            _yellows[i] = _yellow.Find(i.ToString()).GetComponent<AorImage>();
            _doubleYellows[i] = _doubleYellow.Find(i.ToString()).GetComponent<AorImage>();
        }
    }

    /// <summary>
    /// Loads only while the dictionary is empty. The ContainsKey check skips repeated sprite names,
    /// which Dictionary.Add would reject.
    /// </summary>
    public static void GetNumberCache()
    {
        if (_numberCache.Count == 0)
        {
            AorUIAssetLoader.LoadAllSprites("Ui/BattleView/BattleView_RGB", delegate (Sprite[] sp, object[] refs) {
                if(refs != null && sp != null)
                {
                    for (int i = 0; i < refs.Length; i++)
                    {
                        _numberCacheRefs.Add(refs[i] as FResourceRef);
                    }

                    for (int i = 0; i < sp.Length; i++)
                    {
                        if (!_numberCache.ContainsKey(sp[i].name))
                        {
                            _numberCache.Add(sp[i].name, sp[i]);
                        }
                    }
                }
            });
        }
    }

    /// <summary>
    /// offsetCount scales a random vertical offset, so tips created together spread apart.
    /// delayTime postpones both the display and the Destroy timer, so each tip lasts 1.5 s after it
    /// appears.
    /// </summary>
    public void ApplyValue(BattleManager bm, int offsetCount, float delayTime)
    {
        this._bm = bm;

        // The parent is saved for OnUpdate's reparenting; before this call _parent is null and
        // OnUpdate does not move the tip.
        _parent = transform.parent;

        Action startAct = delegate ()
        {
            // Crit variants reuse their colour's glyphs, add the crit marker and scale the glyph
            // row to 1.2. Dodge and TotalAvoidence only show their label image.
            switch (HpTipType)
            {
                case EHpTipType.Skill:
                    {
                        CreateTipValues(_reds, TipValue, "Char_Red", offsetCount);
                        break;
                    }
                case EHpTipType.DoubleDamage:
                    {
                        CreateTipValues(_doubleYellows, TipValue, "Char_DoubleYellow", offsetCount);
                        _doubleYellow.localScale = Vector3.one * 1.2f;
                        break;
                    }
                case EHpTipType.SkillCrit:
                    {
                        CreateTipValues(_reds, TipValue, "Char_Red", offsetCount, true);
                        _red.localScale = Vector3.one * 1.2f;
                        break;
                    }
                case EHpTipType.DoubleCrit:
                    {
                        CreateTipValues(_doubleYellows, TipValue, "Char_DoubleYellow", offsetCount, true);
                        _doubleYellow.localScale = Vector3.one * 1.2f;
                        break;
                    }
                case EHpTipType.Heal:
                    {
                        CreateTipValues(_greens, TipValue, "Char_Green", offsetCount);
                        break;
                    }
                case EHpTipType.Damage:
                    {
                        CreateTipValues(_yellows, TipValue, "Char_Yellow", offsetCount);
                        break;
                    }
                case EHpTipType.Crit:
                    {
                        CreateTipValues(_yellows, TipValue, "Char_Yellow", offsetCount, true);
                        _yellow.localScale = Vector3.one * 1.2f;
                        break;
                    }
                case EHpTipType.Dodge:
                    {
                        _dodge.gameObject.SetActive(true);
                        break;
                    }
                case EHpTipType.TotalAvoidence:
                    {
                        _totalAvoidence.gameObject.SetActive(true);
                        break;
                    }
                default:
                    break;
            }
        };

        // Exactly zero runs inline, so the tip appears on this frame.
        if (delayTime == 0)
        {
            startAct();
        }
        else
        {
            TimerManager.AddTimer(delayTime, startAct);
        }

        TimerManager.AddTimer(1.5f + delayTime, delegate () {
            Destroy();
        });
    }

    /// <summary>
    /// Returns decimal digits, least significant first: 305 becomes {5, 0, 3}. Zero returns {0}
    /// because the loop would otherwise produce an empty array.
    /// </summary>
    private int[] getInts(int value)
    {
        if (value == 0)
        {
            return new int[] { 0 };
        }

        List<int> list = new List<int>();
        while (value != 0)
        {
            list.Add(value % 10);
            value /= 10;
        }

        return list.ToArray();
    }




    /// <summary>
    /// The parent is compared with the stored one, so the tip is reparented only once per change of
    /// state.
    /// </summary>
    protected override void OnUpdate()
    {
        if (Time.timeScale == 0 || _bm.IsEnd || _bm.IsPass)
        {
            if (_parent != null && transform.parent == _parent)
            {
                transform.SetParent(YKApplication.Instance.GetManager<AorUIManager>().FloatingLayerB);
            }
        }
        else
        {
            if (_parent != null && transform.parent != _parent)
            {
                transform.SetParent(_parent);
            }
        }
    }

    private void CreateTipValues(AorImage[] root, int value, string prefix, int offsetCount, bool isCrit = false)
    {
        // Clamping to eight digits keeps the digits plus the sign within the nine glyph slots.
        if (value >= 100000000)
        {
            Log.Error("卧槽！这么高的伤害要上天？value = " + value);
            value = 99999999;
        }

        // Crits and double-yellow numbers rise only 20 units, and others rise a random 70 to 99.
        // The random y offset is 5 to 19 and is multiplied by offsetCount.
        float height = isCrit || prefix == "Char_DoubleYellow" ? 20 : UnityEngine.Random.Range(70, 100);
        var offset = new Vector2(0, (float)UnityEngine.Random.Range(5, 20));
        int[] values = getInts(value);

        // 数值
        for (int i = 0; i <= values.Length; i++)
        {
            
            // Slot values.Length holds the sign sprite: + for heals and - otherwise. Slots up to
            // half the digit count move right and higher ones move left, 0.7 glyph widths per
            // step. For 345, the digits {5,4,3} land at +0.7, 0 and -0.7 widths and the sign at
            // -1.4, so the row reads -345.
            root[i].sprite = _numberCache[prefix + (i < values.Length ? values[i].ToString() : (HpTipType == EHpTipType.Heal ? "+" : "-"))];
            root[i].rectTransform.anchoredPosition = _floating.anchoredPosition;
            root[i].gameObject.SetActive(true);
            if (i > values.Length/2)
            {
                root[i].rectTransform.anchoredPosition -= 
                    new Vector2(root[i].rectTransform.sizeDelta.x * 0.7f * (i - values.Length / 2), 0);
            }
            else
            {
                root[i].rectTransform.anchoredPosition += 
                    new Vector2(root[i].rectTransform.sizeDelta.x * 0.7f * (values.Length / 2 - i), 0);
            }
            root[i].rectTransform.anchoredPosition += offset * offsetCount;

            // Non-crit glyphs start their tween here. Crit glyphs wait until after the shift
            // below, because DOAnchorPos takes its target from the position at the time of the
            // call.
            if (!isCrit && root[i].gameObject.activeInHierarchy)
                DoImageTween(root[i], height);
        }

        // 暴击标记
        if (isCrit)
        {
            // The marker matches the prefix colour and falls back to red.
            Image crit = _critRed;
            switch (prefix)
            {
                case "Char_Red":
                    crit = _critRed;
                    break;
                case "Char_Yellow":
                    crit = _critYellow;
                    break;
                case "Char_DoubleYellow":
                    crit = _critDoubleYellow;
                    break;
            }

            for (int i = 0; i <= values.Length; i++)
            {
                // Crit rows move right by half a glyph step before their tween starts.
                root[i].rectTransform.anchoredPosition += new Vector2(root[i].rectTransform.sizeDelta.x * 0.7f / 2, 0);
                DoImageTween(root[i], height);
            }

            // The marker sits left of the sign glyph by its width divided by 1.3 and 10 units
            // higher, plus a fifth of the stacking offset.
            crit.rectTransform.anchoredPosition = root[values.Length].rectTransform.anchoredPosition - new Vector2(crit.rectTransform.sizeDelta.x / 1.3f, -10);
            crit.rectTransform.anchoredPosition += offset * offsetCount * 0.2f;
            crit.gameObject.SetActive(true);
            DoImageTween(crit, height);
            // The whole row pops up from zero scale: yellow crits overshoot to 1.5 and settle at
            // 1.2, and other crits go to 2 and then 1.4.
            _floating.localScale = Vector3.zero;
            if (prefix == "Char_Yellow")
            {
                _floating.DOScale(Vector3.one * 1.5f, 0.1f).OnComplete(delegate ()
                {
                    _floating.DOScale(Vector3.one * 1.2f, 0.2f);
                });
            }
            else
            {
                _floating.DOScale(Vector3.one * 2f, 0.1f).OnComplete(delegate ()
                {
                    _floating.DOScale(Vector3.one * 1.4f, 0.2f);
                });
            }
        }
        else
        {
            // A non-crit double yellow pops to 1.5 and then settles at 1.2; other colours grow to
            // 1 over 0.3 s.
            _floating.localScale = Vector3.zero;
            if (prefix == "Char_DoubleYellow")
            {
                _floating.DOScale(Vector3.one * 1.5f, 0.1f).OnComplete(delegate ()
                {
                    _floating.DOScale(Vector3.one * 1.2f, 0.2f);
                });
            }
            else
            {
                _floating.DOScale(Vector3.one, 0.3f);
            }
        }

    }

    /// <summary>
    /// Hides every glyph, marker and label and then calls DestroyCallBack; the GameObject itself
    /// stays in place.
    /// </summary>
    public void Destroy()
    {
        for (int i = 0; i <= 8; i++)
        {
            _reds[i].gameObject.SetActive(false);
            _greens[i].gameObject.SetActive(false);
            _yellows[i].gameObject.SetActive(false);
            _doubleYellows[i].gameObject.SetActive(false);
        }
        _critRed.gameObject.SetActive(false);
        _critYellow.gameObject.SetActive(false);
        _critDoubleYellow.gameObject.SetActive(false);
        _dodge.gameObject.SetActive(false);
        _totalAvoidence.gameObject.SetActive(false);
        if (DestroyCallBack != null)
        {
            DestroyCallBack();
        }
    }

    /// <summary>
    /// Alpha is reset to 1 first, because a reused image may still be faded. The image rises by
    /// height over 1.5 s and fades out over the last 0.5 s, finishing together with the Destroy
    /// timer set in ApplyValue.
    /// </summary>
    private void DoImageTween(Image image, float height)
    {
        image.color = new Color(image.color.r, image.color.g, image.color.b, 1);
        image.rectTransform.DOAnchorPos(image.rectTransform.anchoredPosition + new Vector2(0, height), 1.5f);
        DOTween.To(() => { return image.color; }, color => image.color = color, new Color(image.color.r, image.color.g, image.color.b, 0), 0.5f).SetDelay(1.0f);
    }

}
