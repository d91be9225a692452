/*
 * Drives the warehouse window. Initialization finds the widgets under Window#, wraps each of the
 * four resource rows in a SpecResourceItem and draws them once. After that, every resource update
 * event redraws the whole window until OnDestroy unsubscribes. The header limits and level come
 * from WarehouseModel, and the close button closes the window through ShowWindowManager.
 */
using UnityEngine;
using YoukiaUnity.GUI;
using UnityEngine.UI;
using YoukiaUnity.App;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI;

public class WarehouseController : GuiTreeController
{
    
    protected override void Initialization()
    {
        base.Initialization();
        GameObject pnlWindow = GameUtils.GetChild(gameObject, "Window#", true);
        
        AorButton m_objClose = GameUtils.GetChild<AorButton>(pnlWindow, "closeBtn", true);
        m_objClose.onClick.AddListener(Close);

        // Texts for the warehouse's storage and protected limits in the header.
        mWareHouseLimit = GameUtils.GetChild<Text>(pnlWindow, "Limit/Writing");
        mWareHouseProtect = GameUtils.GetChild<Text>(pnlWindow, "Protect/Writing");
        m_txtLevel = GameUtils.GetChild<Text>(pnlWindow, "Lv/Txt_Level");
        m_imgIcon = GameUtils.GetChild<AorRawImage>(pnlWindow, "Icon");
        m_imgIcon.LoadImage("Textures/bg/Bg_WareHose");
        GameObject objResource = GameUtils.GetChild(pnlWindow, "Forage", true);
        m_kForage = new SpecResourceItem(objResource);
        objResource = GameUtils.GetChild(pnlWindow, "Wood", true);
        m_kWood = new SpecResourceItem(objResource);
        objResource = GameUtils.GetChild(pnlWindow, "Mineral", true);
        m_kMineral = new SpecResourceItem(objResource);
        objResource = GameUtils.GetChild(pnlWindow, "Iron", true);
        m_kIron = new SpecResourceItem(objResource);
        RefreshView();

        YKApplication.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, OnReceiveResUpdate);
        
        //需要显示框内内容
        AorButton.IsDisableAllBtn = false;

    }


    protected  override void OnDestroy()
    {
        base.OnDestroy();
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, OnReceiveResUpdate);
    }

    /// <summary>
    /// Any resource update, whatever its arguments, redraws all four rows.
    /// </summary>
    void OnReceiveResUpdate(object[] args)
    {
        RefreshView();
    }

    public void RefreshView()
    {
        m_kForage.UpdateData(ResType.Res_Forage);
        m_kWood.UpdateData(ResType.Res_Wood);
        m_kMineral.UpdateData(ResType.Res_Mineral);
        m_kIron.UpdateData(ResType.Res_Iron);
        // The header shows the forage limits as the figures for the whole warehouse.
        long lStorageLimit = WarehouseModel.Inst.GetNowLvStorageLimit(ResType.Res_Forage);
        long lProtecLimit = WarehouseModel.Inst.GetNowLvProtectedLimit(ResType.Res_Forage);
        mWareHouseLimit.text = lStorageLimit.ToString();
        mWareHouseProtect.text = lProtecLimit.ToString();
        // The level text is formatted by the localized Common_Level string.
        m_txtLevel.text = Lang.get("Common_Level", WarehouseModel.Inst.Data.LV);
    }

    void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.WarehouseWindow);
    }


    /// <summary>
    /// One resource row: a total slider, a protected slider over it, a count label and a label for
    /// the unprotected part.
    /// </summary>
    class SpecResourceItem
    {
        GameObject m_objItem;
        Text m_txtNotProtect;
        Text m_txtNum;
        Slider m_sldSum;
        Slider m_sldProtect;
        public SpecResourceItem(GameObject obj)
        {
            m_objItem = obj;
            m_txtNotProtect = GameUtils.GetChild<Text>(m_objItem, "Sld_Protect/Fill Area/Fill/Separate/Txt_NotProtect");
            m_txtNum = GameUtils.GetChild<Text>(m_objItem, "Sld_Protect/Txt_Sum");
            m_sldSum = GameUtils.GetChild<Slider>(m_objItem, "Sld_Sum");
            m_sldProtect = GameUtils.GetChild<Slider>(m_objItem, "Sld_Protect");
        }

        public void UpdateData(ResType type)
        {
            ResType safeType = GameUtils.GetSafeResType(type);
            ItemData data = ItemData.GetNewItemData((long)type);
            long lNum = PlayerModel.Inst.GetCoinCount(type);
            long lNoSafeNum = PlayerModel.Inst.GetCoinCount(safeType);
             
            // Counts the player's amount minus the amount held under the type from GetSafeResType;
            // only that difference is measured against the limits.
            long lSafeNum = lNum - lNoSafeNum;
            long lStorageLimit = WarehouseModel.Inst.GetNowLvStorageLimit(type);
            long lProtecLimit = WarehouseModel.Inst.GetNowLvProtectedLimit(type);

            // Splits that amount at the protected limit into the part up to it and the part above
            // it, which is zero if there is none.
            long lSafeProNum = lSafeNum > lProtecLimit ? lProtecLimit : lSafeNum;
            long lNotProNum = lSafeNum - lProtecLimit > 0 ? lSafeNum - lProtecLimit : 0;

            m_txtNum.text = lSafeNum.ToString();

            m_txtNotProtect.text = Lang.get("Common_NotProtect") + ":" + lNotProNum;

            // Both sliders are fractions of the storage limit. Example: lNum 12000, safe-type
            // count 2000, protect 8000 and storage 20000 give 10000 shown, 2000 not protected, a
            // sum slider of 0.5 and a protect slider of 0.4.
            m_sldSum.value = (float)lSafeNum / (float)lStorageLimit;
            
            m_sldProtect.value = (float)lSafeProNum / (float)lStorageLimit;
            
        }
    }


    SpecResourceItem m_kForage;
    SpecResourceItem m_kWood;
    SpecResourceItem m_kMineral;
    SpecResourceItem m_kIron;

    Text mWareHouseLimit;
    Text mWareHouseProtect;

    Text m_txtLevel;
    AorRawImage m_imgIcon;
}
