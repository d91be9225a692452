/*
 * Drives one strategy button in battle. InitView binds it to a strategy config and its slot index,
 * loads its icon and two effect prefabs, and starts per-frame updates. Before the strategy is
 * cast, OnUpdate reads the slot's cooldown from the battle, fills the cooldown image, decides
 * whether the button may cast and shows the ready effect when it can. Once the cast count is
 * positive, it plays a draining mask for the configured effect duration instead. The click handler
 * and OnUpdate share _isCanCast, and only OnUpdate sets it to true.
 */
using System;
using UnityEngine;
using YoukiaUnity.GUI;
using FrameWork;
using BattleSystem;
using YoukiaUnity.App;
using YoukiaCore;

public class ThirtySixStrategiesView :YoukiaUnity.GUI.GuiTreeController{

    private AorButton _button;
    private AorRawImage _icon;
    private AorRawImage _iconGray;
    private UnityEngine.UI.Text _name;
    private UnityEngine.UI.Image _cd;
    private  GameObject _fullEffect;
    private GameObject _procress;
    private bool _isUpdate=false;
    private BattleManager _bm;
    private int _index;
    private bool _isCanCast;
    private bool _isCasted;
    private double _cdTotal;
    private double _currentCd;
    private int count;
    private bool isLock;
    private UnityEngine.UI.Image _imageMask;
    private float _effectTimePass;
    private float _effectDuration;
    /// <summary>
    /// Child references are fetched again on every enable. The button and the icon sit on the same
    /// object.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        _button = transform.Find("procress/Mask/icon").GetComponent<AorButton>();
        _icon = transform.Find("procress/Mask/icon").GetComponent<AorRawImage>();
        _iconGray = transform.Find("icon_gray").GetComponent<AorRawImage>();
        _name = transform.Find("Text").GetComponent<UnityEngine.UI.Text>();
        _cd = transform.Find("CD").GetComponent<UnityEngine.UI.Image>();
        _fullEffect = transform.Find("full_effect").gameObject;
    }

    public void InitView(long strategyId, int index)
    {
        _bm= YKApplication.Instance.GetManager<BattleManager>();
        _index = index;
      StrategyConfig config = ConfigManager.Instance.GetConfigFromDic<StrategyConfig>(strategyId);
        if(config!=null)
        {
            // A click casts only when the last update allowed it, then clears the flag so further
            // clicks wait for the next update.
            GameUtils.JustAddOneButtonEvent(_button, delegate()
            {
                if(_isCanCast)
                {
                    _bm.Battle.DoExternalAction(new CastThirtySixExternalAction(index));
                    _isCanCast = false;
                }
            });
            _icon.LoadImage(config.icon);
            _iconGray.LoadImage(config.icon + "_gray");
            _name.text = "";
             _cd.fillAmount = 1;
        }
        else
        {
            YoukiaCore.Log.Error("没有sid为 "+strategyId+" 的36计！！！");
        }
        // The manual lock is read once here and is not refreshed during the battle.
        isLock = !(_bm.Battle.IsCanManual);
        _effectDuration = ConfigManager.Instance.GetConfigFromDic<StrategyTextConfig>(_bm.Battle.ThirtySixStratagems.Infos[_index].Id).IconEffectDuration;
        // On EndInit the ready effect is hidden and updates stop until InitView runs again.
        _bm.Battle.Scene.AddEvent(EBattleEvent.EndInit, delegate(object[] args)
        {
            if(_fullEffect.activeInHierarchy)
            {
                _fullEffect.SetActive(false);
            }
            _isUpdate = false;
        }, false);


        // Loads are asynchronous. If this view or the effect holder was destroyed first, Unity's
        // null check on destroyed objects catches it, and the loaded instance is destroyed instead
        // of parented.
        YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject("Effect/Ui_effect/36ji_effect/sanshiliuji01_effect", delegate(object obj)
        {
            if(obj!=null)
            {
                if (this == null || _fullEffect == null)
                {
                    UnityEngine.GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                    return;
                }

                GameObject go = (obj as FResourceRefKeeper).gameObject;
                go.transform.SetParent(_fullEffect.transform,false);
                // The CanvasGroup keeps the effect from catching pointer clicks.
                _fullEffect.AddComponent<CanvasGroup>().blocksRaycasts = false;
                _fullEffect.SetActive(false);
            }
        });
        YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject("Effect/Ui_effect/36ji_effect/sanshiliuji_effect", delegate(object obj)
        {
            if (obj != null)
            {
                if (this == null)
                {
                    UnityEngine.GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                    return;
                }

                // The progress effect is parented under the mask and kept inactive until the first
                // cast.
                _procress = (obj as FResourceRefKeeper).gameObject;
                _procress.transform.SetParent(transform.Find("procress/Mask"),false);
                _procress.SetActive(false);

                _imageMask = transform.Find("procress/Mask").GetComponent<UnityEngine.UI.Image>();
        
            }
        });


        _isCasted = false;
        _isUpdate = true;
    }
    protected override void OnUpdate()
    {
        if(!_isUpdate)
        {
            return;
        }
        //这里为什么要做非空判断！！
        if(null != _bm && (_bm.Battle == null || !_bm.Battle.IsStart) || null== _bm)
        {
            return;
        }

        // While the cast count is positive, only the post-cast effect runs and the cooldown logic
        // below is skipped.
        if (_bm.Battle.ThirtySixStratagems.Infos[_index].CastCount > 0)
        {
            // The switch into the cast state happens once: the ready effect goes off, progress
            // goes on, the mask is set to a full vertical fill and the timer is set to the effect
            // duration.
            if(!_isCasted)
            {
                _isCasted = true;
                _fullEffect.SetActive(false);
                _procress.SetActive(true);
                if (_imageMask != null)
                {
                    _imageMask.type = UnityEngine.UI.Image.Type.Filled;
                    _imageMask.fillMethod = UnityEngine.UI.Image.FillMethod.Vertical;
                    _imageMask.fillAmount = 1;
                    _effectTimePass = _effectDuration; 
                }
               
            }
            if(!_bm.Pause)
            {
                // While the battle is not paused, the mask drains with the remaining time. For
                // example, a 2 second duration with 1.5 seconds left gives a fill of 0.75. At zero
                // the progress effect is hidden.
                if (_effectTimePass > 0)
                {
                    _imageMask.fillAmount = _effectTimePass/ _effectDuration;
                    _effectTimePass -= Time.deltaTime;
                }
                else
                {
                    _effectTimePass = 0;
                    _procress.SetActive(false);
                } 
            }
            
            return;
        }
        _cdTotal = _bm.Battle.ThirtySixStratagems.Infos[_index].Behavior.Cd;
        _currentCd = _bm.Battle.ThirtySixStratagems.Caster.CdManager.GetCd((long)_bm.Battle.ThirtySixStratagems.Infos[_index].Behaviorid);
        // The fill is remaining cooldown over total cooldown, e.g. 3 of 10 gives 0.3, so a full
        // image means the whole cooldown remains.
        _cd.fillAmount = (float)(_currentCd / _cdTotal);

        if (_cd.fillAmount <= 0)
        {
            // Casting needs an expired cooldown, a castable slot, no manual lock, IsBack false and
            // auto fight off. Any other case clears the flag.
            if (_bm.Battle.ThirtySixStratagems.Infos[_index].IsCanCast && !isLock && (!_bm.IsBack) && !_bm.Battle.AutoFight)
            {
                _isCanCast = true;
            }
            else
            {
                _isCanCast = false;
            }
        }
        else
        { 
            _isCanCast = false;
        }

        // The ready effect follows _isCanCast and is toggled only when its state differs.
        if (_isCanCast)
        {
            if (!_fullEffect.activeInHierarchy)
            {
                _fullEffect.SetActive(true);
            }
        }
        else
        {
            if (_fullEffect.activeInHierarchy)
            {
                _fullEffect.SetActive(false);
            }
        }
    }



}
