/*
 * Plays a floating notice for a combat power change. The first start argument is the signed delta,
 * and an optional second argument sets whether the number item shows at once. A positive delta
 * shows the green counter and chains timed effects: the first flies toward the most recent effect
 * root, the root's children are cleared, a second effect plays, and then RoleFightingUpdateUI is
 * dispatched. A negative delta shows the red counter with a single effect. Each branch destroys
 * the window when its timers end, and a zero delta destroys it at once. Effect roots form a static
 * stack shared by all instances, pushed by AddEffetRoot and popped by RemoveEffectRoot.
 */
using YoukiaUnity.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using YoukiaUnity.GUI.AorUI.Core;
using DG.Tweening;
using YoukiaUnity.App;
using YoukiaCore;
//战斗力提升和弱化的提示界面


class FightingTipWindow : YoukiaUnity.GUI.GuiTreeController
{
	private int m_value;                            //绿色增加：正的  红色减少：负的
    private float m_duration = 2.0f;                //特效生命周期
    private float m_alphaSpeed = 0.4f;             // 减速度
    private float m_upSpeed = 85f;                  //上升速度
    private float m_counter = 0;                    //计时器
    private CanvasGroup m_CanvasGroup;
    private Transform m_Item;

    /// <summary>
    /// Static, so roots registered from elsewhere outlive any one window. The last non-null entry
    /// is the current target.
    /// </summary>
    private static List<UnityEngine.Transform> EffectRootList = new List<Transform>();
    private static Transform CurrentEffectRoot
    {
        get 
        {
            Transform _root = null;
            int _cnt = EffectRootList.Count;
            // Walks from the end so the most recently added root wins, and skips entries that
            // compare equal to null, such as destroyed Transforms. Returns null when the list is
            // empty or every entry is null.
            for (int _i = _cnt-1; _i >= 0; --_i )
            {
                _root = EffectRootList[_i];
                if(null != _root)
                    break;
            }
            return _root;
        }
    }
    private UnityEngine.Transform m_Transform;
    private Vector3 m_targetPosition;

    #region Unity
    public override void OnAwake()
    {
        base.OnAwake();
        m_Transform = this.transform;
        m_Item = m_Transform.Find("Window#/Content/Item/Item");
        
        m_CanvasGroup = m_Item.GetComponent<CanvasGroup>();

        // Stays hidden until updateParent reparents it, unless the second start argument makes it
        // visible first.
        m_Item.gameObject.SetActive(false);
    }
    bool m_forceShow;
    protected override void Initialization()
    {
        base.Initialization();
        AorWindowBase _windowBase = m_Transform.GetComponent<AorWindowBase>();
        // StartArgs[0] must be a boxed int, because unboxing any other type throws.
        m_value =(int)_windowBase.StartArgs[0];

        if((_windowBase.StartArgs.Length > 1))
        {
            m_forceShow = (bool)_windowBase.StartArgs[1];
            m_Item.gameObject.SetActive(m_forceShow);
        }

        // Zero means no change, so the window removes itself without playing anything.
        if (0 == m_value)
        {
            GameObject.Destroy(base.gameObject);
            return;
        }

        if(null == CurrentEffectRoot)
        {
            m_targetPosition = Vector3.zero;
        }
        else
        {
            // Copies the root's world position at start, so later movement of the root does not
            // change where the effect flies.
            m_targetPosition = new Vector3(CurrentEffectRoot.position.x, CurrentEffectRoot.position.y, CurrentEffectRoot.position.z);
        }

        Transform _parent = GameObject.Find("__AorUISystem/AorUICanvas#/AorUIStage#").transform;
        UnityEngine.UI.Text number = null;
        UITextAnimation _anim = m_Transform.Find("Window#/Content/Item/Item/info").GetComponent<UITextAnimation>();
        // Adds the counter animation when the prefab lacks one, so Init and SetValue have a
        // component to drive.
        if (null == _anim)
        {
            _anim = m_Transform.Find("Window#/Content/Item/Item/info").gameObject.AddComponent<UITextAnimation>();
        }
        if (m_value > 0)
        {
            GameObject redSymbol = m_Transform.Find("Window#/Content/Item/Item/info/symbol_red").gameObject;
            redSymbol.SetActive(false);
            number = m_Transform.Find("Window#/Content/Item/Item/info/symbol_green/GreenText").GetComponent<Text>();
            number.text = "0";
            _anim.Init(number, 0);
            _anim.SetValue(m_value);

            AorUIAssetLoader.LoadPrefabFromPool("Effect/Ui_effect/zhandouli_effect/zhandoulitisheng_effect", (GameObject effect) => {
                if (null != effect)
                {
                    effect.transform.SetParent(_parent);
                    effect.transform.localScale = Vector3.one;
                    effect.transform.DOMove(m_targetPosition, 1.0f).SetEase(Ease.Linear);
                    TimerManager.AddTimer(2.0f, delegate () { GameObject.Destroy(effect); }, true);
                }
                // Gain timeline: the first effect flies for 1 s and is destroyed 2 s after it
                // loads. 0.9 s after that load, the root's children are cleared and the second
                // effect loads. 0.2 s after the second load the update event fires, and 0.9 s
                // later the window is destroyed.
                TimerManager.AddTimer(0.9f, delegate () {
                    // delete oldEffect position effect
                    GameUtils.ClearChildren(CurrentEffectRoot);

                    AorUIAssetLoader.LoadPrefabFromPool("Effect/Ui_effect/zhandouli_effect/zhandoulitisheng02_effect", (GameObject effect1) => {
                        if (null != effect1)
                        {
                            TimerManager.AddTimer(2.0f, delegate () { GameObject.Destroy(effect1); }, true);
                        }

                        TimerManager.AddTimer(0.2f, delegate () {

                            YKApplication.Instance.GlobalEvent.DispatchEvent(eName.RoleFightingUpdateUI);

                            // The check skips destroying when this object is already destroyed by
                            // the time the timer fires.
                            TimerManager.AddTimer(0.9f, delegate () { if (this)GameObject.Destroy(base.gameObject); }, true);
                        }, true);
                    });
                }, true);
            });

        }
        else if (m_value < 0)
        {
            GameObject greenSymbol = m_Transform.Find("Window#/Content/Item/Item/info/symbol_green").gameObject;
            greenSymbol.SetActive(false);
            number = m_Transform.Find("Window#/Content/Item/Item/info/symbol_red/RedText").GetComponent<Text>();
            // The loss is shown as a magnitude, for example -120 appears as 120 in the red
            // counter.
            m_value = Mathf.Abs(m_value);
            number.text = "0";
            _anim.Init(number, 0);
            _anim.SetValue(m_value);

            AorUIAssetLoader.LoadPrefabFromPool("Effect/Ui_effect/zhandouli_effect/zhandoulixiajiang_effect", (GameObject effect) => {
                if (null != effect)
                {
                    effect.transform.SetParent(_parent);
                    effect.transform.localScale = Vector3.one;
                    effect.transform.position = m_targetPosition;
                    TimerManager.AddTimer(2.0f, delegate () { GameObject.Destroy(effect); }, true);
                }
                TimerManager.AddTimer(0.2f, delegate () {
                    YKApplication.Instance.GlobalEvent.DispatchEvent(eName.RoleFightingUpdateUI);

                    // For a loss, the window is destroyed 2.0 s after the effect loads (0.2 +
                    // 1.8).
                    TimerManager.AddTimer(1.8f, delegate () { if (this)GameObject.Destroy(base.gameObject); }, true);
                }, true);
            });
        }
        else
        {
            if (this)GameObject.Destroy(base.gameObject);
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        updateParent();
    }
    #endregion

    bool m_settled;
    void updateParent()
    {
        // Runs each frame until the bottom anchor exists, then moves the item under it once.
        // m_settled blocks any repeat.
        if (FloatTipViewController.BottomTransform != null && m_Item != null && !m_settled)
        {
            m_settled = true;

            m_Item.gameObject.SetActive(true);
            m_Item.SetParent(FloatTipViewController.BottomTransform);
            Vector3 _pos = m_Item.localPosition;
            // Sets local y to -10 under the new parent and keeps the x and z that the reparent
            // left.
            _pos.y = -10;
            m_Item.localPosition = _pos;
        }
    }

    public static void AddEffetRoot(Transform root)
    {
        // Duplicates are ignored, so a root that is already present keeps its earlier place in the
        // stack.
        if (!EffectRootList.Contains(root))
        {
            EffectRootList.Add(root);
        }
    }

    public static void RemoveEffectRoot()
    {
        if (EffectRootList.Count>0)
        {
            // Pops the last entry, whichever root the caller registered. Does nothing on an empty
            // list.
            EffectRootList.RemoveAt(EffectRootList.Count-1);
        }
        
    }
}
