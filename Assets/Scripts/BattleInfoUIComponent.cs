/*
 * Drives the battle HUD. It finds its child widgets, shows player names, round ground images and
 * buff icons, keeps two health bars per side in step with the summed HP of non-Soldier roles, and
 * plays the presentation for each stratagem cast. Initialization, called directly or through
 * OnRefresh, caches the widgets and subscribes four battle scene events on the BattleManager.
 * Unless IsBack is set, it also preloads pooled prefabs and character textures into four
 * FResourceRef arrays that the cast handler reads later. _onBattleStart and _onBattleRoundStart
 * set the HP totals that OnUpdate eases towards each frame while isEnd is false, and a cast pauses
 * the battle and chains BattleManager timers whose last steps set Pause back to false.
 */
using BattleSystem;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Demo;
using YoukiaUnity;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaCore;
using YoukiaUnity.Misc;

/// <summary>
/// HUD component for one battle. All battle data comes through the BattleManager cached in _bm, so
/// nothing here works until Initialization has run and the battle start event has filled the team
/// lists.
/// </summary>
public class BattleInfoUIComponent : AorUIComponent
{
    /// <summary>
    /// Role views of side 0, taken from the BattleManager at battle start. OnUpdate walks this list
    /// every frame to sum the current HP of its non-Soldier roles.
    /// </summary>
    List<Demo.RoleView> MyTeam = new List<RoleView>();
    /// <summary>
    /// Roles of the defender wave now on screen. The list is empty until battle start, and while it
    /// is empty OnUpdate zeroes the enemy bar and returns early, so the player's bar and the key
    /// checks are skipped too.
    /// </summary>
    List<BattleRole> EmenyTeam = new List<BattleRole>();
    /// <summary>
    /// Current and maximum HP sums for each side, counting only roles whose PosType is not Soldier.
    /// The maximum for side 0 is summed once at battle start, and the enemy maximum is summed again
    /// at each round start; both are cleared by Initialization.
    /// </summary>
    int _mybattleProcessValue;
    int _enemybattleProcessValue;
    int _mybattleProcessMaxValue;
    int _enemybattleProcessMaxValue;
    /// <summary>
    /// Each side has a solid bar and a light bar. When HP falls, the solid bar jumps to the new
    /// ratio and the light bar trails down; when HP rises, the light bar jumps and the solid bar
    /// trails up. This gives the delayed damage or heal streak.
    /// </summary>
    AorImage m_myBlood;
    AorImage m_myBloodLight;
    AorImage m_enemyBlood;
    AorImage m_enemyBloodLight;

    Text mLeftPlayerName;
    Text mRightPlayerName;

    /// <summary>
    /// Node that holds the low-HP effect loaded in Initialization. It is shown while the player's
    /// bar is at or below a quarter and hidden again once the bar rises above that.
    /// </summary>
    UnityEngine.GameObject m_poolBloodEffect;

    /// <summary>
    /// Ground image 0 shows the current round number and ground image 1 shows the number of
    /// defender waves, both as sprite keys in the same atlas.
    /// </summary>
    AorImage m_Ground_0;
    AorImage m_Ground_1;
    /// <summary>
    /// Template for buff icons. It is cloned under the left root for attacker buffs and under the
    /// right root for the buffs of the current defender wave.
    /// </summary>
    UnityEngine.GameObject m_buffItem;
    Transform m_leftBuffRoot;
    Transform m_rightBuffRoot;

    /// <summary>
    /// Gates OnUpdate and the delayed camera step of an attacker cast. It starts true and is set
    /// false by Initialization and by each round start.
    /// </summary>
    bool isEnd = true;

    BattleManager _bm;

    /// <summary>
    /// Textures for the characters of up to two stratagems per side, four slots each. They are
    /// filled asynchronously by _preLoadStrategies and read by the cast handler, where a null slot
    /// is simply skipped.
    /// </summary>
    FrameWork.FResourceRef[] _strategy1;
    FrameWork.FResourceRef[] _strategy2;
    FrameWork.FResourceRef[] _enemyStrategy1;
    FrameWork.FResourceRef[] _enemyStrategy2;

    public override void OnAwake()
    {
        base.OnAwake();
    }

    /// <summary>
    /// The load callbacks test this == null, which Unity reports as true once the component is
    /// destroyed, so they do not write into these arrays after this point.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        _strategy1 = null;
        _strategy2 = null;
        _enemyStrategy1 = null;
        _enemyStrategy2 = null;
    }

    /// <summary>
    /// Re-runs the whole Initialization: counters are reset, widgets are looked up again, the
    /// effect is reloaded and the events are added again.
    /// </summary>
    public void OnRefresh()
    {
        Initialization();
    }

    /// <summary>
    /// The widget lookups come before the event subscriptions because the handlers write to those
    /// fields as soon as the battle raises its events.
    /// </summary>
    protected override void Initialization()
    {
        _mybattleProcessValue = 0;
        _mybattleProcessMaxValue = 0;
        _enemybattleProcessValue = 0;
        _enemybattleProcessMaxValue = 0;
        // The transform.Find paths are fixed child names of this prefab. If a child is missing,
        // Find returns null and the GetComponent call on it throws.
        mLeftPlayerName = transform.Find("LeftPlayerName").GetComponent<Text>();

        m_poolBloodEffect = transform.Find("LeftProgressBar/poolBlood_effect").gameObject;
        // Loads the low-HP effect. The callback may run after this component or the node has gone,
        // so it checks both before attaching the instance.
        YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(
            "Effect/Ui_effect/xuetiao_effect/xuetiao_effect", (obj) =>
            {
                // A null result means nothing was loaded, so there is nothing to attach or clean
                // up.
                if (obj == null)
                    return;
                // Unity's overloaded equality makes a destroyed component compare equal to null.
                // The loaded instance is destroyed here so that no orphan is left in the scene.
                if (this == null || m_poolBloodEffect == null)
                {
                    UnityEngine.GameObject.Destroy((obj as FrameWork.FResourceRefKeeper).gameObject);
                    return;
                }
                var keeper = (obj as FrameWork.FResourceRefKeeper);
                // With worldPositionStays set to false, the effect keeps its prefab local
                // transform relative to the node. The node is then hidden until low HP activates
                // it.
                keeper.transform.SetParent(m_poolBloodEffect.transform, false);
                m_poolBloodEffect.SetActive(false);
            });

        mRightPlayerName = transform.Find("RightPlayerName").GetComponent<Text>();

        m_Ground_0 = transform.Find("MiddleDisk/Grounding/0").GetComponent<AorImage>();
        m_Ground_1 = transform.Find("MiddleDisk/Grounding/1").GetComponent<AorImage>();

        m_myBlood = transform.Find("LeftProgressBar/FrameSide").GetComponent<AorImage>();
        m_myBloodLight = transform.Find("LeftProgressBar/FrameSideLight").GetComponent<AorImage>();

        m_enemyBlood = transform.Find("RightProgressBar/FrameSide").GetComponent<AorImage>();
        m_enemyBloodLight = transform.Find("RightProgressBar/FrameSideLight").GetComponent<AorImage>();

        m_leftBuffRoot = transform.Find("LeftProgressBar/buffList");
        m_rightBuffRoot = transform.Find("RightProgressBar/buffList");
        m_buffItem = transform.Find("buffItem").gameObject;

        // Removing old icons first keeps repeated Initialization calls from stacking duplicates.
        // Each attacker buff id is looked up in BuffConfig, and only buffs with a non-empty icon
        // get a cloned item.
        GameUtils.ClearChildren(m_leftBuffRoot);
        for (int i = 0; i < SGGame.s_BattleData.AttackBuffList.Count; i++)
        {
            BuffConfig buff = ConfigManager.Instance.GetConfigFromDic<BuffConfig>(SGGame.s_BattleData.AttackBuffList[i]);
            if (!string.IsNullOrEmpty(buff.icon))
            {
                GameObject item = GameUtils.addChild(m_buffItem, m_leftBuffRoot, true);
                item.transform.GetComponent<ItemPref>().SetData(buff);
            }
        }

        // The four handlers are bound to the battle scene. BattleStart sets names and totals,
        // ThirtySixSkillCast plays cast presentations, BattleRoundStart swaps the enemy wave and
        // BattleRoundReady updates the round image.
        _bm = YoukiaUnity.App.YKApplication.Instance.GetManager<BattleManager>();
        _bm.Battle.Scene.AddEvent(EBattleEvent.BattleStart, _onBattleStart);
        _bm.Battle.Scene.AddEvent(EBattleEvent.ThirtySixSkillCast,_onThirtySixCast);
        _bm.Battle.Scene.AddEvent(EBattleEvent.BattleRoundStart, _onBattleRoundStart);
        _bm.Battle.Scene.AddEvent(EBattleEvent.BattleRoundReady, _onBattleRoundReady);

        // When IsBack is true, nothing is preloaded and the four strategy arrays stay as they
        // were, null after a fresh start.
        if (!_bm.IsBack)
        {
            _preLoadStrategies();
        }
        // Setting this after everything is wired lets OnUpdate begin sampling HP on the next
        // frame.
        isEnd = false;
    }

    /// <summary>
    /// Warms the resource pool and loads textures for up to two stratagems per side, so the cast
    /// presentation does not wait on loads. The defender list (ThirtySixStratagems2) is handled
    /// first, with the small scroll variant and camp 1 (red) troop prefabs. The attacker list
    /// follows, with the full scroll, camera, show effects and camp 0 (blue) troops. For the second
    /// stratagem of each side, scroll and troop prefabs are cached only when they differ from the
    /// first, so the same asset is not cached twice.
    /// </summary>
    private void _preLoadStrategies()
    {
        // Folder prefix joined with the Char1 to Char4 names of a StrategyTextConfig to form the
        // character texture paths.
        string TrickCardPath = "Textures/Deltex/";
        YoukiaUnity.Resource.ResourcesManager resourceManager = Main.Inst.GetManager<YoukiaUnity.Resource.ResourcesManager>();

        //防守方
        if(_bm.Battle.ThirtySixStratagems2.Infos.Length > 0)
        {
            StrategyTextConfig enemyStc = null;

            // A null first entry leaves enemyStc null, and the second-entry checks below treat
            // that as "nothing cached yet".
            if (_bm.Battle.ThirtySixStratagems2.Infos[0] != null)
            {
                var info = _bm.Battle.ThirtySixStratagems2.Infos[0];
                enemyStc = ConfigManager.Instance.GetConfigFromDic<StrategyTextConfig>((long)info.Id);

                // The scroll variant depends on describe.Length: 3 selects the prefab with the 01
                // suffix and 4 selects the one without it. Any other length caches no scroll.
                if (enemyStc.describe.Length == 3)
                {
                    resourceManager.PoolMg.CacheObjToPool("Effect/Ui_effect/juanzhou_effect/xiaojuanzhou_effect01");
                }
                else if (enemyStc.describe.Length == 4)
                {
                    resourceManager.PoolMg.CacheObjToPool("Effect/Ui_effect/juanzhou_effect/xiaojuanzhou_effect");
                }
                // Stratagems that release troops need all three red troop prefabs ready in the
                // pool.
                if (enemyStc.IsReleaseTroop)
                {
                    resourceManager.PoolMg.CacheObjToPool(_GetTroopPath(EArmsType.Rider, 1));
                    resourceManager.PoolMg.CacheObjToPool(_GetTroopPath(EArmsType.Lancer, 1));
                    resourceManager.PoolMg.CacheObjToPool(_GetTroopPath(EArmsType.Foot, 1));
                }

                // Four slots are allocated, but the loop loads only describe.Length of them. With
                // a describe of length 3, Char1 to Char3 fill slots 0 to 2 and slot 3 stays null.
                _enemyStrategy1 = new FrameWork.FResourceRef[4];
                string[] enemyCharPaths = {
                                    TrickCardPath + enemyStc.Char1,
                                    TrickCardPath + enemyStc.Char2,
                                    TrickCardPath + enemyStc.Char3,
                                    TrickCardPath + enemyStc.Char4
                                };
                for (int j = 0; j < enemyStc.describe.Length; j++)
                {
                    // A copy of j is captured so that each callback writes its own slot. A C#
                    // for-loop variable is shared by all iterations, so callbacks that run later
                    // would otherwise see its final value.
                    var index = j;
                    resourceManager.LoadObject(enemyCharPaths[j], (_obj) =>
                    {
                        // Results that arrive after destruction, or that fail, are dropped and
                        // leave the slot null.
                        if (_obj == null || this == null)
                            return;
                        _enemyStrategy1[index] = _obj as FrameWork.FResourceRef;
                    });
                }
            }
            // Infos can hold fewer than two entries, so both the length and the null entry are
            // checked before index 1 is used.
            if(_bm.Battle.ThirtySixStratagems2.Infos.Length > 1 && _bm.Battle.ThirtySixStratagems2.Infos[1] != null)
            {
                var info = _bm.Battle.ThirtySixStratagems2.Infos[1];
                StrategyTextConfig preEnemyStc = ConfigManager.Instance.GetConfigFromDic<StrategyTextConfig>((long)info.Id);
                // Example: if the first stratagem has a describe of length 4 and the second one
                // length 3, both scroll variants are cached. If both have length 4, the second
                // call is skipped.
                if (enemyStc == null || preEnemyStc.describe.Length != enemyStc.describe.Length)
                {
                    if (preEnemyStc.describe.Length == 3)
                    {
                        resourceManager.PoolMg.CacheObjToPool("Effect/Ui_effect/juanzhou_effect/xiaojuanzhou_effect01");
                    }
                    else if (preEnemyStc.describe.Length == 4)
                    {
                        resourceManager.PoolMg.CacheObjToPool("Effect/Ui_effect/juanzhou_effect/xiaojuanzhou_effect");
                    }
                }
                // The red troops are cached here only when the first stratagem did not already
                // cache them.
                if ((enemyStc == null || !enemyStc.IsReleaseTroop) && preEnemyStc.IsReleaseTroop)
                {
                    resourceManager.PoolMg.CacheObjToPool(_GetTroopPath(EArmsType.Rider, 1));
                    resourceManager.PoolMg.CacheObjToPool(_GetTroopPath(EArmsType.Lancer, 1));
                    resourceManager.PoolMg.CacheObjToPool(_GetTroopPath(EArmsType.Foot, 1));
                }

                _enemyStrategy2 = new FrameWork.FResourceRef[4];
                string[] enemyCharPaths = {
                                    TrickCardPath + preEnemyStc.Char1,
                                    TrickCardPath + preEnemyStc.Char2,
                                    TrickCardPath + preEnemyStc.Char3,
                                    TrickCardPath + preEnemyStc.Char4
                                };
                for (int j = 0; j < preEnemyStc.describe.Length; j++)
                {
                    var index = j;
                    resourceManager.LoadObject(enemyCharPaths[j], (_obj) =>
                    {
                        if (_obj == null || this == null)
                            return;
                        _enemyStrategy2[index] = _obj as FrameWork.FResourceRef;
                    });
                }
            }
        }

        // Without attacker stratagems there is nothing more to preload. The defender part above
        // has already run.
        if (_bm.Battle.ThirtySixStratagems.Infos.Length == 0)
            return;

        //进攻方
        StrategyTextConfig stc = null;
        // A null first attacker entry leaves stc null, so the second entry then caches everything
        // it needs.
        if (_bm.Battle.ThirtySixStratagems.Infos[0] != null)
        {
            var info = _bm.Battle.ThirtySixStratagems.Infos[0];

            stc = ConfigManager.Instance.GetConfigFromDic<StrategyTextConfig>((long)info.Id);

            if (stc.describe.Length == 3)
            {
                resourceManager.PoolMg.CacheObjToPool("Effect/Ui_effect/juanzhou_effect/juanzhou_effect01");
            }
            else if (stc.describe.Length == 4)
            {
                resourceManager.PoolMg.CacheObjToPool("Effect/Ui_effect/juanzhou_effect/juanzhou_effect");
            }

            // CameraPath names the cinematic camera prefab that the cast handler loads at 4.5
            // seconds, so it is cached up front.
            if (!string.IsNullOrEmpty(stc.CameraPath))
            {
                resourceManager.PoolMg.CacheObjToPool(stc.CameraPath);
            }
            // Both archer show methods spawn blue archers through the pool, so one archer prefab
            // is cached for them.
            if (stc.ShowMethodType == "LeaseArcher1Effect" || stc.ShowMethodType == "LeaseArcher2Effect")
            {
                resourceManager.PoolMg.CacheObjToPool(_GetTroopPath(EArmsType.Archer, 0));
            }

            if (!string.IsNullOrEmpty(stc.ShowEffect))
            {
                resourceManager.PoolMg.CacheObjToPool(stc.ShowEffect);
            }
            if (!string.IsNullOrEmpty(stc.CameraEffect))
            {
                resourceManager.PoolMg.CacheObjToPool(stc.CameraEffect);
            }

            // The relief-troops and FenWuYangWei show methods create all four blue troop types, so
            // each type is cached.
            if (stc.ShowMethodType == "LeaseReliefTroopsEffect" || stc.ShowMethodType == "LeaseFenWuYangWeiEffect")
            {
                resourceManager.PoolMg.CacheObjToPool(_GetTroopPath(EArmsType.Rider, 0));
                resourceManager.PoolMg.CacheObjToPool(_GetTroopPath(EArmsType.Lancer, 0));
                resourceManager.PoolMg.CacheObjToPool(_GetTroopPath(EArmsType.Foot, 0));
                resourceManager.PoolMg.CacheObjToPool(_GetTroopPath(EArmsType.Archer, 0));
            }


            // Same slot rule as the enemy arrays: describe.Length decides how many of the four
            // character textures are requested.
            _strategy1 = new FrameWork.FResourceRef[4];
            string[] charPaths = {
                                    TrickCardPath + stc.Char1,
                                    TrickCardPath + stc.Char2,
                                    TrickCardPath + stc.Char3,
                                    TrickCardPath + stc.Char4
                                };
            for (int j = 0; j < stc.describe.Length; j++)
            {
                var index = j;
                resourceManager.LoadObject(charPaths[j], (_obj) =>
                {
                    if (_obj == null || this == null)
                        return;
                    _strategy1[index] = _obj as FrameWork.FResourceRef;
                });
            }
        }
        if(_bm.Battle.ThirtySixStratagems.Infos.Length > 1 && _bm.Battle.ThirtySixStratagems.Infos[1] != null)
        {
            var info = _bm.Battle.ThirtySixStratagems.Infos[1];
            var preStc = ConfigManager.Instance.GetConfigFromDic<StrategyTextConfig>((long)info.Id);
            // Allocated before the comparisons, so _strategy2 exists whenever a second attacker
            // stratagem exists, even if none of its textures loads.
            _strategy2 = new FrameWork.FResourceRef[4];
            if (stc == null || preStc.describe.Length != stc.describe.Length)
            {
                if (preStc.describe.Length == 3)
                {
                    resourceManager.PoolMg.CacheObjToPool("Effect/Ui_effect/juanzhou_effect/juanzhou_effect01");
                }
                else if (preStc.describe.Length == 4)
                {
                    resourceManager.PoolMg.CacheObjToPool("Effect/Ui_effect/juanzhou_effect/juanzhou_effect");
                }
            }
            // The camera prefab is cached for the second stratagem only when it is non-empty and
            // differs from the first one's, or when there is no first one.
            if ((stc == null || preStc.CameraPath != stc.CameraPath) && !string.IsNullOrEmpty(preStc.CameraPath))
            {
                resourceManager.PoolMg.CacheObjToPool(preStc.CameraPath);
            }
            // Troop prefabs follow the same rule: they are cached only when the show method
            // differs from the first stratagem's.
            if (stc == null || preStc.ShowMethodType != stc.ShowMethodType)
            {
                if (preStc.ShowMethodType == "LeaseArcher1Effect" || preStc.ShowMethodType == "LeaseArcher2Effect")
                {
                    resourceManager.PoolMg.CacheObjToPool(_GetTroopPath(EArmsType.Archer, 0));
                }
                if (preStc.ShowMethodType == "LeaseReliefTroopsEffect" || preStc.ShowMethodType == "LeaseFenWuYangWeiEffect")
                {
                    resourceManager.PoolMg.CacheObjToPool(_GetTroopPath(EArmsType.Rider, 0));
                    resourceManager.PoolMg.CacheObjToPool(_GetTroopPath(EArmsType.Lancer, 0));
                    resourceManager.PoolMg.CacheObjToPool(_GetTroopPath(EArmsType.Foot, 0));
                    resourceManager.PoolMg.CacheObjToPool(_GetTroopPath(EArmsType.Archer, 0));
                }
            }
            // ShowEffect and CameraEffect are cached without comparing them to the first
            // stratagem.
            if (!string.IsNullOrEmpty(preStc.ShowEffect))
            {
                resourceManager.PoolMg.CacheObjToPool(preStc.ShowEffect);
            }
            if (!string.IsNullOrEmpty(preStc.CameraEffect))
            {
                resourceManager.PoolMg.CacheObjToPool(preStc.CameraEffect);
            }

            string[] charPaths = {
                                    TrickCardPath + preStc.Char1,
                                    TrickCardPath + preStc.Char2,
                                    TrickCardPath + preStc.Char3,
                                    TrickCardPath + preStc.Char4
                                };
            for (int j = 0; j < preStc.describe.Length; j++)
            {
                var index = j;
                resourceManager.LoadObject(charPaths[j], (_obj) =>
                {
                    if (_obj == null || this == null)
                        return;
                    _strategy2[index] = _obj as FrameWork.FResourceRef;
                });
            }
        }
    }

    /// <summary>
    /// Fills the HUD once the battle begins. Names come from the first attacker and the first role
    /// of the first defender wave, the ground images come from the atlas, and both HP totals are
    /// summed over non-Soldier roles. Example: heroes at 1000/1200 and 500/800, with soldiers
    /// ignored, give 1500/2000, so both bars of side 0 start at 0.75.
    /// </summary>
    void _onBattleStart(params object[] args)
    {
        mLeftPlayerName.text = _bm.Battle.Attackers[0].Data.PlayerInfo.PlayerName;
        mRightPlayerName.text = _bm.Battle.Defensers[0][0].Data.PlayerInfo.PlayerName;

        string tmp = "Guest of Xu Gong Army";
        // One specific defender name with a doubled space is replaced by its single-spaced form.
        // Every other name is shown as it is.
        if (mRightPlayerName.text == "Guest of Xu Gong  Army")
        {
            mRightPlayerName.text = tmp;
        }

        m_Ground_0.LoadImage("Ui/BattleView/BattleView_RGB", "1");
        // The number of defender waves is used as the sprite key. With three waves, image 1 loads
        // sprite "3".
        m_Ground_1.LoadImage("Ui/BattleView/BattleView_RGB", _bm.Battle.Defensers.Count.ToString());

        MyTeam = _bm.GetRoleViews(0);
        for (int i = 0; i < MyTeam.Count; i++)
        {
            // The role behind each view is read through its BattleRoleController. Soldier roles
            // are left out of both sums.
            BattleRole role = MyTeam[i].GetController<BattleRoleController>().BattleRole;
            if (role.Data.PosType != ERolePosType.Soldier)
            {
                _mybattleProcessMaxValue += (int)MyTeam[i].GetController<BattleRoleController>().BattleRole.Data[ERoleProperty.MaxHp];
                _mybattleProcessValue += (int)MyTeam[i].GetController<BattleRoleController>().BattleRole.Data[ERoleProperty.Hp];
            }
        }

        // Only wave 0 is summed here. Later waves are summed by _onBattleRoundStart when they
        // start.
        EmenyTeam = _bm.Battle.Defensers[0];
        for (int i = 0; i < EmenyTeam.Count; i++)
        {
            if (EmenyTeam[i].Data.PosType != ERolePosType.Soldier)
            {
                _enemybattleProcessMaxValue += (int)EmenyTeam[i].Data[ERoleProperty.MaxHp];
                _enemybattleProcessValue += (int)EmenyTeam[i].Data[ERoleProperty.Hp];
            }
        }

        // Starting the displayed values at the real totals keeps OnUpdate from animating the bars
        // up from zero on the first frame.
        _hp1 = _mybattleProcessValue;
        _hp2 = _enemybattleProcessValue;

        m_myBlood.fillAmount = m_myBloodLight.fillAmount = (float)_mybattleProcessValue / _mybattleProcessMaxValue;

        // The low-HP effect is shown at once if the battle already starts at a quarter or less.
        if (m_myBlood.fillAmount <= 0.25f && !m_poolBloodEffect.activeInHierarchy)
        {
            m_poolBloodEffect.SetActive(true);
        }
        m_enemyBlood.fillAmount = m_enemyBloodLight.fillAmount = (float)_enemybattleProcessValue / _enemybattleProcessMaxValue;
    }

    /// <summary>
    /// Handles a stratagem cast. args[0] is the index into the stratagem list (0 or 1) and args[1]
    /// selects the side: 0 plays the attacker presentation, and any other value plays the defender
    /// (failed) presentation. The battle is paused at once, and later steps on BattleManager timers
    /// resume it.
    /// </summary>
    void _onThirtySixCast(params object[] args)
    {
        int _index = (int)args[0];
        int _type = (int)args[1];


        _bm.Pause = true;
        if (_type == 0)
        {
            // The config is read before the async load and captured by every closure below, so all
            // timers use the same stratagem data.
            var stc = ConfigManager.Instance.GetConfigFromDic<StrategyTextConfig>((long)_bm.Battle.ThirtySixStratagems.Infos[_index].Id);

            // The pooled scroll uses the 01 variant when describe has length 3, matching what
            // _preLoadStrategies cached.
            YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().PoolMg.LoadObjectFromPool("Effect/Ui_effect/juanzhou_effect/juanzhou_effect"+(stc.describe.Length==3?"01":""), (obj) =>
            {
                UnityEngine.GameObject go = (obj as FrameWork.FResourceRefKeeper).gameObject;

                // The scroll is parented to UI layer 1 and recorded in the battle manager's
                // BattleEffectList along with the other spawned objects.
                go.transform.SetParent(YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.GUI.AorUI.AorUIManager>().GetLayerById(1).transform, false);
                _bm.BattleEffectList.Add(go);
                // Deactivating it first means the activeInHierarchy test below is true for every
                // cast, so the sound and event block runs even for a pooled instance that came
                // back active.
                go.gameObject.SetActive(false);

                FrameWork.FResourceRef[] strategys;
                // Index 0 and 1 pick the matching texture array. Any other index logs an error and
                // returns, so none of the timers below are scheduled.
                if (_index == 0)
                {
                    strategys = _strategy1;
                }
                else if (_index == 1)
                {
                    strategys = _strategy2;
                }
                else
                {
                    Log.Error("释放的36计计策有误！index ：" + _index);
                    return;
                }
                // The loop covers only i = 0, so only the first character texture is applied, to
                // the node zi01. A null slot leaves the prefab's own texture.
                for (var i = 0; i < 1; i++)
                {
                    if (strategys[i] != null)
                    {
                        var text = go.transform.Find("effect/zi/zi0" + (i + 1)).GetComponent<MeshRenderer>();
                        // Renderer.material gives this renderer its own material instance, so
                        // setting mainTexture does not change the shared material asset.
                        text.material.mainTexture = strategys[i].Asset as Texture;
                    }
                }
                if (!go.activeInHierarchy)
                {
                    go.SetActive(true);
                    GameAudioManager.Inst.PlaySoundWithConfigID(74);//计策 - 旗帜飘动
                    for (int i = 0; i < 1; i++)
                    {
                        // With the single iteration, the text sound is scheduled once, at 1.3
                        // seconds.
                        _bm.AddBattleTimer(1.3f + i * 0.2f, () =>
                        {
                            GameAudioManager.Inst.PlaySoundWithConfigID(75);//计策 - 文字显示
                        });
                    }

                    _bm.AddBattleTimer(2f, () =>
                    {
                        GameAudioManager.Inst.PlaySoundWithConfigID(73);//计策 - 画面抖动
                    });

                    // Item info is closed and the battle control buttons are hidden while the
                    // scroll plays. They are shown again by the 4.5 s step or by the end of the
                    // camera sequence.
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseItemInfoView);

                    Main.Inst.GlobalEvent.DispatchEvent(eName.AppearBattleControlBtn, false);
                }
                // At 4.5 seconds the main effect starts, unless isEnd is set. With no CameraPath,
                // or during a battle report, the battle resumes and the UI returns at once, and
                // the return also skips the ShowMethodType switch below.
                _bm.AddBattleTimer(4.5f, () =>
                {
                    if (isEnd)
                        return;
                    if (string.IsNullOrEmpty(stc.CameraPath) || SGGame.IsBattleReport)
                    {
                        _bm.Pause = false;
                        Main.Inst.GlobalEvent.DispatchEvent(eName.AppearBattleControlBtn, true);
                        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(eName.AppearBattleUI);
                        return;
                    }
                    var resourceManager = YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>();

                    // The switch below follows this LoadObject call, not its callback, so the show
                    // effect is started whatever happens to the camera load.
                    resourceManager.LoadObject(stc.CameraPath,
                        (camObj) =>
                        {
                            if (camObj == null)
                                return;
                            // If the component is gone, the camera instance is destroyed and none
                            // of the camera swap runs.
                            if (this == null)
                            {
                                UnityEngine.GameObject.Destroy((camObj as FrameWork.FResourceRefKeeper).gameObject);
                                return;
                            }
                            GameObject camera = (camObj as FrameWork.FResourceRefKeeper).gameObject;
                            _bm.BattleEffectList.Add(camera);
                            YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(eName.HideBattleUI);

                            // The battle camera is hidden and a SubCameraInfo is added to the
                            // first child of the loaded prefab, which becomes the graphics
                            // manager's current sub camera. The battle manager object is then
                            // hidden, and the end-of-duration timer reverses each of these steps.
                            _bm.GameCamera.gameObject.SetActive(false);
                            YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Graphics.GraphicsManager>().CurrentSubCamera = camera.transform.GetChild(0).
                                gameObject.AddComponent<YoukiaUnity.CinemaSystem.SubCameraInfo>();
                            _bm.DarkOcclusion(0, stc.CameraDuration, 0.2f);
                            _bm.gameObject.SetActive(false);

                            // YKSpriteManager is left running when the stratagem releases troops,
                            // since the troop sprites rely on it. Otherwise it is paused for the
                            // shot.
                            if (!stc.IsReleaseTroop)
                            {
                                YKSpriteManager.Instance.enabled = false;
                            }
                            if (stc.ShowAudioId != 0)
                            {
                                // The show sound is played ShowAudioDelayTime seconds into the
                                // sequence, and only when ShowAudioId is non-zero.
                                _bm.AddBattleTimer(stc.ShowAudioDelayTime, () =>
                                {
                                    GameAudioManager.Inst.PlaySoundWithConfigID(stc.ShowAudioId);
                                });
                            }
                            // The scene root is hidden for the shot. It is restored in the timer
                            // below, before Pause is cleared.
                            _bm.CurrentScene.SceneRoot.gameObject.SetActive(false);
                            if (stc.CameraShakeIntensity != 0)
                            {
                                // The local ShakeCamera moves the loaded camera's root transform.
                                // The Vector2 strength uses the same intensity on both axes.
                                ShakeCamera(camera.transform, stc.CameraDuration, new Vector2(stc.CameraShakeIntensity, stc.CameraShakeIntensity), stc.CameraShakeInterval);
                            }

                            // The camera effect is attached to the camera's first child at zero
                            // local position and rotation, then every EffectAdapter inside it is
                            // fitted to the Sub camera from the graphics manager.
                            if (!string.IsNullOrEmpty(stc.CameraEffect))
                            {
                                resourceManager.LoadObject(stc.CameraEffect,
                                    (effectObj) =>
                                    {
                                        if (effectObj == null)
                                            return;
                                        if (this == null)
                                        {
                                            UnityEngine.GameObject.Destroy((effectObj as FrameWork.FResourceRefKeeper).gameObject);
                                            return;
                                        }
                                        GameObject effect = (effectObj as FrameWork.FResourceRefKeeper).gameObject;
                                        effect.transform.SetParent(camera.transform.GetChild(0).transform);
                                        effect.transform.localPosition = Vector3.zero;
                                        effect.transform.localEulerAngles = Vector3.zero;
                                        UnityEngine.Camera subCamera = Main.Inst.GetManager<YoukiaUnity.Graphics.GraphicsManager>().
                                                    GetCameraByType(YoukiaUnity.Graphics.GraphicsManager.eCameraType.Sub);
                                        var adapters = effect.GetComponentsInChildren<EffectAdapter>();
                                        foreach (var adapter in adapters)
                                        {
                                            adapter.AdapterScreen(subCamera);
                                        }
                                    });
                            }
                            // After CameraDuration seconds the sub camera goes back to the battle
                            // camera's SubCameraInfo, the UI and buttons return, the hidden
                            // objects are re-enabled, the battle resumes and the cinematic camera
                            // is destroyed.
                            _bm.AddBattleTimer(stc.CameraDuration, () =>
                            {
                                YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Graphics.GraphicsManager>().CurrentSubCamera = _bm.GameCamera.GetComponent<YoukiaUnity.CinemaSystem.SubCameraInfo>();
                                Main.Inst.GlobalEvent.DispatchEvent(eName.AppearBattleControlBtn, true);
                                YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(eName.AppearBattleUI);

                                _bm.GameCamera.gameObject.SetActive(true);
                                _bm.gameObject.SetActive(true);
                                if (!stc.IsReleaseTroop)
                                {
                                    YKSpriteManager.Instance.enabled = true;
                                }
                                _bm.CurrentScene.SceneRoot.gameObject.SetActive(true);
                                _bm.Pause = false;
                                GameObject.Destroy(camera);
                            });

                        });
                    // Each show method gets the ShowEffect path and CameraDuration. A
                    // ShowMethodType not listed here plays no extra effect.
                    switch (stc.ShowMethodType)
                    {
                        case "LeaseStillEffect":
                            _leaseStillEffect(stc.ShowEffect, stc.CameraDuration);
                            break;
                        case "LeaseRunEffect":
                            _leaseRunEffect(stc.ShowEffect, stc.CameraDuration);
                            if (stc.CameraShakeIntensity != 0)
                            {
                                // The run effect also shakes the battle manager's camera,
                                // separately from the shake applied to the cinematic camera above.
                                _bm.ShakeCamera(stc.CameraDuration, new Vector2(stc.CameraShakeIntensity, stc.CameraShakeIntensity), stc.CameraShakeInterval);
                            }
                            break;
                        case "LeaseArcher1Effect":
                            _leaseArcherEffect(stc.ShowEffect, stc.CameraDuration);
                            break;
                        case "LeaseArcher2Effect":
                            _leaseArcher2Effect(stc.ShowEffect, stc.CameraDuration);
                            break;
                        case "LeaseReliefTroopsEffect":
                            _leaseReliefTroopsEffect(stc.ShowEffect, stc.CameraDuration);
                            break;
                        case "LeaseFenWuYangWeiEffect":
                            _leaseFenWuYangWeiEffect(stc.ShowEffect, stc.CameraDuration);
                            break;
                    }
                });
                // The scroll goes back to the default pool after 5 seconds, 0.5 s after the main
                // effect has started.
                _bm.AddBattleTimer(5, () =>
                {
                    YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().PoolMg.PutInPool(obj as FrameWork.FResourceRefKeeper, "defaultPool", true);
                });
            });
        }
        else
        {
            // The defender path reads from ThirtySixStratagems2 and plays the smaller scroll
            // without camera or show effects.
            var stc = ConfigManager.Instance.GetConfigFromDic<StrategyTextConfig>((long)_bm.Battle.ThirtySixStratagems2.Infos[_index].Id);

            YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().PoolMg.LoadObjectFromPool("Effect/Ui_effect/juanzhou_effect/xiaojuanzhou_effect"+(stc.describe.Length == 3 ?"01":""), (obj) =>
            {
                UnityEngine.GameObject go = (obj as FrameWork.FResourceRefKeeper).gameObject;

                go.transform.SetParent(YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.GUI.AorUI.AorUIManager>().GetLayerById(1).transform, false);
                _bm.BattleEffectList.Add(go);
                go.gameObject.SetActive(false);
                //成功就隐藏了，失败就暴露自己的底牌
                Main.Inst.GlobalEvent.DispatchEvent(eName.AppearBattleControlBtn, false);

                FrameWork.FResourceRef[] strategys;
                // Same index rule as the attacker path, using the defender texture arrays.
                if (_index == 0)
                {
                    strategys = _enemyStrategy1;
                }
                else if (_index == 1)
                {
                    strategys = _enemyStrategy2;
                }
                else
                {
                    Log.Error("释放的36计计策有误！index ：" + _index);
                    return;
                }
                for (var i = 0; i < 1; i++)
                {
                    if (strategys[i] != null)
                    {
                        var text = go.transform.Find("effect/zi/zi0" + (i + 1)).GetComponent<MeshRenderer>();
                        text.material.mainTexture = strategys[i].Asset as Texture;
                    }
                }
                if (!go.activeInHierarchy)
                {
                    go.SetActive(true);
                    GameAudioManager.Inst.PlaySoundWithConfigID(74);//计策 - 旗帜飘动

                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseItemInfoView);

                    // The scene is darkened with fixed arguments and every attacker and every role
                    // of the current defender wave gets a 2-second outline.
                    _bm.DarkOcclusion(0.2f, 2, 0.2f);
                    for (int i = 0; i < _bm.Battle.Attackers.Count; i++)
                    {
                        _bm.Battle.Attackers[i].DispatchEvent(EBattleRoleEvent.ShowRoleOutLine, 2f);
                    }
                    for (int i = 0; i < _bm.Battle.Defensers[_bm.Battle.BattleIndex].Count; i++)
                    {
                        _bm.Battle.Defensers[_bm.Battle.BattleIndex][i].DispatchEvent(EBattleRoleEvent.ShowRoleOutLine, 2f);
                    }
                    _bm.AddBattleTimer(1, () =>
                    {
                        GameAudioManager.Inst.PlaySoundWithConfigID(1073);//计策失败
                    });
                }

                // After 2 seconds the scroll returns to the pool, the buttons come back and the
                // battle resumes. A relief-troops stratagem then runs the red troop charge around
                // the living camp 1 heroes, lasting 2.5 seconds.
                _bm.AddBattleTimer(2f, () =>
                {
                    YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().PoolMg.PutInPool(obj as FrameWork.FResourceRefKeeper, "defaultPool", true);
                    Main.Inst.GlobalEvent.DispatchEvent(eName.AppearBattleControlBtn, true);
                    _bm.Pause = false;
                    if (stc.ShowMethodType == "LeaseReliefTroopsEffect")
                    {
                        _leaseTroopEffect(2.5f, 1);
                    }
                });
            });
        }

    }

    /// <summary>
    /// Loads a one-shot effect, turns it on if needed and destroys it after duration seconds. An
    /// empty path does nothing.
    /// </summary>
    void _leaseStillEffect(string stillEffect, float duration)
    {
        if (string.IsNullOrEmpty(stillEffect))
            return;
        YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(stillEffect, (camObj) =>
        {
            if (camObj == null)
                return;
            if (this == null)
            {
                UnityEngine.GameObject.Destroy((camObj as FrameWork.FResourceRefKeeper).gameObject);
                return;
            }
            GameObject effect = (camObj as FrameWork.FResourceRefKeeper).gameObject;
            _bm.BattleEffectList.Add(effect);
            if (!effect.activeInHierarchy)
            {
                effect.gameObject.SetActive(true);
            }
            _bm.AddBattleTimer(duration, () =>
            {
                UnityEngine.GameObject.Destroy(effect);
            });
        });
    }

    /// <summary>
    /// Places the effect at z = 80, facing the origin (forward = -position, so it faces straight
    /// down -z), and moves it linearly to the origin over duration seconds before destroying it.
    /// With duration 2, that is 40 units per second.
    /// </summary>
    void _leaseRunEffect(string runEffect, float duration)
    {
        if (string.IsNullOrEmpty(runEffect))
            return;
        YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(runEffect, (camObj) =>
        {
            if (camObj == null)
                return;
            if (this == null)
            {
                UnityEngine.GameObject.Destroy((camObj as FrameWork.FResourceRefKeeper).gameObject);
                return;
            }
            GameObject effect = (camObj as FrameWork.FResourceRefKeeper).gameObject;
            _bm.BattleEffectList.Add(effect);
            effect.transform.position = new Vector3(0f, 0, 80f);
            effect.transform.forward = - effect.transform.position;
            effect.transform.DOMove(Vector3.zero, duration).SetEase(Ease.Linear).OnComplete(() =>
            {
                UnityEngine.GameObject.Destroy(effect);
            });
        });
    }

    /// <summary>
    /// Plays the still effect and fills a 21 by 10 grid, 210 blue archers in all, from the pool.
    /// The sprite manager stays hidden until the shared counter reaches 210, which happens when the
    /// 210th archer has been placed.
    /// </summary>
    void _leaseArcherEffect(string runEffect, float duration)
    {
        _leaseStillEffect(runEffect, duration);
        YKSpriteManager.Instance.gameObject.SetActive(false);
        // count is a single local captured by every callback, so all 210 callbacks increment the
        // same value.
        int count = 0;
        for (int j = 0; j < 10; j++)
        {
            for (int i = 0; i < 21; i++)
            {
                int posX = i;
                int posZ = j;
                YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().PoolMg.LoadObjectFromPool(
                    _GetTroopPath(EArmsType.Archer, 0), (camObj) =>
                    {
                        if (camObj == null)
                            return;
                        if (this == null)
                        {
                            UnityEngine.GameObject.Destroy((camObj as FrameWork.FResourceRefKeeper).gameObject);
                            return;
                        }
                        GameObject army = (camObj as FrameWork.FResourceRefKeeper).gameObject;
                        _bm.BattleEffectList.Add(army);
                        army.SetActive(true);
                        // Cells are 2 units apart on x and 1.5 on z, with up to ±0.3 of jitter.
                        // Extra 2-unit gaps are added after column 6 and column 13 and after row
                        // 4. Example: i = 14, j = 5 gives x = 28 + 2 + 2 = 32 and z = 7.5 + 2 =
                        // 9.5, before jitter.
                        army.transform.position = new Vector3(posX * 2f, 0, posZ * 1.5f) + new Vector3(Random.Range(-0.3f, 0.3f), 0, Random.Range(-0.3f, 0.3f));
                        if (posX > 6)
                        {
                            army.transform.position += Vector3.right * 2f;
                        }
                        if (posX > 13)
                        {
                            army.transform.position += Vector3.right * 2f;
                        }
                        if (posZ > 4)
                        {
                            army.transform.position += Vector3.forward * 2f;
                        }
                        // A yaw of 270 degrees turns every archer the same way. The idle loop
                        // starts at a random point so the sprites do not animate in sync.
                        army.transform.eulerAngles = new Vector3(0, 270, 0);
                        AnimSprite anim = army.transform.Find("Root").GetComponent<AnimSprite>();
                        _PlaySpriteAnim(anim, 0, "idle", WrapMode.Loop, 0.5f, Random.Range(0f, 1f));

                        if (++count == 210)
                        {
                            YKSpriteManager.Instance.gameObject.SetActive(true);

                            if (YKSpriteManager.Instance.transform.childCount > 0)
                            {
                                
                                
                                // Once all archers exist, every child of the sprite manager is
                                // moved to the postEffect layer and switched on.
                                for (int m = 0; m < YKSpriteManager.Instance.transform.childCount; m++)
                                {
                                    YKSpriteManager.Instance.transform.GetChild(m).SetLayer(LayerMask.NameToLayer("postEffect"));
                                    YKSpriteManager.Instance.transform.GetChild(m).gameObject.SetActive(true);
                                }
                            }
                        }
                        // Each archer switches to a one-shot attack between 2 and 2.5 seconds
                        // after it appears.
                        _bm.AddBattleTimer(2 + Random.Range(0f, 0.5f), () =>
                        {
                            _PlaySpriteAnim(anim, 0, "attack", WrapMode.Once, 0.5f, 0f);
                        });
                        _bm.AddBattleTimer(duration, () =>
                        {
                            // At the end, archers in row 0 or column 0 go back to the default pool
                            // and every other archer is destroyed.
                            if (posX == 0 || posZ == 0)
                            {
                                YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().PoolMg.PutInPool(camObj as FrameWork.FResourceRefKeeper, "defaultPool", true);
                            }
                            else
                            {
                                army.SetActive(false);
                                GameObject.Destroy(army);
                            }
                        });
                    });
            }
        }
    }

    /// <summary>
    /// A 9 by 4 block of 36 blue archers fades in row by row, runs about 8 units along -x and -z
    /// for 3 seconds, then attacks. The sprite manager is switched back on when the callback for
    /// cell (8, 3) runs.
    /// </summary>
    void _leaseArcher2Effect(string runEffect, float duration)
    {
        _leaseStillEffect(runEffect, duration);
        YKSpriteManager.Instance.gameObject.SetActive(false);
        for (int j = 0; j < 4; j++)
        {
            for (int i = 0; i < 9; i++)
            {
                int posX = i;
                int posZ = j;

                YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().PoolMg.LoadObjectFromPool(
                    _GetTroopPath(EArmsType.Archer, 0), (camObj) =>
                    {
                        if (camObj == null)
                            return;
                        if (this == null)
                        {
                            UnityEngine.GameObject.Destroy((camObj as FrameWork.FResourceRefKeeper).gameObject);
                            return;
                        }
                        GameObject army = (camObj as FrameWork.FResourceRefKeeper).gameObject;
                        _bm.BattleEffectList.Add(army);
                        // The move vector is (-8, 0, -8) plus jitter of ±0.6 on x and ±1 on z. The
                        // same vector sets the facing, so each archer looks where it runs.
                        Vector3 offset = new Vector3(Random.Range(-0.6f, 0.6f), 0, Random.Range(-1f, 1f)) - new Vector3(8, 0, 8);
                        // Example: cell (0, 0) starts at (46, 0, -4). Cell (8, 3) starts at x = 8
                        // + 36 - 38.4 + 6 = 11.6 and z = 8 + 28.8 + 12 - 12 = 36.8. Even rows are
                        // shifted 2 units further on x.
                        army.transform.position = new Vector3(8, 0, 8) + new Vector3(36 - posX * 4.8f + (posZ * 2) + (posZ % 2 == 0 ? 2 : 0), 0, posX * 3.6f + posZ * 4 - 12);
                        army.transform.eulerAngles = new Vector3(0, 270, 0);
                        AnimSprite anim = army.transform.Find("Root").GetComponent<AnimSprite>();
                        _PlaySpriteAnim(anim, 0, "idle", WrapMode.Loop, 0.5f, Random.Range(0f, 1f));
                        // Alpha starts at 0. The tween below brings it to 1 over 1.5 seconds with
                        // a delay of posZ × 0.4 s, so row 3 starts fading in 1.2 s after row 0.
                        anim.Color = new Color(anim.Color.r, anim.Color.g, anim.Color.b, 0);
                        if (posX == 8 && posZ == 3)
                        {
                            YKSpriteManager.Instance.gameObject.SetActive(true);
                            if (YKSpriteManager.Instance.transform.childCount > 0)
                            {
                                
                                
                                for (int m = 0; m < YKSpriteManager.Instance.transform.childCount; m++)
                                {
                                    YKSpriteManager.Instance.transform.GetChild(m).SetLayer(LayerMask.NameToLayer("postEffect"));
                                    YKSpriteManager.Instance.transform.GetChild(m).gameObject.SetActive(true);
                                }
                            }
                        }
                        army.SetActive(true);
                        anim.transform.forward = offset.normalized;
                        _PlaySpriteAnim(anim, 0, "run", WrapMode.Loop, 0.5f, 0f);
                        army.transform.DOMove(army.transform.position + offset, 3)
                            .SetEase(Ease.Linear)
                            .OnComplete(() =>
                            {
                                _PlaySpriteAnim(anim, 0, "attack", WrapMode.Once, 0.5f, Random.Range(0f, 0.2f));
                            });

                        DOTween.To(() => { return anim.Color; },
                            (color) =>
                            {
                                anim.Color = color;
                            }, new Color(anim.Color.r, anim.Color.g, anim.Color.b, 1f), 1.5f).SetDelay(posZ * 0.4f).SetEase(Ease.InExpo);

                        _bm.AddBattleTimer(duration, () =>
                        {
                            // The pool or destroy split at the end is the same as in the first
                            // archer effect.
                            if (posX == 0 || posZ == 0)
                            {
                                YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().PoolMg.PutInPool(camObj as FrameWork.FResourceRefKeeper, "defaultPool", true);
                            }
                            else
                            {
                                army.SetActive(false);
                                GameObject.Destroy(army);
                            }
                        });
                    });
            }
        }
    }

    /// <summary>
    /// Spawns the relief-troops presentation. An empty path returns before anything happens,
    /// including the troop teams and the follow-up charge. Child nodes of the loaded effect whose
    /// names contain the archer or lancer key get one blue troop each. Three blue teams march in
    /// along -z, and after duration seconds the blue charge around the camp 0 heroes starts.
    /// </summary>
    void _leaseReliefTroopsEffect(string stillEffect, float duration)
    {
        if (string.IsNullOrEmpty(stillEffect))
            return;
        YKSpriteManager.Instance.gameObject.SetActive(false);
        YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(stillEffect, (camObj) =>
        {
            if (camObj == null)
                return;
            if (this == null)
            {
                UnityEngine.GameObject.Destroy((camObj as FrameWork.FResourceRefKeeper).gameObject);
                return;
            }
            GameObject effect = (camObj as FrameWork.FResourceRefKeeper).gameObject;
            _bm.BattleEffectList.Add(effect);
            for (int i = 0; i < effect.transform.childCount; i++)
            {
                if (effect.transform.GetChild(i).name.Contains("gongbing"))
                {
                    _createTroop(_GetTroopPath(EArmsType.Archer, 0), Lang.get("HeroView_Archer"), effect.transform.GetChild(i), new Vector3(0, 0, -20));
                }
                else if (effect.transform.GetChild(i).name.Contains("qiangbing"))
                {
                    _createTroop(_GetTroopPath(EArmsType.Lancer, 0), Lang.get("HeroView_Pikeman"), effect.transform.GetChild(i), new Vector3(0, 0, -20));
                }
            }
            if (!effect.activeInHierarchy)
            {
                effect.gameObject.SetActive(true);
            }
            _bm.AddBattleTimer(duration, () =>
            {
                UnityEngine.GameObject.Destroy(effect);
            });
        });

        // Team origins are pos + offset: riders at z = 31, lancers at z = 36 and foot at z = 43.
        // They march 45, 40 and 40 units toward -z over duration.
        _createTroopTeam2(duration, 0, EArmsType.Rider, Lang.get("BattleInfoUIComponent_1"), 8, new Vector3(0, 0, 11), new Vector3(0, 0, 20), new Vector3(0, 0, -45));
        _createTroopTeam2(duration, 0, EArmsType.Lancer, Lang.get("BattleInfoUIComponent_2"), 12, new Vector3(0, 0, 10), new Vector3(0, 0, 26), new Vector3(0, 0, -40));
        // The callback fires while the last foot soldier is being set up, and it restores the
        // sprite manager and moves its children to the postEffect layer.
        _createTroopTeam2(duration, 0, EArmsType.Foot, Lang.get("BattleInfoUIComponent_3"), 12, new Vector3(0, 0, 10),new Vector3(0, 0, 33), new Vector3(0, 0, -40), () =>
        {
            YKSpriteManager.Instance.gameObject.SetActive(true);
            if (YKSpriteManager.Instance.transform.childCount > 0)
            {
                
                
                for (int m = 0; m < YKSpriteManager.Instance.transform.childCount; m++)
                {
                    YKSpriteManager.Instance.transform.GetChild(m).SetLayer(LayerMask.NameToLayer("postEffect"));
                    YKSpriteManager.Instance.transform.GetChild(m).gameObject.SetActive(true);
                }
            }
        });

        _bm.AddBattleTimer(duration, () =>
        {
            _leaseTroopEffect(2.5f, 0);
        });
    }


    /// <summary>
    /// Places one blue troop of the matching type under each child node of the loaded effect,
    /// chosen by name key, and loops its win animation. The sprite manager is switched back on when
    /// the shared counter reaches the child count minus one. Example: with 11 child nodes, this
    /// happens on the 10th troop callback.
    /// </summary>
    void _leaseFenWuYangWeiEffect(string stillEffect, float duration)
    {
        if (string.IsNullOrEmpty(stillEffect))
            return;
        YKSpriteManager.Instance.gameObject.SetActive(false);
        YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(stillEffect, (camObj) =>
        {
            if (camObj == null)
                return;
            if (this == null)
            {
                UnityEngine.GameObject.Destroy((camObj as FrameWork.FResourceRefKeeper).gameObject);
                return;
            }
            GameObject effect = (camObj as FrameWork.FResourceRefKeeper).gameObject;
            _bm.BattleEffectList.Add(effect);
            int counter = 0;
            // The callback and its counter are shared by all _createTroop calls made in this load
            // callback.
            CallBack<GameObject> callBack = (go) =>
            {
                AnimSprite anim = go.transform.Find("Root").GetComponent<AnimSprite>();
                _PlaySpriteAnim(anim, 0, "win", WrapMode.Loop, 0.5f, Random.Range(0f, 1f));
                if (++counter == effect.transform.childCount - 1)
                {
                    YKSpriteManager.Instance.gameObject.SetActive(true);
                    if (YKSpriteManager.Instance.transform.childCount > 0)
                    {
                        for (int m = 0; m < YKSpriteManager.Instance.transform.childCount; m++)
                        {
                            YKSpriteManager.Instance.transform.GetChild(m).SetLayer(LayerMask.NameToLayer("postEffect"));
                            YKSpriteManager.Instance.transform.GetChild(m).gameObject.SetActive(true);
                        }
                    }
                }
            };
            for (int i = 0; i < effect.transform.childCount; i++)
            {
                if (effect.transform.GetChild(i).name.Contains("gongbing"))
                {
                    _createTroop(_GetTroopPath(EArmsType.Archer, 0), Lang.get("HeroView_Archer"), effect.transform.GetChild(i), new Vector3(0, 0, -20),callBack);
                }
                else if (effect.transform.GetChild(i).name.Contains("qiangbing"))
                {
                    _createTroop(_GetTroopPath(EArmsType.Lancer, 0), Lang.get("HeroView_Pikeman"), effect.transform.GetChild(i), new Vector3(0, 0, -20), callBack);
                }
                else if (effect.transform.GetChild(i).name.Contains("dunbing"))
                {
                    _createTroop(_GetTroopPath(EArmsType.Foot, 0), Lang.get("HeroView_Tank"), effect.transform.GetChild(i), new Vector3(0, 0, -20), callBack);
                }
                else if (effect.transform.GetChild(i).name.Contains("qibing"))
                {
                    _createTroop(_GetTroopPath(EArmsType.Rider, 0), Lang.get("HeroView_Cavalryman"), effect.transform.GetChild(i), new Vector3(0, 0, -20), callBack);
                }
            }
            if (!effect.activeInHierarchy)
            {
                effect.gameObject.SetActive(true);
            }
            _bm.AddBattleTimer(duration, () =>
            {
                UnityEngine.GameObject.Destroy(effect);
            });
        });
    }

    /// <summary>
    /// Brings a charge of troops for the given camp. Living heroes of that camp with a non-zero
    /// Mask and a Male or Female PosType are gathered, and the teams are centred on the middle of
    /// their 2D bounding box. Camp 0 teams start 15 units toward +z and move 20 toward -z, and camp
    /// 1 mirrors this. Lancers and foot sit 7 units to either side of the riders.
    /// </summary>
    void _leaseTroopEffect(float duration, int camp)
    {
        List<BattleRole> roles = _bm.Battle.Scene.Query<BattleRole>(null, (role) =>
        {
            return !role.CheckDeath() && role.Camp == camp && role.Mask != 0 && (role.Data.PosType == ERolePosType.Male || role.Data.PosType == ERolePosType.Female);
        }, 1, true);
        // The box is cleared, then grown over every queried role position. Its centre is turned
        // into a Vector3 with ToVector3U(0).
        YKAABB2d aabb = new YKAABB2d();
        aabb.Reset();
        for (int i = 0; i < roles.Count; i++)
        {
            aabb.AddPoint(roles[i].Position);
        }

        if (camp == 0)
        {
            _createTroopTeam(duration, _GetTroopPath(EArmsType.Rider, camp), Lang.get("BattleInfoUIComponent_1"), camp, 8, aabb.Center.ToVector3U(0), new Vector3(0, 0, 15), new Vector3(0, 0, -20));
            _createTroopTeam(duration, _GetTroopPath(EArmsType.Lancer, camp), Lang.get("BattleInfoUIComponent_2"), camp, 12, aabb.Center.ToVector3U(0), new Vector3(-7, 0, 15), new Vector3(0, 0, -20));
            _createTroopTeam(duration, _GetTroopPath(EArmsType.Foot, camp), Lang.get("BattleInfoUIComponent_3"), camp, 12, aabb.Center.ToVector3U(0), new Vector3(7, 0, 15), new Vector3(0, 0, -20));
        }
        else
        {
            _createTroopTeam(duration, _GetTroopPath(EArmsType.Rider, camp), Lang.get("BattleInfoUIComponent_1"), camp, 8, aabb.Center.ToVector3U(0), new Vector3(0, 0, -15), new Vector3(0, 0, 20));
            _createTroopTeam(duration, _GetTroopPath(EArmsType.Lancer, camp), Lang.get("BattleInfoUIComponent_2"), camp, 12, aabb.Center.ToVector3U(0), new Vector3(7, 0, -15), new Vector3(0, 0, 20));
            _createTroopTeam(duration, _GetTroopPath(EArmsType.Foot, camp), Lang.get("BattleInfoUIComponent_3"), camp, 12, aabb.Center.ToVector3U(0), new Vector3(-7, 0, -15), new Vector3(0, 0, 20));
        }
        GameAudioManager.Inst.PlaySoundWithConfigID(111);//奇兵天降
    }

    /// <summary>
    /// Loads one troop outside the pool, starts its idle loop at a random time, points its Root
    /// child along forward, and places it at the local origin of root. The optional callback
    /// receives the placed object.
    /// </summary>
    void _createTroop(string path, string name, Transform root, Vector3 forward, CallBack<GameObject> callBack = null)
    {
        YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(path, (camObj) =>
        {
            if (camObj == null)
                return;
            if (this == null)
            {
                UnityEngine.GameObject.Destroy((camObj as FrameWork.FResourceRefKeeper).gameObject);
                return;
            }
            GameObject army = (camObj as FrameWork.FResourceRefKeeper).gameObject;
            _bm.BattleEffectList.Add(army);
            AnimSprite anim = army.transform.Find("Root").GetComponent<AnimSprite>();
            _PlaySpriteAnim(anim, 0, "idle", WrapMode.Loop, 0.5f, Random.Range(0f, 1f));
            anim.transform.forward = forward.normalized;
            army.transform.SetParent(root);
            army.transform.localPosition = Vector3.zero;
            if (callBack != null)
            {
                callBack(army);
            }
        });
    }

    /// <summary>
    /// Maps a troop type and camp to a prefab path, with blue for camp 0 and red for any other
    /// camp. Example: Archer with camp 1 gives the gongbing red prefab path. Types not listed fall
    /// back to the daodunbing path.
    /// </summary>
    static string _GetTroopPath(EArmsType troopType, int camp)
    {
        switch (troopType)
        {
            case EArmsType.Foot:
                return string.Format("Role/daodunbing_new/daodunbing_{0}_prefab", (camp == 0 ? "blue" : "red"));
            case EArmsType.Lancer:
                return string.Format("Role/qiangbing_new/qiangbing_{0}_prefab", (camp == 0 ? "blue" : "red"));
            case EArmsType.Rider:
                return string.Format("Role/qibing_new/qibing_{0}_prefab", (camp == 0 ? "blue" : "red"));
            case EArmsType.Archer:
                return string.Format("Role/gongbing_new/gongbing_{0}_prefab", (camp == 0 ? "blue" : "red"));
            default:
                return string.Format("Role/daodunbing_new/daodunbing_{0}_prefab", (camp == 0 ? "blue" : "red"));
        }
    }

    /// <summary>
    /// Spawns count troops from the pool in a 4-wide block. They fade in, run along moveV3 for
    /// duration seconds, and fade out once they get close to the centre.
    /// </summary>
    void _createTroopTeam(float duration, string path, string name, int camp, int count, Vector3 pos, Vector3 offset, Vector3 moveV3)
    {
        for (int j = 0; j < count; j++)
        {
            int index = j;
            YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().PoolMg.LoadObjectFromPool(path, (camObj) =>
            {
                if (camObj == null)
                    return;
                if (this == null)
                {
                    UnityEngine.GameObject.Destroy((camObj as FrameWork.FResourceRefKeeper).gameObject);
                    return;
                }
                GameObject army = (camObj as FrameWork.FResourceRefKeeper).gameObject;
                _bm.BattleEffectList.Add(army);
                army.SetActive(false);
                army.name = name + (index + 1);
                // Column offsets are (index % 4 - 2) × 2, giving -4, -2, 0 or 2, and row offsets
                // are (index / 4 - 1) × 2, with ±1 of jitter on both. Example: index 5 sits at x =
                // -2, z = 0 relative to pos + offset.
                Vector3 offset_ = new Vector3(
                   Random.Range(-1f, 1f) + (index % 4 - 2) * 2,
                   0,
                   Random.Range(-1f, 1f) + (index / 4 - 1) * 2);
                army.transform.position = pos + offset + offset_;

                AnimSprite anim = army.transform.Find("Root").GetComponent<AnimSprite>();
                anim.Color = new Color(anim.Color.r, anim.Color.g, anim.Color.b, 0f);
                // The run clip follows the camp, so camp 1 troops play the red_ clips.
                _PlaySpriteAnim(anim, camp, "run", WrapMode.Loop, 0.5f, Random.Range(0f, 1f));
                Vector3 movePos = army.transform.position + moveV3;
                anim.transform.forward = moveV3.normalized;
                army.SetActive(true);
                // The alpha is raised to 0.5 two frames later, after the object has been
                // activated.
                GameUtils.DelayFrameExcute(2, () =>
                {
                    anim.Color = new Color(anim.Color.r, anim.Color.g, anim.Color.b, 0.5f);
                });
                // This flag makes the fade-out start only once, even though OnUpdate keeps firing
                // until the move ends.
                bool isArrival = false;
                army.transform.DOMove(movePos, duration).SetEase(Ease.Linear).OnUpdate(
                        () =>
                        {
                            // The test is true once the unit has passed the point 5 units short of
                            // pos along moveV3. Example: for camp 0 with moveV3 = (0,0,-20), the
                            // product is -20 × (pos.z - p.z + 5), which becomes negative when p.z
                            // < pos.z + 5, so about 10 units into the move.
                            if (!isArrival && Vector3.Dot(moveV3, pos - army.transform.position - moveV3.normalized * 5) < 0)
                            {
                                isArrival = true;
                                DOTween.To(() => { return anim.Color; },
                                (color) =>
                                {
                                    anim.Color = color;
                                }, new Color(anim.Color.r, anim.Color.g, anim.Color.b, 0), 0.5f).OnComplete(() =>
                                {
                                    // After the 0.5-second fade, the first member goes back to the
                                    // default pool and the others are destroyed.
                                    if (index == 0)
                                    {
                                        YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().PoolMg.PutInPool(camObj as FrameWork.FResourceRefKeeper, "defaultPool", true);
                                    }
                                    else
                                    {
                                        GameObject.Destroy(army);
                                    }
                                });
                            }
                        });
            });
        }
    }

    /// <summary>
    /// Like _createTroopTeam, but always blue and fully opaque. The troops idle until delayTime,
    /// then run along moveV3 to a target with ±1 of jitter, and each is pooled or destroyed when
    /// its move ends.
    /// </summary>
    void _createTroopTeam2(float duration, float delayTime, EArmsType armsType, string name, int count, Vector3 pos, Vector3 offset, Vector3 moveV3, CallBack callBack = null)
    {
        string path = _GetTroopPath(armsType, 0);
        for (int j = 0; j < count; j++)
        {
            int index = j;

            YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().PoolMg.LoadObjectFromPool(path, (camObj) =>
            {
                if (camObj == null)
                    return;
                if (this == null)
                {
                    UnityEngine.GameObject.Destroy((camObj as FrameWork.FResourceRefKeeper).gameObject);
                    return;
                }
                GameObject army = (camObj as FrameWork.FResourceRefKeeper).gameObject;
                _bm.BattleEffectList.Add(army);
                army.SetActive(false);
                army.name = name + (index + 1);
                // Riders use 3-unit row spacing and other types use 2, with ±0.5 of jitter.
                // Example: for a rider, index 0 sits at (-4, 0, -3) and index 7 at (2, 0, 0),
                // before jitter.
                Vector3 offset_ = new Vector3(
                   (index % 4 - 2) * 2,
                   0,
                   (index / 4 - 1) * (armsType == EArmsType.Rider ? 3 : 2)) + new Vector3(Random.Range(-0.5f, 0.5f), 0, Random.Range(-0.5f, 0.5f));
                army.transform.position = pos + offset + offset_;
                AnimSprite anim = army.transform.Find("Root").GetComponent<AnimSprite>();
                anim.Color = new Color(anim.Color.r, anim.Color.g, anim.Color.b, 1f);
                _PlaySpriteAnim(anim, 0, "idle", WrapMode.Loop, 0.5f, Random.Range(0f, 1f));
                army.SetActive(true);
                Vector3 movePos = army.transform.position + moveV3 + new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f));

                anim.transform.forward = moveV3.normalized;
                // The callback runs while the member with the highest index is being set up,
                // before its move starts.
                if (index == count - 1 && callBack != null)
                {
                    callBack();
                }
                army.transform.DOMove(movePos, duration).SetDelay(delayTime).SetEase(Ease.Linear).OnComplete(() =>
                {
                    if (index == 0)
                    {
                        YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().PoolMg.PutInPool(camObj as FrameWork.FResourceRefKeeper, "defaultPool", true);
                    }
                    else
                    {
                        GameObject.Destroy(army);
                    }
                });
                // The idle clip gives way to the run clip when the delay ends. With delayTime 0,
                // this is the first battle timer tick.
                _bm.AddBattleTimer(delayTime, () =>
                {
                    _PlaySpriteAnim(anim, 0, "run", WrapMode.Loop, 0.5f, Random.Range(0f, 1f));
                });
            });
        }
    }

    /// <summary>
    /// Plays the clip named with the camp prefix, blue_ for camp 0 and red_ otherwise. Wrap is set
    /// only if the clip exists. Any exception thrown by the sprite calls is caught and ignored, so
    /// a missing clip leaves the sprite as it was.
    /// </summary>
    void _PlaySpriteAnim(AnimSprite sprite, int camp, string anim, WrapMode wrap, float speed, float startTime)
    {
        try
        {
            string name = (camp == 0 ? "blue_" : "red_") + anim;
            var clip = sprite[name];
            if (clip != null)
                clip.Wrap = wrap;
            sprite.Speed = speed;
            sprite.Play(name, startTime);
        }
        catch (System.Exception)
        {

        }
    }

    /// <summary>
    /// Shakes a transform through DOTween's generic Shake, with vibrato 10, randomness 90 and no
    /// fade out. The setter writes the new position only on every (interval + 1)th call: with
    /// interval 2, the position changes on the 3rd, 6th, 9th call and so on.
    /// </summary>
    void ShakeCamera(Transform targetCamera, float duration, Vector3 strength, int interval)
    {
        int pass = 0;
        DG.Tweening.DOTween.Shake(
            () => targetCamera.position,
            pos =>
            {
                if (++pass > interval)
                {
                    targetCamera.position = pos;
                    pass = 0;
                }
            },
            duration,
            strength,
            10, 90, false);
    }

    /// <summary>
    /// args[0] is the zero-based round index. Round index 1 makes ground image 0 show sprite "2".
    /// </summary>
    void _onBattleRoundReady(params object[] args)
    {
        int index = (int)args[0];
        m_Ground_0.LoadImage("Ui/BattleView/BattleView_RGB", (index + 1).ToString());
    }

    /// <summary>
    /// Switches the HUD to defender wave curSceneIndex. The right-side buff icons are rebuilt, the
    /// name is refreshed and the enemy HP sums are recomputed. _hp2 is left as it was, so OnUpdate
    /// slides the enemy bars from the old displayed value toward the new wave's total.
    /// </summary>
    void _onBattleRoundStart(params object[] args)
    {
        int curSceneIndex = (int)args[0];
        GameUtils.ClearChildren(m_rightBuffRoot);
        // The same icon rule as for attacker buffs: a buff whose config has an empty icon is
        // skipped.
        for (int i = 0; i < SGGame.s_BattleData.DefenseBuffList[curSceneIndex].Count; i++)
        {
            BuffConfig buff = ConfigManager.Instance.GetConfigFromDic<BuffConfig>(SGGame.s_BattleData.DefenseBuffList[curSceneIndex][i]);
            if (!string.IsNullOrEmpty(buff.icon))
            {
                GameObject item = GameUtils.addChild(m_buffItem, m_rightBuffRoot, true);
                item.transform.GetComponent<ItemPref>().SetData(buff);
            }
        }

        // The name is read from the wave at the battle's own BattleIndex, while the HP sums below
        // use the index passed with the event.
        mRightPlayerName.text = _bm.Battle.Defensers[_bm.Battle.BattleIndex][0].Data.PlayerInfo.PlayerName;
        string tmp = "Guest of Xu Gong Army";
        if (mRightPlayerName.text == "Guest of Xu Gong  Army")
        {
            mRightPlayerName.text = tmp;
        }

        EmenyTeam = _bm.Battle.Defensers[curSceneIndex];
        _enemybattleProcessValue = 0;
        _enemybattleProcessMaxValue = 0;
        for (int i = 0; i < EmenyTeam.Count; i++)
        {
            if (EmenyTeam[i].Data.PosType != ERolePosType.Soldier)
            {
                _enemybattleProcessMaxValue += (int)EmenyTeam[i].Data[ERoleProperty.MaxHp];
                _enemybattleProcessValue += (int)EmenyTeam[i].Data[ERoleProperty.Hp];
            }
        }
        isEnd = false;
    }

    /// <summary>
    /// _hp1 and _hp2 are the HP values the bars show. temp1 and temp2 are the lerp weights, which
    /// grow by the frame time and are reset whenever the real total changes.
    /// </summary>
    float _hp1, temp1, _hp2, temp2;
    /// <summary>
    /// Each frame, both sides' live HP is summed again and the shown values move toward it.
    /// Mathf.Lerp clamps its weight to 1, so about one second after the last change the shown value
    /// equals the total. Example: shown 2000, target 1500, dt 0.016 gives 1992, and the next frame,
    /// with weight 0.032, gives about 1976.
    /// </summary>
    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (isEnd)
            return;

        if (EmenyTeam.Count == 0)
        {
            m_enemyBlood.fillAmount = 0;
            return;
        }

        // The previous sums are kept so that a change can reset the lerp weight and start the ease
        // over from the shown value.
        int preMyProcessValue = _mybattleProcessValue;
        _mybattleProcessValue = 0;
        for (int i = 0; i < MyTeam.Count; i++)
        {
            var role = MyTeam[i].GetController<BattleRoleController>().BattleRole;
            if (role.Data.PosType != ERolePosType.Soldier)
            {
                _mybattleProcessValue += (int)role.Data[ERoleProperty.Hp];
            }
        }

        int preEnemyProgressValue = _enemybattleProcessValue;
        _enemybattleProcessValue = 0;
        for (int i = 0; i < EmenyTeam.Count; i++)
        {
            if (EmenyTeam[i].Data.PosType != ERolePosType.Soldier)
            {
                _enemybattleProcessValue += (int)EmenyTeam[i].Data[ERoleProperty.Hp];
            }
        }

        if (preMyProcessValue != _mybattleProcessValue)
        {
            temp1 = 0;
        }

        if (preEnemyProgressValue != _enemybattleProcessValue)
        {
            temp2 = 0;
        }

        if (_hp1 != _mybattleProcessValue)
        {
            temp1 += Time.deltaTime;
            _hp1 = Mathf.Lerp(_hp1, _mybattleProcessValue, temp1);
            // When the shown value is above the target, HP fell: the solid bar snaps to the real
            // ratio and the light bar trails. With max 2000, real 1500 and shown 1976, the solid
            // bar is 0.75 and the light bar is 0.988.
            if (_hp1 > _mybattleProcessValue)
            {
                m_myBlood.fillAmount = (float)_mybattleProcessValue / _mybattleProcessMaxValue;
                if (m_myBlood.fillAmount <= 0.25f && !m_poolBloodEffect.activeInHierarchy)
                {
                    m_poolBloodEffect.SetActive(true);
                }
                m_myBloodLight.fillAmount = _hp1 / _mybattleProcessMaxValue;
            }
            else
            {
                // When the shown value is below the target, HP rose: the light bar snaps and the
                // solid bar catches up. The low-HP effect is hidden once the real ratio is above
                // 0.25.
                m_myBloodLight.fillAmount = (float)_mybattleProcessValue / _mybattleProcessMaxValue;
                if (m_myBloodLight.fillAmount > 0.25f && m_poolBloodEffect.activeInHierarchy)
                {
                    m_poolBloodEffect.SetActive(false);
                }
                m_myBlood.fillAmount = _hp1 / _mybattleProcessMaxValue;
            }
        }

        // The enemy bars follow the same rule but have no low-HP effect.
        if (_hp2 != _enemybattleProcessValue)
        {
            temp2 += Time.deltaTime;
            _hp2 = Mathf.Lerp(_hp2, _enemybattleProcessValue, temp2);
            if (_hp2 > _enemybattleProcessValue)
            {
                m_enemyBlood.fillAmount = (float)_enemybattleProcessValue / _enemybattleProcessMaxValue;
                m_enemyBloodLight.fillAmount = _hp2 / _enemybattleProcessMaxValue;
            }
            else
            {
                m_enemyBloodLight.fillAmount = (float)_enemybattleProcessValue / _enemybattleProcessMaxValue;
                m_enemyBlood.fillAmount = _hp2 / _enemybattleProcessMaxValue;
            }
        }

        // Key 1 makes the defender side cast the attacker's first stratagem. The attacker's first
        // info is added to ThirtySixStratagems2 if that list is empty, and the cooldown of the
        // defender's first behaviour is cleared before the attacker's first Behavior is run. The
        // attacker textures are copied in, and the defender presentation is played for index 0.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            if (_bm.Battle.ThirtySixStratagems.Infos.Length >= 1)
            {
                if(_bm.Battle.ThirtySixStratagems2.Infos.Length < 1)
                {
                    _bm.Battle.ThirtySixStratagems2.AddStrategems(_bm.Battle.ThirtySixStratagems.Infos[0]);
                }   
                _bm.Battle.ThirtySixStratagems2.Caster.CdManager.SetCd(_bm.Battle.ThirtySixStratagems2.Infos[0].Behaviorid, 0);
                _bm.Battle.ThirtySixStratagems2.Caster.DoBehavior(_bm.Battle.ThirtySixStratagems.Infos[0].Behavior);
                // The enemy texture arrays point at the attacker's arrays, so the defender scroll
                // shows the attacker's characters.
                _enemyStrategy1 = _strategy1;
                _enemyStrategy2 = _strategy2;
                _onThirtySixCast(0, 1);
            } 
        }
        // Key 2 does the same for the second stratagem. The defender list is filled up to two
        // entries from the attacker's first two before index 1 is used.
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            if(_bm.Battle.ThirtySixStratagems.Infos.Length >= 2)
            {
                if (_bm.Battle.ThirtySixStratagems2.Infos.Length < 2)
                {
                    if (_bm.Battle.ThirtySixStratagems2.Infos.Length < 1)
                    {
                        _bm.Battle.ThirtySixStratagems2.AddStrategems(_bm.Battle.ThirtySixStratagems.Infos[0]);
                    }
                    _bm.Battle.ThirtySixStratagems2.AddStrategems(_bm.Battle.ThirtySixStratagems.Infos[1]);
                }
                _bm.Battle.ThirtySixStratagems2.Caster.CdManager.SetCd(_bm.Battle.ThirtySixStratagems2.Infos[1].Behaviorid, 0);
                _bm.Battle.ThirtySixStratagems2.Caster.DoBehavior(_bm.Battle.ThirtySixStratagems.Infos[1].Behavior);
                _enemyStrategy1 = _strategy1;
                _enemyStrategy2 = _strategy2;
                _onThirtySixCast(1, 1);
            }
        }
    }
}
