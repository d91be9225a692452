/*
 * Runs a chapter and level selection screen: it wires the difficulty tabs, the chapter paging
 * buttons and horizontal swipes, and for the chosen chapter rebuilds the level items, the
 * background and a three-box star reward bar. OnAwake finds the child nodes, subscribes to global
 * events and calls SelectBtn for the current difficulty. SelectBtn picks a level record to set the
 * model's CurrentChapter, loads the background, then calls SlideUI(0, type) and Init(type).
 * Chapter paging calls SlideUI(±1) first, then moves CurrentChapter and calls Init. The LevelModel
 * singleton holds the current chapter and difficulty, and the static m_lock blocks input while
 * slides or the detail window are in progress.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaCore;
using YoukiaUnity.Gameplay;
using DG.Tweening;
using YoukiaUnity.Graphics;
using YoukiaUnity.Resource;
using YoukiaUnity.App;
using YoukiaUnity.GUI.Actions;
using YoukiaUnity.GUI.AorUI.events;
using YoukiaUnity.GUI.AorUI.Core;


public class LevelView : GuiTreeController
{
    private AorWindowBase m_AorWindowBase;

    /// <summary>
    /// Filled in OnAwake in the order Normal, Difficulty, purgatory. SelectDifficuty and
    /// UpdateRedPoint index this list by that order.
    /// </summary>
    private List<RedPointPref> m_kRedPoint_Difficulty = new List<RedPointPref>();

    #region 顶部

    private AorButton btnClose;

    private AorButton m_NormalBtn;
    private AorButton m_DifficultyBtn;
    private AorButton m_purgatoryBtn;

    private Transform timesroot;
    private Text residuetimes;

    private Transform pveroot;

    #endregion

    #region 底部

    private List<GameObject> m_stepsList = new List<GameObject>();

    private AorButton m_lastChapterBtn;
    private AorButton m_nextChapterBtn;
    private List<LevelItem> m_LevelItemList = new List<LevelItem>();

    private AorButton m_checkBtn;
    private AorButton m_heroBtn;
    private AorButton m_formatBtn;
    private AorButton m_bagBtn;

    private Text m_ChapterTitle;
    private Text m_tittle;

    private Text m_pve;

    private Transform m_levelRoot;
    private AorRawImage m_backIcon;
    /// <summary>
    /// m_lastRoot and m_nextRoot are two alternating pages for the slide animation, not the
    /// previous and next chapters. m_currentRoot points at whichever of them currently shows the
    /// chapter.
    /// </summary>
    private Transform m_lastRoot;
    private Transform m_currentRoot;
    private Transform m_nextRoot;
    #endregion

    #region Button MiniMap

    private Transform miniMap;

    private Transform m_lastMiniMap;

    private Transform m_Transform;

    #endregion

    private RedPointPref m_kRedPoint_Left;

    private RedPointPref m_kRedPoint_Right;
    #region 成员变量
    private Transform m_armyIcon;

    /// <summary>
    /// Holds the rewardRoot object of each box built by the latest HandleBoxProgress run. A box
    /// click uses it to hide every other box's reward preview.
    /// </summary>
    private List<GameObject> m_BoxRewardRootList = new List<GameObject>();
    #endregion

    private Transform _stepsRoot;

    private Vector3 _destinationPoint = Vector3.zero;

    /// <summary>
    /// Stays null until the LevelDownBox prefab finishes loading. SetDownBox uses null to decide
    /// whether to load the panel or reuse it through the slider's parent.
    /// </summary>
    private Slider m_ProgressBarHandler;

    /// <summary>
    /// Lookups use fixed child paths, so every path below must exist in the window's prefab, or
    /// Find returns null and the following GetComponent call throws.
    /// </summary>
    public override void OnAwake()
    {
        m_Transform = transform;
        m_AorWindowBase = m_Transform.GetComponent<AorWindowBase>();

        // The full-screen mask records the pointer down and up positions, which UpTouch turns into
        // chapter paging swipes.
        m_AorUIEventListener = m_Transform.Find("mask").GetComponent<AorUIEventListener>();
        m_AorUIEventListener.onEventDown.AddListener(DownTouch);
        m_AorUIEventListener.onEventUp.AddListener(UpTouch);

        m_backIcon = m_Transform.Find("fbbg").GetComponent<AorRawImage>();

        m_lastRoot = m_Transform.Find("fbdi/lastRoot");
        m_nextRoot = m_Transform.Find("fbdi/nextRoot");
        m_armyIcon = m_Transform.Find("fbdi/armyIcon");
        _stepsRoot = m_armyIcon.parent.Find("steps/root");

        //---------------------------顶部--------------------------
        timesroot = m_Transform.Find("Top/timesbgback").gameObject.transform;
        residuetimes = m_Transform.Find("Top/timesbgback/times").GetComponent<Text>();

        m_ChapterTitle = m_Transform.Find("Top/tittleBack/ChapterTitle").GetComponent<Text>();
        m_tittle = m_Transform.Find("Top/tittleBack/ChapterTitle/Text").GetComponent<Text>();

        btnClose = m_Transform.Find("TopRight/closeBtn").GetComponent<AorButton>();
        // Clears the remembered level for all three difficulties and the current level item before
        // closing. On the next open, SelectBtn therefore falls back to DestinationItemData.
        btnClose.onClick.AddListener(() =>
        {
            LevelModel.Instance.SetRecordLevelItemData(LevelDifficultyType.Normal, null);
            LevelModel.Instance.SetRecordLevelItemData(LevelDifficultyType.Difficulty, null);
            LevelModel.Instance.SetRecordLevelItemData(LevelDifficultyType.purgatory, null);
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.LevelView);
            LevelModel.Instance.CurrentLevelItemData = null;
        });

        m_pve = m_Transform.Find("Top/Pve/Text").GetComponent<Text>();

        pveroot = m_Transform.Find("Top/Pve").gameObject.transform;

        m_NormalBtn = m_Transform.Find("TopLeft/Normal").GetComponent<AorButton>();
        m_DifficultyBtn = m_Transform.Find("TopLeft/Difficulty").GetComponent<AorButton>();
        m_purgatoryBtn = m_Transform.Find("TopLeft/purgatory").GetComponent<AorButton>();


        // Each difficulty button carries its own red point child. They are added to
        // m_kRedPoint_Difficulty in enum order so that index i matches (int)difficulty.
        RedPointPref _redPointNormal = m_NormalBtn.gameObject.GetChild<RedPointPref>("RedPointPref", true);
        RedPointPref _redPointHard = m_DifficultyBtn.gameObject.GetChild<RedPointPref>("RedPointPref", true);
        RedPointPref _redPointPurga = m_purgatoryBtn.gameObject.GetChild<RedPointPref>("RedPointPref", true);

        m_kRedPoint_Difficulty.Add(_redPointNormal);
        m_kRedPoint_Difficulty.Add(_redPointHard);
        m_kRedPoint_Difficulty.Add(_redPointPurga);
        // Each tab ignores clicks while m_lock is set or when it is already the active difficulty,
        // so a slide is never restarted mid-animation.
        m_NormalBtn.onClick.AddListener(() =>
        {
            if(m_lock)
            {
                return;
            }
            if (LevelModel.Instance.CurrentDiffcultyType == LevelDifficultyType.Normal)return;
            SelectBtn(m_NormalBtn.gameObject, LevelDifficultyType.Normal);
        });

        // Purgatory and Difficulty also require IsAbleToFight for that mode. When it fails, a
        // floating message is shown and the difficulty stays unchanged.
        m_purgatoryBtn.onClick.AddListener(() =>
        {
            if (m_lock)
            {
                return;
            }
            if (LevelModel.Instance.CurrentDiffcultyType == LevelDifficultyType.purgatory) return;

            if (LevelModel.Instance.IsAbleToFight(LevelDifficultyType.purgatory))
            {
                SelectBtn(m_purgatoryBtn.gameObject, LevelDifficultyType.purgatory);     
            }
            else
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("LevelDetailHeroView_9") , 0.5f);
            }

        });

        m_DifficultyBtn.onClick.AddListener(() =>
        {
            if (m_lock)
            {
                return;
            }
            if (LevelModel.Instance.CurrentDiffcultyType == LevelDifficultyType.Difficulty)
            {
                return; 
            }
            if (LevelModel.Instance.IsAbleToFight(LevelDifficultyType.Difficulty))
            {
                SelectBtn(m_DifficultyBtn.gameObject, LevelDifficultyType.Difficulty);
            }else {
                //显示浮动窗口提示：等级不足
                string str = Lang.get ("LevelView_1");
                PopViewManager.Instance.ShowFloatView(str,0.5f);
            }
        });

        // The current difficulty must be one of the three modes. Otherwise _NowBtn stays null and
        // SelectDifficuty fails on target.transform.
        GameObject _NowBtn = null;
        if (LevelModel.Instance.CurrentDiffcultyType == LevelDifficultyType.Normal)
        {
            _NowBtn = m_NormalBtn.gameObject;
        }
        else if (LevelModel.Instance.CurrentDiffcultyType == LevelDifficultyType.Difficulty)
        {
            _NowBtn = m_DifficultyBtn.gameObject;
        }
        else if (LevelModel.Instance.CurrentDiffcultyType == LevelDifficultyType.purgatory)
        {
            _NowBtn = m_purgatoryBtn.gameObject;
        }

        m_levelRoot = m_Transform.Find("Center/levelRoot");

        //---------------------------底部--------------------------
        m_checkBtn = m_Transform.Find("DownRight/check").GetComponent<AorButton>();
        m_checkBtn.gameObject.SetActive(true);
        
        // The purgatory tab is shown only when the player model's GM switch is open. Its click
        // handler stays registered either way.
        m_purgatoryBtn.gameObject.SetActive(PlayerModel.Inst.IsOpenGM(Def.GMType.WineShop_Treasure));
        
        m_lastChapterBtn = m_Transform.Find("Left/Btn").GetComponent<AorButton>();
        m_nextChapterBtn = m_Transform.Find("Right/Btn").GetComponent<AorButton>();
        m_lastChapterBtn.onClick.AddListener(LastChapterBtn);
        m_nextChapterBtn.onClick.AddListener(NextChapterBtn);

        m_kRedPoint_Left = m_lastChapterBtn.gameObject.GetChild<RedPointPref>("RedPointPref", true);
        m_kRedPoint_Right = m_nextChapterBtn.gameObject.GetChild<RedPointPref>("RedPointPref", true);
        // Runs after the chapter buttons and their red points are assigned, because the SlideUI
        // and Init calls it starts read those fields.
        SelectBtn(_NowBtn, LevelModel.Instance.CurrentDiffcultyType);
        GameUtils.JustAddOneButtonEvent(m_checkBtn,CheckDrop);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, PveUpdate);

        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.LevelDetailHeroUpdatetime, OnReceiveLevelDetailUpdate);

        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.LevelDetailHeroUpdateOnAcrossDay, RefreshWillChellenge);

        //---------------------------show LevelDetailWindow--------------------------
        if (LevelModel.Instance.ShowDetailWindow)
        {
            // The flag is consumed so the detail window opens only once. m_lock stays set until
            // the opened window calls _back, which blocks tab and chapter input meanwhile.
            LevelModel.Instance.ShowDetailWindow = false;
            m_lock = true;
            CallBack _back = () =>
            {
                m_lock = false;
            };

            if (LevelModel.Instance.CurrentDiffcultyType == LevelDifficultyType.purgatory)
            {
                ShowWindowManager.Instance.OpenUI((Def.eWindowType.LevelDetailHeroView), _back, LevelModel.Instance.GetTZDiffcultIndex(), LevelModel.Instance.WillChellengeHeroData());
            }
            else
            {
                ShowWindowManager.Instance.OpenUI((Def.eWindowType.LevelDetailWindow), _back);
            }
        }
        // Tells the loading screen it may close now that the view is set up. The background image
        // may still be loading at this point.
        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompleteClose);


        // This listener is registered on Main.Inst.GlobalEvent, while the others are registered on
        // YKApplication's GlobalEvent. OnDestroy removes each one from the same dispatcher it was
        // added to.
        Main.Inst.GlobalEvent.AddEvent(eNameUI.InLevelViewJumpChapter,JumpToAssignChapter);
        base.OnAwake();
    }

    /// <summary>
    /// Shows the remaining attempts as alltime minus curusetime out of alltime. With alltime 5 and
    /// curusetime 5 the remaining 0 is wrapped in red color markup. With curusetime 2 the text gets
    /// 3 and 5 unformatted.
    /// </summary>
    private void OnReceiveLevelDetailUpdate(params System.Object[] args)
    {
         residuetimes.text = LevelModel.Instance.alltime() - LevelModel.Instance.curusetime == 0 ?
                             Lang.get("LevelDetailHeroView_6", String.Format ("<color=#ff0000>{0}</color>", LevelModel.Instance.alltime() - LevelModel.Instance.curusetime), LevelModel.Instance.alltime()) :
                             Lang.get("LevelDetailHeroView_6",LevelModel.Instance.alltime() - LevelModel.Instance.curusetime,LevelModel.Instance.alltime());

    }

    /// <summary>
    /// Expects _Args[0] to be a chapter id whose ToString parses as a long, and _Args[1] to be a
    /// CallBack.
    /// </summary>
    private void JumpToAssignChapter(params System.Object[] _Args)
    {
        long _id = GameUtils.Str2Long(_Args[0].ToString());
        CallBack _back = _Args[1] as CallBack;

        // Jumping to the chapter already shown only runs the callback, which avoids a needless
        // reload.
        if(LevelModel.Instance.CurrentChapter!= null && LevelModel.Instance.CurrentChapter.id == _id)
        {
            _back.Invoke();
            return ; 
        }

        // The callback runs right after Init, before the background and level items finish their
        // asynchronous loads. SlideUI(0) is called without a type, so it takes the non-purgatory
        // path.
        LevelModel.Instance.CurrentChapter = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(_id);
        SlideUI(0);
        Init(); 
        _back.Invoke(); 
    }

    /// <summary>
    /// Switches the whole view to a difficulty. It toggles the top bar between the attempts counter
    /// (purgatory) and the points and chapter title (other modes), updates the tabs, picks the
    /// chapter and starts the background load whose callback rebuilds the page.
    /// </summary>
    private void SelectBtn(GameObject target, LevelDifficultyType type)
    {
        if(type == LevelDifficultyType.purgatory)
        {
            pveroot.gameObject.SetActive(false);
            timesroot.gameObject.SetActive(true);

            OnReceiveLevelDetailUpdate();

            m_ChapterTitle.gameObject.SetActive(false);

            // Entering purgatory stores the watch day in player prefs and broadcasts
            // Level_Purgatory_Open.
            PlayerPrefsManager.Instance.SetPurgatoryWatchDay();
            YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.Level_Purgatory_Open);
        }
        else
        {
            timesroot.gameObject.SetActive(false);
            pveroot.gameObject.SetActive(true);
            m_ChapterTitle.gameObject.SetActive(true);
        }
        SelectDifficuty(target, type);
        LevelItemData _item = null;
        // The chapter comes from the first available record: the remembered item for this
        // difficulty, then CurrentLevelItemData, then DestinationItemData. If all are null,
        // CurrentChapter keeps its previous value.
        LevelItemData _localData = LevelModel.Instance.GetRecordLevelItemData(type);
        if (_localData != null)
        {
            _item = _localData;
        }
        else if (LevelModel.Instance.CurrentLevelItemData != null)
        {
            _item = LevelModel.Instance.CurrentLevelItemData;
        }
        else
        {
            _item = LevelModel.Instance.DestinationItemData;
        }
        if (_item != null) 
        {
            LevelModel.Instance.CurrentChapter = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(_item.config.chapterId);
        }
        //加载关卡信息背景
        m_backIcon.Alpha = 0;
        // The background stays invisible until its image loads. SlideUI and Init run only from
        // this callback, so the page is rebuilt after the background is ready.
        m_backIcon.LoadImage(LevelModel.Instance.CurrentChapter.BackIcon, (AorRawImage img) =>
        {
            m_backIcon.Alpha = 1;
            //让底部背景节点挡住背景界面的事件
            if(this!= null && GetComponent<GraphicDrawObstruction>() == null)
            gameObject.AddComponent<GraphicDrawObstruction>();
            SlideUI(0, type);
            Init(type);
        }, "");
    }

    /// <summary>
    /// Refreshes the points label only for Res_Pve updates. Other resource types are ignored.
    /// </summary>
    private void PveUpdate(params System.Object[] args)
    {
        ResType type = (ResType)args[0];
        if(type == ResType.Res_Pve)
        {
            m_pve.text = PlayerModel.Inst.PvePoint + "/" + PlayerModel.Inst.GetMaxPvePoint();
        }
    }

    void Init(LevelDifficultyType type = LevelDifficultyType.end)
    {
        // The chapter name holds title and subtitle separated by '$'. A name without '$' leaves
        // _len with one element, and _len[1] throws.
        string[] _len = LevelModel.Instance.CurrentChapter.name.Split('$');
        m_ChapterTitle.text = _len[0];
        m_tittle.text = _len[1];
        m_pve.text = PlayerModel.Inst.PvePoint + "/" + PlayerModel.Inst.GetMaxPvePoint();

        //---------------------------显示底部的地图信息--------------------------

        UpdateRedPoint(LevelModel.Instance.CurrentChapter.id);        
        // The bottom nodes are first all shown, then purgatory hides them again. This keeps a
        // later switch back from purgatory from leaving them hidden.
        miniMap = transform.Find("DownLeft");
        miniMap.gameObject.SetActive(true);
        transform.Find("DownRight").gameObject.SetActive(true);
        if (transform.Find("LevelDownBox") != null)
        {
            transform.Find("LevelDownBox").gameObject.SetActive(true);
        }
            
        if(type == LevelDifficultyType.purgatory)
        {
            transform.Find("DownRight").gameObject.SetActive(false);
            miniMap.gameObject.SetActive(false);
            if (transform.Find("LevelDownBox") != null)
            {
                transform.Find("LevelDownBox").gameObject.SetActive(false);
            }
        }
        else
        {
            #region 标题+翻页按钮+关卡节点

            //有上一个章节,有下一个章节
            m_lastChapterBtn.gameObject.SetActive(!LevelModel.Instance.IsTheFirstChapter(LevelModel.Instance.CurrentChapter.id, LevelModel.Instance.CurrentDiffcultyType));
            m_nextChapterBtn.gameObject.SetActive(!LevelModel.Instance.IsTheLastChapter(LevelModel.Instance.CurrentChapter.id, LevelModel.Instance.CurrentDiffcultyType));

            // Only one minimap child is visible at a time. The previously shown one is hidden
            // before the config-named child under DownLeft is looked up. When the chapter has no
            // miniMap name, or no child matches it, none is shown.
            if (m_lastMiniMap != null) m_lastMiniMap.gameObject.SetActive(false);
            //显示小地图
            if (!string.IsNullOrEmpty(LevelModel.Instance.CurrentChapter.miniMap))
            {
                miniMap = transform.Find("DownLeft/" + LevelModel.Instance.CurrentChapter.miniMap);
                if (miniMap != null) { miniMap.gameObject.SetActive(true); m_lastMiniMap = miniMap; }
            }


            // The star box bar is built only for non-purgatory modes.
            SetDownBox();
            #endregion

        }
    }

    /// <summary>
    /// 显示当前关卡箭头
    /// </summary>
    private void ShowLevelItemEffect()
    {
        if (null != this)
        {
            m_armyIcon.gameObject.SetActive(false);
        }
        // Hides the army icon and turns on the arrow effect of the first loaded item whose config
        // id matches DestinationItemData. It is called after every item load, so the arrow appears
        // once the destination's item arrives. DestinationItemData must be non-null.
        LevelItemData _data = LevelModel.Instance.DestinationItemData;
        for (int i = 0; i < m_LevelItemList.Count; i++)
        {
            var _configId = m_LevelItemList[i].CurrentData.config.id;
            if (_configId.Equals(_data.config.id))
            {
                m_LevelItemList[i].ShowEffect(true);
                break;
            }
        }
    }

    /// <summary>
    /// 设置宝箱进度,更新宝箱状态
    /// </summary>
    bool InLoad; 
    /// <summary>
    /// InLoad keeps a second call from starting another prefab load while the first is pending.
    /// Such a call simply returns without updating the boxes.
    /// </summary>
    void SetDownBox()
    {
        if (InLoad) return;
        if (m_ProgressBarHandler == null)
        {
            InLoad = true;

            AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/LevelView/LevelDownBox", (GameObject _panel) =>
            {
                // If the view was destroyed while the prefab was loading, the new panel is
                // destroyed instead of being attached.
                if (this == null || gameObject == null)
                {
                    Destroy(_panel);
                    return;
                }
                _panel.transform.SetParent(transform, false);
                m_ProgressBarHandler = _panel.transform.Find("Slider").GetComponent<Slider>();
                m_ProgressBarHandler.enabled = false;
                HandleBoxProgress(_panel.transform);
                InLoad = false;

            });
        }
        else
        {
            // After the first load the panel is reused: it is found as the slider's parent and its
            // boxes are refreshed in place.
            HandleBoxProgress(m_ProgressBarHandler.transform.parent);
        }
    }

    /// <summary>
    /// Builds the three star boxes for the current chapter. Each box is opened (already claimed in
    /// StarAwardDic), claimable (the star count reaches its threshold) or locked, and a locked box
    /// gets a preview grid of its rewards.
    /// </summary>
    private void HandleBoxProgress( Transform _trans)
    {
        
        
        long chapterId = LevelModel.Instance.CurrentChapter.id;
        int _starCount = LevelModel.Instance.OnGetCurrentChapterStarCount(chapterId);
        ChapterConfig _ChapterConfig = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(chapterId);
        int _needStarCount = _ChapterConfig.needStarCount;

        m_ProgressBarHandler.enabled = false;
        // The chapter progress is scaled by 0.01 for the slider, so a return value of 75 sets the
        // value to 0.75.
        m_ProgressBarHandler.value = LevelModel.Instance.OnChapterProgress(chapterId) * 0.01f;

        Transform _boxRoot = _trans.Find("BoxRoot");
        // Cleared so that the list holds only the three boxes of this run.
        m_BoxRewardRootList.Clear();
        // Boxes are named Box1 to Box3 and map to StarCountArray[0] to StarCountArray[2]. _id
        // copies i so each click closure keeps its own box number.
        for (int i = 1; i < 4; i++)
        {
            int _id = i;
            Transform _root = _boxRoot.Find("Box" + _id);
            AorButton _btn = _root.GetComponent<AorButton>();
            Transform _rewardRoot = _root.transform.Find("rewardRoot");
            m_BoxRewardRootList.Add(_rewardRoot.gameObject);
            _rewardRoot.gameObject.SetActive(false);
            Transform _forbidden = _root.transform.Find("boxIcon/forbidden");
            _forbidden.GetComponent<AorRawImage>().SetGray(true);
            Transform _canopen = _root.transform.Find("boxIcon/canopen");
            Transform _openned = _root.transform.Find("boxIcon/openned");
            Text _text = _root.transform.Find("Text").GetComponent<Text>();
            GameObject _effect = _root.transform.Find("effect").gameObject;

            // The same panel is rebuilt on every Init, so old handlers are removed first.
            // Otherwise each refresh would add another click handler.
            _btn.onClick.RemoveAllListeners();

            _forbidden.gameObject.SetActive(false);
            _canopen.gameObject.SetActive(false);
            _openned.gameObject.SetActive(false);


            int _leftStarCount = _starCount;

            // The shown count is capped at the box threshold. With 14 stars, a threshold of 10
            // shows "10/10" and a threshold of 20 shows "14/20".
            _leftStarCount = _leftStarCount > _ChapterConfig.StarCountArray[i - 1] ? _ChapterConfig.StarCountArray[i - 1] : _leftStarCount;

            _text.text = (_leftStarCount + "/" + _ChapterConfig.StarCountArray[i - 1]);

            _effect.SetActive(false);
            // The box particle effect is spawned once per effect node and kept afterwards. Only
            // its active state changes between refreshes.
            if (_effect.transform.childCount.Equals(0))
            {
                GameUtils.ShowEffectWithCaller("Effect/Ui_effect/baoxiang_effect/baoxiang_effect",0, _effect.transform, this, (go) =>
                {
                    var _particle = go.AddComponent<ParticleHideController>();
                    _particle.rootName = "LevelView";
                    _particle.forbidenCount = true;
                });
            }
            RedPointPref _redPoint = _root.gameObject.GetChild<RedPointPref>("RedPointPref", true);
            _redPoint.InitLevelAward_SpecBox(chapterId, _id);

            // A box counts as opened only when StarAwardDic has this chapter and its list contains
            // this box id. That check comes before the star threshold, so a claimed box never
            // shows as claimable again.
            if (LevelModel.Instance.StarAwardDic.ContainsKey(chapterId) && LevelModel.Instance.StarAwardDic[chapterId].Contains(_id))
            {
                _openned.gameObject.SetActive(true);
            }
            else if (_starCount >= _ChapterConfig.StarCountArray[_id - 1])
            {
                _canopen.gameObject.SetActive(true);
                _effect.SetActive(true);
            }
            else
            {
                _forbidden.gameObject.SetActive(true);
                // The preview grid is emptied first, so repeated refreshes do not stack reward
                // items.
                GridLayoutGroup _grid = _rewardRoot.transform.Find("grid").GetComponent<GridLayoutGroup>();
                _grid.transform.ClearChildren();
                ChapterStarAwardsConfig _ChapterStarAwardsConfig = null;

                ChapterStarAwardsConfig[] _array = ConfigManager.Instance.GetConfigDic<ChapterStarAwardsConfig>();
                for (int f = 0; f < _array.Length; f++)
                {
                    // The preview config must match the chapter, the box number as its gear and
                    // the box threshold as its starNum. The first match is used, and with no match
                    // the grid stays empty.
                    if (_array[f].chapterId == LevelModel.Instance.CurrentChapter.id && i == GameUtils.Str2Int(_array[f].gear) && _ChapterConfig.StarCountArray[_id - 1] == GameUtils.Str2Int(_array[f].starNum))
                    {
                        _ChapterStarAwardsConfig = _array[f];
                        break;
                    }
                }
				
				if(_ChapterStarAwardsConfig!= null)
				{
					for (int k = 0; k < _ChapterStarAwardsConfig.awards.Length; k++)
					{
						// Awards whose first field is one of the two listed ids are left out of
						// the preview. The rest are loaded as prop items at 0.75 scale.
						if (!_ChapterStarAwardsConfig.awards[k][0].Equals("90701") && !_ChapterStarAwardsConfig.awards[k][0].Equals("90005"))
						{
                            int _indexK = k;
							ItemPref.LoadPref((_award) =>
							{
                                if (this == null)
                                {
                                    return;
                                }
                                if (null == this && null != _award)
                                {
									Destroy(_award);
									
                                }
								
								ItemPref _pref = _award.GetComponent<ItemPref>();
								_pref.SetData(ItemData.GetNewItemData(_ChapterStarAwardsConfig.awards[_indexK][0]));
                                _award.SetActive(true);
								_award.transform.localScale = Vector3.one * 0.75f;
							}, _grid.transform, ItemPref.ItemPrefType.prop);
						}
					}
				}
            }

            // _starCount is captured when the boxes are built, so a click compares against the
            // stars counted at the last refresh.
            _btn.onClick.AddListener(() =>
            {
                if (!LevelModel.Instance.StarAwardDic.ContainsKey(chapterId) || !LevelModel.Instance.StarAwardDic[chapterId].Contains(_id))
                {

                    //判断能否领取，星数足够就领取，不足就显示宝箱奖励内容
                    if (_starCount >= _ChapterConfig.StarCountArray[_id - 1])
                    {
                        // Claims the box on the server. The reply is parsed into awards and shown,
                        // then the box is recorded locally as claimed, its icons switch to opened,
                        // and Level_AwardUpdate is broadcast.
                        GameNetBase.getNet<LevelNet>().StarAward((int)chapterId, _id, (object obj) =>
                        {
                            ErlArray _array = obj as ErlArray;
                            List<AwardData> _awards = PlayerModel.Inst.ParseAward(_array, 2);
                            GetAwardManager.Instance.ShowGetAwardWindow(_awards);

                            // The chapter's claim list is created on the first claim, so later
                            // ContainsKey checks succeed.
                            if (!LevelModel.Instance.StarAwardDic.ContainsKey(chapterId))
                            {
                                LevelModel.Instance.StarAwardDic.Add(chapterId, new List<int>());
                            }
                            LevelModel.Instance.StarAwardDic[chapterId].Add(_id);
                            _canopen.gameObject.SetActive(false);
                            _effect.SetActive(false);
                            _openned.gameObject.SetActive(true);
                            _redPoint.InitLevelAward_SpecBox(chapterId, _id);
                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.Level_AwardUpdate);
                        });
                    }
                    else
                    {
                        // A box without enough stars toggles its own reward preview and hides
                        // every other box's preview, so at most one preview is open.
                        for (int j = 0; j < m_BoxRewardRootList.Count; j++)
                        {
                            if (m_BoxRewardRootList[j].transform.parent == _btn.transform)
                            {
                                _rewardRoot.gameObject.SetActive(!_rewardRoot.gameObject.activeInHierarchy);
                            }
                            else
                            {
                                m_BoxRewardRootList[j].SetActive(false);
                            }
                        }
                    }
                }
            });
        }
    }

    private void SingleBoxHandle()
    {

    }

    /// <summary>
    /// Stores the difficulty in the model and moves the select marker to the target tab. The red
    /// point loop hides the point on the active tab and shows it on the other two.
    /// </summary>
    private void SelectDifficuty(GameObject target, LevelDifficultyType difficulty)
    {
        LevelModel.Instance.CurrentDiffcultyType = difficulty;
        m_NormalBtn.transform.Find("select").gameObject.SetActive(false);
        m_DifficultyBtn.transform.Find("select").gameObject.SetActive(false);
        m_purgatoryBtn.transform.Find("select").gameObject.SetActive(false);
        m_NormalBtn.transform.Find("flag1").gameObject.SetActive(true);
        m_purgatoryBtn.transform.Find("flag1").gameObject.SetActive(true);
        m_DifficultyBtn.transform.Find("flag1").gameObject.SetActive(true);
        target.transform.Find("select").gameObject.SetActive(true);
        target.transform.Find("flag").gameObject.SetActive(true);
        target.transform.Find("flag1").gameObject.SetActive(true);

        for (int i = 0; i < m_kRedPoint_Difficulty.Count; i++)
        {
            if (i == (int)difficulty)
            {
                m_kRedPoint_Difficulty[i].Hide();
                
            }else
            {
                m_kRedPoint_Difficulty[i].Show();
            }
            
        }
    }

    /// <summary>
    /// Ignores the click when there is no previous chapter (lastCId 0) or a slide is running.
    /// </summary>
    void LastChapterBtn()
    {
        if (LevelModel.Instance.CurrentChapter.lastCId.Equals(0) || m_lock)
        {
            return;
        }
        // SlideUI runs before CurrentChapter is reassigned, so it reads LastChapter while
        // CurrentChapter still names the chapter being left. The new chapter is stored locally
        // only if it is activated.
        SlideUI(-1);
        LevelModel.Instance.CurrentChapter = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(LevelModel.Instance.CurrentChapter.lastCId);
        if (LevelModel.Instance.IsThisChapterActived(LevelModel.Instance.CurrentChapter.id))
        {
            LevelModel.Instance.OnRecordCurrentChapterIdForLocal(LevelModel.Instance.CurrentChapter);
        }
        Init();

       
    }

    /// <summary>
    /// Stepping forward also requires the next chapter to be activated. Otherwise a floating
    /// message is shown and nothing moves.
    /// </summary>
    void NextChapterBtn()
    {
        if (LevelModel.Instance.CurrentChapter.nextCId.Equals(0) || m_lock)
        {
            return;
        }

        if (!LevelModel.Instance.IsThisChapterActived(LevelModel.Instance.CurrentChapter.nextCId))
        {
            string _str2 = Lang.get("LevelView_2");
            PopViewManager.Instance.ShowFloatView(_str2, 0.5f);
            return;
        }

        // Same order as LastChapterBtn: slide first, using NextChapter, then switch CurrentChapter
        // and call Init.
        SlideUI(1);

        LevelModel.Instance.CurrentChapter = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(LevelModel.Instance.CurrentChapter.nextCId);
        if (LevelModel.Instance.IsThisChapterActived(LevelModel.Instance.CurrentChapter.id))
        {
            LevelModel.Instance.OnRecordCurrentChapterIdForLocal(LevelModel.Instance.CurrentChapter);
        }
        Init();

    }

    /// <summary>
    /// Direction 1 pages forward, -1 pages back, and 0 redraws in place without animation. Each
    /// path loads the chapter background (Alpha texture cached first, then the RGB image) and
    /// creates the level items once the image is ready.
    /// </summary>
    void SlideUI(int direction,LevelDifficultyType CurChooseType = LevelDifficultyType.end)
    {
        //当前章节中的关卡元素
        if (CurChooseType == LevelDifficultyType.purgatory)
        {
            // In purgatory both paging buttons stay hidden. Otherwise both are shown here, and
            // Init later hides whichever one does not apply.
            m_lastChapterBtn.gameObject.SetActive(false);
            m_nextChapterBtn.gameObject.SetActive(false);
        }
        else
        {
            m_lastChapterBtn.gameObject.SetActive(true);
            m_nextChapterBtn.gameObject.SetActive(true);
            // If the drop view is on, CheckDrop toggles it off before the old items are dropped.
            if(m_CheckDrop)
            {
                CheckDrop();
            }
            for (int i = 0; i < m_LevelItemList.Count; i++)
            {
                m_LevelItemList[i].OnHideReward();
                m_LevelItemList[i].ShowEffect(false);
            }
        }
        // The old items are forgotten before the new ones load. CreateLevelItemes then fills the
        // list again as each item arrives.
        m_LevelItemList.Clear();
        _stepsRoot.gameObject.SetActive(false);
        m_armyIcon.gameObject.SetActive(false);
        float _duration = 1.0f;
        // Set for every direction. Directions ±1 clear it through delaySetLock after the 1 second
        // tween, and direction 0 clears it in the image callback.
        m_lock = true;
        if (direction.Equals(1))
        {
            // The shown page moves from x 0 to -1280 while the other page starts at +1280 and
            // moves to 0. m_currentRoot then points at the incoming page, so the two roots
            // alternate on each slide.
            if (m_currentRoot == m_lastRoot)
            {
                m_lastRoot.localPosition = new Vector3(0, 0, 0);
                m_nextRoot.localPosition = new Vector3(1280, 0, 0);
                m_lastRoot.DOLocalMove(new Vector3(-1280, 0, 0), _duration, true);
                m_nextRoot.DOLocalMove(new Vector3(0, 0, 0), _duration, true);
                m_currentRoot = m_nextRoot;
            }
            else if (m_currentRoot == m_nextRoot)
            {
                m_lastRoot.localPosition = new Vector3(1280, 0, 0);
                m_nextRoot.localPosition = new Vector3(0, 0, 0);
                m_nextRoot.DOLocalMove(new Vector3(-1280, 0, 0), _duration, true);
                m_lastRoot.DOLocalMove(new Vector3(0, 0, 0), _duration, true);
                m_currentRoot = m_lastRoot;
            }
            // Unlocks once the tween duration has passed, whether or not the background has
            // finished loading.
            Invoke("delaySetLock", _duration);
            string[] _temp1 = LevelModel.Instance.NextChapter.icon.Split('/');
            // The image name is the last path segment of the icon plus "_RGB". For example,
            // "a/b/c" gives "c_RGB".
            string iconName = _temp1[_temp1.Length - 1] + "_RGB";
            AorImage _back = m_currentRoot.Find("back").GetComponent<AorImage>();
            // 背景图片校准
            _back.transform.localPosition = new Vector2(LevelModel.Instance.NextChapter.localPosition[0], LevelModel.Instance.NextChapter.localPosition[1]);
            Transform _levelRoot =  m_currentRoot.Find("levelRoot");

            List<LevelItemData> _list = LevelModel.Instance.OnGetLevelesByChapter(LevelModel.Instance.CurrentDiffcultyType, LevelModel.Instance.NextChapter.id);
            _levelRoot.ClearChildren();
            string _icon = LevelModel.Instance.NextChapter.icon;
            Main.Inst.GetManager<ResourcesManager>().CacheObject(_icon + "_Alpha",typeof(Texture),
                (obj=>
                    {
            _back.LoadImage(_icon + "_RGB", iconName, (AorImage image) => 
            {
                CreateLevelItemes(_levelRoot, _list);
            },_icon);
                    }), false);
        }
        else if (direction.Equals(0))
        {
            // Direction 0 always resets to m_lastRoot at x 0, with m_nextRoot parked at +1280, so
            // the next forward slide starts from a known layout.
            m_currentRoot = m_lastRoot;
            m_lastRoot.localPosition = new Vector3(0, 0, 0);
            m_nextRoot.localPosition = new Vector3(1280, 0, 0);
            string _icon = LevelModel.Instance.CurrentChapter.icon;
            string[] _temp1 =LevelModel.Instance.CurrentChapter.icon.Split('/');
            string iconName = _temp1[_temp1.Length - 1] + "_RGB";
            AorImage _back = m_currentRoot.Find("back").GetComponent<AorImage>();

            // RandomChaperSid()[0] is read on every direction 0 call. Its chapter supplies the
            // background only in purgatory.
            ChapterConfig _purConfig = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(LevelModel.Instance.RandomChaperSid()[0].config.chapterId);
            if (CurChooseType == LevelDifficultyType.purgatory)
            {
                _icon = _purConfig.icon;
                _back.transform.localPosition = new Vector2(_purConfig.localPosition[0], _purConfig.localPosition[1]);
                _temp1 = _purConfig.icon.Split('/');
                iconName = _temp1[_temp1.Length - 1] + "_RGB";
            }
            else
            {
                _temp1 = LevelModel.Instance.CurrentChapter.icon.Split('/');
                iconName = _temp1[_temp1.Length - 1] + "_RGB";
                _icon = LevelModel.Instance.CurrentChapter.icon;
                _back.transform.localPosition = new Vector2(LevelModel.Instance.CurrentChapter.localPosition[0], LevelModel.Instance.CurrentChapter.localPosition[1]);
            }
            Transform _levelRoot = m_currentRoot.Find("levelRoot");
            List<LevelItemData> _list = LevelModel.Instance.OnGetLevelesByChapter(LevelModel.Instance.CurrentDiffcultyType, LevelModel.Instance.CurrentChapter.id);
            _levelRoot.ClearChildren();
            Main.Inst.GetManager<ResourcesManager>().CacheObject(_icon + "_Alpha", typeof(Texture),
                (obj =>
                    {
            _back.LoadImage(_icon + "_RGB", iconName, (AorImage img) => {
                        // Here the lock is released only after the background has loaded.
                        m_lock = false;
                        CreateLevelItemes(_levelRoot, _list, CurChooseType);
                    },_icon);
                    }), false);
        }
        else if (direction.Equals(-1))
        {
            // Mirror of the forward slide: the shown page leaves to +1280 and the other page
            // enters from -1280.
            if (m_currentRoot == m_lastRoot)
            {
                m_lastRoot.localPosition = new Vector3(0, 0, 0);
                m_nextRoot.localPosition = new Vector3(-1280, 0, 0);
                m_lastRoot.DOLocalMove(new Vector3(1280, 0, 0), _duration, true);
                m_nextRoot.DOLocalMove(new Vector3(0, 0, 0), _duration, true);
                m_currentRoot = m_nextRoot;
            }
            else if (m_currentRoot == m_nextRoot)
            {
                m_lastRoot.localPosition = new Vector3(-1280, 0, 0);
                m_nextRoot.localPosition = new Vector3(0, 0, 0);
                m_nextRoot.DOLocalMove(new Vector3(1280, 0, 0), _duration, true);
                m_lastRoot.DOLocalMove(new Vector3(0, 0, 0), _duration, true);
                m_currentRoot = m_lastRoot;
            }
            Invoke("delaySetLock", _duration);

            string[] _temp1 = LevelModel.Instance.LastChapter.icon.Split('/');
            string _name = _temp1[_temp1.Length-1] + "_RGB";
            AorImage _back = m_currentRoot.Find("back").GetComponent<AorImage>();
            // 背景图片校准
            _back.transform.localPosition = new Vector2(LevelModel.Instance.LastChapter.localPosition[0], LevelModel.Instance.LastChapter.localPosition[1]);
            Transform _levelRoot = m_currentRoot.Find("levelRoot");
            List<LevelItemData> _list = LevelModel.Instance.OnGetLevelesByChapter(LevelModel.Instance.CurrentDiffcultyType, LevelModel.Instance.LastChapter.id);
            _levelRoot.ClearChildren();
            string _icon = LevelModel.Instance.LastChapter.icon;
            Main.Inst.GetManager<ResourcesManager>().CacheObject(_icon + "_Alpha", typeof(Texture),
                (obj =>
                    {
            _back.LoadImage(_icon + "_RGB", _name, (AorImage image) => {
                        CreateLevelItemes(_levelRoot, _list);
                    },_icon);}), false);
        }
    }

    /// <summary>
    /// Loads one pooled levelItem prefab per entry of _list. Each loaded item is parented to _root,
    /// placed, initialized with its index and hidden-reward state, and added to m_LevelItemList.
    /// </summary>
    void CreateLevelItemes(Transform _root, List<LevelItemData> _list,LevelDifficultyType CurChooseType = LevelDifficultyType.end)
    {
        _root.ClearChildren();
        for (int j = 0; j < _list.Count; j++)
        {
            int _index = j;
            // If the view is gone when the prefab arrives, the instance is destroyed rather than
            // attached.
            AorUIAssetLoader.LoadPrefabFromPool("TSUprefabs/LevelView/levelItem", (_go) =>
            {
                if (null == this)
                {
                    Destroy(_go);
                    return;
                }
                _go.transform.SetParent(_root, true);
                _go.transform.localScale = Vector3.one;
                // In purgatory the item position comes from the same index in RandomChaperSid(),
                // while its data still comes from _list. Other modes use the positions from
                // _list's own config.
                if (LevelModel.Instance.CurrentDiffcultyType == LevelDifficultyType.purgatory)
                {
                    (_go.transform as RectTransform).localPosition = new Vector3(LevelModel.Instance.RandomChaperSid()[_index].config.positionX, LevelModel.Instance.RandomChaperSid()[_index].config.positionY, 0);
                }
                else {
                    (_go.transform as RectTransform).localPosition = new Vector3(_list[_index].config.positionX, _list[_index].config.positionY, 0);
                }   
                LevelItem _pref = _go.GetComponent<LevelItem>();
                _pref.OnInitData(_list[_index], this, _index,CurChooseType);
                m_LevelItemList.Add(_pref);
                _pref.OnHideReward();
                ShowLevelItemEffect();
            });
        }
    }

    /// <summary>
    /// Target of the Invoke("delaySetLock") calls in SlideUI.
    /// </summary>
    private void delaySetLock()
    {
        m_lock = false;
    }

    /// <summary>
    /// Refreshes the three difficulty red points and the paging arrows' red points, which reflect
    /// rewards in chapters before and after chapterId.
    /// </summary>
    void UpdateRedPoint(long chapterId)
    {
        m_kRedPoint_Difficulty[0].InitLevelAward_Difficulty(LevelDifficultyType.Normal);
        m_kRedPoint_Difficulty[1].InitLevelAward_Difficulty(LevelDifficultyType.Difficulty);
        m_kRedPoint_Difficulty[2].InitLevelAward_Difficulty(LevelDifficultyType.purgatory);

        m_kRedPoint_Left.InitLevelAward_Before(chapterId);

        m_kRedPoint_Right.InitLevelAward_After(chapterId);


    }

    AorUIEventListener m_AorUIEventListener;
    /// <summary>
    /// Static, so the lock is shared by every LevelView instance. It gates the tabs, chapter
    /// buttons and swipes.
    /// </summary>
    public static bool m_lock;
    private Vector2 m_startPosition;
    private Vector2 m_endPosition;

    void DownTouch(GameObject go, PointerEventData pd)
    {
        m_startPosition = pd.position;
    }

    /// <summary>
    /// A swipe pages only when the horizontal travel exceeds 200. For example, a swipe from x 500
    /// to x 250 gives -250, a leftward swipe that goes to the next chapter. A swipe from 500 to 650
    /// gives 150 and is ignored.
    /// </summary>
    void UpTouch(GameObject go, PointerEventData pd)
    {
        float _moveValue = 200; 
        m_endPosition = pd.position;
        float _moveX = m_endPosition.x - m_startPosition.x;
        if (Mathf.Abs(_moveX)> _moveValue)
        {
            //向左滑
            if (_moveX < 0)
            {
                NextChapterBtn();
            }else  //向右滑
            {
                LastChapterBtn();
            }
        }
        m_startPosition = Vector3.zero;
        m_endPosition = Vector3.zero;

    }



    /// <summary>
    /// Removes each global event listener added in OnAwake from the dispatcher it was added to, and
    /// asks for the background music to change.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, PveUpdate);

        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.InLevelViewJumpChapter, JumpToAssignChapter);

        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.NeedChangeBGMusic);

        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.LevelDetailHeroUpdatetime, OnReceiveLevelDetailUpdate);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.LevelDetailHeroUpdateOnAcrossDay, RefreshWillChellenge);

    }

    /// <summary>
    /// Fires on the cross-day event. It rebuilds the page only while purgatory is the active mode.
    /// </summary>
    private void RefreshWillChellenge(params object[] args)
    {
        if (LevelModel.Instance.CurrentDiffcultyType == LevelDifficultyType.purgatory)
        {
            SelectBtn(m_purgatoryBtn.gameObject, LevelDifficultyType.purgatory);
        }
    }

    /// <summary>
    /// Toggles whether the level items show their drop rewards. SlideUI turns it back off before
    /// replacing the items.
    /// </summary>
    bool m_CheckDrop = false; 
    void CheckDrop()
    {
        // Each call flips the flag, updates the button label, and shows or hides the rewards on
        // every current item to match.
        m_CheckDrop = !m_CheckDrop; 
        Text _checkText = m_checkBtn.transform.Find("Text").GetComponent<Text>();
        
        
        _checkText.text = m_CheckDrop ? Lang.get("LevelView_3") : Lang.get("LevelView_4"); 

        for (int i = 0; i < m_LevelItemList.Count; i++)
        {
            if(m_CheckDrop)
            {
                m_LevelItemList[i].OnShowReward();
            }else {
                m_LevelItemList[i].OnHideReward();
            }
        }
    }

}
