/*
 * Shows hero slots grouped into columns by the lord-mansion level that unlocks them, and lets the
 * player select, assign, dismiss and drag-swap heroes between slots. Initialization loads two
 * prefabs asynchronously, a pop-up button root and a column template, and the template's callback
 * triggers the first UpdateList, which clones or reuses a SpecColumn per level entry and fills its
 * SpecItem slots from the model. Clicking a slot goes through UpdateSelectItem, which either shows
 * the resign/replace pop-up over that slot or opens the hero selection window. Dragging an
 * occupied slot raises it above its siblings and freezes scrolling, and on release ChangeChildPos
 * finds the nearest unlocked slot and asks the model to swap, refreshing the list in the callback.
 * m_nSelectId is the selection shared by the list, the pop-up buttons and the selection window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI;
using YoukiaUnity.App;
using YoukiaCore.Base;
using YoukiaCore;
using YoukiaUnity.Resource;
using YoukiaTsu;
using YoukiaUnity.GuiMap;
using YoukiaUnity.GUI.AorUI.events;
using FrameWork;
using DG.Tweening;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;

public class LordMansionView : GuiTreeController
{
    //列表
    private List<SpecColumn> m_kColumnList = new List<SpecColumn>();
    private ScrollRect m_scrollRect;
    private RectTransform m_rectScroll;

    //用来复制的模板column
    private GameObject m_objTempPref;
    private GameObject m_objPrefParent;
    //关闭
    private AorButton m_btnHide;
    //相应大小的mask
    private AorButton m_btnBtnMask;
    private GameObject m_objBtnRoot;
    //解锁列表
    private List<KeyValuePair<int, List<long>>> m_nLvList = new List<KeyValuePair<int, List<long>>>();
    private LordMansionModel m_kModel;

    //当前选中的位置
    private long m_nSelectId;

    protected override void Initialization()
    {
        base.Initialization();

        m_scrollRect = GameUtils.GetChild<ScrollRect>(gameObject, "ListPanel/ScrollList", true);
        m_rectScroll = m_scrollRect.GetComponent<RectTransform>();
        m_objPrefParent = GameUtils.GetChild(gameObject, "ListPanel/ScrollList/Panel", true);
        m_btnHide = GameUtils.GetChild<AorButton>(this.gameObject, "Btn_Close", true);
        m_btnHide.onClick.AddListener(CloseView);

        m_kModel = LordMansionModel.Instance;
        //其他数据
        m_nLvList = new List<KeyValuePair<int, List<long>>>(m_kModel.LvDic);
        // Clamped stops the list from overscrolling past its content.
        m_scrollRect.movementType = ScrollRect.MovementType.Clamped;

        m_btnBtnMask = GameUtils.GetChild<AorButton>(gameObject, "BtnMask", true);
        m_btnBtnMask.onClick.AddListener(OnBtnMaskClick);
        // The mask also hosts the resign/replace buttons, so it stays hidden until an occupied
        // slot is clicked.
        m_btnBtnMask.gameObject.SetActive(false);

        //加载btnRoot

        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/LordMansionView/LordMansion_btnRoot", (obj) =>
        {
            // A failed load leaves m_objBtnRoot unset, so the pop-up has no buttons.
            if (obj == null)
            {
                return;
            }

            // Unity's overloaded equality makes this true when the view was destroyed before the
            // load finished; the loaded instance is destroyed so it is not left without a parent.
            if (this == null)
            {
                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }

            FResourceRefKeeper fResourceRefKeeper = obj as FResourceRefKeeper;
            // Parenting under the mask means hiding the mask also hides the buttons; passing false
            // keeps the prefab's local layout.
            fResourceRefKeeper.transform.SetParent(m_btnBtnMask.transform, false);
            m_objBtnRoot = fResourceRefKeeper.gameObject;

            AorButton btnResign = GameUtils.GetChild<AorButton>(m_objBtnRoot, "btnResign", true);
            AorImage img0 = GameUtils.GetChild<AorImage>(btnResign.gameObject, "icon", true);
            img0.LoadImage("Ui/TagIcon/TagIcon2_RGB", "zhugongshengji", (ret) => { }, "Ui/TagIcon/TagIcon4");
            //----按钮的icon的材质
            btnResign.onClick.AddListener(OnBtnResignClick);

            AorButton btnReplace = GameUtils.GetChild<AorButton>(m_objBtnRoot, "btnReplace", true);
            AorImage img1 = GameUtils.GetChild<AorImage>(btnReplace.gameObject, "icon", true);
            img1.LoadImage("Ui/TagIcon/TagIcon2_RGB", "EquipmentReplace", (ret) => { }, "Ui/TagIcon/TagIcon4");
            btnReplace.onClick.AddListener(OnBtnReplceClick);
        });

        //加载列的模板
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("TSUprefabs/LordMansionView/LordMansionView_SpecColumn", (obj) =>
        {
            if (obj == null)
            {
                return;
            }

            if (this == null)
            {
                GameObject.Destroy((obj as FResourceRefKeeper).gameObject);
                return;
            }

            FResourceRefKeeper fResourceRefKeeper = obj as FResourceRefKeeper;
            fResourceRefKeeper.transform.SetParent(m_objPrefParent.transform, false);
            m_objTempPref = fResourceRefKeeper.gameObject;
            // The template stays inactive and only serves as the source for cloned columns.
            m_objTempPref.SetActive(false);

            // The list is first built here because UpdateList clones m_objTempPref, which does not
            // exist before this callback runs.
            UpdateList();
        });
    }

    protected override void OnDestroy()
    {

    }

    //创建所有列
    private void UpdateList()
    {
        // The building's current level decides which columns are drawn as locked.
        int nLordMansionLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.LordMansion);
        if (m_nSelectId == 0)
        {
            // Needs at least one level entry holding at least one id.
            m_nSelectId = m_nLvList[0].Value[0];
        }

        for (int i = 0; i < m_nLvList.Count; i++)
        {
            if (m_kColumnList.Count <= i)
            {
                GameObject obj = GameUtils.addChild(m_objTempPref, m_objPrefParent.transform, true);
                SpecColumn specColumn = new SpecColumn(obj, this);
                m_kColumnList.Add(specColumn);
            }

            // Locked when the building is below the column's unlock level: with building level 5,
            // a column keyed 7 is locked and one keyed 5 is not.
            m_kColumnList[i].UpdateData(m_nLvList[i].Key,
                                        m_nLvList[i].Value,
                                        m_nSelectId,
                                        nLordMansionLv < m_nLvList[i].Key);
        }

        // Hides columns left over when the level list is shorter than the pool.
        for (int i = m_nLvList.Count; i < m_kColumnList.Count; i++)
        {
            m_kColumnList[i].HideColumn();
        }
    }

    //选中了部位
    private void UpdateSelectItem(long selectId, GameObject obj)
    {
        // Every column refreshes its highlight so only the slot with this id stays marked.
        m_nSelectId = selectId;
        for (int i = 0; i < m_kColumnList.Count; i++)
        {
            m_kColumnList[i].UpdateSelectItem(selectId);
        }

        //如果选中的部位有hero

        if (m_kModel.CheckPosIsAssigned((int)selectId))
        {
            // For an occupied slot, the button root is moved to the clicked slot's world position
            // and the mask is shown; clicking the mask dismisses it.
            m_objBtnRoot.transform.position = obj.transform.position;
            m_btnBtnMask.gameObject.SetActive(true);
        }
        else
        {
            // An empty slot skips the pop-up and goes straight to hero selection.
            OnBtnReplceClick();
        }
    }

    private void OnBtnMaskClick()
    {
        m_btnBtnMask.gameObject.SetActive(false);
    }

    //解雇按钮
    private void OnBtnResignClick()
    {
        m_btnBtnMask.gameObject.SetActive(false);
        // Sends the selected position with a zero hero and "0", and rebuilds the list once the
        // model reports back.
        LordMansionModel.Instance.SendChangeHero((int)m_nSelectId, 0, "0", () =>
        {
            UpdateList();
        });
    }

    //替换按钮，进入英雄选择界面
    private void OnBtnReplceClick()
    {
        m_btnBtnMask.gameObject.SetActive(false);
        // Passes the selected position to the selection window; its callback rebuilds the list
        // after a hero is chosen.
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.LordMansionSelectView,(int)m_nSelectId,new YoukiaCore.CallBack(()=>
        {
            UpdateList();
        }));
    }

    private void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.LordMansionView, null);
    }

    #region 拖动部分
    //改变ui的层级，防止拖动挡住
    public void SetPosAtTopLayer(SpecColumn column)
    {
        // Moving the column to last sibling draws it over the other columns while its item is
        // dragged; scrolling is switched off so the drag does not also move the list.
        column.m_objItem.transform.SetAsLastSibling();
        m_scrollRect.enabled = false;
        m_scrollRect.vertical = false;
        m_scrollRect.inertia = false;
    }

    public void ResetLayer()
    {
        for (int i = 0; i < m_kColumnList.Count; i++)
        {
            // Restores sibling order to match list order after a drag.
            m_kColumnList[i].m_objItem.transform.SetSiblingIndex(i);
        }
    }

    /// <summary>
    /// Undoes the scroll settings changed in SetPosAtTopLayer, called when a drag ends.
    /// </summary>
    public void EnableScrollRect()
    {
        m_scrollRect.inertia = true;
        m_scrollRect.enabled = true;
        m_scrollRect.vertical = true;
    }


    //移动位置结束
    private void ChangeChildPos(SpecItem item, Vector2 screenPos)
    {
        // Only slots closer than 0.5 world units to the dropped item can become the target.
        float fDis = 0.5f;
        // -1 means no target was found, which cancels the swap.
        long targetSid = -1;
        Vector2 localPoint = Vector2.zero;

        RectTransformUtility.ScreenPointToLocalPointInRectangle(m_rectScroll, screenPos, Main.Inst.GetManager<YoukiaUnity.GUI.AorUI.AorUIManager>().UICamera, out localPoint);

        // A drop is ignored when the pointer is above local y 0 or more than 20 units below the
        // scroll rect's height: with a height of 600, y = -610 is accepted and y = -625 is
        // rejected.
        if (localPoint.y > 0 || localPoint.y < -1 * m_rectScroll.sizeDelta.y - 20)
            return;

        for (int i = 0; i < m_kColumnList.Count; i++)
        {
            // Hidden columns hold stale slots and are skipped.
            if (!m_kColumnList[i].m_objItem.activeSelf)
                continue;

            for (int j = 0; j < m_kColumnList[i].m_kItemList.Count; j++)
            {
                // Locked slots cannot receive a hero.
                if (m_kColumnList[i].m_kItemList[j].m_bIsLock)
                    continue;

                // The dragged ItemPref still sits at the pointer position here, so this measures
                // how close the drop landed to each slot's root.
                float fNewDis = Vector3.Distance(m_kColumnList[i].m_kItemList[j].m_objRoot.transform.position, item.m_kItem.transform.position);
                if (fNewDis < fDis)
                {
                    fDis = fNewDis;
                    targetSid = m_kColumnList[i].m_kItemList[j].m_nSid;
                }
            }
        }

        // Dropping onto its own slot sends nothing; any other hit asks the model to swap the two
        // positions and rebuilds the list afterwards.
        if (targetSid >= 0 && targetSid != item.m_nSid)
        {
            LordMansionModel.Instance.SendExchangeHeroPos((int)item.m_nSid, (int)targetSid, () =>
            {
                UpdateList();
            });
        }

    }
    #endregion


    /// <summary>
    /// One column of the list: an unlock-level label shown in locked or unlocked style, and three
    /// SpecItem slots taken from the fixed children Grid/0 to Grid/2 of the cloned template.
    /// </summary>
    public class SpecColumn
    {
        public GameObject m_objItem;
        private LordMansionView m_parent;
        private Text m_txtLv_Unlocked;
        private Text m_txtLv_Locked;
        private GridLayoutGroup m_gridLayout;

        private GameObject[] m_objItemTemp = new GameObject[3];
        public List<SpecItem> m_kItemList = new List<SpecItem>();

        public SpecColumn(GameObject obj, LordMansionView parent)
        {
            m_objItem = obj;
            m_parent = parent;
            m_txtLv_Unlocked = GameUtils.GetChild<Text>(m_objItem, "Txt_Lv_Unlock", true);
            m_txtLv_Locked = GameUtils.GetChild<Text>(m_objItem, "Txt_Lv_Locked", true);
            m_gridLayout = GameUtils.GetChild<GridLayoutGroup>(m_objItem, "Grid", true);
            for (int i = 0; i < 3; i++)
            {
                m_objItemTemp[i] = GameUtils.GetChild(m_objItem, string.Format("Grid/{0}", i), true);
                m_kItemList.Add(new SpecItem(m_objItemTemp[i], this, m_parent));
            }

        }



        /// <summary>
        /// The grid layout is on while data is applied and switched off afterwards, so the sibling
        /// reordering done during drags is not used to rearrange the cells.
        /// </summary>
        public void UpdateData(int unlockLv, List<long> idList, long selectId, bool bLocked)
        {
            m_gridLayout.enabled = true;
            // The GameObject is named after its unlock level.
            m_objItem.name = unlockLv.ToString();
            m_objItem.SetActive(true);
            // Both labels get the same text; only which one is visible changes.
            if (bLocked)
            {
                m_txtLv_Locked.text = Lang.get("Common_UnlockLv", unlockLv);
                m_txtLv_Locked.gameObject.SetActive(true);
                m_txtLv_Unlocked.gameObject.SetActive(false);
            }
            else
            {
                m_txtLv_Unlocked.text = Lang.get("Common_UnlockLv", unlockLv);
                m_txtLv_Locked.gameObject.SetActive(false);
                m_txtLv_Unlocked.gameObject.SetActive(true);
            }

            // Each id fills the slot at the same index and the remaining slots are hidden, so a
            // column shows at most three ids.
            for (int i = 0; i < idList.Count; i++)
            {
                LordMansionConfig config = m_parent.m_kModel.GetConfig((int)idList[i]);
                m_kItemList[i].Init(config, idList[i] == selectId);
            }
            for (int i = idList.Count; i < m_kItemList.Count; i++)
            {
                m_kItemList[i].HideItem();
            }

            m_gridLayout.enabled = false;

        }

        public void UpdateSelectItem(long sid)
        {
            for (int i = 0; i < m_kItemList.Count; i++)
            {
                m_kItemList[i].SetSelectMask(m_kItemList[i].m_nSid == sid);
            }

        }

        public void HideColumn()
        {
            m_objItem.SetActive(false);
        }


        /// <summary>
        /// Raises the item within its column, then the column within the list, so the dragged item
        /// draws above everything else.
        /// </summary>
        public void SetAtTop(SpecItem item)
        {
            item.m_objItem.transform.SetAsLastSibling();
            m_parent.SetPosAtTopLayer(this);

        }

        /// <summary>
        /// Restores column order first, then item order inside this column.
        /// </summary>
        public void ResetLayer()
        {
            m_parent.ResetLayer();

            for (int i = 0; i < m_kItemList.Count; i++)
            {
                m_kItemList[i].m_objItem.transform.SetSiblingIndex(i);
            }
        }
    }

    /// <summary>
    /// One hero slot. It shows the slot's name and attribute bonuses, a locked, empty or occupied
    /// state, and handles press, drag and release on its ItemPref to move the hero.
    /// </summary>
    public class SpecItem
    {
        public GameObject m_objItem;
        private SpecColumn m_kColumn;
        private RectTransform m_rectRoot;
        private LordMansionView m_parent;
        private Text m_txtName;
        private Text m_txtRoleName;
        //假因为节点不一样
        public ItemPref m_kItem;
        public GameObject m_objRoot;
        private AorUIEventListener m_kListener;
        private GameObject m_objGrid;
        private GameObject m_objRedPoint;
        //--------------对象
        private GameObject m_objLocked;

        /// <summary>
        /// Null while the slot is hidden.
        /// </summary>
        private LordMansionConfig m_nConfig;
        public long m_nSid;

        private bool m_bDraging;
        private List<Text> m_txtAttrs = new List<Text>();

        /// <summary>
        /// Decorations on both sides of the name; the offsets are applied relative to half the
        /// name's width in Init.
        /// </summary>
        private GameObject[] m_objTitle = new GameObject[2];
        private Vector3[] m_vecTitle = new Vector3[2];

        private bool m_bHasHero;

        /// <summary>
        /// True until Init finds the slot unlocked; ChangeChildPos skips slots where it is true.
        /// </summary>
        public bool m_bIsLock = true;

        public SpecItem(GameObject obj, SpecColumn column, LordMansionView parent)
        {
            m_objItem = obj;
            m_kColumn = column;
            m_rectRoot = GameUtils.GetChild(m_objItem, "Root", true).GetComponent<RectTransform>();
            m_parent = parent;
            m_txtName = GameUtils.GetChild<Text>(m_objItem, "nameBG/Text", true);
            m_txtRoleName = GameUtils.GetChild<Text>(m_objItem, "Root/ItemPref/Txt_Name", true);
            m_kItem = GameUtils.GetChild<ItemPref>(m_objItem, "Root/ItemPref", true);
            m_kItem.PrefType = ItemPref.ItemPrefType.role;
            m_kListener = m_kItem.GetComponent<AorUIEventListener>();
            m_objRoot = GameUtils.GetChild(m_objItem, "Root", true);
            m_objRedPoint = GameUtils.GetChild(m_objItem, "Root/ItemPref/RedPointPref", true);
            m_objLocked = GameUtils.GetChild(m_objItem, "Root/ItemPref/Tip_Locked", true);
            m_objGrid = GameUtils.GetChild(m_objItem, "Grid", true);
            for (int i = 0; i < 3; i++)
            {
                m_txtAttrs.Add(GameUtils.GetChild<Text>(m_objGrid, i + "", true));
            }

            m_objTitle[0] = GameUtils.GetChild(m_objItem, "nameBG/1", true);
            m_objTitle[1] = GameUtils.GetChild(m_objItem, "nameBG/2", true);
            m_vecTitle[0] = new Vector3(-6, -10);
            m_vecTitle[1] = new Vector3(6, -10);

            // The listeners are attached to the ItemPref, so pressing the hero icon starts the
            // drag.
            m_kListener.onEventDown.AddListener(OnItemDragStart);
            m_kListener.onEventDrag.AddListener(OnItemDragging);
            m_kListener.onEventUp.AddListener(OnItemDrapEnd);

        }

        public void HideItem()
        {
            m_objItem.SetActive(false);
            m_nConfig = null;
        }

        public void Init(LordMansionConfig config, bool bSelect)
        {
            m_objItem.SetActive(true);
            m_nSid = config.id;
            m_nConfig = config;

            m_txtName.text = config.name;
            // The decorations flank the name text: with a preferred width of 80, the left one goes
            // to x -46 and the right one to x 46, both at y -10.
            m_objTitle[0].transform.localPosition = new Vector3(m_vecTitle[0].x - m_txtName.preferredWidth / 2, m_vecTitle[0].y);

            m_objTitle[1].transform.localPosition = new Vector3(m_vecTitle[1].x + m_txtName.preferredWidth / 2, m_vecTitle[0].y);

            // Cleared here and filled in only when the slot holds a hero.
            m_txtRoleName.text = "";

            // One text per configured attribute, up to the three texts available; the rest are
            // hidden below.
            for (int i = 0; i < config.attr.Length; i++)
            {
                string key = config.attr[i][0];
                m_txtAttrs[i].text = string.Format("{0}<color=#7fb05e>+{1}</color>", GameUtils.GetLordMansionAttrName(key), GameUtils.GetShowArrAttribureValue(config.attr, key));
                m_txtAttrs[i].gameObject.SetActive(true);
            }
            for (int i = config.attr.Length; i < m_txtAttrs.Count; i++)
            {
                m_txtAttrs[i].gameObject.SetActive(false);
            }

            // An unlocked empty slot shows a red point; an occupied one shows the hero's name
            // coloured by its quality.
            if(!m_parent.m_kModel.CheckIsLocked(config))
            {
                m_bIsLock = false;
                m_objLocked.SetActive(false);

                LordMansionHero hero = m_parent.m_kModel.GetHero((int)config.id);
                if (hero == null)
                {
                    m_kItem.SetData(null, true);
                    m_objRedPoint.SetActive(true);
                    m_bHasHero = false;
                }
                else
                {
                    RoleData roleData = BagManager.Inst.GetRoleDataByUid(hero.m_nUid);
                    m_txtRoleName.text = roleData.baseConfig.name;
                    m_txtRoleName.color = GameUtils.GetColorByQuality(roleData.baseConfig.quality);
                    m_kItem.SetData(roleData, true);
                    m_objRedPoint.SetActive(false);
                    m_bHasHero = true;
                }

                // In an unlocked slot, clicking selects it through the parent view.
                m_kItem.SetClick(OnBtnItemClick, true);
            }
            else
            {
                m_bIsLock = true;
                m_bHasHero = false;
                m_objLocked.SetActive(true);
                m_objRedPoint.SetActive(false);
                m_kItem.SetData(null, true);
                // In a locked slot, clicking only shows a floating tip.
                m_kItem.SetClick((go) =>
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("LordMansion_Tips_1"));
                }, true);
            }

            // Applies the highlight passed in by the column, which is true only for the currently
            // selected id.
            m_kItem.SetSelect(bSelect, false);

        }

        #region 拖拽
        private void OnItemDragStart(GameObject obj, UnityEngine.EventSystems.PointerEventData pointerEventData)
        {
            // Empty and locked slots cannot be dragged, because Init clears m_bHasHero for both.
            if (!m_bHasHero)
                return;

            m_kColumn.SetAtTop(this);
            m_bDraging = true;
        }

        private void OnItemDragging(GameObject obj, UnityEngine.EventSystems.PointerEventData pointerEventData)
        {
            if (!m_bHasHero)
                return;

            if (m_bDraging)
            {
                Vector2 localPoint = Vector2.zero;
                // The pointer is converted into Root's local space so the ItemPref follows the
                // finger.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(m_rectRoot, pointerEventData.position, Main.Inst.GetManager<YoukiaUnity.GUI.AorUI.AorUIManager>().UICamera, out localPoint);
                m_kItem.transform.localPosition = localPoint;
            }
        }

        private void OnItemDrapEnd(GameObject obj, UnityEngine.EventSystems.PointerEventData pointerEventData)
        {
            if (!m_bHasHero)
                return;

            // ChangeChildPos must run before the item snaps back to zero, because it measures
            // distance from the item's current dragged position.
            m_bDraging = false;
            m_kColumn.ResetLayer();
            m_parent.ChangeChildPos(this, pointerEventData.position);
            m_kItem.transform.localPosition = Vector2.zero;
            m_parent.EnableScrollRect();
        }
        #endregion

        public void SetSelectMask(bool bSelect)
        {
            m_kItem.SetSelect(bSelect, false);
        }

        private void OnBtnItemClick(GameObject obj)
        {
            m_parent.UpdateSelectItem(m_nSid, obj);
        }
    }




}
