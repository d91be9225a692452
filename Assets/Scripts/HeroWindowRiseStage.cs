/*
 * Drives the hero "rise stage" panel. It shows up to six stage-cell slots plus one rise-stage
 * cell, sends the activate-cell and rise-stage requests, and updates the local role, bag and
 * currency once the server replies. OnShowRole rebuilds every cell from the role's next-stage
 * config. The click handlers and the one-key button send their requests through RiseStageCell and
 * RiseStage, and both of those call OnShowRole again after a successful reply. m_strFloatText
 * collects the success tips across chained requests. The static EffectTransformList holds every
 * spawned effect so it can be hidden, restored or destroyed as a group.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using YoukiaCore;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.App;

/// <summary>
/// Child panel of HeroWindowController. The constructor must run first: it creates the six slot
/// objects and their effect roots, which OnShowRole later indexes by slot number.
/// </summary>
internal class HeroWindowRiseStage : HeroChildPanel
{
    private GameObject m_objWgt;
    private HeroWindowController m_parent;
    private Transform m_Grid;
    private GameObject m_StageCellPrefab;
    /// <summary>
    /// Role currently shown. It is set by OnShowRole, and every handler reads it.
    /// </summary>
    internal RoleData m_RoleData;
    private RedPointPref m_kRedPoint_RiseStage;
    private AorButton m_OneKeyRiseStageBtn;
    private Transform m_riseStageEffectRoot;
    private Vector3 m_nPosArmy;
    private AorRawImage m_backImage;
    /// <summary>
    /// One activation-effect root per slot, indexed like _rootList. A null entry makes the slot's
    /// loaded effect get destroyed.
    /// </summary>
    private Transform[] m_effectArray = new Transform[6];
    /// <summary>
    /// Six slot objects created from the stage-cell prefab in the constructor. They are reused on
    /// every OnShowRole, so slot i is always the same GameObject.
    /// </summary>
    private List<Transform> _rootList = new List<Transform>();
    /// <summary>
    /// True while a one-key chain that ends in a stage rise is running. RiseStageCell skips its own
    /// fighting tip and refresh while this is true, and leaves them to the final RiseStage step.
    /// </summary>
    private bool m_onekey = false;
    /// <summary>
    /// Fighting value captured in OnShowRole. The FightingTipWindow shows the current value minus
    /// this one.
    /// </summary>
    private int m_oldFighting = 0;
    /// <summary>
    /// Cells built by the last OnShowRole: the condition slots in order, then the rise-stage cell
    /// as the last entry.
    /// </summary>
    private List<StageCell> m_StageCell = new List<StageCell>();
    /// <summary>
    /// Success text accumulated across chained requests. It is reassigned before each user-started
    /// flow so tips from an earlier flow are not repeated.
    /// </summary>
    private StringBuilder m_strFloatText = new StringBuilder();

    /// <summary>
    /// Set while a stage rise is pending. It keeps OneKeyRiseStageBtn1 from starting a second rise,
    /// and it is cleared only at the end of RiseStage's delayed completion action.
    /// </summary>
    private bool m_isRisingStage = false;

    /// <summary>
    /// Filled with five points in the constructor: x = -510 + i * 28 gives -510, -482, -454, -426,
    /// -398, all at y -290.
    /// </summary>
    private List<Vector2> m_nPosStage = new List<Vector2>();

    public HeroWindowRiseStage(GameObject obj, HeroWindowController parent)
    {
        m_objWgt = obj;
        m_parent = parent;
        m_backImage = m_objWgt.transform.Find("LineBackRoot").GetComponent<AorRawImage>();
        m_riseStageEffectRoot = m_objWgt.transform.Find("buttom/effectRoot");
        m_Grid = m_objWgt.transform.Find("StageCellRoot/Grid");
        m_StageCellPrefab = m_objWgt.transform.Find("StageCellPrefab").gameObject;
        // The prefab stays in the hierarchy as a template, so it is hidden and only its copies are
        // shown.
        m_StageCellPrefab.gameObject.SetActive(false);

        _rootList.Clear();
        for (int i = 0; i < 6; i++)
        {
            // Copies the loop variable so each async load callback sees its own slot number, not
            // the final loop value.
            int index = i;
            // Slot i parents its cell under grid child i, so the grid needs at least six children.
            GameObject go = GameUtils.addChild(m_StageCellPrefab, m_Grid.GetChild(i));
            _rootList.Add(go.transform);
            go.transform.localScale = Vector3.one * 0.9f;
            go.transform.localPosition = Vector3.zero;

            Transform parentFx = m_objWgt.transform.Find("LineBackRoot/back" + index + "/effectRoot");
            m_effectArray[i] = parentFx;
            // The effect prefab path ends with the slot number, so each slot loads its own effect
            // variant.
            AorUIAssetLoader.LoadPrefabFromPool("Effect/Ui_effect/wujiang_effect/wujiangjihuo_effect/" + index, delegate (GameObject effect)
            {
                // Destroys the loaded effect and stops when the slot has no effect root to hold
                // it.
                if (this == null && null != effect || null == m_effectArray[index])
                {
                    GameObject.Destroy(effect);
                    return;
                }
                if (null == effect)
                    return;

                // Registered in the shared static list, so OnUIOpened, OnUIClosed and Close can
                // move or destroy it later.
                EffectTransformList.Add(effect.transform);
                effect.transform.SetParent(m_effectArray[index]);
                effect.transform.localRotation = Quaternion.Euler(Vector3.zero);
                effect.transform.localScale = Vector3.one;
                // z = -10 matches the position OnUIClosed restores after OnUIOpened moves effects
                // out of view.
                effect.transform.localPosition = new Vector3(0, 0, -10);
                Transform particle = effect.transform.Find("effect/Particle");
                if (null != particle)
                {
                    // The particle child starts hidden. Whether the slot shows as active is
                    // controlled by toggling the effect root in OnShowRole.
                    particle.gameObject.SetActive(false);
                }
            });
        }

        for (int i = 0; i < 5; i++)
        {
            // Spacing of 28 per step, e.g. i = 2 gives -510 + 56 = -454.
            m_nPosStage.Add(new Vector2(-510 + i * (26 + 2), -290));
        }

        m_nPosArmy = new Vector3(-666, 206, -20);
        m_backImage.LoadImage("Textures/Hero/RiseStarBack");
    }

    /// <summary>
    /// Forwards the event arguments unchanged to every cell built by the last OnShowRole, the
    /// rise-stage cell included.
    /// </summary>
    public void OnReceiveRoleStageCellUpdate(params object[] args)
    {
        for (int i = 0; i < m_StageCell.Count; i++)
        {
            m_StageCell[i].RoleStageCellUpdate(args);
        }
    }

    /// <summary>
    /// Redraws every cell, then re-evaluates which action the one-key button performs.
    /// </summary>
    public void OnReceiveRoleStageCellRefresh()
    {
        for (int i = 0; i < m_StageCell.Count; i++)
        {
            m_StageCell[i].RefreshStageCell();
        }

        UpdateOneKeyRiseStageBtn();
    }

    /// <summary>
    /// Rebuilds the whole panel for the role with the given uid. The sid argument is not read here.
    /// Callers rerun this after each successful request so the cells, red points and buttons match
    /// the new role state.
    /// </summary>
    public void OnShowRole(long sid, string uid)
    {
        m_RoleData = BagManager.Inst.GetRoleDataByUid(uid);
        // Captured before any request, so later fighting tips show the gain since this refresh.
        m_oldFighting = m_RoleData.Fighting;
        // Targets the next stage but never beyond the cap. For example, Stage 3 with MaxStage 5
        // gives 4, and Stage 5 with MaxStage 5 stays 5, so a maxed role still finds a config.
        int stage = m_RoleData.Stage + 1;
        stage = stage > m_RoleData.MaxStage ? m_RoleData.MaxStage : stage;
        RiseStageConfig RiseStageConfig = RoleData.GetRiseStageConfig(stage, m_RoleData.baseConfig.mainType);

        // With no config the panel keeps its previous cells and buttons. Only the error is logged.
        if (RiseStageConfig == null)
        {
            Log.Error("RiseStageConfig没有找到对应阶级为" + stage + ",主属性类型为" + m_RoleData.baseConfig.mainType + "的配置");
            return;
        }

        // The list is rebuilt, but the slot GameObjects are reused. Slots at indexes at or beyond
        // the condition count keep their previous active state.
        m_StageCell.Clear();
        for (int i = 0; i < RiseStageConfig.Condition.Length; i++)
        {
            // Condition entries map to slots by index, so a config with more than six conditions
            // would index past _rootList.
            _rootList[i].gameObject.SetActive(true);
            m_effectArray[i].gameObject.SetActive(false);
            RiseStageCellConfig RiseStageCellConfig = ConfigManager.Instance.GetConfigFromDic<RiseStageCellConfig>(RiseStageConfig.Condition[i]);
            int _index = i;
            StageCell sgae_cell = new StageCell(_rootList[i].gameObject);
            m_StageCell.Add(sgae_cell);
            //设置图标binID
            sgae_cell.SetStageCellSid(RiseStageConfig.Condition[i]);
            string _strLevel = Lang.get("StarCell") + (i + 1) + ":";

            // _active means the cell can be activated now, and _canShowActive means it already is.
            // The second also turns on the slot's activation effect.
            bool _active = m_RoleData.CanActiveStageCell(RiseStageCellConfig.id);

            bool _canShowActive = m_RoleData.IsStageCellActived(RiseStageCellConfig.id);
            if (_canShowActive)
            {
                m_effectArray[i].gameObject.SetActive(true);
            }

            sgae_cell.InitView(RiseStageCellConfig.icon, _strLevel, RiseStageCellConfig.desc, RiseStageCellConfig.Attribute, _active, _canShowActive);
            sgae_cell.ShowRedPoint(m_RoleData, RiseStageCellConfig.id);
            sgae_cell.ShowActived(_canShowActive);
            sgae_cell.ShowRoot(false);
            sgae_cell.SetBack(1);

            // Clicking a cell first rejects maxed roles, then opens the activation dialog. The
            // dialog's confirm callback sends a single-cell request with no chained callback, so
            // RiseStageCell shows this cell's tip on its own.
            sgae_cell.SetClick(new CallBack<GameObject>(delegate (GameObject go)
            {
                if (m_RoleData.IsMaxStage())
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("HeroView_RiseStar_1"), 0.5f);
                    return;
                }

                CallBack _callCallBack = new CallBack(delegate
                {
                    List<long> list = new List<long>();
                    list.Add(RiseStageCellConfig.id);
                    m_strFloatText = new StringBuilder();
                    RiseStageCell(list, null, true);
                });

                ActiveStageCellModel.Instance.OpenPanel(m_RoleData, RiseStageCellConfig, _callCallBack);
                }));

        }

        // The rise-stage cell is created once under RiseStageRoot and reused on later refreshes,
        // so repeated OnShowRole calls do not add copies.
        Transform RiseStageRoot = m_objWgt.transform.Find("buttom/RiseStageRoot");
        GameObject go2 = null;

        if (RiseStageRoot.childCount.Equals(0))
        {
            go2 = GameUtils.addChild(m_StageCellPrefab, RiseStageRoot);
        }
        else
        {
            go2 = RiseStageRoot.GetChild(0).gameObject;
        }

        StageCell sgae_cell2 = new StageCell(go2);
        m_StageCell.Add(sgae_cell2);
        sgae_cell2.InitView(RiseStageConfig.icon, RiseStageConfig.name, RiseStageConfig.desc, RiseStageConfig.Attribute, false, false);
        // CanRiseStage(true) decides whether the rise-stage cell shows as available.
        sgae_cell2.CanRiseStage(m_RoleData.CanRiseStage(true));
        sgae_cell2.SetBack(3);
        sgae_cell2.SetClick(new CallBack<GameObject>(delegate (GameObject go)
        {
            if (m_RoleData.IsMaxStage())
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("HeroView_RiseStar_1"), 0.5f);
                return;
            }

            // The confirm action runs after RiseStageWindow closes, so the resource check is
            // repeated at that point before the request is sent.
            CallBack _callCallBack = new CallBack(delegate
            {
                if (!m_RoleData.CanRiseStage(true))
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Receive_error_consume_enough"), 0.5f);
                    return;
                }

                m_strFloatText = new StringBuilder();
                // A null callback makes RiseStage show its own tip and sound instead of adding to
                // a one-key chain.
                RiseStage(null);
            });
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.RiseStageWindow, RiseStageConfig, _callCallBack, m_RoleData);
        }));

        Transform RiseStageBtn = m_objWgt.transform.Find("buttom/RiseStageBtn");
        Text text = RiseStageBtn.transform.Find("Text").GetComponent<Text>();

        //如果已经满阶了，就显示当前阶级，而不是下一阶级
        var stageLevel = Mathf.Clamp(m_RoleData.Stage + 1, 1, m_RoleData.MaxStage);
        text.text = GameUtils.CommonRoleNameFormat(m_RoleData.baseConfig, stageLevel);

        m_kRedPoint_RiseStage = GameUtils.GetChild<RedPointPref>(RiseStageBtn.gameObject, "RedPointPref");
        m_kRedPoint_RiseStage.InitHeroRiseStage_Op(m_RoleData);

        AorButton LookOverGiftBtn = m_objWgt.transform.Find("buttom/LookOverGiftBtn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(LookOverGiftBtn, delegate ()
        {
            ShowWindowManager.Instance.OpenUIWindow(Def.eWindowType.LookOverAllRisedStageWindow, delegate (AorSwitchableUI window)
            {
                LookOverAllRisedStageWindow info = window.GetComponent<LookOverAllRisedStageWindow>();
                List<RiseStageConfig> configList = m_RoleData.LookOverAllStage();

                info.InitView(m_RoleData, configList);
            }, null);
        });


        // Its handler and look are set by UpdateOneKeyRiseStageBtn. That method must run after
        // every state change, which is why both one-key completion callbacks call it.
        m_OneKeyRiseStageBtn = m_objWgt.transform.Find("buttom/OneKeyRiseStageCellBtn").GetComponent<AorButton>();

        UpdateOneKeyRiseStageBtn();
    }

    //转阶和碎片
    private void OneKeyRiseStageBtn1()
    {
        if (m_RoleData.IsMaxStage())
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("HeroWindowRiseStage_1"), 0.5f);
            return;
        }

        m_strFloatText = new StringBuilder();
        m_strFloatText.AppendLine(Lang.get("Tips_AllRiseStageSucceed"));
        // While true, RiseStageCell skips its fighting tip and refresh, leaving them to the
        // RiseStage step that follows.
        m_onekey = m_RoleData.CanOneKeyRiseStage(true);

        CallBack _call = null;
        // Chained step: rises the stage, and after that clears m_onekey, shows the combined text,
        // plays both sounds and re-evaluates the button. The variable is nulled after its first
        // run.
        _call = new CallBack(delegate
        {
            RiseStage(new CallBack(delegate
            {
                m_onekey = false;
                // Drops the last character of the collected text before showing it. The text is
                // never empty here because the heading line was added first.
                string tip = m_strFloatText.ToString().Substring(0, m_strFloatText.ToString().Length - 1);
                PopViewManager.Instance.ShowFloatView_Alone(tip, false);
                GameAudioManager.Inst.PlaySoundWithConfigID(10002);
                GameAudioManager.Inst.PlaySoundWithConfigID(10003);
                UpdateOneKeyRiseStageBtn();
            }));
            _call = null;
        });
    
        List<long> remainStageList = m_RoleData.GetRemainStageCell();

        // With cells left, the stage rise runs after the cell request succeeds, through _call. The
        // flag is set first so another press cannot start a direct rise meanwhile.
        if (remainStageList.Count > 0)
        {
            m_isRisingStage = true;
            RiseStageCell(remainStageList, _call, true);
        }
        else
        {
            // With no cells left, the rise starts at once, unless a rise is already pending.
            if (!m_isRisingStage)
            {
                _call.Invoke();
            }
        }
    }

    //激活碎片
    private void OneKeyRiseStageBtn2()
    {
        List<long> lostStageList = m_RoleData.GetActiveStageCellList();

        // Nothing to activate, so nothing is sent and no text is prepared.
        if (lostStageList.Count == 0)
        {
            return;
        }

        m_strFloatText = new StringBuilder();
        m_strFloatText.AppendLine(Lang.get("Tips_AllRiseStageSucceed"));

        RiseStageCell(lostStageList, new CallBack(delegate
        {
            string tip = m_strFloatText.ToString().Substring(0, m_strFloatText.ToString().Length - 1);
            PopViewManager.Instance.ShowFloatView_Alone(tip, false);
            GameAudioManager.Inst.PlaySoundWithConfigID(10002);
            UpdateOneKeyRiseStageBtn();
        }), true);
    }

    /// <summary>
    /// Handler for the greyed button. It sends nothing and only explains why no one-key action is
    /// possible, choosing the message from the role's limit type.
    /// </summary>
    private void OneKeyRiseStageBtn3()
    {
        RiseStageLimitType limitType = m_RoleData.GetRiseStageLimitType();

        if (limitType == RiseStageLimitType.Material)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Receive_error_exchange_db_exchange_prop"), 0.5f);
        }
        else if (limitType == RiseStageLimitType.HeroLevel)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Receive_error_equipment_lib_put_equipment_card_level"), 0.5f);
        }
        else if (limitType == RiseStageLimitType.None)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("HeroView_RiseStar_1"), 0.5f);
        }
        else
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Receive_error_consume_enough"), 0.5f);

        }
    }

    /// <summary>
    /// Picks the button's action in priority order: full one-key rise first, then activate-all,
    /// otherwise grey with an explanation. Only the first two branches activate the button and
    /// reset the label material.
    /// </summary>
    private void UpdateOneKeyRiseStageBtn()
    {
        if (m_RoleData.CanOneKeyRiseStage(true))
        {
            m_OneKeyRiseStageBtn.gameObject.SetActive(true);
            m_OneKeyRiseStageBtn.SetGray(false);
            Text _text = m_OneKeyRiseStageBtn.transform.Find("Text").GetComponent<Text>();
            _text.material = null;
            GameUtils.JustAddOneButtonEvent(m_OneKeyRiseStageBtn, OneKeyRiseStageBtn1);
        }
        else if (m_RoleData.CanActiveStageCell())
        {
            m_OneKeyRiseStageBtn.gameObject.SetActive(true);
            m_OneKeyRiseStageBtn.SetGray(false);
            Text _text = m_OneKeyRiseStageBtn.transform.Find("Text").GetComponent<Text>();
            _text.material = null;
            GameUtils.JustAddOneButtonEvent(m_OneKeyRiseStageBtn, OneKeyRiseStageBtn2);
        }
        else
        {
            m_OneKeyRiseStageBtn.SetGray(true);
            GameUtils.JustAddOneButtonEvent(m_OneKeyRiseStageBtn, OneKeyRiseStageBtn3);
        }
    }

    /// <summary>
    /// //只激活碎片
    /// </summary>
    /// <param name="_remainSidList"></param>
    /// <param name="callBack"></param>
    private void RiseStageCell(List<long> _remainSidList, CallBack callBack, bool showTip)
    {
        // Event argument 0 is sent before the request and 1 after a successful reply, bracketing
        // the update for listeners.
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.RoleUpdateStageOrStar, new object[] { 0 });
        int _needMoney = 0;
        List<NeedItem> _needItemList = new List<NeedItem>();
        StringBuilder _Builder = new StringBuilder();

        // Adds up the total money and item costs of all cells before sending. They are only
        // deducted from the local model after the server confirms.
        for (int i = 0; i < _remainSidList.Count; i++)
        {
            RiseStageCellConfig cellConfig = ConfigManager.Instance.GetConfigFromDic<RiseStageCellConfig>(_remainSidList[i]);
            _needMoney += cellConfig.Money;

            for (int index = 0; index < cellConfig.CostPropArray.Length; index++)
            {
                long _targetSid = cellConfig.CostPropArray[index][0];
                // Item costs are merged by item sid. A repeated sid adds to the existing entry's
                // NeedCount instead of creating a new entry.
                if (_needItemList.Exists(delegate (NeedItem v) { return v.sid == _targetSid; }))
                {
                    NeedItem item = _needItemList.Find(delegate (NeedItem v) { return v.sid == _targetSid; });
                    item.NeedCount += (int)cellConfig.CostPropArray[index][1];
                }
                else
                {
                    NeedItem needitem = new NeedItem();
                    needitem.sid = _targetSid;
                    needitem.NeedCount = (int)cellConfig.CostPropArray[index][1];
                    _needItemList.Add(needitem);
                }
            }

            // Builds a comma-separated sid list, e.g. [11, 12] becomes "11,12" after the trailing
            // comma is removed.
            _Builder.Append((_remainSidList[i]).ToString());
            _Builder.Append(",");
        }

        if (_Builder.Length > 0)
        {
            _Builder.Remove(_Builder.Length - 1, 1);
        }

        GameNetBase.getNet<HeroNet>().RiseStageCell(m_RoleData.uid, _Builder.ToString(), new CallBack(delegate
        {
            YKApplication.Instance.GlobalEvent.DispatchEvent(eName.RoleUpdateStageOrStar, new object[] { 1 });
            // Records every activated cell on the role before the tips and refresh read its state.
            for (int i = 0; i < _remainSidList.Count; i++)
            {
                m_RoleData.OnAddStageCell(_remainSidList[i]);
            }

            if (showTip)
            {
                m_RoleData.OnUpdateProp(RoleData.PropModelType.Stage, true);
            }

            for (int i = 0; i < _remainSidList.Count; i++)
            {
                RiseStageCellConfig cellConfig = ConfigManager.Instance.GetConfigFromDic<RiseStageCellConfig>(_remainSidList[i]);
                int index = i;
                string tip = cellConfig.desc;

                // Manual activation shows each cell's tip at once. One-key runs collect one line
                // per cell for the final combined message.
                if (callBack != null)
                {
                    //如果是一键激活，因为调用到下一级的时候后台会同时一次激活不止一个碎片
                    m_strFloatText.AppendLine(tip);
                }
                else
                {
                    m_strFloatText.Append(tip);
                    PopViewManager.Instance.ShowFloatView_Alone(m_strFloatText.ToString(), false);
                    GameAudioManager.Inst.PlaySoundWithConfigID(10002);
                }
            }

            // Outside a one-key chain, the fighting gain is shown and the panel rebuilt here.
            // Inside a chain, RiseStage does both at the end.
            if (!m_onekey)
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.FightingTipWindow, m_RoleData.Fighting - m_oldFighting);
                OnShowRole(m_RoleData.sid, m_RoleData.uid);
            }

            // Deducts the pre-computed costs, then announces the activated sids. Cells receive
            // that event through OnReceiveRoleStageCellUpdate.
            CostMoneyAndProp(_needMoney, _needItemList);
            YKApplication.Instance.GlobalEvent.DispatchEvent(eName.RoleStageCellUpdate, new object[] { _remainSidList });

            if (callBack != null)
                callBack.Invoke();
        }));
    }

    /// <summary>
    /// Rises the role to the next stage. It sends the consumed duplicate-card uids, adds the
    /// equipment and treasures returned by the server to the bag, optionally shows refunded
    /// rewards, plays the effect, and then applies the stage change after a short delay. callBack
    /// continues a one-key chain; null means a standalone rise.
    /// </summary>
    private void RiseStage(CallBack callBack)
    {
        m_isRisingStage = true;
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.RoleUpdateStageOrStar, new object[] { 0 });
        int _needMoney = 0;
        List<NeedItem> _needItemList = new List<NeedItem>();

        //转阶那里不用转满，这边这样可以保证到满阶时候
        int stage = m_RoleData.Stage + 1;
        // Same clamp as OnShowRole, so a maxed role still resolves a config here.
        stage = stage > m_RoleData.MaxStage ? m_RoleData.MaxStage : stage;
        RiseStageConfig _RiseStageConfig = RoleData.GetRiseStageConfig(stage, m_RoleData.baseConfig.mainType);
        _needMoney += _RiseStageConfig.Money;
        StringBuilder _uids = new StringBuilder();

        // Takes the first NeedCard cards from StageCardCount. For example, NeedCard = 2 with five
        // cards: count 0 and 1 pass, count 2 hits the limit, so two uids are joined.
        if (_RiseStageConfig.NeedCard > 0)
        {
            int count = 0;
            List<RoleData> StageCardList = m_RoleData.StageCardCount();

            for (int i = 0; i < StageCardList.Count; i++)
            {
                if (count++ >= _RiseStageConfig.NeedCard)
                {
                    break;
                }

                _uids.Append(StageCardList[i].uid);
                _uids.Append(",");
            }

            if (_uids.Length > 0)
            {
                _uids.Remove(_uids.Length - 1, 1);
            }
        }

        int rebirthCostGold = 0;

        // The request and its handling are wrapped in an action so they can run either directly or
        // from a confirm view.
        System.Action _confirmAction = new System.Action(() =>
        {
            GameNetBase.getNet<HeroNet>().RiseStage(m_RoleData.uid, _uids.ToString(),
                delegate (object array)
                {
                    // Reply layout: element 0 holds equipment, 1 treasures, and 2 a reward list
                    // that decides which timing path is used.
                    ErlArray eArray = array as ErlArray;
                    ErlArray equips = eArray.Value[0] as ErlArray;
                    ErlArray treas = eArray.Value[1] as ErlArray;

                    BagManager.Inst.AddBagInfo(ItemBagType.equipment, equips);
                    BagManager.Inst.AddBagInfo(ItemBagType.treasure, treas);

                    System.Action _call = new System.Action(() =>
                    {
                        // The delayed completion applies the local state only once the effect has
                        // started.
                        if (this == null) return;

                        // Consumed cards are removed by uid, and a DeleteRole event is dispatched
                        // when any were removed.
                        if (!string.IsNullOrEmpty(_uids.ToString()))
                        {
                            string[] ss = _uids.ToString().Split(',');

                            for (int i = 0; i < ss.Length; i++)
                            {
                                BagManager.Inst.RemoveItemDataByUid(ItemBagType.card, ss[i]);
                            }

                            if (ss.Length != 0)
                            {
                                YKApplication.Instance.GlobalEvent.DispatchEvent(eName.DeleteRole, new object[] { m_RoleData });
                            }
                        }

                        // _needItemList stays empty in this method, so only the stage's money is
                        // deducted.
                        CostMoneyAndProp(_needMoney, _needItemList);
                        // Incremented locally after the server reply so the OnShowRole below reads
                        // the new stage.
                        m_RoleData.Stage++;

                        YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
                        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.RoleUpdateStageOrStar, new object[] { 1 });

                        // In a chain, the stage text is added to the combined message and the
                        // chain callback runs once. Standalone, the text is shown at once with the
                        // rise sound.
                        if (callBack != null)
                        {
                            m_strFloatText.AppendLine(_RiseStageConfig.desc);
                            callBack.Invoke();
                            callBack = null;
                        }
                        else
                        {
                            m_strFloatText.AppendLine(_RiseStageConfig.desc);
                            PopViewManager.Instance.ShowFloatView(m_strFloatText.ToString(), 0.5f);
                            GameAudioManager.Inst.PlaySoundWithConfigID(10003);
                        }


                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.FightingTipWindow, m_RoleData.Fighting - m_oldFighting);
                        // Rebuilds the panel for the new stage before clearing the flag, so a new
                        // rise can start only after the panel reflects it.
                        OnShowRole(m_RoleData.sid, m_RoleData.uid);
                        //保证action不会反复调，只执行一次
                        m_isRisingStage = false;
                    });

                    ErlArray arrayListE = eArray.Value[2] as ErlArray;

                    // With no rewards the effect plays at once. Otherwise the reward window is
                    // shown first and the effect waits 2.5 seconds. In both cases completion
                    // follows the effect by 0.2 seconds.
                    if (arrayListE.Value.Length == 0)
                    {
                        ShowEffect();
                        TimerManager.AddTimer(0.2f, _call, true);
                    }
                    else
                    {
                        PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, rebirthCostGold);
                        List<AwardData> _reward = PlayerModel.Inst.ParseAward(arrayListE, 2);
                        PopViewManager.Instance.ShowFloatView(Lang.get("ArtificeViewController_6"), 0.5f);
                        GetAwardManager.Instance.ShowGetAwardWindow(_reward, null, null, false, 0, false);
                        TimerManager.AddTimer(2.5f, delegate
                        {
                            ShowEffect();
                            TimerManager.AddTimer(0.2f, _call, true);
                        }, true);
                    }
                }
            );
        });

        if (rebirthCostGold > 0)
        {
            PopViewManager.Instance.ShowConfirmView(Lang.get("HeroView_RiseStar_5", rebirthCostGold), "", "", true, delegate (object[] obj)
            {
                _confirmAction.Invoke();
            }, null);
        }
        else
        {
            _confirmAction.Invoke();
        }
    }

    /// <summary>
    /// Static, so it is shared by every panel instance. Entries may be destroyed objects, which is
    /// why users check for null.
    /// </summary>
    public static List<Transform> EffectTransformList = new List<Transform>();

    private void ShowEffect()
    {
        m_riseStageEffectRoot.gameObject.SetActive(true);
        // Clears the previous rise effect before loading a new one, so repeated rises leave only
        // one under the root.
        GameUtils.ClearChildren(m_riseStageEffectRoot);
        AorUIAssetLoader.LoadPrefabFromPool("Effect/Ui_effect/wujiang_effect/wujiang_shenxing_effect", delegate (GameObject effect)
        {
            if (this == null && null != effect)
            {
                GameObject.Destroy(effect);
                return;
            }
            if (null == effect)
                return;

            EffectTransformList.Add(effect.transform);
            effect.transform.SetParent(m_riseStageEffectRoot);
            effect.transform.localRotation = Quaternion.Euler(Vector3.zero);
            effect.transform.localScale = Vector3.one;
            effect.transform.localPosition = new Vector3(0, 0, -10);
        });
    }

    /// <summary>
    /// Deducts money and items from the local model only. It is called after the server has
    /// accepted the request.
    /// </summary>
    private void CostMoneyAndProp(int money, List<NeedItem> list)
    {
        PlayerModel.Inst.UseCoinResource(ResType.Res_Money, money);

        List<ItemData> _needList = new List<ItemData>();
        for (int i = 0; i < list.Count; i++)
        {
            // Each merged need becomes one item record with its summed count, so the bag removes
            // every item sid in one call.
            _needList.Add(ItemData.GetNewItemData(list[i].sid, null, list[i].NeedCount));
        }

        BagManager.Inst.RemoveItemData(_needList);
    }

    public override void ShowWgt()
    {
        m_objWgt.SetActive(true);
        // Fixed placement inside the parent window each time the panel is shown.
        m_objWgt.transform.localPosition = new Vector3(82, 27, 0);
    }

    public override void HideWgt()
    {
        m_objWgt.SetActive(false);
        // Hides the rise effect and clears the standalone float text, so tips from this panel do
        // not stay after it is hidden.
        m_riseStageEffectRoot.gameObject.SetActive(false);
        PopViewManager.Instance.ClearAloneShowFloatText();
    }

    public void OnUIOpened(params object[] args)
    {
        // args[1] is the window type name. Only the four dialogs this panel opens cause its
        // effects to be hidden.
        string arg = args[1] as string;

        if (arg != Def.eWindowType.ActiveStageCellWindow.ToString() &&
        arg != Def.eWindowType.RiseStageWindow.ToString() &&
        arg != Def.eWindowType.LookOverAllRisedStageWindow.ToString() &&
         arg != Def.eWindowType.ResBuyUseView.ToString())
        {
            return;
        }

        for (int i = 0; i < EffectTransformList.Count;i++ )
        {
            if (null != EffectTransformList[i])
                EffectTransformList[i].localPosition = new Vector3(0, 1000000, 0);
        }
    }

    public void OnUIClosed(params object[] args)
    {
        string arg = args[1] as string;

        if (arg != Def.eWindowType.ActiveStageCellWindow.ToString()&&
        arg != Def.eWindowType.RiseStageWindow.ToString()&&
        arg != Def.eWindowType.LookOverAllRisedStageWindow.ToString()&&
         arg != Def.eWindowType.ResBuyUseView.ToString())
        {
            return;
        }

        for (int i = 0; i < EffectTransformList.Count; i++)
        {
            if (null != EffectTransformList[i])
                EffectTransformList[i].localPosition = new Vector3(0, 0, -10);
        }
    }

    /// <summary>
    /// Releases the cells and destroys every effect in the shared list. Because the list is static,
    /// this also clears effects that were registered by any other instance.
    /// </summary>
    public void Close()
    {
        for (int i = 0; i < m_StageCell.Count; i++)
        {
            m_StageCell[i].Close();
        }

        for (int i = 0; i < EffectTransformList.Count; i++)
        {
            if (null != EffectTransformList[i])
                GameObject.Destroy(EffectTransformList[i].gameObject);
        }
        EffectTransformList.Clear();

        m_riseStageEffectRoot.gameObject.SetActive(false);
        PopViewManager.Instance.ClearAloneShowFloatText();
    }
}
