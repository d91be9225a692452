/*
 * A guild technology window. On initialization it asks the server for the tech list and merges it
 * with every tech config. Configs the server did not return appear with zero exp. The merged list
 * is sorted and fed to a scroll list. Clicking a row highlights it and calls InitLeftInfoView,
 * which redraws the detail panel and rebinds its contribute and resource-choice buttons. The
 * fields `nowDataList`, `m_currentIndex`, `m_SociatyTecData`, `m_type` and `m_ResType` carry the
 * selection between the click handlers and the server callback. `CanContribute` must run before
 * the upgrade request because the callback deducts using the `m_ResType` it sets.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaCore;
using System;
using YoukiaUnity;
using YoukiaUnity.App;

public class SociatyTecWindow : GuiTreeController
{
    private AorWindow m_kAorWindow;

    private AorButton m_close;
    private Text title;
    private GameObject m_Mask;
    /// <summary>
    /// Scroll list whose first child holds the row item instances. `SetAllItemUnselected` and the
    /// finish callback walk that child.
    /// </summary>
    private MyScrollList m_MyScrollList;
    /// <summary>
    /// Sorted copy of the tech entries. Scroll row indices and `m_currentIndex` refer to this
    /// order.
    /// </summary>
    private List<SociatyTecData> nowDataList;
    private Transform m_parent;
    /// <summary>
    /// Entry currently shown in the detail panel. `CanContribute` and the deduction in the server
    /// callback read costs from it.
    /// </summary>
    private SociatyTecData m_SociatyTecData;

    /// <summary>
    /// Resource display names indexed by resource type 0–4, in the same order as `CanContribute`
    /// and the cost grid slots.
    /// </summary>
    private string[] _array = { Lang.get("Res_Forage"), Lang.get("Res_Wood"), Lang.get("Res_Mineral"), Lang.get("Res_Iron"), Lang.get("Res_Rmb") };
    /// <summary>
    /// Chosen resource slot, where -1 means none. It is not reset when another row is selected, so
    /// the previous choice stays ticked.
    /// </summary>
    private int m_type = -1;
    /// <summary>
    /// Row last clicked. After a contribution, the detail panel is redrawn from `nowDataList` at
    /// this index.
    /// </summary>
    private int m_currentIndex;

    /// <summary>
    /// Tick-mark objects of the five resource slots, rebuilt on each redraw. The list position
    /// equals the slot type.
    /// </summary>
    private List<GameObject> _hookList = new List<GameObject>();
    private GameObject mLeftMaxLVHint;

    /// <summary>
    /// Resource chosen by the last `CanContribute` call, read later by the upgrade callback to
    /// deduct the cost.
    /// </summary>
    private ResType m_ResType;


    public override void OnAwake()
    {
        base.OnAwake();
        // On devices that need adaptation, the window root is re-pivoted before any layout
        // happens.
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Window#").GetComponent<RectTransform>());
        }
    }

    protected override void Initialization()
    {
        base.Initialization();

        m_Mask = transform.Find("Mask").gameObject;
        // The mask blocks input until the scroll list has built its items. The `InitItemFinish`
        // callback hides it.
        m_Mask.SetActive(true);
        m_kAorWindow = GetComponent<AorWindow>();

        // The parent comes from the first start argument. The window is attached to it so it
        // renders in that hierarchy.
        m_parent = GetComponent<AorWindowBase>().StartArgs[0] as Transform;
        transform.SetParent(m_parent);

        Transform windowTrans = transform.Find("Window#");

        m_close = windowTrans.Find("closeBtn").GetComponent<AorButton>();
        m_close.onClick.AddListener(Close);

        m_MyScrollList = transform.Find("Window#/Panel/ScrollRect").GetComponent<MyScrollList>();
        mLeftMaxLVHint = transform.Find("Window#/Panel/ShowInfoBg/MaxLVHint").gameObject;
        // Runs last because the reply handler uses `m_MyScrollList` and `mLeftMaxLVHint`, which
        // are found above.
        InitPanel();
    }

    void InitPanel()
    {
        // Asynchronous request. Everything below runs when the reply arrives: `Value[0]` holds the
        // skill entries and `Value[1]` the contribution count.
        GameNetBase.getNet<SociatySystemNet>().TecGetSkill((erlArray) =>
        {
            // The shared model list is cleared and rebuilt, so reopening the window does not
            // duplicate entries.
            SociatySystemModel.Inst.MySociatyData.SociatyTecDataList.Clear();
            List<SociatyTecData> vList = new List<SociatyTecData>();
            var skillArray = (erlArray.Value[0] as ErlArray);
            for (int i = 0; i < skillArray.Value.Length; i++)
            {
                var data = new SociatyTecData();
                data.ParseData(skillArray.Value[i] as ErlArray, false);
                vList.Add(data);
            }

            var configs = ConfigManager.Instance.GetConfigDic<SociatySystemTecConfig>();
            for (int i = 0; i < configs.Length; i++)
            {
                SociatyTecData target = null;
                // Each config is matched to a server entry by config id. Unmatched configs get a
                // fresh entry with exp 0, so the result follows config order and has one entry per
                // config.
                if (vList.Exists((SociatyTecData v) => { return v.config.id.Equals(configs[i].id); }))
                {
                    target = vList.Find((SociatyTecData v) => { return v.config.id.Equals(configs[i].id); });
                }
                else
                {
                    target = new SociatyTecData();
                    target.config = configs[i];
                    target.Exp = 0;
                }
                SociatySystemModel.Inst.MySociatyData.SociatyTecDataList.Add(target);
            }

            // `nowDataList` first points at the model list, then below is replaced by a sorted
            // copy. Later indices therefore follow the sorted order, not the model order.
            nowDataList = SociatySystemModel.Inst.MySociatyData.SociatyTecDataList;

            SociatySystemModel.Inst.MySociatyData.ContributiontTimes = GameUtils.Str2Int(erlArray.Value[1].getValueString());

            //按等级排序
            nowDataList = nowDataList.OrderBy((SociatyTecData v) => { return v.config.LevelLimit[v.CurrentLevel]; }).ToList();
            // The sort key is the guild level required at the current tech level. For example, a
            // tech needing level 2 comes before one needing level 5, and ties keep config order
            // because `OrderBy` is stable.
            m_MyScrollList.StartUpdataDragInfo(nowDataList.Count, RefreshItem, "TSUprefabs/SociatySystemView/SociatyTec/SociatyTecItem");
            // Once the items exist, the first row is highlighted to match the detail panel, which
            // shows `nowDataList[0]`, and the input mask is removed.
            m_MyScrollList.InitItemFinish = () =>
            {

                var item = m_MyScrollList.transform.GetChild(0).GetChild(0).GetComponent<SociatyTecItem>();
                item.ShowSelected(true);
                m_Mask.SetActive(false);
            };
            // Needs at least one tech config, since it reads element 0.
            InitLeftInfoView(nowDataList[0]);
        });
    }

    /// <summary>
    /// Called by the scroll list for each visible row with a possibly reused transform, so both
    /// data and click handler are rebound for the new index.
    /// </summary>
    void RefreshItem(Transform t, int index)
    {
        SociatyTecItem _SociatyTecItem = t.GetComponent<SociatyTecItem>();
        _SociatyTecItem.InitView(nowDataList[index]);
        _SociatyTecItem.SetClick(() =>
        {
            // A locked tech only shows a tip: the max-level message or the required guild level.
            // Selection still proceeds so its details can be viewed.
            if (SociatySystemModel.Inst.MySociatyData.Level < nowDataList[index].config.LevelLimit[nowDataList[index].CurrentLevel])
            {
                if (nowDataList[index].CurrentLevel >= nowDataList[index].config.MaxLevel)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("SociatyTech_Tip4"), 0.5f, 0f, false);
                }
                else
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("SociatyTech_Tip1", nowDataList[index].config.LevelLimit[nowDataList[index].CurrentLevel]), 0.5f, 0f, false);
                }
            }
            m_currentIndex = index;
            SetAllItemUnselected();
            _SociatyTecItem.ShowSelected(true);
            InitLeftInfoView(nowDataList[index]);
        });
    }

    void SetAllItemUnselected()
    {
        // Clears the highlight on every instantiated row, including reused ones, before the
        // clicked row is highlighted.
        var transParent = m_MyScrollList.transform.GetChild(0);
        for (int i = 0; i < transParent.childCount; i++)
        {
            SociatyTecItem _SociatyTecItem = transParent.GetChild(i).GetComponent<SociatyTecItem>();
            _SociatyTecItem.ShowSelected(false);
        }
    }

    /// <summary>
    /// Redraws the detail panel for one entry and rebinds its buttons. Runs on selection and again
    /// after each successful contribution.
    /// </summary>
    void InitLeftInfoView(SociatyTecData data)
    {
        m_SociatyTecData = data;

        Transform infoTrans = transform.Find("Window#/Panel/ShowInfoBg");
        var itemPref = infoTrans.Find("Info/itemPos/ItemPref").GetComponent<ItemPref>();
        itemPref.SetData(data, true);
        itemPref.SetCount("", TextAnchor.MiddleRight);

        var name = infoTrans.Find("Info/itemPos/nameBG/Text").GetComponent<Text>();
        name.text = data.config.name;

        var slider = infoTrans.Find("Sld_Exp").GetComponent<Slider>();
        // At max level the bar is shown full and the label reads `LevelUpExp/LevelUpExp`.
        if (data.IsMaxLevel)
        {
            slider.value = (float)data.LevelUpExp / (float)data.LevelUpExp;
            slider.transform.Find("Lbl_Exp").GetComponent<Text>().text = data.LevelUpExp + "/" + data.LevelUpExp;
        }
        else
        {
            // Progress within the current level, for example `NowExp` 30 and `LevelUpExp` 120 give
            // 0.25 and "30/120".
            slider.value = (float)data.NowExp / (float)data.LevelUpExp;
            slider.transform.Find("Lbl_Exp").GetComponent<Text>().text = data.NowExp + "/" + data.LevelUpExp;
        }

        var resourceBtn = infoTrans.Find("BtnResource").GetComponent<AorButton>();

        var remainCountText = infoTrans.Find("RemainCount").GetComponent<Text>();
        remainCountText.text = Lang.get("Common_RemainTime") + SociatySystemModel.Inst.MySociatyData.RemainContributionTimes + "/" + SociatySystemModel.Inst.MySociatyData.ContributiontTimesMax;

        int _currentLv = data.CurrentLevel;
        string percent1 = string.Empty;
        string percent2 = string.Empty;
        Text nowDes = infoTrans.Find("nowDes").GetComponent<Text>();
        if (data.IsMaxLevel)
        {
            resourceBtn.gameObject.SetActive(false);
            remainCountText.gameObject.SetActive(false);
            mLeftMaxLVHint.SetActive(true);

            percent1 = (GameUtils.GetPercentValue(data.config.PercentGet[_currentLv]) * 100).ToString() + "%";
            // At max level there is no next-level value. The description is cut just before the
            // character preceding the last '0' in it, and only the current percentage is appended.
            var tempStr = data.config.describe.Substring(0, data.config.describe.LastIndexOf('0') - 1);
            nowDes.text = tempStr + ColorTools.HandlerTextAddColor(Color.green, percent1);
        }
        else
        {
            resourceBtn.gameObject.SetActive(true);
            remainCountText.gameObject.SetActive(true);
            mLeftMaxLVHint.SetActive(false);

            percent1 = (GameUtils.GetPercentValue(data.config.PercentGet[_currentLv]) * 100).ToString() + "%";
            // Below max level, `PercentGet` needs an entry at `CurrentLevel + 1` for the
            // next-level value shown beside the current one.
            percent2 = (GameUtils.GetPercentValue(data.config.PercentGet[_currentLv + 1]) * 100).ToString() + "%";
            nowDes.text = string.Format(data.config.describe, ColorTools.HandlerTextAddColor(Color.green, percent1), ColorTools.HandlerTextAddColor(Color.green, percent2));
        }
        var unlockText = infoTrans.Find("Info/ConditionText").GetComponent<Text>();

        // Greyed when the guild level is too low or no contributions remain. It stays clickable so
        // the handlers below can show the reason.
        resourceBtn.SetGray(SociatySystemModel.Inst.MySociatyData.Level < data.config.LevelLimit[data.CurrentLevel] || SociatySystemModel.Inst.MySociatyData.RemainContributionTimes.Equals(0));

        if (SociatySystemModel.Inst.MySociatyData.Level < data.config.LevelLimit[data.CurrentLevel])
        {
            if (data.CurrentLevel >= data.config.MaxLevel)
            {
                GameUtils.JustAddOneButtonEvent(resourceBtn, () =>
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("SociatyTech_Tip4"), 0.5f, 0f, false);
                });
            }
            else
            {
                GameUtils.JustAddOneButtonEvent(resourceBtn, () =>
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("SociatyTech_Tip1", data.config.LevelLimit[data.CurrentLevel]), 0.5f, 0f, false);
                });
            }
            // Locked entries show the unlock hint with the level after the current one.
            unlockText.text = Lang.get("SociatyTecWindow_1") + (_currentLv + 1);
        }
        else
        {
            GameUtils.JustAddOneButtonEvent(resourceBtn, () =>
            {
                // Checks run in order: the model's contribution permission, then a chosen
                // resource, then the player's balance. Only then is the request sent.
                if (SociatySystemModel.Inst.MySociatyData.CanContribute)
                {
                    #region 客户端快捷判断
                    if (m_type == -1)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("SociatyTecWindow_6"), 0.5f, 0f, false);
                        return;
                    }
                    // Besides the balance check, this sets `m_ResType`, which the success callback
                    // uses for deduction.
                    if (CanContribute(m_type))
                    #endregion
                    #region 请求网络
                    {
                        // Runs only after the server accepts. The local model is updated to mirror
                        // the server instead of refetching.
                        GameNetBase.getNet<SociatySystemNet>().TecUpSkill((int)data.config.id, m_type, () =>
                        {
                            #region 扣除资源
                            int currentExp = 0;
                            int getContribution = 0;
                            int getCoin = 0;
                            // Captured before exp is added, so it can be compared afterward to
                            // detect whether the contribution changed `CurrentLevel`.
                            int lastLevel = data.CurrentLevel;

                            if (4 == m_type)
                            {
                                PlayerModel.Inst.UseCoinResource(m_ResType, m_SociatyTecData.config.CostRMB[m_SociatyTecData.CurrentLevel]);
                                currentExp = data.config.getExpByRMB[_currentLv];
                                data.Exp += data.config.getExpByRMB[_currentLv];
                                getContribution = data.config.getContributionByRMB[_currentLv];
                                getCoin = data.config.getCoinByRMB[_currentLv];
                                PlayerModel.Inst.AddCoinResource(ResType.Res_SociatyContribute, getContribution, true);
                                PlayerModel.Inst.AddCoinResource(ResType.Res_SociatyCoin, getCoin, true);
                            }
                            else
                            {
                                PlayerModel.Inst.UseCoinResource(m_ResType, m_SociatyTecData.config.CostResource[m_SociatyTecData.CurrentLevel]);
                                currentExp = data.config.getExpByResource[_currentLv];
                                data.Exp += data.config.getExpByResource[_currentLv];
                                getContribution = data.config.getContributionByResource[_currentLv];
                                getCoin = data.config.getCoinByResource[_currentLv];
                                PlayerModel.Inst.AddCoinResource(ResType.Res_SociatyContribute, getContribution, true);
                                PlayerModel.Inst.AddCoinResource(ResType.Res_SociatyCoin, getCoin, true);
                            }

                            // Counted locally so the redraw that follows shows the new remaining
                            // count.
                            SociatySystemModel.Inst.MySociatyData.ContributiontTimes++;
                            // Redraws the selected row so the bar, costs and buttons reflect the
                            // added exp.
                            InitLeftInfoView(nowDataList[m_currentIndex]);

                            YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(eName.SociatyContributeSuccessfully);
                            #endregion
                            #region 弹窗奖励经验
                            PopViewManager.Instance.ShowFloatView(Lang.get("SociatyTech_Tip2", new object[] { data.config.name, currentExp }), 0.5f, 0f, false);
                            PopViewManager.Instance.ShowFloatView(Lang.get("SociatyTech_Tip5", new object[] { getCoin }) + "，" + Lang.get("SociatyTech_Tip3", getContribution), 0.5f, 0f, false);

                            //捐献升级
                            if (lastLevel != data.CurrentLevel)
                            {
                                PopViewManager.Instance.ShowFloatView(Lang.get("SociatyTecWindow_7") + m_SociatyTecData.config.name + Lang.get("SociatyTecWindow_8") + Lang.get("BuildingUpgrade_LV1") + data.CurrentLevel, 0.5f, 0f, false);
                                // The guild exp reward is indexed by the new level minus one. For
                                // example, reaching level 3 uses `sociatyExp[2]`.
                                PopViewManager.Instance.ShowFloatView(Lang.get("SociatyTecWindow_9") + m_SociatyTecData.config.sociatyExp[data.CurrentLevel - 1], 0.5f, 0f, false);
                                SociatySystemModel.Inst.MySociatyData.Exp += m_SociatyTecData.config.sociatyExp[data.CurrentLevel - 1];
                            }

                            #endregion
                        });
                    }
                    #endregion
                    #region 客户端快捷判断
                    else
                    {
                        // Names the resource the player lacks, using the chosen slot as the index
                        // into `_array`.
                        PopViewManager.Instance.ShowFloatView(_array[m_type] + Lang.get("SociatyTecWindow_2"), 0.5f, 0f, false);
                    }
                    #endregion
                }
                else
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("SociatyTecWindow_3"), 0.5f, 0f, false);
                }
            });
            unlockText.text = "";
        }

        var num = infoTrans.Find("Info/itemPos/Count").GetComponent<Text>();
        num.text = "";

        var panelResourceTrans = infoTrans.Find("panelResource");
        var gridTrans = panelResourceTrans.Find("Grid");
        // Tick objects are rebuilt because the slot buttons are rebound for the new entry.
        _hookList.Clear();
        //设置不同类型资源的消耗
        for (int i = 0; i < 5; i++)
        {
            // Copies the loop variable because a C# `for` variable is shared across iterations.
            // Without the copy, every handler would see 5.
            var _index = i;
            var gridItemTrans = gridTrans.GetChild(i);
            var cost = gridItemTrans.Find("Text").GetComponent<Text>();
            // Slot 4 shows the RMB cost. Slots 0–3 all show the same `CostResource` amount.
            cost.text = _index == 4 ? data.config.CostRMB[_currentLv].ToString() : data.config.CostResource[_currentLv].ToString();
            var hookBtn = gridItemTrans.Find("hookBack").GetComponent<AorButton>();

            GameUtils.JustAddOneButtonEvent(hookBtn, () =>
            {
                m_type = _index;
                SelectHook(_index);
            });

            _hookList.Add(hookBtn.transform.Find("hook").gameObject);
        }
        //注意:设置为上次选择的资源
        SelectHook(m_type);

        var writing = infoTrans.Find("EXPBG/Writing").GetComponent<Text>();
        // Shows the exp gained per contribution at the current level, with resources first and
        // then RMB.
        writing.text = Lang.get("SociatyTecWindow_4") + data.config.getExpByResource[_currentLv] + "," + Lang.get("SociatyTecWindow_5") + data.config.getExpByRMB[_currentLv] + ")";
    }

    /// <summary>
    /// Shows only the tick at `index`. An index of -1 hides all of them.
    /// </summary>
    void SelectHook(int index)
    {
        for (int i = 0; i < _hookList.Count; i++)
        {
            _hookList[i].gameObject.SetActive(i == index);
        }
    }

    /// <summary>
    /// Maps slot types 0–4 to resource types in the same order as `_array`. Any other value leaves
    /// `m_ResType` unchanged. Slot 4 is checked against the RMB cost and the rest against the
    /// resource cost, both at the shown entry's current level.
    /// </summary>
    bool CanContribute(int type)
    {
        bool _return = true;
        int _currentCost = type == 4 ? m_SociatyTecData.config.CostRMB[m_SociatyTecData.CurrentLevel] : m_SociatyTecData.config.CostResource[m_SociatyTecData.CurrentLevel];
        if (type == 0)
        {
            m_ResType = ResType.Res_Forage;
        }
        else if (1 == type)
        {
            m_ResType = ResType.Res_Wood;
        }
        else if (2 == type)
        {
            m_ResType = ResType.Res_Mineral;
        }
        else if (3 == type)
        {
            m_ResType = ResType.Res_Iron;
        }
        else if (4 == type)
        {
            m_ResType = ResType.Res_Rmb;
        }
        _return = PlayerModel.Inst.CheckCoinEnough(m_ResType, _currentCost, false, "");
        return _return;
    }

    void Close()
    {
        // Closing goes through the window manager rather than destroying the object directly.
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyTecWindow, null);
    }
}
