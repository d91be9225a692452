/*
 * Drives one role's battle HUD panel: Init picks the left or right sub-panel by camp, caches its
 * widgets, records the role's starting attributes, subscribes to role, global and scene events,
 * and only then sets m_canUpdate so OnUpdate starts working. Each frame OnUpdate eases the HP and
 * rage bars toward the live ratios, flags attributes that moved away from their Init values, keeps
 * the panel beside the role on screen and destroys it once HP reaches zero. The event handlers
 * animate the skill banner, name plates and treasure glows, with m_chixuCounter shared by
 * OnEffectStart and OnEffectEnd. OnDestroy removes the subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using YoukiaUnity;
using BattleSystem;
using YoukiaCore;
using FrameAnimationEffect;
using YoukiaUnity.Configs;
using Demo;

public class BattleRolePropUpdateUI : YoukiaUnity.App.MonoSwitch
{
    private RoleView m_RoleView;
    private BattleRole m_BattleRole;
    private Slider m_HpSlider;
    private Slider m_EnergySlider;
    private Transform m_Transform;
    private Image m_skillIcon;
    private Text m_SkillName;
    private Transform m_BuffGroup;
    private Transform m_Attack;
    private Transform m_Defense;
    private Transform m_Strength;
    private Transform m_Intellect;
    private Transform m_Leadship;
    private Transform m_treasureIcon;
    private GameObject m_chufaEffect;
    private GameObject m_chixuEffect;
    private Transform m_mountIcon;
    /// <summary>
    /// Stays false until Init finishes, so OnUpdate does nothing for a panel whose Init never ran
    /// or exited early.
    /// </summary>
    private bool m_canUpdate;
    /// <summary>
    /// Displayed HP ratio in 0..1, which trails the real ratio; _hpLerp is the time accumulated
    /// while the two differ, used as the Lerp factor.
    /// </summary>
    private float _hp;
    private float _hpLerp;
    private float _rage;
    private float _rageLerp;
    private BattleManager _bm;
    /// <summary>
    /// Attribute values captured once in Init; _showBuff compares live values against these
    /// baselines to decide on up or down markers.
    /// </summary>
    private double _chiefAttack;
    private double _chiefDefense;
    private double _strength;
    private double _intellect;
    private double _leadship;
    /// <summary>
    /// Number of matching lasting treasure effects currently running; the lasting glow is turned
    /// off only when this returns to zero.
    /// </summary>
    private int m_chixuCounter;

    public void Init(RoleView roleView, int Camp)
    {
        // Camp 0 uses the "Left" panel and any other camp uses "Right"; the other side stays as
        // the prefab left it.
        if (Camp == 0)
        {
            m_Transform = transform.Find("Left");
        }
        else
        {
            m_Transform = transform.Find("Right");
        }
        m_Transform.gameObject.SetActive(true);
        m_HpSlider = m_Transform.Find("HpBar").GetComponent<Slider>();
        m_EnergySlider = m_Transform.Find("EnergyBar").GetComponent<Slider>();
        m_BuffGroup = m_Transform.Find("buffGroup");
        m_Attack = m_BuffGroup.Find("attack");
        m_Defense = m_BuffGroup.Find("defense");
        m_Strength = m_BuffGroup.Find("strength");
        m_Intellect = m_BuffGroup.Find("intellect");
        m_Leadship = m_BuffGroup.Find("leadship");
        m_treasureIcon = m_Transform.Find("propIcon/treasureIcon");
        m_chufaEffect = m_treasureIcon.transform.Find("chufa_effect").gameObject;
        m_chixuEffect = m_treasureIcon.transform.Find("chixu_effect").gameObject;
        m_mountIcon = m_Transform.Find("propIcon/mountIcon");
        _bm = YoukiaUnity.App.YKApplication.Instance.GetManager<BattleManager>();
        // With no active battle the panel destroys itself before any role is stored, so
        // m_BattleRole stays null and OnDestroy skips the role unsubscriptions.
        if (_bm.Battle == null)
        {
            Destroy(this.gameObject);
            return;
        }
        m_RoleView = roleView;
        RoleConfig config = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(roleView.Config.id);
        m_BattleRole = roleView.GetController<BattleRoleController>().BattleRole;
        _chiefAttack = m_BattleRole.Data[ERoleProperty.ChiefAttack];
        _chiefDefense = m_BattleRole.Data[ERoleProperty.ChiefDefense];
        _strength = m_BattleRole.Data[ERoleProperty.Strength];
        _intellect = m_BattleRole.Data[ERoleProperty.Intellect];
        _leadship = m_BattleRole.Data[ERoleProperty.Leadership];
        AorRawImage icon = m_Transform.Find("Icon").GetComponent<AorRawImage>();
        icon.LoadImage(config.icon + "_Small");
        // The portrait is moved to the opposite side's icon slot when IconShowReverseType is 1 in
        // either camp, or when it is 0 in camp 0; for example camp 1 with type 0 keeps its own
        // slot.
        if ((Camp == 0 && config.IconShowReverseType == 0) || config.IconShowReverseType == 1)
        {
            icon.transform.position = transform.Find(Camp == 0 ? "Right/Icon" : "Left/Icon").position;
            icon.transform.localEulerAngles = Vector3.one;
        }
        Text name = m_Transform.Find("NameBack/Text").GetComponent<Text>();
        name.text = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(config.quality), config.name);
        Transform treasureNameBack = m_Transform.Find("TreasureNameBack");
        // A TreasureId of 0 means no treasure: the treasure name plate is hidden and the treasure
        // icon is left as it was.
        if (m_BattleRole.Data.TreasureId != 0)
        {
            m_chixuCounter = 0;
            EquipConfig eqConfig = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(m_BattleRole.Data.TreasureId);
            treasureNameBack.Find("Text").GetComponent<Text>().text = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality(eqConfig.quality), eqConfig.name);
            m_treasureIcon.gameObject.SetActive(true);
        }
        else
        {
            treasureNameBack.gameObject.SetActive(false);
        }
        m_skillIcon = m_Transform.Find("Skill/Mask").GetComponent<Image>();
        m_SkillName = m_Transform.Find("Skill/Mask/SkillName").GetComponent<Text>();
        // Each subscription made here is removed in OnDestroy; the scene subscription is removed
        // only while the battle still exists.
        m_BattleRole.AddEvent(EBattleRoleEvent.RoleSkillCast, OnSkillCast, false, false);
        Main.Inst.GlobalEvent.AddEvent(eName.ShowBattleRoleName, OnShowName, true, false);
        _bm.Battle.Scene.AddEvent(EBattleEvent.BattleEnd, OnHideName, true, false);
        m_BattleRole.AddEvent(EAvatarEvent.EffectStart, OnEffectStart, false, false);
        m_BattleRole.AddEvent(EAvatarEvent.EffectEnd, OnEffectEnd, false, false);
        // Bars start at the exact current ratios, so the first frames show no easing.
        _hp = (float)m_BattleRole.Data[ERoleProperty.Hp] / (float)m_BattleRole.Data[ERoleProperty.MaxHp];
        _rage = (float)m_BattleRole.Data[ERoleProperty.Rage] / (float)m_BattleRole.Data[ERoleProperty.MaxRage];
        m_HpSlider.value = _hp;
        m_EnergySlider.value = _rage;
        (m_Transform as RectTransform).anchoredPosition = GetAnchoredPosition();

        m_canUpdate = true;
    }

    private void OnSkillCast(params object[] args)
    {
        // Roles without a SuperSkill behaviour show no banner. Otherwise the mask fills from the
        // right over 0.8s after 0.1s, waits 1s, then switches origin to the left and empties over
        // 0.4s before hiding.
        if (m_BattleRole.BattleBehaviors.ContainsKey(EBehaviorType.SuperSkill))
        {
            m_skillIcon.fillOrigin = (int)Image.OriginHorizontal.Right;
            m_skillIcon.fillAmount = 0;
            m_SkillName.text = ((BattleBehavior)m_BattleRole.BattleBehaviors[EBehaviorType.SuperSkill]).Config.describe;
            m_skillIcon.gameObject.SetActive(true);
            m_skillIcon.DOFillAmount(1, 0.8f).SetDelay(0.1f).OnComplete(() =>
            {
                m_skillIcon.fillOrigin = (int)Image.OriginHorizontal.Left;
                m_skillIcon.fillAmount = 1;
                m_skillIcon.DOFillAmount(0, 0.4f).OnComplete(() =>
                {
                    m_skillIcon.gameObject.SetActive(false);
                }).SetDelay(1);
            });
        }
    }

    private void OnShowName(params object[] args)
    {
        // The name plates are shown fully filled and the buff markers are hidden while the names
        // are visible.
        AorImage nameBack = m_Transform.Find("NameBack").GetComponent<AorImage>();
        nameBack.fillAmount = 1;
        nameBack.gameObject.SetActive(true);
        m_BuffGroup.gameObject.SetActive(false);
        AorImage treasureNameBack = m_Transform.Find("TreasureNameBack").GetComponent<AorImage>();
        treasureNameBack.fillAmount = 1;
    }

    private void OnHideName(params object[] args)
    {
        AorImage nameBack = m_Transform.Find("NameBack").GetComponent<AorImage>();
        // At battle end both plates empty over 1s after a 1s delay, and the buff group comes back
        // only when the name plate tween finishes.
        nameBack.DOFillAmount(0, 1).SetDelay(1).OnComplete(() =>
        {
            m_BuffGroup.gameObject.SetActive(true);
        });
        AorImage treasureNameBack = m_Transform.Find("TreasureNameBack").GetComponent<AorImage>();
        treasureNameBack.DOFillAmount(0, 1).SetDelay(1);
    }

    private void OnEffectStart(params object[] args)
    {
        // args[1] must be the Effect. The treasure checked is the caster's, so only effects whose
        // ID is in the caster's treasure ActiveEffects light this panel's glows.
        Effect effect = args[1] as Effect;
        BattleRole cater = effect.Caster as BattleRole;
        if (cater.Data.Treasure == null)
        {
            return;
        }
        TreasureConfig config = ConfigManager.Instance.GetConfigFromDic<TreasureConfig>(cater.Data.TreasureId);
        for (int i = 0; i < config.ActiveEffects.Length; i++)
        {
            if (effect.ID == config.ActiveEffects[i].id)
            {
                // Zero-duration buff or scene-event effects count as lasting; other zero-duration
                // effects flash the trigger glow.
                if (effect.Duration == 0)
                {
                    if (effect is BuffEffect || effect is SceneEventEffect)
                    {
                        m_chixuCounter++;
                        if (!m_chixuEffect.activeInHierarchy)
                        {
                            m_chixuEffect.SetActive(true);
                        }
                        return;
                    }
                    else
                    {
                        // If the trigger glow is already on, nothing returns here and the loop
                        // moves on to later entries, so a repeat trigger does not extend the glow.
                        if (!m_chufaEffect.activeInHierarchy)
                        {
                            m_chufaEffect.SetActive(true);
                            // Turns the trigger glow off after a battle timer of 1; the null check
                            // covers the panel having been destroyed first.
                            _bm.AddBattleTimer(1, () =>
                            {
                                if (m_chufaEffect != null)
                                {
                                    m_chufaEffect.SetActive(false);
                                }
                            });
                            return;
                        }
                    }
                }
                // Positive-duration effects also count as lasting. Example: two overlapping
                // matches raise the counter to 2, and the glow stays on until both have ended.
                if (effect.Duration > 0)
                {
                    m_chixuCounter++;
                    if (!m_chixuEffect.activeInHierarchy)
                    {
                        m_chixuEffect.SetActive(true);
                    }
                    return;
                }
            }
        }
    }

    private void OnEffectEnd(params object[] args)
    {
        Effect effect = args[1] as Effect;
        BattleRole cater = effect.Caster as BattleRole;
        if (cater.Data.Treasure == null)
        {
            return;
        }
        TreasureConfig config = ConfigManager.Instance.GetConfigFromDic<TreasureConfig>(cater.Data.TreasureId);
        for (int i = 0; i < config.ActiveEffects.Length; i++)
        {
            if (effect.ID == config.ActiveEffects[i].id)
            {
                // Uses the same lasting-effect test as OnEffectStart, so every increment there has
                // a matching decrement here.
                if (effect.Duration > 0 || (effect.Duration == 0 && (effect is BuffEffect || effect is SceneEventEffect)))
                {
                    m_chixuCounter--;
                    // The glow is hidden only at exactly zero; ends with no matching start push
                    // the counter below zero, and the glow then stays on.
                    if (m_chixuCounter == 0 && m_chixuEffect.activeInHierarchy)
                    {
                        m_chixuEffect.SetActive(false);
                    }
                    return;
                }
            }
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (!m_canUpdate)
        {
            return;
        }
        // Hides the whole panel while a story sequence plays and shows it again afterwards.
        m_Transform.gameObject.SetActive(!GameStoryManager.s_instanc.IsPlayStory);
        float hp = (float)m_BattleRole.Data[ERoleProperty.Hp] / (float)m_BattleRole.Data[ERoleProperty.MaxHp];
        float rage = (float)m_BattleRole.Data[ERoleProperty.Rage] / (float)m_BattleRole.Data[ERoleProperty.MaxRage];
        // The factor grows by deltaTime each frame the display differs from the target, so easing
        // speeds up. At 60fps it moves about 1.7% of the gap on the first frame and 3.3% on the
        // next. Once a second has built up, Lerp clamps the factor to 1 and the bar snaps to the
        // target. Exact equality resets the factor.
        if (_hp != hp)
        {
            _hpLerp += Time.deltaTime;
            _hp = Mathf.Lerp(_hp, hp, _hpLerp);
        }
        else
        {
            _hpLerp = 0;
        }
        if (_rage != rage)
        {
            _rageLerp += Time.deltaTime;
            _rage = Mathf.Lerp(_rage, rage, _rageLerp);
        }
        else
        {
            _rageLerp = 0;
        }
        m_HpSlider.value = _hp;
        m_EnergySlider.value = _rage;
        // Each attribute is compared with its Init baseline, not with the previous frame's value.
        _showBuff(m_BattleRole.Data[ERoleProperty.ChiefAttack], _chiefAttack, m_Attack);
        _showBuff(m_BattleRole.Data[ERoleProperty.ChiefDefense], _chiefDefense, m_Defense);
        _showBuff(m_BattleRole.Data[ERoleProperty.Strength], _strength, m_Strength);
        _showBuff(m_BattleRole.Data[ERoleProperty.Intellect], _intellect, m_Intellect);
        _showBuff(m_BattleRole.Data[ERoleProperty.Leadership], _leadship, m_Leadship);
        
        // Checks the real HP ratio rather than the displayed one, so the panel can disappear
        // before the bar has drained.
        if (hp <= 0)
        {
            Destroy(this.gameObject);
            return;
        }

        (m_Transform as RectTransform).anchoredPosition = Vector2.Lerp((m_Transform as RectTransform).anchoredPosition, GetAnchoredPosition(), Time.deltaTime * Application.targetFrameRate);
    }

    private void _showBuff(double currentValue, double orgionValue, Transform buffUI)
    {
        // Differences within 0.0001 count as unchanged. A marker that was inactive first scales
        // from 0 to 1 over 0.2s.
        if (Math.Abs(currentValue - orgionValue) > 0.0001f)
        {
            if (!buffUI.gameObject.activeInHierarchy)
            {
                buffUI.localScale = Vector3.zero;
                buffUI.DOScale(1, 0.2f);
            }
            buffUI.gameObject.SetActive(true);
            if (currentValue > orgionValue)
            {
                buffUI.Find("down").gameObject.SetActive(false);
                buffUI.Find("up").gameObject.SetActive(true);
            }
            else
            {
                buffUI.Find("down").gameObject.SetActive(true);
                buffUI.Find("up").gameObject.SetActive(false);
            }
        }
        else
        {
            // Hiding waits until the marker has reached full scale, so it does not cut into a
            // pop-in tween; it then shrinks over 0.2s and deactivates.
            if (buffUI.gameObject.activeInHierarchy && buffUI.localScale == Vector3.one)
            {
                buffUI.DOScale(0, 0.2f).OnComplete(() =>
                {
                    buffUI.gameObject.SetActive(false);
                });
            }
        }
    }

    private Vector2 GetAnchoredPosition()
    {
        // Projects a point one unit above the role through the battle camera, then offsets it 50
        // left for camp 0 or 50 right otherwise, and 100 up. Without a manager, view or role it
        // falls back to (50, 100).
        if (null != _bm && null != m_RoleView && null != m_BattleRole)
        {
            return GameUtils.WorldToViewPoint(_bm.GameCamera, m_RoleView.transform.position + new Vector3(0, 1, 0)) + new Vector2(m_BattleRole.Camp == 0 ? -50 : 50, 100);
        }
        return new Vector2(50, 100);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // m_BattleRole is null when Init exited early, so only the global event needs removing
        // then.
        if (m_BattleRole != null)
        {
            m_BattleRole.RemoveEvent(EBattleRoleEvent.RoleSkillCast, OnSkillCast);
            m_BattleRole.RemoveEvent(EAvatarEvent.EffectStart, OnEffectStart);
            m_BattleRole.RemoveEvent(EAvatarEvent.EffectEnd, OnEffectEnd);
        }
        Main.Inst.GlobalEvent.RemoveEvent(eName.ShowBattleRoleName, OnShowName);
        if (_bm.Battle != null)
        {
            _bm.Battle.Scene.RemoveEvent(EBattleEvent.BattleEnd, OnHideName);
        }
    }
}
