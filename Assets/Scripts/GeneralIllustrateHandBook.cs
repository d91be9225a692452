/*
 * Runs the hero handbook screen: it loads the role configs, drops those not flagged for display,
 * and builds soldier-type tabs. It then asks the player model for the collected heroes, and only
 * inside that callback fills the collection text and starts the tab bar. Tab changes and sort
 * choices both lead to RefreshGeneralView. That method filters the configs by the selected type,
 * sorts them with RoleSortComparer under the current sort order, and binds each scroll-list item,
 * marking heroes found in the collected list. Tab indices index into mNowSoldierTyps, so that list
 * must be filled before the tab bar is initialized.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using YoukiaUnity.GUI;
using YoukiaCore;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// 图鉴主根节点的脚本
/// </summary>
public class GeneralIllustrateHandBook : GuiTreeController
{
    public enum GeneralIllustrateClassify
    {
        All,
        Wei,
        Shu,
        Wu,
        Qun,
    }

    private PageTagManager mTopPageTagManager;
    private ScrollRect mScrollRect;
    private MyScrollList mMyScrollList;
    /// <summary>
    /// None stands for the all-heroes tab: GetSelectData returns every shown config while this is
    /// None.
    /// </summary>
    private SoldierType mSelectClassify = SoldierType.None;
    /// <summary>
    /// Holds every role config until FilterHeroShow replaces it with only the displayable ones; its
    /// length is the total in the collection text.
    /// </summary>
    private RoleConfig[] mGeneralConfigS;
    private AorButton mCloseBtn;
    private Text mCollectDesc;  //收集度
    private AorButton mCollectAttrsBtn; //收集按钮
    private GameObject mBack; //排序下拉框的背景
    private GameObject mComBoxItemPref; //组件选项
    private Transform mContent; //组件选项的根节点

    /// <summary>
    /// Stays null until the player model callback in Initialization assigns it, and InitCollectDesc
    /// and the item binding in RefreshGeneralView both read it.
    /// </summary>
    private List<CollectData> mNowActiveHero;

    public override void OnAwake()
    {
        base.OnAwake();
        mGeneralConfigS = ConfigManager.Instance.GetConfigDic<RoleConfig>(); //拿到武将的选项

        mTopPageTagManager = transform.Find("TopPageTag").GetComponent<PageTagManager>();
        mMyScrollList = transform.Find("HeroPanel/ScrollList").GetComponent<MyScrollList>();
        mScrollRect = transform.Find("HeroPanel/ScrollList").GetComponent<ScrollRect>();

        mBack = transform.Find("SortComboBox/BG").gameObject;
        mComBoxItemPref = transform.Find("SortComboBox/ItemPref").gameObject;
        mContent = transform.Find("SortComboBox/Content");
        //收集度的描述
        mCollectDesc = transform.Find("CollectDesc").GetComponent<Text>();
        //收集属性加成的按钮
        mCollectAttrsBtn = transform.Find("CollectArrsBtn").GetComponent<AorButton>();
    }

    protected override void Initialization()
    {
        base.Initialization();
        // Filtering first keeps the collection total and every later list limited to heroes
        // flagged for display.
        FilterHeroShow();

        mCollectAttrsBtn.onClick.AddListener(OnCollectAttrs);

        List<string> typeNames = new List<string>();

        // Types are visited in enum order, and mNowSoldierTyps and typeNames are appended
        // together, so tab index i names the same type in both lists.
        Array enums = Enum.GetValues(typeof(SoldierType));
        for (int i = 0; i < enums.Length; i++)
        {
            SoldierType type = (SoldierType)enums.GetValue(i);

            if (IsNeedShowType(type))
            {
                mNowSoldierTyps.Add(type);

                if (type == SoldierType.None)
                {
                    // The None tab gets an empty label; OnTagInitCallBack shows its special text
                    // in place of an icon.
                    typeNames.Add("");
                }
                else
                {
                    typeNames.Add(Lang.get("SoldierType_" + type.ToString()));
                }
            }
        }

        // The tab bar is initialized only after the collected list arrives, so a refresh triggered
        // through OnTopTagChange can read mNowActiveHero.
        PlayerModel.Inst.GetAllGetIllustrateHero((_ret) =>
        {
            this.mNowActiveHero = _ret;

            InitCollectDesc();

            mTopPageTagManager.OnInitTagCallback = OnTagInitCallBack;
            mTopPageTagManager.needInitCallBack = true;
            mTopPageTagManager.InitData(typeNames, OnTopTagChange, null, new Vector2(123f, 0f), 0, _AtlasPath: "Ui/TagIcon/TagIcon2_RGB");

            //进入界面后 将所有的收集请求都置为false
            PlayerModel.Inst.HasGetNewCollectHero = false;
        });
    }

    private void OnTopTagChange(int index, GameObject nobj, GameObject oldobj)
    {
        // The tab index is a position in mNowSoldierTyps, filled in the same order as the tab
        // names.
        mSelectClassify = mNowSoldierTyps[index];

        RefreshGeneralView();
    }

    private void OnTagInitCallBack(int _Index, GameObject _Object)
    {
        // The None tab has no soldier icon, so both of its states show the special text instead.
        if (mNowSoldierTyps[_Index] == SoldierType.None)
        {
            _Object.transform.Find("UnSelect/SpecText").gameObject.SetActive(true);
            _Object.transform.Find("Select/SpecText").gameObject.SetActive(true);
        }
        else
        {
            AorImage icon = _Object.transform.Find("UnSelect/Icon").GetComponent<AorImage>();
            // The unselected and selected states load the same sprite, and each icon is activated
            // only when its own load callback runs.
            icon.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetSoldierTypeSpriteName((int)mNowSoldierTyps[_Index]), (_Ret) =>
            {
                icon.gameObject.SetActive(true);
            }, "");

            AorImage icon1 = _Object.transform.Find("Select/Icon").GetComponent<AorImage>();
            icon1.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetSoldierTypeSpriteName((int)mNowSoldierTyps[_Index]), (_Ret) =>
            {
                icon1.gameObject.SetActive(true);
            }, "");
        }
    }

    /// <summary>
    /// 过滤掉不需要显示的英雄
    /// </summary>
    private void FilterHeroShow()
    {
        List<RoleConfig> mConfigs = mGeneralConfigS.ToList();

        // Walking backwards means RemoveAt never shifts an element that is still to be checked.
        for (int i = mConfigs.Count - 1; i >= 0; i--)
        {
            if (!mConfigs[i].IsNeedShow)
            {
                mConfigs.RemoveAt(i);
            }
        }

        mGeneralConfigS = mConfigs.ToArray();
    }

    private void OnCloseBtn()
    {
        PlayerModel.Inst.SetAllIlluStrateHasLook();
        //所有的武将图鉴都被设定成查看过的状态
    }

    /// <summary>
    /// 打开收集属性加成界面
    /// </summary>
    void OnCollectAttrs()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroCollectWindow);
    }

    private void InitCollectDesc()
    {
        //收集度
        mCollectDesc.text = Lang.get("IllustrateHandBook_CollectDesc", mNowActiveHero.Count, mGeneralConfigS.Length);
    }

    /// <summary>
    /// 是否需要显示该兵种
    /// </summary>
    private bool IsNeedShowType(SoldierType _SoldierType)
    {
        // Only these five values become tabs; every other SoldierType is skipped in
        // Initialization.
        switch (_SoldierType)
        {
            case SoldierType.None:
            case SoldierType.Tank:
            case SoldierType.Pikeman:
            case SoldierType.Archer:
            case SoldierType.Cavalryman:
                return true;
        }
        return false;
    }

    private void SwitchComboBox()
    {
        // The item list is rebuilt from the prefab on each toggle, so nothing from the previous
        // state remains.
        GameUtils.ClearChildren(mContent);

        // mBack being active means the list is open: this branch collapses it to one item showing
        // the current sort, and clicking that item reopens it.
        if (mBack.activeSelf)
        {
            //关闭
            mBack.SetActive(false);
            // A sort order other than Quality or SoldierType would leave the prefab's own text on
            // this item.
            GameObject item = GameUtils.addChild(mComBoxItemPref, mContent, true);
            Text text = item.transform.Find("Text").GetComponent<Text>();
            if (mCurrentSortType == RoleSortOrder.Quality)
            {
                text.text = Lang.get("IllustrateHandBook_SortQuality");
            }

            if (mCurrentSortType == RoleSortOrder.SoldierType)
            {
                text.text = Lang.get("IllustrateHandBook_SortSoldier");
            }

            AorButton button = item.GetComponent<AorButton>();
            GameUtils.JustAddOneButtonEvent(button, () =>
            {
                SwitchComboBox();
            });
            return;
        }
        else
        {
            //开启
            mBack.SetActive(true);

            // GetHashCode on an enum yields its underlying value, so this visits each
            // RoleSortOrder value below end.
            for (int i = 0; i < RoleSortOrder.end.GetHashCode(); i++)
            {
                // Cost and Aptitude are not offered, so the position of a button differs from its
                // enum value.
                if (i == RoleSortOrder.Cost.GetHashCode() || i == RoleSortOrder.Aptitude.GetHashCode())
                {
                    continue;
                }

                // The lambda captures this copy so each button keeps its own value instead of the
                // loop variable's final one.
                int _index = i;

                GameObject item = GameUtils.addChild(mComBoxItemPref, mContent, true);
                var arrow = item.transform.Find("arrow");
                if (i == RoleSortOrder.Quality.GetHashCode())
                {
                    // Only the quality item shows its arrow, turned by 180 degrees.
                    arrow.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
                }
                else
                {
                    arrow.gameObject.SetActive(false);
                }

                Text text = item.transform.Find("Text").GetComponent<Text>();
                if (i == RoleSortOrder.Quality.GetHashCode())
                {
                    text.text = Lang.get("IllustrateHandBook_SortQuality");
                }

                if (RoleSortOrder.SoldierType.GetHashCode() == i)
                {
                    text.text = Lang.get("IllustrateHandBook_SortSoldier");
                }

                AorButton button = item.GetComponent<AorButton>();
                GameUtils.JustAddOneButtonEvent(button, () =>
                {
                    //返回的值并不是按钮的顺序
                    mCurrentSortType = (RoleSortOrder)_index;

                    // The list is collapsed first so its single item shows the new sort, and then
                    // the heroes are re-sorted under it.
                    SwitchComboBox();
                    RefreshGeneralView();
                });
            }
        }
    }

    /// <summary>
    /// 刷新武将
    /// </summary>
    private void RefreshGeneralView()
    {
        List<RoleConfig> generalShowData = GetSelectData();

        // Items reused by the scroll list are cleared before being rebound with the new data.
        ClearAllItemShow();

        mMyScrollList.StartUpdataDragInfo(generalShowData.Count, (_GetTransform, _Index) =>
        {
            IllustrateViewItem mGenItemUI = _GetTransform.GetComponent<IllustrateViewItem>();
            // Item transforms can be reused, so the component is added only when one does not have
            // it yet.
            if (mGenItemUI == null)
            {
                mGenItemUI = _GetTransform.gameObject.AddComponent<IllustrateViewItem>();
            }

            bool hasGetHero = false;

            bool isNew = false; //在服务器中有返回这个新的英雄ID

            // No break ends this scan, so if a Sid appears twice, the last entry's IsNew wins.
            for (int i = 0; i < mNowActiveHero.Count; i++)
            {
                if (mNowActiveHero[i].Sid == (int)generalShowData[_Index].id)
                {
                    //曾经某一次登陆领取过此英雄的图鉴奖励
                    hasGetHero = true;
                    isNew = mNowActiveHero[i].IsNew;
                }
            }

            mGenItemUI.InitHeroItem(hasGetHero, isNew, generalShowData[_Index], () =>
            {
                // The info window receives the whole filtered and sorted list plus the index, not
                // just the single config.
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroIllustrateInfoWindow, generalShowData, _Index);
                return;
            });

        }, "TSUprefabs/Common/Items/IllustrateViewItem");
    }

    private void ClearAllItemShow()
    {
        // Items is null before the scroll list is first filled, so there is nothing to clear.
        if (mMyScrollList.Items == null)
        {
            return;
        }
        for (int i = 0; i < mMyScrollList.Items.Count; i++)
        {
            if (mMyScrollList.Items[i] == null)
            {
                continue;
            }
            IllustrateViewItem tempItem = mMyScrollList.Items[i].GetComponent<IllustrateViewItem>();
            tempItem.ClearHeroItem();
        }
    }

    private List<RoleConfig> GetSelectData()
    {
        List<RoleConfig> generalShowData = new List<RoleConfig>();

        SoldierType type = mSelectClassify;

        if (type == SoldierType.None)
        {
            //需要所有的数据
            generalShowData = new List<RoleConfig>(mGeneralConfigS);
        }
        else
        {
            for (int i = 0; i < mGeneralConfigS.Length; i++)
            {
                if (mGeneralConfigS[i].commanderType == (int)mSelectClassify)
                {
                    //满足条件的data进行数据添加显示
                    generalShowData.Add(mGeneralConfigS[i]);
                }
            }
        }

        // List.Sort is not stable, so configs that compare equal on every key can come out in any
        // order.
        generalShowData.Sort(new System.Comparison<RoleConfig>(RoleSortComparer));

        return generalShowData;
    }

    private List<SoldierType> mNowSoldierTyps = new List<SoldierType>(); //当前可以显示的英雄兵种
    RoleSortOrder mCurrentSortType = RoleSortOrder.Quality;

    /// <summary>
    /// Under the SoldierType order, heroes are grouped by ascending commanderType first. Within a
    /// group, or under Quality, they go by aptitude descending, then quality descending, then
    /// country ascending. For example, aptitude 5 against 4 returns -1, so the first hero goes
    /// first. With equal aptitude, quality 3 against 4 returns 1, so it goes after.
    /// </summary>
    private int RoleSortComparer(RoleConfig a, RoleConfig b)
    {
        int ret = 0;

        if (mCurrentSortType == RoleSortOrder.SoldierType && a.commanderType != b.commanderType)
        {
            return a.commanderType.CompareTo(b.commanderType);
        }

        if (a.aptitude > b.aptitude)
        {
            ret = -1;
        }
        else if (a.aptitude < b.aptitude)
        {
            ret = 1;
        }
        else if (a.quality > b.quality)
        {
            ret = -1;
        }
        else if (a.quality < b.quality)
        {
            ret = 1;
        }
        else if (a.country < b.country)
        {
            ret = -1;
        }
        else if (a.country > b.country)
        {
            ret = 1;
        }

        // Zero is returned only when aptitude, quality and country all match, and under
        // SoldierType also commanderType.
        return ret;
    }
}
