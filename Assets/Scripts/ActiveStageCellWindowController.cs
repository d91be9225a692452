/*
 * Shows the cost of activating one stage cell for the current role and runs the activation through
 * a callback. On setup it caches its widgets, reads the role, the config and the close callback
 * from ActiveStageCellModel, and fills the view. It then listens for global bag and currency
 * events and rebuilds the cost grid, money row and button state when they fire. The grid is
 * rebuilt in a fixed order: UpdateItem clears it and adds one row per cost item, then UpdateMoney
 * adds the money row last. OnDestroy removes both listeners and tells the model the panel has
 * closed.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI;

class ActiveStageCellWindowController : GuiTreeController
{
    private AorButton m_btnClose;
    private YoukiaUnity.GUI.AorUI.layout.AorWindowBase m_kAorWindow;
    private GridLayoutGroup _grid;
    private Text _money;
    private GameObject _prefab;
    private AorButton _btn;
    private Text _btnText;
    private Transform _TitleInfo;
    private Text _name;
    private Text _desc;
    private AorRawImage _icon;
    private Transform _transQuality;
    /// <summary>
    /// Taken from the model on setup and run only when the confirm button is pressed while
    /// activation is allowed.
    /// </summary>
    private CallBack m_CallBack;
    private RoleData m_nRoleData;
    private bool m_canActiveStarCell;
    private bool m_IsStarCellActived;
    private RiseStageCellConfig m_nConfig;
    /// <summary>
    /// WidgetInit must run before InitView, because InitView writes into the cached widgets. The
    /// model data must also be read first, because every update method reads m_nConfig and
    /// m_nRoleData.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        WidgetInit();
        m_kAorWindow = GetComponent<YoukiaUnity.GUI.AorUI.layout.AorWindowBase>();
        m_nRoleData = ActiveStageCellModel.Instance.CurRole;
        m_nConfig = ActiveStageCellModel.Instance.Config;
        m_CallBack = ActiveStageCellModel.Instance.CloseCallBack;
        InitView(m_nConfig);
        // Listeners are added only after the first render, so an event cannot arrive while the
        // widgets are still unassigned.
        YKApplication.Instance.GlobalEvent.AddEvent(eName.OnBagItemAddOutBagList, OnReceiveItemUpdate);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, OnReceiveResUpdate);
    }

    private void WidgetInit()
    {
        m_btnClose = GameUtils.GetChild<AorButton>(transform, "Window#/closeBtn", true);
        m_btnClose.onClick.AddListener(CloseView);
        _grid = transform.Find("Window#/Confirm/Grid").GetComponent<GridLayoutGroup>();
        _money = transform.Find("Window#/Confirm/money/Text").GetComponent<Text>();
        _prefab = transform.Find("Window#/Confirm/Item").gameObject;
        _btn = transform.Find("Window#/Confirm/Op/Btn_Sure").GetComponent<AorButton>();
        _btnText = _btn.transform.Find("Text").GetComponent<Text>();
        _TitleInfo = transform.Find("Window#/Confirm/TitleInfo");
        _name = _TitleInfo.Find("nameBg/name").GetComponent<Text>();
        _desc = _TitleInfo.Find("desc").GetComponent<Text>();
        _icon = _TitleInfo.Find("icon").GetComponent<AorRawImage>();
        _transQuality = _TitleInfo.Find("qualityBG");
    }
    protected override void OnDestroy()
    {
        // Removes the same handlers added in Initialization, so the global event hub does not keep
        // calling into a destroyed window.
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnBagItemAddOutBagList, OnReceiveItemUpdate);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, OnReceiveResUpdate);
        ActiveStageCellModel.Instance.ClosePanel();
        base.OnDestroy();
    }
    void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.ActiveStageCellWindow, null);
    }

    /// <summary>
    /// Refreshes only when the changed bag list includes material items; other bag changes are
    /// ignored.
    /// </summary>
    void OnReceiveItemUpdate(params object[] args)
    {
        if (null == args || 0 == args.Length)
        {
            return;
        }
        var bagTypeListUpdate = args[0] as List<ItemBagType>;
        if (bagTypeListUpdate.Contains(ItemBagType.material))
        {
            //显示需求材料
            UpdateItem();
            UpdateMoney();
            UpdateBtnState();
        }
    }
    /// <summary>
    /// args[0] is cast directly to ResType, so only money changes cause a refresh.
    /// </summary>
    void OnReceiveResUpdate(params object[] args)
    {
        if (null == args || 0 == args.Length)
        {
            return;
        }
        var resType = (ResType)args[0];
        if (resType == ResType.Res_Money)
        {
            UpdateItem();
            UpdateMoney();
            UpdateBtnState();
        }
    }
   
    /// <summary>
    /// Each child of qualityBg loads a sprite from one atlas. The sprite name is the quality prefix
    /// followed by the child's own name: with prefix P and a child named "top", it loads "Ptop".
    /// </summary>
    void SetBack(Transform qualityBg, int quality)
    {
        string resPath = "Ui/QualityAtlas/QualityAtlas_RGB";
        List<AorImage> images = new List<AorImage>();
        for (int i = 0; i < qualityBg.childCount; i++)
        {
            images.Add(qualityBg.GetChild(i).GetComponent<AorImage>());
        }
        for (int i = 0; i < images.Count; i++)
        {
            string path = "";
            path = ItemPrefBase.GetPropItemBgName(quality);
            path += images[i].name;
            images[i].LoadImage(resPath, path);
        }
    }

    void InitView(RiseStageCellConfig config)
    {
        _name.text = config.name;
        _desc.text = config.desc;
        _icon.LoadImage(config.icon);
        // The quality frame is always drawn with quality 1, whatever the config holds.
        SetBack(_transQuality, 1);
        UpdateItem();
        UpdateMoney();
        UpdateBtnState();
    }
    /// <summary>
    /// Each CostPropArray entry is a pair of item sid at [0] and required count at [1]. Clearing
    /// the grid first stops rows from piling up on each refresh, and it also removes the money row,
    /// which UpdateMoney must add back afterwards.
    /// </summary>
    void UpdateItem()
    {
        GameUtils.ClearChildren(_grid.transform);
        for (int i = 0; i < m_nConfig.CostPropArray.Length; i++)
        {
            GameObject _ItemIntance = GameUtils.addChild(_prefab, _grid.transform);

            var iteminfo = BagManager.Inst.GetItemDataBySid(m_nConfig.CostPropArray[i][0]);
            var itemPref = _ItemIntance.transform.Find("ItemPref").GetComponent<ItemPref>();
            var _itemName = _ItemIntance.transform.Find("name").GetComponent<Text>();
            int count = 0;
            // If the bag holds the item, its real count is used and the drop-source click is set
            // only when that count is short. If the bag does not hold it, count stays 0, and the
            // row is built from ItemConfig with the click always set.
            if (iteminfo!=null)
            {
                _itemName.text = iteminfo.name;
                itemPref.SetData(iteminfo.baseData);
                count = iteminfo.count;
                if (count < m_nConfig.CostPropArray[i][1])
                {
                    itemPref.SetClick((GameObject _ClickObject) => { DropSourceModel.Instance.ShowDropSourceInfo(iteminfo);});
                }
            }
            else
            {
                var _ItemConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(m_nConfig.CostPropArray[i][0]);
                itemPref.SetData(_ItemConfig);
                itemPref.SetClick((GameObject _ClickObject) => { DropSourceModel.Instance.ShowDropSourceInfo(_ItemConfig);});
                _itemName.text = _ItemConfig.name;
            }
            string _CountText = "";
            // A shortfall paints only the owned number red: owning 3 of 5 shows a red "3" followed
            // by "/5", while owning 5 or more shows plain "5/5".
            if (count < m_nConfig.CostPropArray[i][1])
            {
                _CountText = ColorTools.HandlerTextAddColor(Color.red,count.ToString())+"/"+ m_nConfig.CostPropArray[i][1];
            }
            else
            {
                _CountText = count + "/" + m_nConfig.CostPropArray[i][1];
            }
            _ItemIntance.transform.Find("num").GetComponent<Text>().text = _CountText;
        }
    }

    /// <summary>
    /// The flags are recalculated from the role data on each call. The click handler reads the
    /// fields when the button is pressed, so it always sees the latest refresh.
    /// </summary>
    private void UpdateBtnState()
    {
        m_canActiveStarCell = m_nRoleData.CanActiveStageCell(m_nConfig.id);
        m_IsStarCellActived = m_nRoleData.IsStageCellActived(m_nConfig.id);
        if (m_IsStarCellActived)
        {
            _btnText.text = Lang.get("ActiveStageCellWindowController_1");
        }
        // The button is greyed whenever activation is not possible, including after the cell is
        // already active, but it still receives clicks and answers them with a float message.
        _btn.SetGray(!m_canActiveStarCell);

        GameUtils.JustAddOneButtonEvent(_btn, () =>
        {
            if (m_IsStarCellActived)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("ActiveStageCellWindowController_2"));
            }
            else
            {
                // Only the allowed case runs the model's callback and then closes the window. A
                // null callback just closes it.
                if (m_canActiveStarCell)
                {
                    if (null != m_CallBack)
                    {
                        m_CallBack();
                    }
                    CloseView();
                }
                else
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Receive_error_consume_enough"));
                }
            }

        });
    }
    /// <summary>
    /// Adds the money cost row after the item rows. The row shows only the required amount, not
    /// amount owned over amount needed, and it turns red when the player's Res_Money count is below
    /// m_nConfig.Money.
    /// </summary>
    void UpdateMoney()
    {
        GameObject _ItemIntance = GameUtils.addChild(_prefab, _grid.transform);
        ItemData costMoney = ItemData.GetNewItemData(90005, null, m_nConfig.Money);
        var itemPref = _ItemIntance.transform.Find("ItemPref").GetComponent<ItemPref>();
        var _itemName = _ItemIntance.transform.Find("name").GetComponent<Text>();
        _itemName.text = costMoney.name;
        itemPref.SetData(costMoney.baseData);
        if (PlayerModel.Inst.GetCoinCount(ResType.Res_Money) < m_nConfig.Money)
        {
            itemPref.SetClick((GameObject _ClickObject) => { DropSourceModel.Instance.ShowDropSourceInfo(costMoney);});
        }
        string _CountText = "";
        if (PlayerModel.Inst.GetCoinCount(ResType.Res_Money) < m_nConfig.Money)
        {
            _CountText = ColorTools.HandlerTextAddColor(Color.red,m_nConfig.Money.ToString());
        }
        else
        {
            _CountText = m_nConfig.Money.ToString();
        }
        _ItemIntance.transform.Find("num").GetComponent<Text>().text = _CountText;

        // The separate money label always shows the plain required amount, with no colour for a
        // shortfall.
        _money.text = m_nConfig.Money.ToString();
    }
}
