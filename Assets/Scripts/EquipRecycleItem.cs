/*
 * One selectable row in the equipment recycle selection list. It shows an EquipData's icon, type
 * and quality-coloured name, plus a hook mark for its selected state. A click asks the parent
 * view's CheckEnableAdd whether the switched state is allowed, then flips the mark and reports the
 * equipment through the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.GUI;

public class EquipRecycleItem : MonoBehaviour
{
    private ItemPref m_kItemPref;
    private Text m_txtName;
    private Text m_txtType;
    private AorButton m_btnHook;
    private GameObject m_objHook;

    private CallBack<EquipData> m_callBack;
    private EquipData m_nData;
    private bool m_bSelect;
    private EquipRecycleSelectView m_parent;

    void Awake()
    {
        m_kItemPref = GameUtils.GetChild<ItemPref>(this.gameObject, "EquipItem");
        m_txtName = GameUtils.GetChild<Text>(this.gameObject, "nameBack/Text");
        m_txtType = GameUtils.GetChild<Text>(this.gameObject, "Txt_Type");
        m_btnHook = GameUtils.GetChild<AorButton>(this.gameObject, "BtnHook");
        m_btnHook.onClick.AddListener(OnBtnHookClick);
        m_objHook = GameUtils.GetChild(this.gameObject, "BtnHook/hook");
    }

    /// <summary>
    /// Must run before any click, because OnBtnHookClick reads m_parent and m_nData without a null
    /// check.
    /// </summary>
    public void InitData(EquipData equip,bool bSelect, CallBack<EquipData> back, EquipRecycleSelectView parent)
    {
        this.m_parent = parent;
        this.m_nData = equip;
        m_callBack = back;
        m_kItemPref.SetData(equip, false,false);
        var cfg = equip.GetBaseData<EquipConfig>();
        m_txtType.text = string.Format("[{0}]", equip.GetTypeName());
        m_txtName.text = cfg.name;  
        m_txtName.color = GameUtils.GetColorByQuality(cfg.quality);
        m_bSelect = bSelect;
        m_objHook.SetActive(bSelect);
    }

    void OnBtnHookClick()
    {
        // Passes the state the row would switch to, so the parent can refuse, for example, to add
        // a new selection.
        if (!m_parent.CheckEnableAdd(!m_bSelect, m_nData))
            return;
        // With no callback the click changes nothing, so the mark never goes out of step with what
        // the parent was told.
        if(m_callBack != null)
        {
            m_bSelect = !m_bSelect;
            m_objHook.SetActive(m_bSelect);
            m_callBack(m_nData);
        }
    }
}
