/*
 * Runs a worship window with four resource tabs: Forage, Wood, Mineral and Iron, in ShowList
 * order. Each tab is backed by a SpecWorship vessel whose index matches the tab index.
 * Initialization builds the vessels and tabs, asks the server for counts and schedules a refresh.
 * Switching tabs writes WorshipModel.Instance.CurOpType, which every later step reads to find the
 * active vessel. A worship click goes through WorshipModel to the server; the reply stores the
 * award array in m_nAwardData, plays the vessel's effect chain and shows a mask that lets the
 * player skip it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using YoukiaCore;
using YoukiaUnity.GUI;

internal class WorshipController : GuiTreeController
{
    /// <summary>
    /// Maps a type to a title sprite name in atlasPath; for example Wood yields "title_2" and Iron
    /// yields "title_1". A type outside the four cases returns the bare prefix "title_".
    /// </summary>
    public string GetTypeTitleIconName(WorshipResType type)
    {
        string result = "title_";
        switch (type)
        {
            case WorshipResType.Forage:
                result += "3";
                break;

            case WorshipResType.Wood:
                result += "2";
                break;

            case WorshipResType.Mineral:
                result += "4";
                break;

            case WorshipResType.Iron:
                result += "1";
                break;
        }
        return result;
    }

    /// <summary>
    /// Caches child widgets and wires the buttons once. The paths are fixed child names, so
    /// renaming a child in the prefab makes the matching Find return null and the GetComponent call
    /// after it throw.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();

        AorButton closeButton = GameUtils.GetChild<AorButton>(gameObject, "closeBtn");
        closeButton.onClick.AddListener(() => ShowWindowManager.Instance.CloseUI(Def.eWindowType.WorshipWindow));

        Transform info = transform.Find("Info");
        childTitle = info.Find("Title").GetComponent<AorImage>();
        m_btnWorship = info.Find("Btn_Worship").GetComponent<AorButton>();
        m_btnWorship.onClick.AddListener(OnBtnWorshipClick);

        pageMan = transform.Find("LeftPageTagPref").GetComponent<PageTagManager>();
        text_times = info.Find("Times").GetComponent<Text>();
        text_free = m_btnWorship.transform.Find("Free").GetComponent<Text>();
        text_cost = m_btnWorship.transform.Find("Cost").GetComponent<Text>();

        mDesc1 = transform.Find("Desc1").GetComponent<Text>();
        mDesc2 = transform.Find("Desc2").GetComponent<Text>();

        m_btnMask = GameUtils.GetChild<AorButton>(gameObject, "EffectMask");
        // The mask covers the vessel while an effect plays; clicking it skips straight to the
        // final award step.
        m_btnMask.onClick.AddListener(OnBtnMaskClick);

        m_imgBg = GameUtils.GetChild<AorRawImage>(gameObject, "Background/Img_Bg");
    }

    /// <summary>
    /// Vessels are created before pageMan.InitData registers OnTagChange, which indexes
    /// m_kWorshipList. The red points come from the tab objects, so they can only be built after
    /// InitData.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();

        m_imgBg.LoadImage("Textures/bg/BG_1");
        // Child i under Info/Vessel is paired with ShowList[i]. The m_kWorshipList[i] indexing
        // requires the list to start empty.
        for (int i = 0; i < 4; ++i)
        {
            GameObject obj = GameUtils.GetChild(gameObject, string.Format("Info/Vessel/{0}", i));
            SpecWorship worship = new SpecWorship(obj, this);
            m_kWorshipList.Add(worship);
            m_kWorshipList[i].Init(ShowList[i]);
        }
        ReqWorshipInfo();
        // Refreshes counts again after the delay returned by GetSecondsToSpecDay(0, 0, 1);
        // OnDestroy removes this timer through the same delegate.
        int sec = GameUtils.GetSecondsToSpecDay(0, 0, 1);
        TimerManager.AddTimer(sec, ReqWorshipInfo);
        List<string> nameList = WorshipModel.Instance.WorshipTypeListToNameList(ShowList);
        List<string> iconList = WorshipModel.Instance.WorshipTypeListToIconList(ShowList);

        int curOpIndex = ShowList.IndexOf(WorshipModel.Instance.CurOpType);
        pageMan.InitData(nameList, iconList, iconList, OnTagChange, null, new Vector2(0, -110), 0, false, "Ui/Common_New/Common_New_RGB");

        List<GameObject> objs = pageMan.GetTagObjects();
        // Tags are built from ShowList, so tag i stands for ShowList[i] and gets a red point bound
        // to that type.
        for (int i = 0; i < objs.Count; ++i)
        {
            RedPointPref redPointPref = GameUtils.GetChild<RedPointPref>(objs[i], "RedPointPref");
            m_kRedPoints.Add(redPointPref);
            m_kRedPoints[i].InitWorshipFreeTimeByType(ShowList[i]);
        }

        // Re-enables the global button flag and the main-scene click flag.
        AorButton.IsDisableAllBtn = false;
        MainSceneView.IsMainSceneCanClick = true;
    }

    /// <summary>
    /// Resets CurOpType to Forage, so the next opening reads Forage, and stops the refresh timer.
    /// It then clears every vessel's effect before flushing any award still held, so an interrupted
    /// animation still passes its award to AddAwardToBag.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        WorshipModel.Instance.CurOpType = WorshipResType.Forage;
        TimerManager.RemoveTimer(ReqWorshipInfo);
        for (int i = 0; i < m_kWorshipList.Count; ++i)
        {
            m_kWorshipList[i].ClearEffect();
        }
        AddAwardToBag();
    }

    /// <summary>
    /// Called with the new tab index. Shows only the vessel at that index and redraws the labels
    /// for the newly selected type.
    /// </summary>
    private void OnTagChange(int index, GameObject newobj , GameObject oldobj)
    {
        WorshipModel.Instance.CurOpType = ShowList[index];
        for (int i = 0; i < m_kWorshipList.Count; ++i)
        {
            if (index == i)
            {
                m_kWorshipList[i].Show();
            }
            else
            {
                m_kWorshipList[i].Hide();
            }
        }
        UpdateWorshipInfo();
    }

    /// <summary>
    /// Asks the server for counts; the reply callback redraws the labels from WorshipModel.
    /// </summary>
    private void ReqWorshipInfo()
    {
        GameNetBase.getNet<WorshipNet>().SendWorshipGetInfo(() => { UpdateWorshipInfo(); });
    }

    /// <summary>
    /// Redraws everything for CurOpType from WorshipModel. With remainTime 0 both the free and cost
    /// labels hide; otherwise exactly one shows, and it is the free label while freeTime is
    /// positive. For example, freeTime 0 and remainTime 3 show the cost label, and the times line
    /// reads the localized prefix followed by "3/" and GetMaxTime.
    /// </summary>
    private void UpdateWorshipInfo()
    {
        WorshipResType curType = WorshipModel.Instance.CurOpType;
        childTitle.LoadImage(atlasPath, GetTypeTitleIconName(curType));
        int freeTime = WorshipModel.Instance.GetFreeTime(curType);
        int remainTime = WorshipModel.Instance.GetRemainTime(curType);
        int sumTime = WorshipModel.Instance.GetMaxTime();
        text_free.gameObject.SetActive(freeTime > 0 && remainTime > 0);
        text_cost.gameObject.SetActive(freeTime <= 0 && remainTime > 0);
        text_times.text = string.Format("{0}{1}/{2}", Lang.get("Common_TodayRemainTime"), remainTime, sumTime);
        int[] nextLvMount;
        int baseS = WorshipModel.Instance.GetCurrentWorshipBaseMountByType(curType, out nextLvMount);
        mDesc1.text = Lang.get("Worship_Desc1", new object[] { ColorTools.HandlerTextAddColor(Def.GreenColor, baseS.ToString()) });
        // nextLvMount is null once the player has reached the last level tier, which blanks the
        // second description. Otherwise it holds the next tier's level threshold and its amount.
        mDesc2.text = null == nextLvMount ? "" : Lang.get("Worship_Desc2", new object[] {
                                                                                    nextLvMount[0],
                                                                                    ColorTools.HandlerTextAddColor(Def.GreenColor, nextLvMount[1].ToString())
                                                                                });
        // The cost text is only rewritten when no free worship is left; while the label is hidden
        // it keeps its old value.
        if (freeTime <= 0)
        {
            long cost = WorshipModel.Instance.GetWorshipCost(curType);
            text_cost.text = cost.ToString();
        }

        // Hides the red point on the active tab and calls Show on every other tab's red point.
        for (int i = 0; i < m_kRedPoints.Count; ++i)
        {
            if (curType == ShowList[i])
            {
                m_kRedPoints[i].Hide();
            }
            else
            {
                m_kRedPoints[i].Show();
            }
        }
    }

    /// <summary>
    /// Callback from WorshipModel after the server accepts a worship; mul is the reward multiplier.
    /// The award array must be stored before PlayerEffect runs, because PlayerEffect copies it from
    /// this field.
    /// </summary>
    private void ReceiveWorshipSucceed(int mul, ErlArray datas)
    {
        int curOpIndex = ShowList.IndexOf(WorshipModel.Instance.CurOpType);
        m_nAwardData = datas;
        m_kWorshipList[curOpIndex].PlayerEffect(mul);
        UpdateWorshipInfo();
        // Re-enables the mask button, because OnBtnMaskClick disables it after one use; each
        // effect can therefore be skipped once.
        m_btnMask.gameObject.SetActive(true);
        m_btnMask.enabled = true;
    }

    private void HideEffectMask()
    {
        m_btnMask.gameObject.SetActive(false);
    }

    /// <summary>
    /// Parses the held award with mode 2, then clears the field so a second call adds nothing.
    /// Called from ShowGetAward and OnDestroy.
    /// </summary>
    private void AddAwardToBag()
    {
        if (m_nAwardData != null)
        {
            PlayerModel.Inst.ParseAward(m_nAwardData, 2);
            m_nAwardData = null;
        }
    }

    /// <summary>
    /// Skips the active vessel's animation. The mask stays visible but disabled until ShowGetAward
    /// or ClearEffect hides it.
    /// </summary>
    private void OnBtnMaskClick()
    {
        int curOpIndex = ShowList.IndexOf(WorshipModel.Instance.CurOpType);
        m_kWorshipList[curOpIndex].ShowAwardFinally();
        m_btnMask.enabled = false;
    }

    /// <summary>
    /// Sends the request for CurOpType. The model checks counts and currency itself and calls back
    /// only after a server reply.
    /// </summary>
    private void OnBtnWorshipClick()
    {
        WorshipModel.Instance.SendWorshipExecuse(WorshipModel.Instance.CurOpType,
                                                  (int mul, ErlArray awards) => ReceiveWorshipSucceed(mul, awards));
    }

    #region SpecWorship
    /// <summary>
    /// Represents one vessel: its background, harvest image and effect root. The effect chain is
    /// driven by m_bIsShowAnimation: each asynchronous load and timer step checks it and drops its
    /// work once ClearEffect or ShowAwardFinally has set it false.
    /// </summary>
    private class SpecWorship
    {
        List<AwardData> m_nAwardList = new List<AwardData>();
        GameObject m_objItem;
        WorshipController m_parent;
        GameObject m_objEffectRoot;
        GameObject m_objBg;
        GameObject m_objHarvest;
        const string mMulEffectPath = "Effect/Ui_effect/jisi_effect/MulWordEffect";

        string m_strPlayerEffect_1;
        string m_strPlayerEffect_2;
        bool m_bIsShowAnimation;
        ErlArray m_nAwardData;
        AorRawImage m_imgBg_1;
        AorRawImage m_imgBg_2;
        public SpecWorship(GameObject obj, WorshipController parent)
        {
            m_objItem = obj;
            m_parent = parent;
            m_objBg = GameUtils.GetChild(m_objItem, "Bg");
            m_objHarvest = GameUtils.GetChild(m_objItem, "Harvest");
            m_objEffectRoot = GameUtils.GetChild(m_objItem, "Effect");
            m_imgBg_1 = GameUtils.GetChild<AorRawImage>(m_objItem, "Bg");
            m_imgBg_2 = GameUtils.GetChild<AorRawImage>(m_objItem, "Harvest");
        }

        /// <summary>
        /// Chooses the two effect prefab paths and the two images for the type. A type outside the
        /// four leaves the effect paths null.
        /// </summary>
        public void Init(WorshipResType type)
        {
            if (type == WorshipResType.Forage)
            {
                m_strPlayerEffect_1 = "Effect/Ui_effect/jisi_effect/nongyeding_effect";
                m_strPlayerEffect_2 = "Effect/Ui_effect/jisi_effect/nongyedingxingguang_effect";
                m_imgBg_1.LoadImage("Textures/Worship/Forage_2");
                m_imgBg_2.LoadImage("Textures/Worship/Forage_1");
            }
            else if (type == WorshipResType.Wood)
            {
                m_strPlayerEffect_1 = "Effect/Ui_effect/jisi_effect/muyeding_effect";
                m_strPlayerEffect_2 = "Effect/Ui_effect/jisi_effect/muyedingxingguang_effect";
                m_imgBg_1.LoadImage("Textures/Worship/Wood_2");
                m_imgBg_2.LoadImage("Textures/Worship/Wood_1");
            }
            else if (type == WorshipResType.Mineral)
            {
                m_strPlayerEffect_1 = "Effect/Ui_effect/jisi_effect/shiyeding_effect";
                m_strPlayerEffect_2 = "Effect/Ui_effect/jisi_effect/shiyedingxingguang_effect";
                m_imgBg_1.LoadImage("Textures/Worship/Mineral_2");
                m_imgBg_2.LoadImage("Textures/Worship/Mineral_1");
            }
            else if (type == WorshipResType.Iron)
            {
                m_strPlayerEffect_1 = "Effect/Ui_effect/jisi_effect/kuangyeding_effect";
                m_strPlayerEffect_2 = "Effect/Ui_effect/jisi_effect/kuangyedingxingguang_effect";
                m_imgBg_1.LoadImage("Textures/Worship/Iron_2");
                m_imgBg_2.LoadImage("Textures/Worship/Iron_1");
            }
        }

        /// <summary>
        /// Shows the vessel with the plain background and hides any harvest image left from an
        /// earlier effect.
        /// </summary>
        public void Show()
        {
            m_objItem.SetActive(true);
            m_objBg.SetActive(true);
            m_objHarvest.SetActive(false);
        }

        /// <summary>
        /// Resets any running effect, then plays. Effect 1 is loaded and parented under the effect
        /// root; after 1.2 s ShowHarvest runs, and after 2.5 s ShowGetAward opens the award window.
        /// For mul above 1 a rising multiplier label is also loaded; for example, mul 3 shows
        /// sprite "Char_DoubleYellow3".
        /// </summary>
        public void PlayerEffect(int mul)
        {
            ClearEffect();
            m_nAwardData = m_parent.m_nAwardData;
            CallBack call = () =>
            {
                // The mode 1 parse gives the list shown in the award window; the parent's
                // AddAwardToBag does the separate mode 2 parse.
                m_nAwardList = PlayerModel.Inst.ParseAward(m_nAwardData, 1);
                m_bIsShowAnimation = true;
                YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(m_strPlayerEffect_1, (obj) =>
                {
                    if (null == obj)
                    {
                        return;
                    }
                    if (this == null)
                    {
                        Object.Destroy((obj as FrameWork.FResourceRefKeeper).gameObject);
                        return;
                    }
                    // Destroys the loaded object when the animation was skipped or cleared while
                    // it was loading.
                    if (!m_bIsShowAnimation)
                    {
                        GameObject act = (obj as FrameWork.FResourceRefKeeper).gameObject;
                        Object.Destroy(act);
                        return;
                    }
                    FrameWork.FResourceRefKeeper jnj = obj as FrameWork.FResourceRefKeeper;
                    jnj.transform.SetParent(this.m_objEffectRoot.transform);
                    jnj.transform.localPosition = Vector3.zero;
                    jnj.transform.localScale = Vector3.one;
                    TimerManager.AddTimer(1.2f, ShowHarvest, true);
                    TimerManager.AddTimer(2.5f, ShowGetAward, true);
                });
            };

            // A mul of 0 or 1 plays no multiplier label.
            if (mul <= 1)
            {
                call();
            }
            else
            {
                // This load is requested before call() sets m_bIsShowAnimation to true. Its object
                // is kept only if the callback arrives after call() has run.
                YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(mMulEffectPath, (obj) =>
                {
                    if (null == obj)
                    {
                        return;
                    }
                    if (this == null)
                    {
                        Object.Destroy((obj as FrameWork.FResourceRefKeeper).gameObject);
                        return;
                    }
                    if (!m_bIsShowAnimation)
                    {
                        GameObject act = (obj as FrameWork.FResourceRefKeeper).gameObject;
                        Object.Destroy(act);
                        return;
                    }
                    FrameWork.FResourceRefKeeper kfor = obj as FrameWork.FResourceRefKeeper;
                    kfor.transform.Find("Num").GetComponent<AorImage>().LoadImage("Ui/BattleView/BattleView_RGB", 
                                                                                    "Char_DoubleYellow" + mul);
                    kfor.transform.SetParent(this.m_objEffectRoot.transform, false);
                    // Tweens the label up to local Y 140 over 1.5 s. SetParent with false keeps
                    // its prefab-local position.
                    kfor.transform.DOLocalMoveY(140, 1.5f).OnComplete(() => { });
                });
                call();
            }
        }

        /// <summary>
        /// Stops the pending steps and removes spawned effects, then opens the award window at once
        /// while the flag is still true. Setting the flag false afterwards makes any load still in
        /// flight destroy its object.
        /// </summary>
        public void ShowAwardFinally()
        {
            TimerManager.RemoveTimer(ShowHarvest);
            TimerManager.RemoveTimer(ShowGetAward);
            TimerManager.RemoveTimer(ClearEffect);
            this.m_objEffectRoot.transform.ClearChildren();
            m_objHarvest.SetActive(false);
            ShowGetAward();
            m_bIsShowAnimation = false;
        }

        /// <summary>
        /// Shows the harvest image and loads effect 2. Once that effect is placed, ClearEffect is
        /// scheduled 1.5 s later, at least 2.7 s after effect 1 was placed and so after
        /// ShowGetAward's 2.5 s mark.
        /// </summary>
        private void ShowHarvest()
        {
            if (!m_bIsShowAnimation)
            {
                return;
            }

            m_objHarvest.SetActive(true);
            YoukiaUnity.App.YKApplication.Instance.GetManager<YoukiaUnity.Resource.ResourcesManager>().LoadObject(m_strPlayerEffect_2, (obj) =>
            {
                if (null == obj)
                {
                    return;
                }
                if (this == null)
                {
                    Object.Destroy((obj as FrameWork.FResourceRefKeeper).gameObject);
                    return;
                }
                if (!m_bIsShowAnimation)
                {
                    GameObject act = (obj as FrameWork.FResourceRefKeeper).gameObject;
                    Object.Destroy(act);
                    return;
                }
                FrameWork.FResourceRefKeeper oje = obj as FrameWork.FResourceRefKeeper;
                oje.transform.SetParent(this.m_objEffectRoot.transform);
                oje.transform.localPosition = Vector3.zero;
                oje.transform.localScale = Vector3.one;
                TimerManager.AddTimer(1.5f, ClearEffect, true);
            });
        }

        /// <summary>
        /// With an empty list no window opens, and the parent keeps its award data until a later
        /// call or OnDestroy.
        /// </summary>
        private void ShowGetAward()
        {
            if (!m_bIsShowAnimation)
            {
                return;
            }

            if (m_nAwardList.Count > 0)
            {
                GetAwardManager.Instance.ShowGetAwardWindow(m_nAwardList);
                m_parent.AddAwardToBag();
                m_parent.HideEffectMask();
            }
        }

        /// <summary>
        /// Resets the vessel: empties the display list, hides the mask and harvest image, removes
        /// spawned effects and clears the flag so pending callbacks stop.
        /// </summary>
        public void ClearEffect()
        {
            m_nAwardList.Clear();
            m_parent.HideEffectMask();
            this.m_objEffectRoot.transform.ClearChildren();
            m_objHarvest.SetActive(false);
            m_bIsShowAnimation = false;
        }

        public void Hide()
        {
            m_objItem.SetActive(false);
        }
    }
    #endregion

    #region 字段定义
    PageTagManager pageMan;
    AorImage childTitle;
    AorButton m_btnWorship;
    Text text_times;
    Text text_free;
    Text text_cost;
    /// <summary>
    /// Atlas that holds the title sprites named by GetTypeTitleIconName.
    /// </summary>
    const string atlasPath = "Ui/WorshipAtlas/WorshipAtlas_RGB";
    List<SpecWorship> m_kWorshipList = new List<SpecWorship>();
    AorButton m_btnMask;
    Text mDesc1;
    Text mDesc2;

    AorRawImage m_imgBg;
    List<RedPointPref> m_kRedPoints = new List<RedPointPref>();
    /// <summary>
    /// Award array from the latest worship reply; while it is non-null, AddAwardToBag has not yet
    /// consumed it.
    /// </summary>
    ErlArray m_nAwardData;

    /// <summary>
    /// Tab order; index i here selects vessel i, tag i and red point i.
    /// </summary>
    List<WorshipResType> ShowList = new List<WorshipResType>(new WorshipResType[] {
                                                        WorshipResType.Forage,
                                                        WorshipResType.Wood,
                                                        WorshipResType.Mineral,
                                                        WorshipResType.Iron
                                                    });
    #endregion
}
